// Stand-in for UnityEngine (engine): SphereCollider, a sphere (center and radius in local space).
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        /// <summary>The box around the sphere, the radius scaled by the largest world scale axis.</summary>
        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                if (t == null) return new Bounds(center, Vector3.one * radius * 2f);
                Vector3 s = t.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
                return new Bounds(t.TransformPoint(center), Vector3.one * r * 2f);
            }
        }
    }
}
