using UnityEngine;

/// <summary>
/// Runs in the editor so handles can be dragged to reshape the mesh outside play mode.
/// </summary>
[ExecuteInEditMode] 
public class VertHandler : MonoBehaviour
{
	Mesh mesh;
	Vector3[] verts;
	Vector3 vertPos;
	GameObject[] handles;
	
	/// <summary>
	/// Removes leftover handles first so each vertex gets exactly one handle.
	/// </summary>
	void OnEnable ()
	{
		ClearAll();
		mesh = GetComponent<MeshFilter>().mesh;
		verts = mesh.vertices;
		handles = new GameObject[verts.Length];
		int n = 0;

		// One handle GameObject is created on each vertex
		foreach(Vector3 v in verts)
		{
			vertPos = transform.TransformPoint(v);
			GameObject handle = new GameObject("handle");
			handle.transform.position = vertPos;
			handle.transform.parent = transform;
			handle.tag = "handle";
			handles[n++] = handle;
			
			print (vertPos);
		}
	}

	void OnDisable()
	{
		ClearAll();
	}
	
	/// <summary>
	/// Handles are matched to vertices by index, using the handles this object created in
	/// OnEnable, one per vertex in vertex order.
	/// </summary>
	void Update ()
	{
		// handles were stored per vertex in OnEnable

		// adjust mesh verticies to handles
		for(int i = 0; i < verts.Length; i++)
			verts[i] = handles[i].transform.localPosition;

		//Mesh verts follow changes made on the handles
		mesh.vertices = verts;
		mesh.RecalculateBounds();
		mesh.RecalculateNormals();
	}

	/// <summary>
	/// Finds every "handle" object in the scene, not only this object's children.
	/// </summary>
	void ClearAll()
	{
		GameObject[] handles;
		handles = GameObject.FindGameObjectsWithTag("handle");
		foreach(GameObject item in handles)
		{
			DestroyImmediate(item);
		}
	}
}
