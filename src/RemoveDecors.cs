/*
 * Behavior-tree node that switches the scene into a boss fight in one run: it raises the global
 * boss-fight flag, stops the weather, hides "Deco", spawns the "PlaneBoss" prefab at "BossZone",
 * shows that zone's crates root and hides the two collider objects when present. Two coroutines
 * fade a material's alpha and squash an object's y scale over Time seconds. Copies carry the
 * destination GUID, Time and Heigthest.
 */
using System.Collections;
using System.ComponentModel;
using UnityEngine;

[System.Serializable]
[CategorizeClass("Micro/Gameplay")]
public class RemoveDecors : BehaviorNode, IOutableBehavior
{
    private string m_nodeDestinationGuid;

    [Browsable(false)]
    public string NodeDestinationGuid
    {
        get
        {
            return m_nodeDestinationGuid;
        }
        set
        {
            m_nodeDestinationGuid = value;
        }
    }

    /// <summary>
    /// Length in seconds of both curve coroutines; this field hides UnityEngine.Time inside the
    /// class, which is why they read deltaTime through the full name.
    /// </summary>
    public float Time;
    public float Heigthest;

    private float m_durabilityTimer;
    private Material m_materials;

    public RemoveDecors()
    {
    }

    protected override NodeState UpdateInternal()
    {
        BossGeneric.IsBossFighting = true;

        ScoringLevel.StopWeather();

        // GameObject.Find only returns active objects, and Deco and BossZone are dereferenced
        // directly, so both must be active when this runs; only the two collider lookups below
        // tolerate absence.
        GameObject decos = GameObject.Find("Deco");
        decos.SetActive(false);

        GameObject bossPlane = Resources.Load("PlaneBoss") as GameObject;
        // The plane is created at Deco's position and then moved onto BossZone's, so its final
        // spot is the zone's.
        GameObject planeHelico = Object.Instantiate(bossPlane, decos.transform.position, Quaternion.identity) as GameObject;
        GameObject bossZone = GameObject.Find("BossZone");
        planeHelico.transform.position = bossZone.transform.position;
        BossZone boss = bossZone.GetComponent<BossZone>();
        boss.CratesRoot.SetActive(true);
        GameObject collider = GameObject.Find("Collides");
        if (collider != null)
        {
            collider.SetActive(false);
        }
        GameObject cameraCollider = GameObject.Find("Camera Colliders");

        if (cameraCollider != null)
        {
            cameraCollider.SetActive(false);
        }

        return NodeState.Success;
    }

    private IEnumerator AlphaDecors()
    {
        float currentTime = 0.0f;
        AnimationCurve curve = new AnimationCurve();

        curve.AddKey(0f, 1f);
        curve.AddKey(0.3f, 1f);
        curve.AddKey(1f, 0);
        curve.SmoothTangents(0, 0);
        curve.SmoothTangents(1, 0);
        curve.SmoothTangents(2, 0);
        // With currentTime starting at 0, the loop runs only when Time is above 0, which also
        // keeps the division below off zero.
        while (currentTime < Time)
        {
            currentTime += UnityEngine.Time.deltaTime;
            float evaluate = currentTime / Time;
            float a = curve.Evaluate(evaluate);
            m_materials.color = new Color(m_materials.color[0], m_materials.color[1], m_materials.color[2], a);


            yield return null;

        }
    }

    private IEnumerator ScaleDecors(GameObject go)
    {
        float currentTime = 0.0f;
        AnimationCurve curve = new AnimationCurve();
        // Y scale is keyed 1 at the start, Heigthest at 30% of Time and -0.2 at the end; x and z
        // stay 1. With Time at 0 or less the object is hidden at once.
        curve.AddKey(0f,1f);
        curve.AddKey(0.3f, Heigthest);
        curve.AddKey(1f, -0.2f);
        curve.SmoothTangents(0, 0);
        curve.SmoothTangents(1, 0);
        curve.SmoothTangents(2, 0);
        while (currentTime < Time)
        {
            currentTime += UnityEngine.Time.deltaTime;
            float evaluate = currentTime / Time;
            float a = curve.Evaluate(evaluate);
            go.transform.localScale = new Vector3(1, a, 1);

            yield return null;
        }
        go.SetActive(false);
    }

    protected override BehaviorNode CopyInternal()
    {
        RemoveDecors test = new RemoveDecors() { NodeDestinationGuid = this.NodeDestinationGuid };

        RemoveDecors removeDecors = test;
        removeDecors.Heigthest = Heigthest;
        removeDecors.Time = Time;

        return removeDecors;
    }
}
