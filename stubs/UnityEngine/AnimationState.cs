// Stand-in for UnityEngine (engine): AnimationState, the playback settings of one clip of an Animation.
namespace UnityEngine
{
    public sealed class AnimationState
    {
        internal AnimationState(string name)
        {
            this.name = name;
        }

        public string name { get; private set; }
        /// <summary>Playback position in seconds.</summary>
        public float time { get; set; }
        /// <summary>Playback speed (1 = normal).</summary>
        public float speed { get; set; } = 1f;
    }
}
