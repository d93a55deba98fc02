/*
 * Draws a flat debug circle of radius FirstLineDistance around the object with Vectrosity, rebuilt
 * every frame to follow its position.
 */
using UnityEngine;

public class DrawDistanceMonoBehavior : MonoBehaviour
{
	public Material Mat;
	public Color Color = Color.red;

	public float FirstLineDistance;

	private Vectrosity.VectorLine m_line;

	void Start()
	{
		Vector3[] points = new Vector3[37];
		
		for(int i= 0; i < 37; i ++)
		{
			points[0] = transform.position;
		}
		
		m_line = new Vectrosity.VectorLine("Debug Distance", points, Color, Mat, 0.5f, Vectrosity.LineType.Continuous);
	}
	
	void Update()
	{
		Vector3[] points = new Vector3[37];

		points[0] = transform.position + FirstLineDistance * Vector3.forward;

		// Each point rotates the previous one 10 degrees about the Y axis around the object, so 36
		// steps close the full circle.
		for(int i= 1; i < 37; i ++)
		{
			points[i] = Quaternion.Euler(0, 10f, 0) *(points[i-1] - transform.position) + transform.position;
		}
		
		m_line.points3 = points;
		m_line.Draw3DFlat(0.3f);
	}
}
