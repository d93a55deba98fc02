/*
 * Drives one mercenary card in the attack screen's scrolling list: its fading, lock overlay, rent
 * price, detail popup and dragging the mercenary out onto the soldier. A vertical drag on an
 * available card unselects the card in the static CurrentSelected and animates its mercenary
 * flying off the soldier. It then selects this card and spawns a draggable copy; on an unavailable
 * card the same drag opens the popup instead. Panel callbacks set m_currentAlpha and m_lockAlpha,
 * and NeedUpdate applies them to the child widgets, with widgets named Lock using the lock alpha.
 * Initialise must run before NeedUpdate so that the alpha ceiling comes from the texture.
 */
using System;
using System.Linq;

using UnityEngine;

public class MercenarySelector : MonoBehaviour, ICustomDraggable
{
    public UITexture Texture;
    public MercenariesManager.MercenaryInfos MercenaryInfos;
    public GameObject Visual;
    /// <summary>
    /// Card whose mercenary is currently picked; it is shared by all cards, so a new pick can undo
    /// the previous one.
    /// </summary>
    public static MercenarySelector CurrentSelected;
    public Material AvailableMaterial;
    public bool Lock;
    public GameObject RentPrice;
    public UILabel LabelRentPrice;
    public bool DisableRentAndBuy = false;
    /// <summary>
    /// Alpha for ordinary child widgets, capped by m_maxAlpha while the card sits in the panel
    /// border.
    /// </summary>
    private float m_currentAlpha;
    /// <summary>
    /// Alpha for widgets named Lock; zero marks the card as hidden for IsHided.
    /// </summary>
    private float m_lockAlpha;
    /// <summary>
    /// Ceiling for m_currentAlpha: 0.3 while selected, 1 after UnSelect, or whatever SetAlpha last
    /// gave.
    /// </summary>
    private float m_maxAlpha;
    private bool m_selected;
    private bool m_lockNeedAlpha;

    private bool m_available;

    public bool Available
    {
        get
        {
            return m_available;
        }

        // Both branches set the ceiling to 1; an unavailable card shows the rent price read from
        // the shop and keeps its lock only when rent and buy were disabled.
        set
        {
            m_available = value;
            if (m_available)
            {
                SetAlpha(1.0f);
                RemoveLock();
                RentPrice.SetActive(false);
            }
            else
            {
                SetAlpha(1.0f);
                if (!DisableRentAndBuy)
                {
                    RemoveLock();
                }
                RentPrice.SetActive(true);
                LabelRentPrice.text = ShopInfo.Instance.GetTokenPrice(ShopInfo.ShopTokenItem.RentAMerc).ToString();
            }
        }
    }

    /// <summary>
    /// Dims the card to a 0.5 ceiling, stops later availability changes from removing the lock,
    /// hides the rent price and turns on every child widget named Lock.
    /// </summary>
    public void SetUnAvailable()
    {
        SetAlpha(0.5f);
        DisableRentAndBuy = true;
        RentPrice.SetActive(false);
        foreach (UIWidget widget in GenericTool.GetComponentsInChildren<UIWidget>(transform))
        {
            if (widget.name == "Lock")
            {
                widget.gameObject.SetActive(true);
            }
        }
    }

    private void Awake()
    {
    }

    public void Initialise()
    {
        m_maxAlpha = Texture.alpha;
        m_currentAlpha = Texture.alpha;
        m_lockAlpha = 1.0f;
        NeedUpdate();
    }

    private void OnClick()
    {
        if (TutoMacroManagerLevelAttack.IsInTutorial)
        {
            return;
        }

        if (LevelAttack.Instance.Attacking)
        {
            return;
        }

        if (IsHided())
        {
            return;
        }

        TweenAlpha.Begin(LevelAttack.Instance.BackgroundGrey.gameObject, 0.1f, 1.0f);
        ShowMercenary();
    }

    private void ShowMercenary()
    {
        LevelAttack.Instance.MercenaryRoot.SetMercInfo(this, Available);
        AudioController.Play("Gui_Merc_Popup_Description_In");
        float scale = 1.0f;
        // Shrinks the visual by 0.2 from its current x scale, then tweens it back to 1 with curve
        // keys that overshoot to 1.1 and dip to 0.9 for a bounce.
        Visual.transform.localScale = Vector3.one * (Visual.transform.localScale.x - 0.2f);
        TweenScale tween = TweenScale.Begin(Visual, 0.3f, Vector3.one * scale);
        tween.animationCurve.AddKey(0.6f, 1.1f);
        tween.animationCurve.AddKey(0.9f, 0.9f);
    }

    public bool IsHided()
    {
        // Compares against a small tolerance because the lock alpha is a float; scrolled-out cards
        // and borders with a ratio near 0 count as hidden and ignore clicks.
        return Math.Abs(m_lockAlpha) < 0.001f;
    }

    public void OutOfPanelAction()
    {
        m_currentAlpha = 0.0f;
        m_lockAlpha = 0.0f;
        m_lockNeedAlpha = true;
    }

    public void InPanelAction()
    {
        m_lockAlpha = 1.0f;
        m_currentAlpha = m_maxAlpha;
        m_lockNeedAlpha = false;
    }

    public void OnHorizontalScroll()
    {
        
    }

    public void OnVerticalScroll()
    {
        if (LevelAttack.Instance.Attacking)
        {
            return;
        }

        // An unavailable card opens its detail popup rather than being dragged, except during the
        // tutorial, where the drag does nothing.
        if (!Available)
        {
            if (TutoMacroManagerLevelAttack.IsInTutorial)
            {
                return;
            }

            OnClick();
            return;
        }

        if (m_selected)
        {
            return;
        }

        // Undoes the previous pick first: that card loses its selection and the soldier's current
        // mercenary is animated away.
        if (CurrentSelected != null)
        {
            CurrentSelected.UnSelect();
            RemoveCurrentMercenary();
        }

        Select();
        CreateItem();
    }

    public void InBorder(float borderRatio)
    {
        // The border ratio drives the fade: for example 0.4 gives ordinary widgets min(0.4,
        // m_maxAlpha) and the lock 0.4, so a selected card with a 0.3 ceiling stays at 0.3.
        m_currentAlpha = Mathf.Clamp(borderRatio, 0.0f, m_maxAlpha);
        m_lockAlpha = Mathf.Clamp(borderRatio, 0.0f, 1.0f);
        m_lockNeedAlpha = true;
    }

    public void NeedUpdate()
    {
        // Clamping again keeps both alphas within 0 to 1, even when SetAlpha put the ceiling above
        // 1.
        m_currentAlpha = Mathf.Clamp01(m_currentAlpha);
        m_lockAlpha = Mathf.Clamp01(m_lockAlpha);

        foreach (UIWidget widget in GetComponentsInChildren<UIWidget>())
        {
            if (widget.name != "Lock")
                widget.alpha = m_currentAlpha;
            else if (widget.name == "Lock")
                widget.alpha = m_lockAlpha;
        }
    }

    public void RemoveLock()
    {
        foreach (UIWidget widget in GetComponentsInChildren<UIWidget>())
        {
            if (widget.name == "Lock")
            {
                widget.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Spawns the drag card for this selector's mercenary, applies the team colours and mask, and
    /// starts the drag. It then moves the MercsRemoveDestination marker 200 units below the card,
    /// where a later removal animation flies.
    /// </summary>
    private void CreateItem()
    {
        GameObject mercenaryDragged = (UnityEngine.Object.Instantiate(Resources.Load("Macro3/UIMercenaryDropable"), Vector3.zero, Quaternion.identity) as GameObject);

        UITexture texture = mercenaryDragged.GetComponentInChildren<UITexture>();

        Texture2D tex = Resources.Load<Texture2D>(MercenaryInfos.UITextureName);
        Texture2D texMask = Resources.Load<Texture2D>("Mask/" + MercenaryInfos.UITextureName);

        texture.material.SetColor("_MyColor", GameTools.EnemyColor);
        texture.material.SetColor("_TheirColor", GameTools.PlayerColor);
        texture.material.SetTexture("_MaskTex", texMask);
        texture.mainTexture = tex;

        mercenaryDragged.GetComponent<UIMercenaryDropable>().MercenaryInfos = MercenaryInfos;
        mercenaryDragged.GetComponent<UIMercenaryDropable>().StartDragging();


        texture.transform.localPosition = new Vector3(0.0f, 40.0f, -100.0f);
        mercenaryDragged.transform.localScale = Vector3.one;

        // The scale floor is 1; for example orthographicSize 0.4 gives 1.2 / 0.4 = 3.
        float ratio = Mathf.Max(1.0f, 1.2f / Camera.main.orthographicSize);
        mercenaryDragged.transform.localScale = Vector3.one * ratio;

        GameObject mercsRemoveDestination = GameObject.Find("MercsRemoveDestination");
        mercsRemoveDestination.transform.position = texture.transform.position;
        mercsRemoveDestination.transform.localPosition -= new Vector3(0.0f, 200.0f, 0.0f);
    }

    /// <summary>
    /// A locked card still marks itself selected and dims, but it does not become CurrentSelected.
    /// </summary>
    public void Select()
    {
        if (!Lock)
        {
            CurrentSelected = this;
        }

        m_maxAlpha = 0.3f;
        m_selected = true;
    }

    public void UnSelect()
    {
        // Locked cards stay selected and keep their dimmed ceiling.
        if (Lock)
        {
            return;
        }

        m_selected = false;
        m_maxAlpha = 1.0f;
    }

    /// <summary>
    /// Restores the default soldier texture on the level's soldier, then spawns a non-movable copy
    /// of the current mercenary at the soldier's on-screen spot. The copy is tweened to
    /// MercsRemoveDestination while fading out and destroyed once the 0.5 second tween ends.
    /// </summary>
    private void RemoveCurrentMercenary()
    {
        MercenariesManager.MercenaryInfos infos = MercenariesManager.GetCurrentMercenary();
        if (infos == null)
        {
            return;
        }

         UITexture texture = LevelAttack.Instance.Soldier.GetComponentInChildren<UITexture>();
         Texture2D tex = Resources.Load<Texture2D>("Soldiers");
         Texture2D texMask = Resources.Load<Texture2D>("Mask/Soldiers");

         texture.material.SetColor("_MyColor", GameTools.EnemyColor);
         texture.material.SetColor("_TheirColor", GameTools.PlayerColor);
         texture.material.SetTexture("_MaskTex", texMask);
         texture.mainTexture = tex;

         texture.enabled = false;
         texture.enabled = true;

         Camera uiCamera = GameObject.Find("CameraUI").GetComponent<Camera>();

        GameObject mercenaryDragged = (UnityEngine.Object.Instantiate(Resources.Load("Macro3/UIMercenaryDropable"), Vector3.zero, Quaternion.identity) as GameObject);

        texture = mercenaryDragged.GetComponentInChildren<UITexture>();
        tex = Resources.Load<Texture2D>(infos.UITextureName);
        texMask = Resources.Load<Texture2D>("Mask/" + infos.UITextureName);

        texture.material.SetColor("_MyColor", GameTools.EnemyColor);
        texture.material.SetColor("_TheirColor", GameTools.PlayerColor);
        texture.material.SetTexture("_MaskTex", texMask);
        texture.mainTexture = tex;

        mercenaryDragged.GetComponent<UIMercenaryDropable>().MercenaryInfos = infos;
        mercenaryDragged.GetComponent<UIMercenaryDropable>().AddMercenary = false;
        mercenaryDragged.GetComponent<UIMercenaryDropable>().CanMove = false;

        mercenaryDragged.GetComponent<UIMercenaryDropable>().StartDragging();

        mercenaryDragged.transform.localScale = Vector3.one;

        float ratio = Mathf.Max(1.0f, 1.2f / Camera.main.orthographicSize);
        mercenaryDragged.transform.localScale = Vector3.one * ratio;


        // Maps the soldier from the main camera to the UI camera through viewport coordinates; z
        // is zeroed so that the point lands at the UI camera's own depth.
        Vector3 screenPosition = Camera.main.WorldToViewportPoint(LevelAttack.Instance.Soldier.transform.position);

        screenPosition.z = 0;

        Vector3 worldPosition = uiCamera.ViewportToWorldPoint(screenPosition);
        mercenaryDragged.transform.position = worldPosition;

        GameObject mercsRemoveDestination = GameObject.Find("MercsRemoveDestination");
        TweenPosition tweenPosition = TweenPosition.Begin(mercenaryDragged, 0.5f, mercenaryDragged.transform.parent.InverseTransformPoint(mercsRemoveDestination.transform.position));
        TweenAlpha tweenAlpha = TweenAlpha.Begin(mercenaryDragged, 0.5f, 0.0f);

        Destroy(mercenaryDragged, 0.5f);
    }

    /// <summary>
    /// Sets only the ceiling; the visible alpha changes once InBorder or InPanelAction copies it
    /// and NeedUpdate applies it.
    /// </summary>
    public void SetAlpha(float alpha)
    {
        m_maxAlpha = alpha;
    }
}
