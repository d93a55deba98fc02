// Stand-in for UnityEngine (engine): Rigidbody, a physics body holding its values (no simulation: forces are kept, not applied).
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;

        /// <summary>Recorded only: nothing moves the body.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
        }
    }
}
