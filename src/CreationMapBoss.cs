/*
 * Places the boss icon on the creation map and shows smoke when the boss is destroyed. Update
 * polls GameTools.Player every frame and does nothing until it exists. On the first frame with a
 * player, the map's first area ID picks which root the boss slot is parented under. If the boss is
 * already destroyed, it sets up smoke puffs and a pulsing sprite. Afterwards it watches for a
 * change from Destroyed back to Active to undo those effects. It also keeps the slot visible only
 * for Active or Destroyed states.
 */
using UnityEngine;

public class CreationMapBoss : MonoBehaviour
{
    public GameObject BossSprite;
    public GameObject BossSlot;

    public GameObject Root1;
    public GameObject Root2;
    public GameObject Root3;
    public GameObject Root4;
    public GameObject Smoke1;
    public GameObject Smoke2;
    public GameObject Smoke3;

    public NetworkPlayer.BossState m_bossStatus;

    bool m_initialised;

    private void Update()
    {
        if ( GameTools.Player == null )
        {
            return;
        }

        if (!m_initialised)
        {
            // Set before the empty-map check, so a map with no areas is never re-examined; later
            // frames skip straight to the state checks.
            m_initialised = true;

            MapDescription map = new MapDescription(GameTools.Player.LevelDescription);
            
            if (map.AreasDescription.Count == 0)
            {
                return;
            }
            
            if (map.AreasDescription[0].ID == 4)
            {
                BossSlot.transform.parent = Root2.transform;
                
            }
            // Area IDs 9 and 6 use Root3. For any ID not tested here, the slot keeps its current
            // parent.
            if (map.AreasDescription[0].ID == 9 || map.AreasDescription[0].ID == 6)
            {
                BossSlot.transform.parent = Root3.transform;
                
            }
            if (map.AreasDescription[0].ID == 4)
            {
                BossSlot.transform.parent = Root4.transform;
                
            }

            // Re-centres the slot on its new parent's origin.
            BossSlot.transform.localPosition = Vector3.zero;

            if (GameTools.Player.BossStatus == NetworkPlayer.BossState.Destroyed)
            {
                int depth = BossSprite.GetComponent<UISprite>().depth;
                Smoke1.SetActive(true);
                Smoke2.SetActive(true);
                Smoke3.SetActive(true);
                // Smoke1 and Smoke2 share one random tween phase. Smoke3's tweens are left at
                // their own phase.
                float tweenFactor = Random.Range(0f, 1f);

                Smoke1.GetComponent<TweenAlpha>().tweenFactor = tweenFactor;
                Smoke1.GetComponent<TweenPosition>().tweenFactor = tweenFactor;
                Smoke2.GetComponent<TweenAlpha>().tweenFactor = tweenFactor;
                Smoke2.GetComponent<TweenPosition>().tweenFactor = tweenFactor;

                tweenFactor = Random.Range(1.3f, 1.7f);
                Smoke1.transform.localScale = Vector3.one * tweenFactor;
                Smoke2.transform.localScale = Vector3.one * tweenFactor;
                Smoke3.transform.localScale = Vector3.one * tweenFactor;
                // Depths one to three below the boss sprite draw the puffs behind it, in a fixed
                // back-to-front order.
                Smoke1.GetComponent<UISprite>().depth = depth - 1;
                Smoke2.GetComponent<UISprite>().depth = depth - 2;
                Smoke3.GetComponent<UISprite>().depth = depth - 3;

                TweenScale ts =TweenScale.Begin(BossSprite, 0.2f, BossSprite.transform.localScale * 0.8f);

                ts.style = UITweener.Style.PingPong;
            }

            // Only reached when the map had areas. It records the starting state for the
            // transition check below.
            m_bossStatus = GameTools.Player.BossStatus;
        }

        // A boss that becomes Active again after being Destroyed loses its smoke, pulse and tint,
        // and its sprite returns to white.
        if (m_bossStatus == NetworkPlayer.BossState.Destroyed && GameTools.Player.BossStatus == NetworkPlayer.BossState.Active)
        {
            m_bossStatus = GameTools.Player.BossStatus;
            Smoke1.SetActive(false);
            Smoke2.SetActive(false);
            Smoke3.SetActive(false);

            BossSprite.GetComponent<TweenScale>().enabled = false;
            BossSprite.GetComponent<TweenColor>().enabled = false;
            BossSprite.GetComponent<UISprite>().color = Color.white;
        }

        BossSlot.SetActive(GameTools.Player.BossStatus == NetworkPlayer.BossState.Active || GameTools.Player.BossStatus == NetworkPlayer.BossState.Destroyed);
    }
}
