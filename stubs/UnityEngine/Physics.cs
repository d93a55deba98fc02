// Stand-in for UnityEngine (engine): Physics queries (Raycast, RaycastAll, OverlapSphere) tested against the
// world-space bounds of the enabled colliders on active GameObjects, filtered by layer mask; nothing is simulated
// but the trigger messages (OnTriggerEnter/OnTriggerExit), sent when such bounds begin or stop meeting.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each query gathers the candidate colliders afresh and tests them one by one;
    /// SendTriggerMessages keeps the set of touching pairs from one call to the next in s_touching,
    /// compares it with the newly found set to send enter and exit messages, and Reset empties it.
    /// </summary>
    public class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        private static List<Collider> Candidates(int layerMask)
        {
            List<Collider> list = new List<Collider>();
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
            {
                Collider c = (Collider)o;
                GameObject go = c.gameObject;
                if (!c.enabled || go == null || !go.activeInHierarchy) continue;
                if ((layerMask & (1 << go.layer)) == 0) continue;
                list.Add(c);
            }
            return list;
        }

        public static bool Raycast(Ray ray)
        {
            RaycastHit hit;
            return Raycast(ray, out hit, Mathf.Infinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, float distance)
        {
            RaycastHit hit;
            return Raycast(ray, out hit, distance, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, float distance, int layerMask)
        {
            RaycastHit hit;
            return Raycast(ray, out hit, distance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers);
        }

        /// <summary>The nearest collider the ray meets within distance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider c in Candidates(layerMask))
            {
                RaycastHit hit;
                if (c.Raycast(ray, out hit, distance) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        /// <summary>Every collider the ray meets within distance, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Candidates(layerMask))
            {
                RaycastHit hit;
                if (c.Raycast(ray, out hit, distance)) hits.Add(hit);
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        public static RaycastHit[] RaycastAll(Ray ray)
        {
            return RaycastAll(ray, Mathf.Infinity, DefaultRaycastLayers);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float distance)
        {
            return RaycastAll(ray, distance, DefaultRaycastLayers);
        }

        /// <summary>The colliders whose bounds come within radius of position.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in Candidates(layerMask))
            {
                if (c.bounds.SqrDistance(position) <= radius * radius) result.Add(c);
            }
            return result.ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return OverlapSphere(position, radius, AllLayers);
        }

        private static HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// The physics step's trigger messages: as in Unity, a pair of colliders of which one is a trigger and one
        /// has a Rigidbody gets OnTriggerEnter on both objects when their bounds begin to meet, OnTriggerExit when
        /// they stop (or one is gone).
        /// </summary>
        internal static void SendTriggerMessages()
        {
            List<Collider> all = Candidates(AllLayers);
            HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i];
                    Collider b = all[j];
                    if ((a.isTrigger || b.isTrigger) && (a.attachedRigidbody != null || b.attachedRigidbody != null)
                        && a.gameObject != b.gameObject && a.bounds.Intersects(b.bounds))
                    {
                        touching.Add(s_touching.Contains((b, a)) ? (b, a) : (a, b));
                    }
                }
            }
            // Only OnTriggerEnter and OnTriggerExit are sent; Unity also sends OnTriggerStay on
            // each physics step to pairs that keep touching.
            foreach ((Collider a, Collider b) in touching)
            {
                if (!s_touching.Contains((a, b)))
                {
                    a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
                    b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
                }
            }
            foreach ((Collider a, Collider b) in s_touching)
            {
                if (!touching.Contains((a, b)))
                {
                    if (a.gameObject != null) a.gameObject.SendMessage("OnTriggerExit", b, SendMessageOptions.DontRequireReceiver);
                    if (b.gameObject != null) b.gameObject.SendMessage("OnTriggerExit", a, SendMessageOptions.DontRequireReceiver);
                }
            }
            s_touching = touching;
        }

        internal static void Reset()
        {
            s_touching.Clear();
        }
    }
}
