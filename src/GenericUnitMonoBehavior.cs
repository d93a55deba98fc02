/*
 * Holds the inspector settings for one GenericUnit: CreateUnit builds the unit and its prefab
 * child, and Start then calls FinalizeInitialization, which reads these fields, so CreateUnit must
 * have run before Start.
 */
using UnityEngine;

public class GenericUnitMonoBehavior : UnitMonoBehaviour
{
    public string SoundDeceleratingName;

    public GameObject PrefabUnit;

    public float Spacing;
    public float Radius;
    public float Cylinder;

    public bool EnableAccelerating = true;
    public float SpeedSlow = 5f;
    public float Speed = 30f;

    public float Scale = 1f;
    public bool ArmoredUnit = true;
    public MercenaryType TargetOfMercenary;

    public string AIName;

    public string DeadAnimationName;
    public string InitializationAnimationName;
    public bool PlayInitializationAnimationName = true;
    public string InitializationChildName;

    public string[] ReferencableObjects;
    public string[] ReferencableRenderers;

    public string[] AllLoppingSounds;

    private GenericUnit m_unit;

    protected override Unit CreateUnit()
    {
        m_unit = new GenericUnit();

        var unitGameObject = Instantiate( PrefabUnit ) as GameObject;

        unitGameObject.transform.parent = transform;
        unitGameObject.transform.localRotation = Quaternion.identity;
        unitGameObject.transform.position = transform.position;
        // The parent is this object, so Scale resizes it along with the new child.
        unitGameObject.transform.parent.localScale = Vector3.one * Scale;

        // This component's own GameObject is passed, not the prefab instance, so
        // FinalizeInitialization finds this component on it.
        m_unit.SetGameObject( gameObject );
        m_unit.TargetOfMercenary = TargetOfMercenary;

        return m_unit;
    }

    void Start()
    {
        m_unit.FinalizeInitialization();
    }
}
