// Stand-in for UnityEngine (engine): ParticleSystem, an effect with no particles drawn; it plays for its duration
// in game time and then stops.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool m_playing;
        private float m_startTime;

        /// <summary>Starts playing when created (play on awake).</summary>
        public ParticleSystem()
        {
            m_playing = true;
            m_startTime = Time.time;
        }

        /// <summary>Seconds one cycle lasts.</summary>
        public float duration { get; set; } = 5f;
        /// <summary>Seconds a particle lives after it is emitted.</summary>
        public float startLifetime { get; set; } = 5f;
        /// <summary>False by default: the game's effects are one-shots that end (Impact, TurtleDeathFx wait for it).</summary>
        public bool loop { get; set; }
        public float emissionRate { get; set; } = 10f;
        public int maxParticles { get; set; } = 1000;

        /// <summary>Playing since Play until Stop, or until duration has passed when not looping.</summary>
        public bool isPlaying
        {
            get { return m_playing && (loop || Time.time - m_startTime < duration); }
        }

        public bool isStopped
        {
            get { return !IsAlive(); }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_playing = true;
                ps.m_startTime = Time.time;
            }
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.m_playing = false;
        }

        /// <summary>Still playing, or particles emitted before the end still living (startLifetime).</summary>
        public new bool IsAlive()
        {
            return IsAlive(true);
        }

        public new bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.m_playing && (ps.loop || Time.time - ps.m_startTime < ps.duration + ps.startLifetime)) return true;
            }
            return false;
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            if (!withChildren || gameObject == null) return new ParticleSystem[] { this };
            return GetComponentsInChildren<ParticleSystem>(true);
        }
    }
}
