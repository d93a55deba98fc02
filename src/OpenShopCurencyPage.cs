/*
 * Opens the currency shop from an object kept alive across scene loads. On Start it either shows a
 * confirmation popup or loads the shop at once; the popup's validate and refuse actions default to
 * loading the shop and to tearing the popup down. Loading adds ShopScene additively and starts the
 * shop API key request. It then polls every 0.1 s until ShopInfo is ready, activates the shop
 * root, greys the background and replays its tweens. Callers call Initialise and set the action
 * fields right after instantiating, which is before Start runs.
 */
using UnityEngine;
using System.Collections;

public class OpenShopCurencyPage : MonoBehaviour
{
    public string GameObjectName;
    public string PageToOpen;
    public string SoundOnOpening;
    public GameObject PopupPrefab;
    public Camera MyCamera;
    public UITexture RenderTarget;

    [System.NonSerialized, HideInInspector]
    public ButtonValidate.PressedAction ValidateAction;
    [System.NonSerialized, HideInInspector]
    public ButtonValidate.PressedAction RefuseAction;

    public bool ShowConfirmation = true;

    /// <summary>
    /// These three values reach the shop only through DefaultCloseAction, which hands them to a
    /// ScoringShopListener.
    /// </summary>
    private int m_moneyToAdd;
    private int m_xpToAdd;
    private GameStoreDatas m_gameData;
    private ShopValidationWindow m_validation;
    private bool m_shortRibbon = true;

    private void Start()
    {
        StartCoroutine(ShowPage());
    }

    IEnumerator ShowPage()
    {
        // Keeps this object, and the loading coroutine it hosts, from being destroyed by scene
        // loads.
        DontDestroyOnLoad(this.gameObject);
        if (ShowConfirmation)
        {
            CreateShopPopup();
        }
        else
        {
            LoadShopScene();
        }

        yield return new WaitForSeconds(0.1f);
    }



    private void CreateShopPopup()
    {
        // Named "Popup" so DestroyValidation and LoadShopSceneCoroutine can find and destroy it by
        // name.
        GameObject popup = Instantiate(PopupPrefab, new Vector3(8000, 5000, 300), Quaternion.identity) as GameObject;
        popup.name = "Popup";

        m_validation = popup.GetComponent<ShopValidationWindow>();
        popup.SetActive(true);

        // Actions a caller set before Start are kept; only unset ones get defaults.
        if (ValidateAction == null) ValidateAction = LoadShopScene;
        if (RefuseAction == null) RefuseAction = DestroyValidation;

        m_validation.Validate = ValidateAction;
        m_validation.Refuse = RefuseAction;

        m_validation.SetMoneyButton(false);

        m_validation.ChangeText(string.Empty, "SCA3");
    }

    public void DestroyValidation()
    {
        // Refusing re-enables the retry button's collider, then removes both the popup and this
        // object.
        GameObject.Find("RetryButton").collider.enabled = true;

        Destroy(GameObject.Find("Popup"));
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Renders the main, scoring and validation cameras in turn into one texture, so each later
    /// camera draws over the earlier ones.
    /// </summary>
    private RenderTexture DrawToTexture()
    {
        RenderTexture t = new RenderTexture((int)Camera.main.pixelWidth, (int)Camera.main.pixelHeight, 0, RenderTextureFormat.RGB565);
        Camera.main.targetTexture = t;

        Camera.main.Render();

        Camera.main.targetTexture = null;
        Camera sceneCamera = GameObject.Find("ScoringCamera").GetComponent<Camera>();
        if (sceneCamera != null)
        {
            sceneCamera.targetTexture = t;
            sceneCamera.Render();
            sceneCamera.targetTexture = null;
        }

        Camera valiCamera = GameObject.Find("ValidationCamera").GetComponent<Camera>();
        if (valiCamera != null)
        {
            valiCamera.targetTexture = t;
            valiCamera.Render();
            valiCamera.targetTexture = null;
        }

        return t;
    }

    public void LoadShopScene()
    {
        StartCoroutine(LoadShopSceneCoroutine());
    }

    IEnumerator LoadShopSceneCoroutine()
    {
        // The window is disabled first, so it cannot be used during the delay before the popup is
        // destroyed.
        if (m_validation != null) m_validation.EnableWindow(false);

        yield return new WaitForSeconds(0.1f);
        Destroy(GameObject.Find("Popup"));
        yield return new WaitForSeconds(0.1f);

        SceneManager.ForcedAwake = true;
       Application.LoadLevelAdditive("ShopScene");
        yield return new WaitForSeconds(0.1f);
        StartCoroutine(ShopInfo.Instance.CreateShopApiKey());

      
        // Polls with no time limit; the shop opens only once IsReady turns true.
        while (!ShopInfo.Instance.IsReady)
            yield return new WaitForSeconds(0.1f);

        // Passing null attaches no close listener to the shop root.
        OnOpenShop(null);
    }



    private void DefaultCloseAction(ShopRootUI shopRoot)
    {
        ScoringShopListener l = shopRoot.gameObject.AddComponent<ScoringShopListener>();
        l.Initialise(m_moneyToAdd, m_xpToAdd, m_gameData);
    }

    public void Update()
    {
        // Drives the input manager each frame for as long as this object exists.
        InputsManager.Instance.Update();
    }

    public void OnOpenShop(System.Action<ShopRootUI> closeListener)
    {

        Analytics.Instance.NavigationStart(Analytics.NavigationType.Shop);
        TutoMacroManager.WaitPlayerInput = false;
        AudioController.Play(SoundOnOpening);

        GameObject go = GameObject.Find(GameObjectName); 
        if (go != null)
        {

            for (int i = 0; i < go.transform.childCount; i++)
            {
                Transform child = go.transform.GetChild(i);
                child.gameObject.SetActive(true);
 
            }
        }

        ShopRootUI rootUI = go.GetComponent<ShopRootUI>();

        // Shows the backdrop overlay as half-transparent black.
        rootUI.Grey.GetComponent<UISprite>().enabled = true;
        rootUI.Grey.GetComponent<UISprite>().color = Color.black;
        rootUI.Grey.GetComponent<UISprite>().alpha = 0.5f;

        // The listener runs before rootUI.OnOpenShop, so anything it adds is already present when
        // the shop opens.
        if (closeListener!= null)
            closeListener(rootUI);


        GameObject rt =GameObject.Find("TechTreeRenderTexture");
        if (rt != null)
            rt.SetActive(false);

        rootUI.OnOpenShop();
        // Exactly one of the two ribbons is shown, chosen by Initialise's shortRibbon (true unless
        // Initialise set it false).
        rootUI.NavRibbonShort.SetActive(m_shortRibbon);
        rootUI.NavRibbon.SetActive(!m_shortRibbon);
        if (!string.IsNullOrEmpty(PageToOpen))
        {
            go.transform.GetComponentInChildren<ShopRootUI>().SetSpecificPage(PageToOpen,false);
        }


        //we must play all Tweener to take good values of Grid Up in the current camera
        
        UITweener[] tweens = go.GetComponentsInChildren<UITweener>();
        foreach (UITweener tween in tweens)
        {
            tween.Reset();
            tween.Play(true);
        }
    }
    public void Initialise(int moneyToAdd, int XpToAdd, GameStoreDatas gamedata, bool shortRibbon = true)
    {
        m_shortRibbon = shortRibbon;
        m_moneyToAdd = moneyToAdd;
        m_xpToAdd = XpToAdd;
        m_gameData = gamedata;
    }
}
