/*
 * Draws the cannon's warning feedback: a marker object placed by InitializePosition, and flat
 * vector lines drawn by Initialize from the cannon to a point short of that marker. The line has
 * three parts: a short segment at each end that fades in alpha, and a dashed middle with a faint
 * underlay. Lines are created on the first draw and afterwards only have their mesh updated, so
 * repeated calls while the marker moves reuse them. A helper GameObject carrying CanonCoroutine is
 * created with each instance and destroyed, with the lines, in InternalKill.
 */
using UnityEngine;
using Vectrosity;

using Debug = UnityEngine.Debug;

public class CanonFeedback {
    public const float s_startAnim = 31;         // premier
    public const float s_endAnim = 128.2f;      // derniere
    public const float s_bulletApproaching = 111f; // pause
    public const float s_bulletExploded = 150f;

    public int ShootParameter;
    public Vector3 Position;

    public CanonFeedback() {
        m_canonCoroutine = new GameObject();
        m_warningLine = null;
        m_warningLineP = null;
        m_warningLineE = null;
        m_warningDashLine = null;
        m_canonCoroutine.AddComponent(typeof(CanonCoroutine));
    }

    public GameObject WarningObject {
        get {
            return m_warningObject;
        }
    }

    public GameObject WarningCoroutine {
        get {
            return m_canonCoroutine;
        }
    }

    public void Initialize(Vector3 from, Vector3 to) {
        DrawLineFeedback(from, to);
    }

    /// <summary>
    /// Spawns the TargetTank marker at the given point and starts its Appear sprite animation.
    /// WarningObject is null until this runs.
    /// </summary>
    public void InitializePosition(Vector3 position) {
        m_warningObject = GameObjectExtension.Instantiate("TargetTank", position, Quaternion.identity);
        m_warningObject.GetComponentInChildren<SpriteAnimable>().DefaultAnimation = "Appear";
        m_warningObject.GetComponentInChildren<SpriteAnimable>().enabled = true;
    }

    /// <summary>
    /// Setting speed to zero freezes the Timer clip at the given time.
    /// </summary>
    private void PauseWarningObject(float time) {
        WarningObject.animation["Timer"].time = time;
        WarningObject.animation["Timer"].speed = 0;
    }

    public Material LineVectorMaterial;

    private VectorLine m_warningLine = null;
    private VectorLine m_warningLineTransparent;
    private VectorLine m_warningLineP;

    private VectorLine m_warningLineE;
    private GameObject m_warningObject;

    private VectorLine m_warningDashLine;

    /// <summary>
    /// Covers the last 7.5% of the line, from 0.925 to 1 of the way. Stepping i down by 0.04 while
    /// it stays above 0.15 fills about 22 segment pairs of the 50-point array. Each pair gets alpha
    /// i, so the segment is opaque at the far end and fades back toward the cannon.
    /// </summary>
    private void DrawLineFromWarning(Vector3 from, Vector3 to) {
        Vector3[] poss = new Vector3[2];
        poss[0] = Vector3.Lerp(from, to, 0.925f);
        poss[1] = Vector3.Lerp(from, to, 1f);

        int count = 0;
        int countTwo = 0;

        int numberPointsDecreasing = 50;

        Vector3[] points = new Vector3[numberPointsDecreasing];
        Color[] colors = new Color[numberPointsDecreasing / 2];

        for(float i = 1; i > 0.15f; i -= 0.04f) {
            points[count++] = Vector3.Lerp(poss[0], poss[1], i);
            points[count++] = Vector3.Lerp(poss[0], poss[1], i - 0.04f);

            colors[countTwo++] = new Color(CanonFeedback.s_bulletExploded, CanonFeedback.s_bulletExploded, CanonFeedback.s_bulletExploded, i);
        }
        
        if (m_warningLineE == null) {
            m_warningLineE = new VectorLine("LineVector", points, colors, this.LineVectorMaterial, 0.5f);
        } else {
            m_warningLineE.UpdateMesh(points);
        }
        m_warningLineE.Draw3DFlat(to.y);
    }

    /// <summary>
    /// Mirrors DrawLineFromWarning for the first 7.5% of the line. Here i steps down by 0.05, and
    /// alpha i is highest at the cannon and fades outward.
    /// </summary>
    private void DrawLineFromCanon(Vector3 from, Vector3 to) {
        Vector3[] poss = new Vector3[2];
        poss[0] = from;
        poss[1] = Vector3.Lerp(from, to, 0.075f);

        int count = 0;
        int countTwo = 0;

        int numberPointsDecreasing = 50;

        Vector3[] points = new Vector3[numberPointsDecreasing];
        Color[] colors = new Color[numberPointsDecreasing / 2];

        for(float i = 1; i > 0.15f; i -= 0.05f) {
            points[count++] = Vector3.Lerp(poss[1], poss[0], i);
            points[count++] = Vector3.Lerp(poss[1], poss[0], i - 0.05f);

            colors[countTwo++] = new Color(CanonFeedback.s_bulletExploded, CanonFeedback.s_bulletExploded, CanonFeedback.s_bulletExploded, i);
        }

        if (m_warningLineP == null) {
            m_warningLineP = new VectorLine("LineVector", points, colors, this.LineVectorMaterial, 0.5f);
        } else {
            m_warningLineP.UpdateMesh(points);
        }
        m_warningLineP.Draw3DFlat(to.y);
    }

    /// <summary>
    /// Covers the whole line in steps of 0.02, skipping the first step because i must be above
    /// zero. Each step adds a dash from i+0.01 to i+0.02 to the main line, and the gap from i to
    /// i+0.01 to the transparent line at alpha 0.1.
    /// </summary>
    private void DrawLine(Vector3 from, Vector3 to) {
        int numberPointsDecreasing = 200;

        Vector3[] pointss = new Vector3[numberPointsDecreasing];
        Vector3[] tmpPoints = new Vector3[numberPointsDecreasing];

        int count = 0;
        int countThree = 0;

        Color from_color = new Color(CanonFeedback.s_bulletExploded, CanonFeedback.s_bulletExploded, CanonFeedback.s_bulletExploded, 1f);
        Color to_color = new Color(CanonFeedback.s_bulletExploded, CanonFeedback.s_bulletExploded, CanonFeedback.s_bulletExploded, 0.1f);

        Color[] colors = new Color[numberPointsDecreasing / 2];
        int countTwo = 0;

        float dist = CalculateDistanceBetweenTwoPoints(to, from);
        float halfDist = dist / 2;
        float questDist = dist / 4;
        float tmpDist = 0f;

        for(float i = 0.0f; i < 1; i += 0.02f) {
            if(i < 1f && i > 0f) {
                // Dash alpha is 0.3 in the middle half and rises toward 1.3 at both ends over the
                // outer quarters. On a 40-unit line, a dash 5 units from the start gets 1 - 5/10 +
                // 0.3 = 0.8.
                float alpha = 0.3f;
                if(CalculateDistanceBetweenTwoPoints(from, Vector3.Lerp(from, to, i + 0.01f)) > questDist + halfDist) {
                    tmpDist = CalculateDistanceBetweenTwoPoints(from, Vector3.Lerp(to, from, i + 0.01f));
                    alpha = 1f - (tmpDist / questDist - 0.3f);
                } else if(CalculateDistanceBetweenTwoPoints(from, Vector3.Lerp(from, to, i + 0.01f)) < questDist) {
                    tmpDist = CalculateDistanceBetweenTwoPoints(from, Vector3.Lerp(from, to, i + 0.01f));
                    alpha = 1f - tmpDist / questDist + 0.3f;
                }

                pointss[count++] = Vector3.Lerp(from, to, i + 0.01f);
                pointss[count++] = Vector3.Lerp(from, to, i + 0.02f);

                colors[countTwo++] = new Color(CanonFeedback.s_bulletExploded, CanonFeedback.s_bulletExploded, CanonFeedback.s_bulletExploded, alpha);

                tmpPoints[countThree++] = Vector3.Lerp(from, to, i);
                tmpPoints[countThree++] = Vector3.Lerp(from, to, i + 0.01f);
            }
        }

        // Each line is created once; later draws only replace its points. Every draw lays the line
        // flat at the height of the end point.
        if (m_warningLine == null) {
            m_warningLine = new VectorLine("DashedWhiteLine", pointss, colors, this.LineVectorMaterial, 0.5f, LineType.Discrete);
        } else {
            m_warningLine.UpdateMesh(pointss);
        }
        m_warningLine.Draw3DFlat(to.y);

        if (m_warningLineTransparent == null) {
            m_warningLineTransparent = new VectorLine("WhiteTransparentDashedLine", tmpPoints, to_color, this.LineVectorMaterial, 0.5f, LineType.Discrete);
        } else {
            m_warningLineTransparent.UpdateMesh(tmpPoints);
        }
        m_warningLineTransparent.Draw3DFlat(to.y);
    }

    /// <summary>
    /// Uses x, y and z.
    /// </summary>
    private float CalculateDistanceBetweenTwoPoints(Vector3 p1, Vector3 p2) {
        return Vector3.Distance(p1, p2);
    }

    private GameObject m_canonCoroutine;

    /// <summary>
    /// Draws the cannon end, then the warning end, then the dashed middle.
    /// </summary>
    private void DrawLineFeedback(Vector3 from, Vector3 to) {
        DrawLineFromCanon(from, to);
        DrawLineFromWarning(from, to);
        DrawLine(from, to);
    }

    /// <summary>
    /// Destroys the four drawn lines and plays the marker's Disappear animation. DestroyDelay then
    /// removes the marker after 2 seconds, and the coroutine helper object is destroyed.
    /// </summary>
    public void InternalKill() {
        Vectrosity.VectorLine.Destroy(ref m_warningLine);
        Vectrosity.VectorLine.Destroy(ref m_warningLineTransparent);
        Vectrosity.VectorLine.Destroy(ref m_warningLineE);
        Vectrosity.VectorLine.Destroy(ref m_warningLineP);
        WarningObject.GetComponentInChildren<SpriteAnimable>().PlayAnimation("Disappear");
        WarningObject.AddComponent<DestroyDelay>();
        WarningObject.GetComponent<DestroyDelay>().TimeToLive_s = 2;
        GameObject.Destroy(m_canonCoroutine);
    }
}
