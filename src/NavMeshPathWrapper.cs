using UnityEngine;

namespace Assets.Code.Gameplay.AI
{
	/// <summary>
	/// The path a unit walks: either the NavMeshPath that NavMesh.CalculatePath fills (through
	/// NavPath), or a path given as corners with a status (the straight line used during a boss
	/// fight). ClearCorners empties it before the next calculation.
	/// </summary>
	public class NavMeshPathWrapper
	{
		private readonly NavMeshPath m_navPath = new NavMeshPath();
		private Vector3[] m_corners;
		private NavMeshPathStatus m_status;

		public NavMeshPathWrapper()
		{
		}

		public NavMeshPathWrapper(Vector3[] corners, NavMeshPathStatus status)
		{
			m_corners = corners;
			m_status = status;
		}

		/// <summary>
		/// The engine path to hand to NavMesh.CalculatePath.
		/// </summary>
		public NavMeshPath NavPath
		{
			get
			{
				// What the engine writes in it replaces the given corners.
				m_corners = null;
				return m_navPath;
			}
		}

		public Vector3[] corners
		{
			get { return m_corners != null ? m_corners : m_navPath.corners; }
		}

		public NavMeshPathStatus status
		{
			get { return m_corners != null ? m_status : m_navPath.status; }
		}

		public void ClearCorners()
		{
			m_corners = null;
			m_navPath.ClearCorners();
		}
	}
}
