/*
 * Plays a timed sequence in which a shot leaves its MercenaryUFOZ owner, travels to a geyser and
 * stops it. The Start coroutine drives each step. LateUpdate keeps the object on the owner until
 * m_attached clears, and DestroyMine ends the sequence.
 */
using UnityEngine;
using System.Collections;

public class BulletAntiGeyser : MonoBehaviour
{
	public MercenaryUFOZ Owner;
    public GameObject TargetGeyser;

    public GameObject Visual;
    public GameObject VisualTop;

    public Vector3 Offset = new Vector3(0.0f, 0.2f, 0.3f);
    public Vector3 OffsetDestinationOut = new Vector3(0.0f, 0.2f, 0.3f);
    public Vector3 OffsetDestinationGround = new Vector3(0.33f, 0.75f, 0.1f);

    private bool m_attached = true;

    IEnumerator Start()
    {
        exSprite sprite = Visual.GetComponent<exSprite>();
        int spriteOutIndex = sprite.atlas.GetIndexByName("Shoot_0009_0002");

        Visual.transform.localPosition = Offset;
        VisualTop.transform.localPosition = Offset;
        TweenPosition.Begin(Visual.gameObject, 0.1f, OffsetDestinationOut);

        yield return new WaitForSeconds(0.2f);

        Owner.Animations.Add(new UnitAnimationExpulse("PrepareShoot", 0.2f, 0.6f, 10.0f, 0f, 1.0f));

        yield return new WaitForSeconds(0.05f);


        m_attached = false;
        // The root moves by Ground minus Out because Visual already sits at OffsetDestinationOut,
        // so the visual lands at the geyser plus OffsetDestinationGround. The 0.15 s tween ends
        // together with the next two waits (0.025 + 0.125 s).
        TweenGlobalPosition.Begin(gameObject, 0.15f, TargetGeyser.transform.position + (OffsetDestinationGround - OffsetDestinationOut));

        yield return new WaitForSeconds(0.025f);

        Visual.SetActive(false);
        VisualTop.SetActive(true);

        yield return new WaitForSeconds(0.125f);

        Visual.SetActive(true);
        VisualTop.SetActive(false);
        sprite.SetSprite(sprite.atlas, spriteOutIndex);

        DestroyMine(TargetGeyser);
    }

    void DestroyMine(GameObject bombToDestroy)
    {
        // A geyser whose ScriptBehavior is already disabled is left alone, with no quest push,
        // animation or sound.
        if (!bombToDestroy.GetComponent<ScriptBehavior>().enabled)
            return;

        
        DailyQuestSingleton.Instance.PushDailyQuest("M3024");

        bombToDestroy.GetComponentInChildren<exSpriteAnimation>().Play("GeyserAnimIdle");
        bombToDestroy.GetComponent<ScriptBehavior>().Stop();
        AudioController.Play("Fight_Merc_AntiGeysers_Target");
    }

    private void LateUpdate()
    {
        // LateUpdate runs after Update, so while attached this placement overrides any other
        // movement that frame.
        if (m_attached == true)
        {
            transform.position = Owner.Position + Owner.DrawingOffset + new Vector3(0, 0.2f, 0);

        }
    }
}
