// Stand-in for UnityEngine (engine): CapsuleCollider, a capsule (center, radius, height along an axis in local space).
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>The capsule's axis: 0 = X, 1 = Y, 2 = Z.</summary>
        public int direction { get; set; } = 1;

        public override Bounds bounds
        {
            get
            {
                Vector3 size = Vector3.one * radius * 2f;
                size[Mathf.Clamp(direction, 0, 2)] = Mathf.Max(height, radius * 2f);
                return LocalBoxToWorld(center, size);
            }
        }
    }
}
