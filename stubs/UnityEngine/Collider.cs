// Stand-in for UnityEngine (engine): Collider, a shape on a GameObject that rays and overlap tests meet through its
// world-space bounds (no physics simulation).
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The Rigidbody on this GameObject or the nearest parent, if any.</summary>
        public Rigidbody attachedRigidbody
        {
            get { return gameObject != null ? GetComponentInParent<Rigidbody>() : null; }
        }

        /// <summary>World-space axis-aligned box around the collider.</summary>
        public virtual Bounds bounds
        {
            get
            {
                Transform t = transform;
                return new Bounds(t != null ? t.position : Vector3.zero, Vector3.zero);
            }
        }

        /// <summary>
        /// The ray's first meeting with the collider's bounds within maxDistance; a ray starting inside does not hit,
        /// as in Unity.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Bounds b = bounds;
            if (b.Contains(ray.origin)) return false;
            float distance;
            if (!b.IntersectRay(ray, out distance) || distance > maxDistance) return false;
            Vector3 point = ray.GetPoint(distance);
            hitInfo.point = point;
            hitInfo.distance = distance;
            hitInfo.normal = FaceNormal(b, point);
            hitInfo.collider = this;
            return true;
        }

        private static Vector3 FaceNormal(Bounds b, Vector3 point)
        {
            Vector3 local = point - b.center;
            Vector3 ext = b.extents;
            Vector3 normal = Vector3.zero;
            float best = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float gap = Mathf.Abs(ext[i] - Mathf.Abs(local[i]));
                if (gap < best)
                {
                    best = gap;
                    normal = Vector3.zero;
                    normal[i] = local[i] >= 0f ? 1f : -1f;
                }
            }
            return normal;
        }

        /// <summary>World-space box around a local box given by its center and size, through the transform.</summary>
        internal Bounds LocalBoxToWorld(Vector3 center, Vector3 size)
        {
            Transform t = transform;
            if (t == null) return new Bounds(center, size);
            Vector3 half = size * 0.5f;
            Bounds b = new Bounds(t.TransformPoint(center - half), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) != 0 ? half.x : -half.x, (i & 2) != 0 ? half.y : -half.y, (i & 4) != 0 ? half.z : -half.z);
                b.Encapsulate(t.TransformPoint(center + corner));
            }
            return b;
        }
    }
}
