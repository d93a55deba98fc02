/*
 * Drops a turret from 180 units above the first unit of squad (0, 0) while a shadow fades and
 * grows beneath it. Start places the turret, sets up the shadow tweens and checks nearby capture
 * points. Update moves it down each frame until it lands. On landing it spawns the impact effects,
 * queues a camera shake and damages the units of the squads under it.
 */
using UnityEngine;

/// <summary>
/// Turret dropped from above onto the first squad, with its projected shadow.
/// </summary>
public class TankTurret : MonoBehaviour
{
    /// <summary>
    /// The shadow offset.
    /// </summary>
    public Vector3 ShadowOffset;

    public int TankLevel;

    /// <summary>
    /// Whether the turret has landed.
    /// </summary>
    private bool m_onground;

    /// <summary>
    /// Height of the turret once landed.
    /// </summary>
    public float HeightGround = -3.7f;

    /// <summary>
    /// Average scale of the shadow.
    /// </summary>
    public float ShadowScale = 1f;

    private void Start()
    {
        Squad squad = SoldiersManager.Instance.GetSquad(0, 0);
        this.transform.position = squad.FirstUnit.Position + new Vector3(0, 180, 0);
        // The shadow is placed at the turret's x and z, just above the ground at y 0.05.
        GameObject gameObject = GameObjectExtension.Instantiate("Feedbacks/ShadowTurret", new Vector3(this.transform.position.x, 0.05f, this.transform.position.z), Quaternion.identity);
        gameObject.transform.localPosition = gameObject.transform.localPosition + this.ShadowOffset;
        // A zero-length tween sets alpha to 0 at once, so the next tween fades in from invisible
        // to 1 over 1.5 seconds.
        TweenAlpha.Begin(gameObject, 0f, 0f);
        TweenAlpha component = TweenAlpha.Begin(gameObject, 1.5f, 1f);
        // Rebuilds the easing curve so the fade is slow at first: 15% at the halfway point and 50%
        // at three quarters.
        component.animationCurve.RemoveKey(0);
        component.animationCurve.AddKey(0f, 0f);
        component.animationCurve.AddKey(0.5f, 0.15f);
        component.animationCurve.AddKey(0.75f, 0.5f);
        TweenScale.Begin(gameObject, 0f, Vector3.zero);
        TweenScale component2 = TweenScale.Begin(gameObject, 1f, this.ShadowScale * Vector3.one);
        component2.animationCurve.RemoveKey(0);
        component2.animationCurve.AddKey(0f, 0f);
        component2.animationCurve.AddKey(0.75f, 0.5f);
        this.transform.rotation = Quaternion.identity;

        CapturePoint[] capturesPoints = Object.FindObjectsOfType<CapturePoint>();
        // Each capture point within 15 units horizontally adds one to the quest, so two close
        // points give 2.
        foreach (CapturePoint capturePoint in capturesPoints)
        {
            Vector3 value = base.transform.position - capturePoint.transform.position;
            value.y = 0f;
            if (value.magnitude < 15f)
            {
                DailyQuestSingleton.Instance.PushDailyQuest("M2012", 1);
            }
        }
    }
    private void Update()
    {
        if (!this.m_onground)
        {
            // Falls at 150 units per second, so a drop from 180 above a ground-level unit takes
            // about 1.2 seconds before passing -2.
            if (base.transform.position.y > -2f)
            {
                this.transform.position -= Vector3.up * Time.deltaTime * 150f;
                return;
            }
            this.transform.position = new Vector3(this.transform.position.x, this.HeightGround, this.transform.position.z);
            // Setting the flag before the landing work makes the landing, the shake and DoDamage
            // happen only once.
            this.m_onground = true;
            GameObjectExtension.Instantiate("Feedbacks/TurretHitGround", new Vector3(this.transform.position.x, 0f, this.transform.position.z), Quaternion.identity);
            // The camera shake runs as a behavior tree handed to AIManager rather than being
            // driven here.
            BehaviorTree behaviorTree = new BehaviorTree(null, 0.016f);
            CameraShake child = new CameraShake(0.3f, 2f);
            behaviorTree.AddChild(child);
            AIManager.Instance.AddBehaviorTree(behaviorTree);
            GameObjectExtension.Instantiate("AvoidCylinder", new Vector3(base.transform.position.x, 0f, this.transform.position.z), Quaternion.identity);
            this.DoDamage();
        }
    }
    private void DoDamage()
    {
        System.Collections.Generic.List<Squad> squads = SoldiersManager.Instance.GetSquads(0);
        int killed = 0;
        int units = 0;
        foreach (Squad item in squads)
        {
            foreach (Unit current in item.Units)
            {
                units++;
                if (this.IsUnderTurret(current.Position))
                {
                    current.Hit(1000);
                    if (current.IsDead)
                    {
                        killed++;
                    }
                }
            }
        }

        ClassicGameplay.Instance.SoldiersLostByTank += killed;

        // The achievement is set when every counted unit died, which also holds when there are no
        // units at all (0 equals 0).
        if (units == killed)
        {
            SuccesManager.Instance.SetVarData("AA020", 1, false);
        }
    }
    private bool IsUnderTurret(Vector3 position)
    {
        Vector3 offset = new Vector3(position.x - base.transform.position.x, 0f, position.z - base.transform.position.z);
        // A squared distance under 9 means within 3 units on the ground plane, whatever the unit's
        // height.
        return offset.sqrMagnitude < 9f;
    }
}
