/*
 * Shows a popup for each achievement that SuccesManager reports. The first instance becomes the
 * static singleton, keeps its Root across scene loads and registers OnSuccesReceived as the
 * manager's listener. Each report tints the border with the player colour and runs a timed
 * sequence: music drops to 0.4, the jingle plays, the popup shows after 0.34 s, music is restored
 * 1.16 s later, and the popup hides 0.84 s after that.
 */
using UnityEngine;
using System.Collections;

public class SuccesPanelEventListener : MonoBehaviour
{
    public static SuccesPanelEventListener instance;
    public GameObject Root;
    public UILabel SuccesTitle;
    public UILabel SuccesDesc;
    public UISprite BorderToTint;
    // Use this for initialization
    void Start()
    {
        // Any later copy destroys its whole Root and returns before registering, so only one popup
        // ever listens.
        if (instance == null) instance = this;
        else
        {
            Destroy(Root);
            return;
        }
        // This is a plain assignment, so it replaces any listener that was already set.
        SuccesManager.Instance.SuccesListeners = OnSuccesReceived;
        DontDestroyOnLoad(Root);
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            // Only the registered instance clears the listener, so destroying a rejected duplicate
            // leaves the live one attached.
            SuccesManager.Instance.SuccesListeners = null;
        }
    }

    public void OnSuccesReceived(Success succes)
    {
        if (GameTools.Player != null)
        {
            BorderToTint.color = GameTools.Player.Color;
        }
        StartCoroutine(WaitBeforClos(succes));
    }
    IEnumerator WaitBeforClos(Success succes)
    {
        // The volume is captured before ducking so it can be restored in this same sequence.
        float music = AudioController.MusicsVolume;
        AudioController.SetCategoryVolume("musics", 0.4f, 0.3f);
        AudioController.Play("Mus_Jingle_Popup_Achievment");
        yield return new WaitForSeconds(0.34f);
        GetComponentInChildren<SpriteAnimable>().PlayAnimation("Show");
        SuccesTitle.text = succes.GetTitle();
        SuccesDesc.text = succes.GetDescription();
        yield return new WaitForSeconds(1.16f);
        AudioController.SetCategoryVolume("musics", music, 1f, true);
        yield return new WaitForSeconds(0.84f);
        GetComponentInChildren<SpriteAnimable>().PlayAnimation("Hide");

    }

    // Update is called once per frame
    void Update()
    {

    }
}
