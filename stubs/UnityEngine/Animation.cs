// Stand-in for UnityEngine (engine): Animation, legacy clip player holding which clip it plays (nothing moves).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Component
    {
        private string m_playing;
        private Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();

        /// <summary>The state of the named clip (made on first use, since no clips are loaded here).</summary>
        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!m_states.TryGetValue(name, out state))
                {
                    state = new AnimationState(name);
                    m_states[name] = state;
                }
                return state;
            }
        }

        /// <summary>Starts the named clip (there are no clips here, so it stays "playing" until Stop).</summary>
        public bool Play(string animation)
        {
            m_playing = animation;
            return true;
        }

        public void Stop()
        {
            m_playing = null;
        }

        public bool IsPlaying(string name)
        {
            return m_playing != null && m_playing == name;
        }

        public bool isPlaying
        {
            get { return m_playing != null; }
        }
    }
}
