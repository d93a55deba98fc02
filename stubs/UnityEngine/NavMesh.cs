// Stand-in for UnityEngine (engine): NavMesh, with no baked mesh: every path is the straight line from start to end.
namespace UnityEngine
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1,
        PathInvalid = 2
    }

    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

        public void ClearCorners()
        {
            corners = new Vector3[0];
        }
    }

    public sealed class NavMesh
    {
        /// <summary>Unity's built-in navigation layers, in their fixed order.</summary>
        private static readonly string[] s_layerNames = { "Default", "Not Walkable", "Jump" };

        /// <summary>Always found: the path's corners are the start and the end, status PathComplete.</summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int passableMask, NavMeshPath path)
        {
            path.corners = new Vector3[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }

        /// <summary>The layer's index, or -1 for an unknown name.</summary>
        public static int GetNavMeshLayerFromName(string layerName)
        {
            return System.Array.IndexOf(s_layerNames, layerName);
        }
    }
}
