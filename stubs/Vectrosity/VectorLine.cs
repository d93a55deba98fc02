// Stand-in for Vectrosity (line renderer): VectorLine, LineType and Joins. A line holds its points, segment colours, material and active flag on a game object with a MeshRenderer; nothing is drawn. The Bezier math is real.
using System;
using UnityEngine;

namespace Vectrosity
{
    /// <summary>Continuous: each point joins the next (points - 1 segments). Discrete: points pair up (points / 2 segments).</summary>
    public enum LineType
    {
        Continuous,
        Discrete
    }

    public enum Joins
    {
        Fill
    }

    public class VectorLine
    {
        public string name;

        /// <summary>The line's points in world space; callers may change them in place or replace the array.</summary>
        public Vector3[] points3;

        /// <summary>One colour per segment.</summary>
        public Color[] colors;

        public float lineWidth;

        public LineType lineType;

        public Joins joins;

        /// <summary>Index of the first point drawn.</summary>
        public int drawStart;

        /// <summary>Index of the last point drawn.</summary>
        public int drawEnd;

        /// <summary>The game object that carries the line's mesh renderer.</summary>
        public GameObject vectorObject;

        private bool m_active = true;

        public VectorLine(string name, Vector3[] points, Color[] colors, Material material, float width, LineType lineType = LineType.Discrete)
        {
            Setup(name, points, material, width, lineType);
            SetColors(colors);
        }

        public VectorLine(string name, Vector3[] points, Color color, Material material, float width, LineType lineType = LineType.Discrete)
        {
            Setup(name, points, material, width, lineType);
            SetColor(color);
        }

        public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType = LineType.Discrete)
        {
            Setup(name, points, material, width, lineType);
            SetColor(Color.white);
        }

        /// <summary>The material on the line's renderer (the renderer's own copy once its material was asked for).</summary>
        public Material material
        {
            get { return vectorObject.renderer.sharedMaterial; }
            set { vectorObject.renderer.sharedMaterial = value; }
        }

        /// <summary>Shows or hides the line (its renderer).</summary>
        public bool active
        {
            get { return m_active; }
            set
            {
                m_active = value;
                vectorObject.renderer.enabled = value;
            }
        }

        /// <summary>The number of segments that the points make for this line type.</summary>
        private int SegmentCount
        {
            get
            {
                int count = lineType == LineType.Continuous ? points3.Length - 1 : points3.Length / 2;
                return Math.Max(count, 0);
            }
        }

        /// <summary>Copies the colours in, one per segment; segments past the array keep theirs.</summary>
        public void SetColors(Color[] lineColors)
        {
            if (lineColors == null)
            {
                return;
            }
            Array.Copy(lineColors, colors, Math.Min(lineColors.Length, colors.Length));
        }

        /// <summary>Gives every segment this colour.</summary>
        public void SetColor(Color color)
        {
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = color;
            }
        }

        /// <summary>Changes the number of points (new ones at the origin) and draws them all.</summary>
        public void Resize(int newCount)
        {
            Array.Resize(ref points3, newCount);
            Array.Resize(ref colors, SegmentCount);
            drawStart = 0;
            drawEnd = Math.Max(newCount - 1, 0);
        }

        /// <summary>Replaces the points by these (the colours follow the new segment count).</summary>
        public void UpdateMesh(Vector3[] points)
        {
            int oldCount = points3.Length;
            points3 = points;
            Array.Resize(ref colors, SegmentCount);
            if (drawEnd == oldCount - 1)
            {
                drawEnd = Math.Max(points3.Length - 1, 0);
            }
        }

        /// <summary>Draws the line flat at a height. Nothing is drawn here.</summary>
        public void Draw3DFlat(float height)
        {
        }

        /// <summary>Draws the line flat with one height per point. Nothing is drawn here.</summary>
        public void Draw3DFlat(float[] heights)
        {
        }

        /// <summary>Destroys the line's game object and sets the reference to null.</summary>
        public static void Destroy(ref VectorLine line)
        {
            if (line == null)
            {
                return;
            }
            if (line.vectorObject != null)
            {
                UnityEngine.Object.Destroy(line.vectorObject);
            }
            line = null;
        }

        /// <summary>
        /// The point at t (0 = anchor1, 1 = anchor2) of the cubic Bezier curve that leaves anchor1 towards
        /// control1 and arrives at anchor2 from control2.
        /// </summary>
        public static Vector3 GetBezierPoint3D(ref Vector3 anchor1, ref Vector3 control1, ref Vector3 anchor2, ref Vector3 control2, float t)
        {
            float u = 1f - t;
            return (u * u * u) * anchor1
                + (3f * u * u * t) * control1
                + (3f * u * t * t) * control2
                + (t * t * t) * anchor2;
        }

        private void Setup(string lineName, Vector3[] points, Material lineMaterial, float width, LineType type)
        {
            name = lineName;
            points3 = points ?? new Vector3[0];
            lineType = type;
            lineWidth = width;
            colors = new Color[SegmentCount];
            drawStart = 0;
            drawEnd = Math.Max(points3.Length - 1, 0);
            vectorObject = new GameObject(lineName);
            vectorObject.AddComponent<MeshRenderer>();
            material = lineMaterial;
        }
    }
}
