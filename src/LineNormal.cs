using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A line on the ground: the line the player draws for a squad, or the slots of a formation laid
/// along it. Each point has a normal, the horizontal perpendicular of its segment (to the right of
/// the line's direction); a point added with a zero normal gets its segment's one.
/// </summary>
public class LineNormal
{
	public class LinePointNormal
	{
		public Vector3 Position;
		public Vector3 Normal;
	}

	/// <summary>
	/// Gaps below this add up to a rounding error, not to another slot.
	/// </summary>
	private const float Epsilon = 0.001f;

	private readonly List<LinePointNormal> m_points = new List<LinePointNormal>();
	private float m_length;

	public LineNormal()
	{
	}

	public LineNormal(Vector3 startPosition)
	{
		AddPoint(new LinePointNormal() { Position = startPosition });
	}

	public int PointCount
	{
		get { return m_points.Count; }
	}

	/// <summary>
	/// Sum of the segments' lengths.
	/// </summary>
	public float Length
	{
		get { return m_length; }
	}

	public void AddPoint(LinePointNormal point)
	{
		if (m_points.Count > 0)
		{
			LinePointNormal previous = m_points[m_points.Count - 1];
			m_length += Vector3.Distance(previous.Position, point.Position);

			Vector3 normal = SegmentNormal(previous.Position, point.Position);
			if (point.Normal == Vector3.zero)
			{
				point.Normal = normal;
			}
			if (previous.Normal == Vector3.zero)
			{
				previous.Normal = normal;
			}
		}
		m_points.Add(point);
	}

	public LinePointNormal GetPoint(int index)
	{
		return m_points[index];
	}

	public Vector3 GetPosition(int index)
	{
		return m_points[index].Position;
	}

	/// <summary>
	/// Replaces the points with points spaced evenly along line, every interval from its start to its
	/// end (both included): a line of length 10 with an interval of 2.5 gives 5 points.
	/// </summary>
	public void Initialize(LineNormal line, float interval)
	{
		List<LinePointNormal> source = new List<LinePointNormal>(line.m_points);
		int count = 1;
		if (interval > 0f)
		{
			count = Mathf.FloorToInt(line.m_length / interval + Epsilon) + 1;
		}

		Clear();
		if (source.Count == 0)
		{
			return;
		}
		for (int i = 0; i < count; ++i)
		{
			AddPoint(Sample(source, i * interval));
		}
	}

	/// <summary>
	/// Replaces the points with points every spacing along line, the first one startDistance from the
	/// line's start (a negative distance lies before the start, on the first segment's extension) and
	/// the last one at most at the line's end.
	/// </summary>
	public void Initialize(LineNormal line, float startDistance, float spacing)
	{
		List<LinePointNormal> source = new List<LinePointNormal>(line.m_points);
		int count = 1;
		if (spacing > 0f)
		{
			count = Mathf.Max(1, Mathf.FloorToInt((line.m_length - startDistance) / spacing + Epsilon) + 1);
		}

		Clear();
		if (source.Count == 0)
		{
			return;
		}
		for (int i = 0; i < count; ++i)
		{
			AddPoint(Sample(source, startDistance + i * spacing));
		}
	}

	private void Clear()
	{
		m_points.Clear();
		m_length = 0f;
	}

	/// <summary>
	/// The point distance along the polyline: before its start on the first segment's extension,
	/// past its end at the last point.
	/// </summary>
	private static LinePointNormal Sample(List<LinePointNormal> points, float distance)
	{
		LinePointNormal result = new LinePointNormal();
		if (points.Count == 1)
		{
			result.Position = points[0].Position;
			result.Normal = points[0].Normal;
			return result;
		}

		if (distance <= 0f)
		{
			Vector3 start = points[0].Position;
			result.Position = start + (points[1].Position - start).normalized * distance;
			result.Normal = SegmentNormal(start, points[1].Position);
			return result;
		}

		float remaining = distance;
		for (int i = 1; i < points.Count; ++i)
		{
			Vector3 from = points[i - 1].Position;
			Vector3 to = points[i].Position;
			float segmentLength = Vector3.Distance(from, to);
			if (remaining <= segmentLength && segmentLength > 0f)
			{
				result.Position = Vector3.Lerp(from, to, remaining / segmentLength);
				result.Normal = SegmentNormal(from, to);
				return result;
			}
			remaining -= segmentLength;
		}

		LinePointNormal last = points[points.Count - 1];
		result.Position = last.Position;
		result.Normal = SegmentNormal(points[points.Count - 2].Position, last.Position);
		return result;
	}

	/// <summary>
	/// The horizontal unit vector to the right of from-to, or zero for a vertical or empty segment.
	/// </summary>
	private static Vector3 SegmentNormal(Vector3 from, Vector3 to)
	{
		Vector3 direction = to - from;
		direction.y = 0f;
		if (direction.sqrMagnitude < Epsilon * Epsilon)
		{
			return Vector3.zero;
		}
		direction.Normalize();
		return new Vector3(direction.z, 0f, -direction.x);
	}
}
