// Stand-in for UnityEngine (engine): Keyframe, one key of an AnimationCurve (time, value, tangents).
namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Keyframe, this has no weights or weighted mode, and uses public fields.
    /// </summary>
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
        public int tangentMode;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
            tangentMode = 0;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
            tangentMode = 0;
        }
    }
}
