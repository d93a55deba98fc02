/*
 * Queues booster packs and shows them one at a time over a grey overlay.
 * CreateBoosterFromRewardHander builds a MacroBooster from a JSON reward response and fills it
 * with HC, SC, key or card rewards. AddBooster takes an existing one instead, and both append to
 * m_boosters. Each frame, unless the level-creation sub-menu is open, Update moves the head of the
 * queue to the center anchor and makes it openable. It then sets m_isBlocking so no second pack is
 * shown. When a pack finishes opening it calls OnOpenningFinished, which drops it, unblocks the
 * queue and, once the queue is empty, fades the overlay out and releases the camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class BoosterArea : MonoBehaviour
{
    public GameObject LeftAnchor;
    public GameObject BottomLeftAnchor;
    public GameObject CenterAnchor;
    /// <summary>
    /// Dimmed overlay shown at alpha 0.5 while packs are on screen.
    /// </summary>
    public GameObject Grey;
    /// <summary>
    /// Passed to every pack, which hands it on to each of its rewards.
    /// </summary>
    public GameObject CollectionButton;
    /// <summary>
    /// Passed to each pack as its double panel, the label it fills when duplicate cards are found.
    /// </summary>
    public GameObject DoubleLabel;

    public GameObject MacroBoosterPrefab;

    /// <summary>
    /// Queue of pack objects; index 0 is the pack being shown, or the next one to show.
    /// </summary>
    List<GameObject> m_boosters;
    /// <summary>
    /// True from the moment Update presents the head pack until OnOpenningFinished runs; read
    /// through IsActive.
    /// </summary>
    bool m_isBlocking;


    public bool IsActive
    {
        get
        {
            return m_isBlocking;
        }
    }
    // Use this for initialization
    public void Start()
    {
        // Overlay and button start hidden at alpha 0 so ActiveGrey can fade them in. The list is
        // created here, so packs can only be added after Start has run.
        Grey.GetComponent<UITexture>().alpha = 0;
        Grey.SetActive(false);
        CollectionButton.GetComponent<UIWidget>().alpha = 0;
        CollectionButton.SetActive(false);
        m_boosters = new List<GameObject>();
    }

    public void OnClic()
    {
    }

    public int BoosterCount()
    {
        return m_boosters.Count;
    }

    // Update is called once per frame
    public void Update()
    {
        // While the sub-menu is open, queued packs simply wait.
        if (LevelCreationSubMenus.MenuActivated)
        {
            return;
        }
        if (m_boosters.Count > 0 && !m_isBlocking)
        {
            m_isBlocking = true;
            m_boosters[0].transform.parent = CenterAnchor.transform;
            m_boosters[0].transform.localPosition = Vector3.zero;

            // Only the presented pack becomes clickable; the others stay as MacroBooster.Awake
            // left them.
            m_boosters[0].GetComponent<MacroBooster>().SetOpenable(true);
            m_boosters[0].GetComponent<SpriteAnimable>().PlayAnimation("Out");
            // The delayed Appear2 animation targets whatever pack is at index 0 half a second
            // later.
            StartCoroutine(PlayAppear());
        }
    }

    IEnumerator PlayAppear()
    {
        yield return new WaitForSeconds(0.5f);
        m_boosters[0].GetComponent<SpriteAnimable>().PlayAnimation("Appear2");
        AudioController.Play("Gui_Booster_Opening");
    }

    /// <summary>
    /// With tween, both objects start at alpha 0 and fade over 0.2 s to 0.5 and 1; without it,
    /// those alphas are set at once. Either way the camera flags are raised until DisableGrey
    /// clears them.
    /// </summary>
    public void ActiveGrey(bool tween = false)
    {
        if (tween)
        {
            Grey.GetComponent<UIWidget>().alpha = 0;
            CollectionButton.GetComponent<UIWidget>().alpha = 0;
            TweenAlpha.Begin(Grey, 0.2f, 0.5f);
            TweenAlpha.Begin(CollectionButton, 0.2f, 1);
        }
        else
        {
            Grey.GetComponent<UIWidget>().alpha = 0.5f;
            CollectionButton.GetComponent<UIWidget>().alpha = 1;
        }
        Grey.SetActive(true);
        CollectionButton.SetActive(true);
        CreationCameraUpdater.DisableCamera = true;
        CreationCameraUpdater.DontBlockCamera = true;
    }

    public void CreateBoosterFromRewardHander(JSONNode node, int articleID)
    {
        ActiveGrey(false);
        GameObject newBooster = Instantiate(MacroBoosterPrefab) as GameObject;
        newBooster.transform.parent = transform;
        newBooster.transform.localPosition = Vector3.zero;
        newBooster.transform.localScale = Vector3.one;

        MacroBooster booster = newBooster.GetComponent<MacroBooster>();
        Texture texture;
        // Article ID -1 gets the free bronze texture; any other ID goes through
        // MacroBooster.loadTexture.
        if (articleID == -1)
        {
            texture = Resources.Load("Boosters/Booster_Free_Bronze") as Texture;
            booster.Visual.mainTexture = texture;
        }
        else
        {
            booster.loadTexture(articleID);
        }
        booster.SetArea(this, CollectionButton, BottomLeftAnchor, DoubleLabel);
        int totalDrop = 0;
        int doubleDrop = 0;
        JSONNode drop = null;
        JSONNode gold = null;
        // The drop list is read from under "return" when the response wraps its payload there, and
        // otherwise from the top level.
        if (node["return"] != null)
        {
			drop = node["return"]["drop"];
			gold = node["return"]["gold"];
        }
        else
        {
            drop = node["drop"];
        }
        int giveMoneyTotal = 0;
        // Each entry is classified by the first key it holds, checked in the order HC, SC, KEYS.
        // Entries with none of them are cards, so {"SC":50} becomes AddSC(50).
        foreach (JSONNode boost in drop.AsArray)
        {
            JSONNode hc = boost["HC"];
            JSONNode sc = boost["SC"];
            JSONNode keys = boost["KEYS"];
            if (hc != null)
            {
                booster.AddHC(hc.AsInt);
            }
            else if (sc != null)
            {
                booster.AddSC(sc.AsInt);
            }
            else if (keys != null)
            {
                booster.AddKey(keys.AsInt);

                // Keys are credited to the player here, when the pack is built, not when it is
                // opened.
                GameTools.Player.Keys += keys.AsInt;
                if (LevelCreation.Instance != null)
                {
                    LevelCreation.Instance.UpdateKeys();
                }
            }
            else
            {
                int itemID = boost["item_id"].AsInt;
                int cardID = boost["card_id"].AsInt;
                int prism = boost["prisms_given"].AsInt;
                int gold_to_give = boost["gold_given"].AsInt;
                CollectionItem itemData = CollectionManager.GetCollectionItem(itemID);
                // The card ID is used as an index into the item's Parts list.
                CollectionRarity rarity = itemData.Parts[cardID].Rarity;
                // A card that pays out gold or prisms counts as a double; every other card counts
                // towards totalDrop.
                if (gold_to_give > 0 || prism > 0)
                {
                    doubleDrop++;
                }
                else
                {
                    totalDrop++;
                }
                giveMoneyTotal += gold_to_give;
                booster.AddCard(itemID, cardID, (int)rarity,prism,gold_to_give);
            }
        }
        m_boosters.Add(newBooster);

        Analytics.Instance.BuyBooster(articleID, totalDrop, doubleDrop);
    }

    /// <summary>
    /// Called by the head pack at the end of its opening. Clearing m_isBlocking lets the next
    /// Update present the new head.
    /// </summary>
    public void OnOpenningFinished()
    {
        m_boosters.RemoveAt(0);
        if (m_boosters.Count > 0)
        {
            m_boosters[0].transform.parent = CenterAnchor.transform;
        }
        else
        {
            TweenAlpha.Begin(Grey, 0.2f, 0);
            TweenAlpha.Begin(CollectionButton, 0.2f, 0);
            StartCoroutine(DisableGrey());
        }
        m_isBlocking = false;
    }

    /// <summary>
    /// Reuses an already built pack. Its card is added only when GetPartState is false for the key
    /// made of the item's ID, an underscore and the part's ID.
    /// </summary>
    public void AddBooster(MacroBooster booster, int itemID, int cardID)
    {
        booster.SetArea(this, CollectionButton, BottomLeftAnchor, DoubleLabel);
        CollectionItem itemData = CollectionManager.GetCollectionItem(itemID);
        CollectionRarity rarity = itemData.Parts[cardID].Rarity;
        if (GameTools.Player.Collection.GetPartState(itemData.ID + "_" +itemData.Parts[cardID].ID))
        {
        }
        else
        {
            booster.AddCard(itemID, cardID, (int)rarity, 0,0);
        }
        m_boosters.Add(booster.gameObject);
    }

    /// <summary>
    /// The camera flags are released at once, but the objects are deactivated only after 0.2 s so
    /// the fade-out tween started with it can finish.
    /// </summary>
    IEnumerator DisableGrey()
    {
        CreationCameraUpdater.DisableCamera = false;
        CreationCameraUpdater.DontBlockCamera = false;
        yield return new WaitForSeconds(0.2f);
        Grey.SetActive(false);
        CollectionButton.SetActive(false);
    }
}
