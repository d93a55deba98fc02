// Stand-in for UnityEngine (engine): AnimationCurve, keys sorted by time, evaluated by Hermite interpolation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        private readonly List<Keyframe> m_keys = new List<Keyframe>();

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        /// <summary>A copy of the keys; setting replaces them all (sorted by time).</summary>
        public Keyframe[] keys
        {
            get { return m_keys.ToArray(); }
            set
            {
                m_keys.Clear();
                if (value != null)
                {
                    m_keys.AddRange(value);
                    m_keys.Sort((a, b) => a.time.CompareTo(b.time));
                }
            }
        }

        public int length
        {
            get { return m_keys.Count; }
        }

        public Keyframe this[int index]
        {
            get { return m_keys[index]; }
        }

        /// <summary>Adds a key with smooth tangents; -1 when a key already sits at that time.</summary>
        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index >= 0) SmoothTangents(index, 0f);
            return index;
        }

        /// <summary>Adds the key as given; -1 when a key already sits at that time.</summary>
        public int AddKey(Keyframe key)
        {
            int index = 0;
            while (index < m_keys.Count && m_keys[index].time < key.time) index++;
            if (index < m_keys.Count && m_keys[index].time == key.time) return -1;
            m_keys.Insert(index, key);
            return index;
        }

        public void RemoveKey(int index)
        {
            m_keys.RemoveAt(index);
        }

        /// <summary>Sets the key's in and out tangents to the slope through its neighbours (weight -1..1 leans to one side).</summary>
        public void SmoothTangents(int index, float weight)
        {
            if (index < 0 || index >= m_keys.Count || m_keys.Count < 2) return;
            Keyframe key = m_keys[index];
            float slope;
            if (index == 0)
            {
                Keyframe next = m_keys[1];
                slope = (next.value - key.value) / (next.time - key.time);
            }
            else if (index == m_keys.Count - 1)
            {
                Keyframe prev = m_keys[index - 1];
                slope = (key.value - prev.value) / (key.time - prev.time);
            }
            else
            {
                Keyframe prev = m_keys[index - 1];
                Keyframe next = m_keys[index + 1];
                float m1 = (key.value - prev.value) / (key.time - prev.time);
                float m2 = (next.value - key.value) / (next.time - key.time);
                slope = (1f + weight) * 0.5f * m1 + (1f - weight) * 0.5f * m2;
            }
            key.inTangent = slope;
            key.outTangent = slope;
            m_keys[index] = key;
        }

        public float Evaluate(float time)
        {
            int count = m_keys.Count;
            if (count == 0) return 0f;
            if (count == 1) return m_keys[0].value;
            // outside the keys the curve holds its end values (clamped wrap)
            float start = m_keys[0].time;
            float end = m_keys[count - 1].time;
            if (time <= start) return m_keys[0].value;
            if (time >= end) return m_keys[count - 1].value;

            int i = 1;
            while (i < count - 1 && m_keys[i].time < time) i++;
            Keyframe k0 = m_keys[i - 1];
            Keyframe k1 = m_keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float t = (time - k0.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }
}
