// Stand-in for UnityEngine (engine): Random, a seedable pseudo-random generator (repeatable runs: fixed seed 0 at start).
using System;

namespace UnityEngine
{
    public sealed class Random
    {
        private static readonly object s_lock = new object();
        private static int s_seed;
        private static System.Random s_random = new System.Random(0);

        /// <summary>Setting the seed restarts the sequence.</summary>
        public static int seed
        {
            get { return s_seed; }
            set
            {
                lock (s_lock)
                {
                    s_seed = value;
                    s_random = new System.Random(value);
                }
            }
        }

        /// <summary>A float in [0, 1] (both ends included).</summary>
        public static float value
        {
            get
            {
                lock (s_lock)
                {
                    return (float)(s_random.Next(0, int.MaxValue) / (double)(int.MaxValue - 1));
                }
            }
        }

        /// <summary>A float in [min, max] (both ends included).</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>An int in [min, max) (max excluded); min when max equals min.</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            lock (s_lock)
            {
                if (min < max) return (int)(min + (long)(s_random.NextDouble() * ((long)max - min)));
                return (int)(min - (long)(s_random.NextDouble() * ((long)min - max)));
            }
        }

        /// <summary>A point inside (or on) the circle of radius 1.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * Mathf.PI * 2f;
                float radius = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
            }
        }

        /// <summary>A point inside (or on) the sphere of radius 1.</summary>
        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * MathF.Cbrt(value); }
        }

        /// <summary>A point on the sphere of radius 1.</summary>
        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = value * Mathf.PI * 2f;
                float r = Mathf.Sqrt(Mathf.Max(0f, 1f - z * z));
                return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
            }
        }
    }
}
