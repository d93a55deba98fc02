using UnityEngine;
using Xunit;

/// <summary>
/// Account creation screen, profile delete and logout, sign-in services.
/// </summary>
public class AccountJobTests : EngineTest
{
    [Fact]
    public void CreationScreenWaitsForAColourAndRefusesShortOrDottedNames()
    {
        GameTools.PlayerColor = ColorTool.NeutralColor;
        LoginSceneController controller = BuildLoginScene();
        CreateNewProfilButton button = controller.NewProfilButton;
        new GameObject("TexturesModifier").AddComponent<TexturesModifier>();
        GameObject red = controller.SelectorGrid.transform.GetChild(0).gameObject;
        EngineLoop.RunSeconds(1.2f);

        // No colour yet: the pointer goes round the colours and the name field stays hidden.
        Assert.False(controller.JoinButton.activeSelf);
        Assert.NotEqual(controller.SelectorGrid.transform, controller.Pointer.transform.parent);

        red.SendMessage("OnClick");
        EngineLoop.Run(1);
        Assert.True(controller.NameTextField.activeSelf);
        Assert.Equal(0, ColorSelector.SelectedColorIndex);

        Type(controller, "A");
        Assert.Equal("Login_2", controller.LabelError.text);
        Assert.False(button.GetComponent<UIButton>().isEnabled);
        Type(controller, "Al.ce");
        Assert.Equal("Login_8", controller.LabelError.text);
        Assert.False(button.GetComponent<UIButton>().isEnabled);
        Type(controller, "Alice");
        Assert.Equal(string.Empty, controller.LabelError.text);
        Assert.True(button.GetComponent<UIButton>().isEnabled);
    }

    /// <summary>
    /// Account creation online: the creation button creates the account on the server (Player/Create), the
    /// player is pulled back as LevelCreation.PlayerReceived does, and the same name is refused the second time.
    /// </summary>
    [Fact]
    public void AccountIsCreatedOnTheServerPulledBackAndItsNameRefusedTheSecondTime()
    {
        using (Online online = new Online())
        {
            GameTools.SetPlayerID(0);
            LoginSceneController controller = BuildLoginScene();
            CreateNewProfilButton button = controller.NewProfilButton;
            EngineLoop.Run(1);
            controller.SelectorGrid.transform.GetChild(2).gameObject.SendMessage("OnClick");
            Type(controller, "Alice");

            button.OnClickButton();
            online.RunUntil(() => button.VideoParent.activeSelf);
            Assert.Equal("Alice", GameTools.GetPlayerPseudo());

            NetworkPlayer player = null;
            NetworkWrapper.Instance.PullPlayer(GameTools.GetPlayerPseudo(), GameTools.GetPlayerHash(), (state, node) => player = new NetworkPlayer(GameTools.GetPlayerPseudo(), node));
            online.RunUntil(() => player != null);
            Assert.Equal("Alice", player.Name);
            Assert.Equal(2, player.ColorID);
            Assert.Equal(500, player.Elo);
            Assert.True(player.ID > 0);

            button.OnClickButton();
            online.RunUntil(() => controller.LabelError.text == "Login_3");
        }
    }

    /// <summary>
    /// The first run's path: the player pre-created by the title screen finalizes the account with its name and
    /// colour, and, with no ad to watch, goes on through the loading screen to the hub.
    /// </summary>
    [Fact]
    public void PreCreatedPlayerFinalizesItsAccountAndGoesToTheHubWithoutAnAd()
    {
        using (Online online = new Online())
        {
            NetworkWrapper.Instance.PreCreatePlayer();
            online.RunUntil(() => GameTools.GetPlayerID() != 0);
            LoginSceneController controller = BuildLoginScene();
            CreateNewProfilButton button = controller.NewProfilButton;
            EngineLoop.Run(1);
            controller.SelectorGrid.transform.GetChild(4).gameObject.SendMessage("OnClick");
            Type(controller, "Carol");

            button.OnClickButton();
            online.RunUntil(() => button.VideoParent.activeSelf);
            Assert.Equal("Carol", GameTools.GetPlayerPseudo());
            Assert.Equal(4, (int)online.Server.Players.FindById(GameTools.GetPlayerID())["color"]);
            Assert.Equal("Carol", (string)online.Server.Players.FindById(GameTools.GetPlayerID())["name"]);

            button.WatchVideo();
            EngineLoop.RunSeconds(1.1f);
            // The Loading scene, added over this one, holds the loading screen.
            new GameObject("Loading").AddComponent<LoadingScreen>();
            online.RunUntil(() => Application.loadedLevelName == "CreationMap");
        }
    }

    [Fact]
    public void LogoutForgetsTheAccountAndRestartsFromTheSplash()
    {
        MetaJobTests.Succes();
        PlayerPrefs.SetString("Login", "Bob");
        PlayerPrefs.SetString("Hash", "h1");
        Application.LoadLevel("CreationMap");

        new GameObject("Logout").AddComponent<LogoutButton>().OnClick();
        EngineLoop.Run(1);

        Assert.Equal("Splash", Application.loadedLevelName);
        Assert.Equal(string.Empty, GameTools.GetPlayerPseudo());
        Assert.Equal(string.Empty, GameTools.GetPlayerHash());
    }

    [Fact]
    public void DeletedProfileIsGoneFromTheServerAndTheGameRestartsFromTheSplash()
    {
        using (Online online = new Online())
        {
            online.Player("Bob", 2);
            PlayerPrefs.SetFloat("MusicVolume", 0f);

            new GameObject("Delete").AddComponent<DeleteProfilButton>().SendMessage("OnClick");
            online.RunUntil(() => Application.loadedLevelName == "Splash");

            Assert.Null(online.Stored("Bob"));
            Assert.Equal(string.Empty, GameTools.GetPlayerPseudo());
            Assert.False(PlayerPrefs.HasKey("MusicVolume"));
        }
    }

    [Fact]
    public void RefusedSignInsGiveTheLoginButtonBackAndTurnOffPlayGamesAutoLogin()
    {
        FacebookLoginButton facebook = FacebookButton();
        GameObject login = facebook.LoginButton;
        UIButton loginButton = login.GetComponent<UIButton>();
        Assert.Equal("Login", login.GetComponent<UILabel>().text);

        facebook.OnClickNotified();
        EngineLoop.Run(1);
        Assert.False(FB.IsLoggedIn);
        Assert.True(loginButton.isEnabled);
        Assert.Equal("Login", login.GetComponent<UILabel>().text);

        // The splash tries Play Games once; the refusal turns the automatic login off for the next launches.
        SocialManager social = new GameObject("SocialManager").AddComponent<SocialManager>();
        GameObject gameCenter = new GameObject("GameCenter");
        gameCenter.SetActive(false);
        gameCenter.AddComponent<TWGameCenterManager>().SocialRoot = social;
        gameCenter.SetActive(true);
        using (new Online())
        {
            GameObject splash = new GameObject("Splash");
            splash.SetActive(false);
            splash.AddComponent<SplashScene>().UIRoot = new GameObject("UIRoot");
            splash.SetActive(true);
        }
        Assert.False(GPGManager.Authenticated);
        Assert.Equal(1, PlayerPrefs.GetInt(GPGManager.GPGAutoLoginUnactivated));
        Assert.Null(social.GetFriendList());
    }

    /// <summary>
    /// A player links his account to Facebook (he accepts the link offered at his sign-in)
    /// and to Play Games (linked at the next launch's sign-in); on another device, each service's
    /// sign-in finds his account and gives it back.
    /// </summary>
    [Fact]
    public void AccountLinkedToFacebookAndPlayGamesIsFoundByEachOnAnotherDevice()
    {
        try
        {
            using (Online online = new Online())
            {
                online.Player("Linked", 2);
                SignInAs("fb-7", "gpg-7");
                FacebookButton().LoginButton.SendMessage("OnPress", true);
                // Not linked yet: the sign-in offers the link (again at each resend of the look-up), which he accepts.
                for (GenericPopup offer = Popup(); offer != null; offer = Popup())
                {
                    offer.ParentYesNo.transform.Find("Yes").SendMessage("OnPress", true);
                    EngineLoop.Run(1);
                }
                // The next launch's sign-in to Play Games links it at once, with no offer.
                SplashTests.BuildSplash();
                Assert.Null(Popup());

                // Another device: no account kept (as a logout leaves it), nobody signed in yet.
                System.Action[] signIns = { () => FacebookButton().LoginButton.SendMessage("OnPress", true), () => SplashTests.BuildSplash() };
                foreach (System.Action signIn in signIns)
                {
                    MetaJobTests.Succes();
                    new GameObject("Logout").AddComponent<LogoutButton>().OnClick();
                    EngineLoop.Run(1);
                    SignInAs("fb-7", "gpg-7");
                    signIn();
                    GenericPopup offer = Popup();
                    Assert.Contains("Linked", offer.LabelParameters.Parameters);
                    offer.ParentYesNo.transform.Find("Yes").SendMessage("OnPress", true);
                    Assert.Equal("Linked", GameTools.GetPlayerPseudo());
                }
            }
        }
        finally
        {
            SignInAs(null, null);
        }
    }

    /// <summary>The user whom the next Facebook and Play Games sign-ins sign in (null: they fail).</summary>
    private static void SignInAs(string facebook, string playGames)
    {
        FB.TestOnlySignInAs(facebook);
        GooglePlayGames.PlayGamesPlatform.TestOnlySignInAs(playGames);
    }

    /// <summary>The options' Facebook panel: its login button (with its caption), whose tap the panel handles, started.</summary>
    private static FacebookLoginButton FacebookButton()
    {
        GameObject panel = new GameObject("FacebookPanel");
        GameObject login = new GameObject("Login");
        login.transform.parent = panel.transform;
        login.AddComponent<BoxCollider>();
        UIButton button = login.AddComponent<UIButton>();
        login.AddComponent<UILabel>().LocalisationAvailable = false;
        FacebookLoginButton facebook = panel.AddComponent<FacebookLoginButton>();
        facebook.LoginButton = login;
        button.onClick.Add(new EventDelegate(facebook, "OnClickNotified"));
        EngineLoop.Run(1);
        return facebook;
    }

    /// <summary>The popup that comes up within two seconds, or null.</summary>
    private static GenericPopup Popup()
    {
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        while (Object.FindObjectOfType(typeof(GenericPopup)) == null && clock.Elapsed.TotalSeconds < 2)
        {
            EngineLoop.Step();
            System.Threading.Thread.Sleep(5);
        }
        return (GenericPopup)Object.FindObjectOfType(typeof(GenericPopup));
    }

    private static void Type(LoginSceneController controller, string name)
    {
        controller.LoginInput.text = name;
        GameObject.Find("newLabelPseudo").GetComponent<UILabel>().text = name;
        controller.SendMessage("OnTextChanged", "");
        EngineLoop.Run(1);
    }

    /// <summary>
    /// The account creation scene: LoginSceneController with its panels, the colour grid (one ColorSelector per
    /// colour), the name label and the CreateNewProfilButton.
    /// </summary>
    internal static LoginSceneController BuildLoginScene()
    {
        GameObject screen = new GameObject("LoginScene");
        screen.SetActive(false);
        LoginSceneController controller = screen.AddComponent<LoginSceneController>();
        controller.NameTextField = new GameObject("NameTextField");
        controller.JoinButton = new GameObject("JoinButton");
        controller.LoginPanel = new GameObject("LoginPanel");
        controller.SelectorGrid = new GameObject("SelectorGrid").AddComponent<UIGrid>();
        for (int i = 0; i < 6; i++)
        {
            GameObject color = new GameObject("Color" + i);
            color.transform.parent = controller.SelectorGrid.transform;
            color.AddComponent<ColorSelector>().ColorIndex = i;
        }
        controller.Pointer = new GameObject("Pointer");
        controller.LabelError = new GameObject("LabelError").AddComponent<UILabel>();
        controller.LoginInput = new GameObject("LoginInput").AddComponent<UIInput>();
        UILabel pseudo = new GameObject("newLabelPseudo").AddComponent<UILabel>();
        pseudo.LocalisationAvailable = false;
        GameObject join = new GameObject("CreateButton");
        join.transform.parent = controller.JoinButton.transform;
        join.AddComponent<BoxCollider>();
        join.AddComponent<UIButton>();
        CreateNewProfilButton button = join.AddComponent<CreateNewProfilButton>();
        button.Listener = screen;
        button.VideoParent = new GameObject("Video");
        button.VideoParent.SetActive(false);
        button.CreateAcountParent = new GameObject("CreateAccount");
        button.SpriteColor = new GameObject("SpriteColor").AddComponent<UITexture>();
        controller.NewProfilButton = button;
        screen.SetActive(true);
        return controller;
    }
}
