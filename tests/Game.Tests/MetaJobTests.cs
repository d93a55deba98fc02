using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// The meta-game's jobs: shop, tech tree, collection, boss workshop, Colour War season and successes.
/// </summary>
public class MetaJobTests : EngineTest, System.IDisposable
{
    /// <summary>The meta screens open from the hub of a new session, before any attack.</summary>
    public MetaJobTests()
    {
        LevelAttack.PlayerToAttack = null;
    }

    /// <summary>
    /// Rewards collected here stay pending for the hub's feedback, which no later test should play; the cards new to
    /// the collection, kept by the game for the session, are not the next test's.
    /// </summary>
    public void Dispose()
    {
        ScoringLevel.XPToAdd = 0;
        ScoringLevel.MedalToAdd = 0;
        ScoringLevel.PrismToAdd = 0;
        LevelCreation.KeysToAdd = 0;
        // Nor is the Colour War's bonus, kept by the game for the session.
        ColorWarState.InitializeBonus();
        ((List<string>)typeof(CollectionManager).GetField("s_justUnlockedPart", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null))?.Clear();
    }

    /// <summary>
    /// The achievements read from the shipped CSV; progress pushed on an attack achievement
    /// unlocks it on a later frame, collecting it pays the first step's reward and moves it to the
    /// next step, whose higher threshold the same progress does not reach.
    /// </summary>
    [Fact]
    public void AchievementUnlocksFromPushedProgressAndPaysItsRewardOnCollect()
    {
        OfflineVersion.IsOffline = true;
        try
        {
            OfflinePlayer();
            SuccesManager manager = Succes();
            Hub();
            manager.ReadDescription();
            manager.PauseSuccesOnly = false;
            // The read queues one check per achievement, and one is handled per frame.
            EngineLoop.Run(manager.Successes.Count + 5);

            Success attacks = manager.Successes.Find(s => s.ID == "AA001");
            Assert.Equal(SuccesState.Locked, attacks.State);
            manager.AddVarData("AA001", 1);
            EngineLoop.Run(2);
            Assert.Equal(SuccesState.Unlocked, attacks.State);

            int medals = ScoringLevel.MedalToAdd;
            int xp = ScoringLevel.XPToAdd;
            attacks.OnCollectReward();
            Assert.Equal(medals + 100, ScoringLevel.MedalToAdd);
            Assert.Equal(xp + 10, ScoringLevel.XPToAdd);
            Assert.Equal(1, attacks.CurrentStep);

            manager.AddVarData("AA001", 1);
            EngineLoop.Run(2);
            Assert.Equal(SuccesState.Locked, attacks.State);
            Assert.Equal(2, manager.GetVarData("AA001"));
        }
        finally
        {
            GameTools.Player = null;
            OfflineVersion.IsOffline = false;
        }
    }

    /// <summary>
    /// The tech tree opened from the hub; a node above the player's level is refused, a node
    /// of the player's level is bought: unlocked, its price taken, and the tree and money stored.
    /// </summary>
    [Fact]
    public void TechNodeIsBoughtAndStoredAndANodeAboveThePlayersLevelRefused()
    {
        using (Online server = new Online())
        {
            server.Player("Builder", 3, () => Online.Update(("money", 500), ("tutorial_step", 50)));
            Hub();
            EnableNode mines = TechNode("Mines", 1, 300, null);
            EnableNode minesUp = TechNode("MinesUp", 5, 100, mines);
            GameObject treeGo = new GameObject("TechTree");
            treeGo.SetActive(false);
            TechTreeSpace.TechTree tree = treeGo.AddComponent<TechTreeSpace.TechTree>();
            tree.Root = Child(treeGo, "Root").AddComponent<TechTreeRoot>();
            tree.Root.OverrideLevelForColor = new List<int>();
            tree.Nodes = new List<TechTreeRootNode> { new TechTreeRootNode { SaveID = "Mines", Node = mines } };
            treeGo.SetActive(true);
            tree.ReadTechTree(GameTools.Player.TechTree);
            GameObject treeRoot = new GameObject("TreeRoot");
            TechTreeSceneRoot screen = treeRoot.AddComponent<TechTreeSceneRoot>();
            screen.LevelLabel = Child(treeRoot, "Level").AddComponent<UILabel>();
            screen.MoneyLabel = Child(treeRoot, "Money").AddComponent<UILabel>();
            GameObject branches = Child(treeRoot, "Branches");
            branches.SetActive(false);
            TechTreeBranch branch = TechBranch(branches, mines);
            branches.AddComponent<TechTreeBranchContainer>();
            branches.SetActive(true);
            OpenTechTreeButton opener = new GameObject("ButtonTechTree").AddComponent<OpenTechTreeButton>();
            opener.GameObjectName = "TreeRoot";
            opener.Precache();
            EngineLoop.Run(2);

            branch.OnNodeSelected(minesUp.GraphicNode);
            branch.OnNodeBuy();
            Assert.False(minesUp.Unlocked);
            Assert.Equal(500, (int)GameTools.Player.Money);

            branch.OnNodeSelected(mines.GraphicNode);
            branch.OnNodeBuy();
            Assert.True(mines.Unlocked);
            Assert.Equal(200, (int)GameTools.Player.Money);
            Assert.Equal("200", screen.MoneyLabel.text);
            server.RunUntil(() => server.Stored("Builder")["techtree"] != null && (int)server.Stored("Builder")["money"] == 200);
            Assert.Contains("\"count\":1", server.Stored("Builder")["techtree"].ToJsonString().Replace("\\", ""));
        }
    }

    internal static EnableNode TechNode(string name, int level, int cost, TechTreeNode parent)
    {
        EnableNode node = new GameObject(name).AddComponent<EnableNode>();
        node.RequestLevel = level;
        node.RequestCost = cost;
        node.OverrideLevelForColor = new List<int>();
        node.IconSprites = new List<SpriteIconPart>();
        node.IconLabel = new List<LabelIconPart>();
        node.Parent = parent;
        if (parent != null)
        {
            parent.Son = node;
        }
        return node;
    }

    /// <summary>
    /// A branch of the tree screen, with its node panel, description panel (whose buy button buys the
    /// selected node) and node rows (a tap selects the node), as the scene wires them.
    /// </summary>
    internal static TechTreeBranch TechBranch(GameObject treeRoot, TechTreeNode first)
    {
        GameObject go = Child(treeRoot, "Branch0");
        go.AddComponent<BoxCollider>();
        go.AddComponent<UIPlayTween>();
        go.AddComponent<UIDragPanelContents>().draggablePanel = treeRoot.AddComponent<UIDraggablePanel>();
        Child(Child(Child(go, "TweenGOPosition"), "NodeDesc"), "Close");
        TechTreeBranch branch = go.AddComponent<TechTreeBranch>();
        branch.BranchNodeRoot = first;
        branch.Visual = Child(go, "Visual");
        Child(branch.Visual, "GreyBG").AddComponent<UISprite>();
        branch.BranchPanel = Child(go, "BranchPanel");
        branch.BranchPanel.AddComponent<UIPanel>();
        branch.BranchPanel.AddComponent<UIDraggablePanel>();
        Child(branch.BranchPanel, "Grid").AddComponent<UIGrid>();
        branch.ScrollBar = Child(go, "ScrollBar");
        branch.DragPanel = treeRoot;
        branch.BranchTitle = Child(go, "Title").transform;
        branch.NodeDescriptionPanel = Child(go, "NodeDescription");
        TechTreeNodeDescriptor descriptor = branch.NodeDescriptionPanel.AddComponent<TechTreeNodeDescriptor>();
        descriptor.DescLabel = Child(branch.NodeDescriptionPanel, "Desc").AddComponent<UILabel>();
        descriptor.DescTile = Child(branch.NodeDescriptionPanel, "Title").AddComponent<UILabel>();
        descriptor.GiftCount = Child(branch.NodeDescriptionPanel, "GiftCount").AddComponent<UILabel>();
        descriptor.GiftSprite = Child(branch.NodeDescriptionPanel, "Gift");
        descriptor.NoGiftSprite = Child(branch.NodeDescriptionPanel, "NoGift");
        GameObject buy = Child(descriptor.NoGiftSprite, "Button");
        buy.AddComponent<UISprite>();
        buy.AddComponent<BoxCollider>();
        buy.AddComponent<UIButton>().onClick.Add(new EventDelegate(branch, "OnNodeBuy"));
        branch.BranchNodeSeuilPrefab = new GameObject("Seuil");
        branch.BranchNodeSeuilPrefab.AddComponent<MultipleUIDragPanelContents>();
        GameObject row = branch.BranchNodePrefab = new GameObject("Node");
        row.AddComponent<BoxCollider>();
        row.AddComponent<UIPlayTween>();
        row.AddComponent<MultipleUIDragPanelContents>();
        row.AddComponent<CustomDraggableItem>().UsePanelClipping = false;
        row.AddComponent<TreeNodeUiListener>();
        TechTreeGraphicNode graphic = row.AddComponent<TechTreeGraphicNode>();
        graphic.LevelLabel = Child(row, "Level").AddComponent<UILabel>();
        graphic.MedalLabel = Child(row, "Medal").AddComponent<UILabel>();
        graphic.HexaSelector = Child(row, "HexaSelector");
        graphic.HexaSelectorColor = graphic.HexaSelector.AddComponent<UISprite>();
        graphic.NewPastille = Child(row, "NewPastille");
        graphic.Exlam = graphic.NewPastille.AddComponent<UISprite>();
        Child(row, "Lock").AddComponent<UISprite>();
        Child(row, "Logo").AddComponent<TweenScale>();
        GameObject bg = Child(Child(row, "Bg"), "Sprite");
        bg.AddComponent<UISprite>();
        bg.AddComponent<TweenColor>();
        GameObject hexa = Child(row, "HexaSprite");
        hexa.AddComponent<UISprite>();
        hexa.AddComponent<TweenScale>();
        return branch;
    }

    /// <summary>
    /// The hub reads the collection from the shipped CSV and offers the free pack; a silver card pack bought in
    /// the shop opens in the booster area and its cards enter the collection, stored as new until the player taps them
    /// there; the free pack is claimed, its countdown shown again, and opened its new card enters the collection beside
    /// a duplicate, which stays collected and pays its prisms; with both silver gatling cards, the gatling is bought at
    /// its board for the price shown, paid on the server.
    /// </summary>
    [Fact]
    public void BoughtPackCardsEnterTheCollectionAndTheFreePackRestartsItsCountdown()
    {
        using (Online server = new Online())
        {
            // A player at level 3, from which the hub offers the free pack, who has seen the tips and holds the silver
            // cards of every item but 02 and 13.
            server.Player("Collector", 4, () =>
            {
                Online.Update(("money", 1000), ("hard_currency", 30), ("tutorial_step", 50));
                Online.SetData("ToolTipsId", 0);
                NetworkWrapper.Instance.UpdatePlayerXP(3, 0, null);
                foreach (string item in new[] { "100", "101", "102", "600", "800", "820", "821", "822", "841", "850", "851", "860", "880", "900" })
                    NetworkWrapper.Instance.CollectCard(item, 0);
            });
            new GameObject("ShopInfos").AddComponent<ShopInfo>();
            server.RunUntil(() => ShopInfo.Instance.IsReady);
            // The translations that the Splash scene left; the hub with its free pack button and booster area.
            SplashTests.Localisation();
            FreeBoosterManager free = FreePack();
            BoosterArea area = Boosters();
            LevelCreation hub = HubJobTests.Hub();
            HubJobTests.RunUntil(() => hub.AnimationEnded, 30);

            ShopRootUI shop = PurchaseTests.ShopRoot();
            PurchaseTests.ShopButton().OnOpenShop();
            EngineLoop.Run(30);
            PurchaseTests.BuyAtTile(server, shop, shop.BoosterGrid, ShopInfo.Instance.GetBoosterByArticleID(103));
            // Back from the shop, the player finds the pack in the booster area and opens it.
            server.RunUntil(() => (int)GameTools.Player.Money == 500);
            shop.ForceQuit();
            server.RunUntil(() => area.IsActive);
            area.GetComponentInChildren<MacroBooster>().OnClic();
            server.RunUntil(() => !area.IsActive);

            string[] cards = { "02_0", "02_1", "13_0" };
            Assert.All(cards, card => Assert.True(GameTools.Player.Collection.GetPartState(card)));
            Assert.False(GameTools.Player.Collection.GetPartState("13_1"));
            Assert.True(CollectionManager.GetCollectionItem(2).Parts[0].JustUnlocked);
            Assert.Equal("[{\"id\":0},{\"id\":1}]", server.Stored("Collector")["collection"]["02"]["not_collected"].ToJsonString());
            // In the collection, the player taps the first new card of the pack's mercenary.
            ShowCollection(hub);
            NewCardInUI card = System.Array.Find(hub.MyCollection.GetComponentsInChildren<NewCardInUI>(), c => c.Part.Parent.ID == "02" && c.Part.ID == 0);
            card.SendMessage("OnPress", true);
            server.RunUntil(() => server.Stored("Collector")["collection"]["02"]["not_collected"].AsArray().Count == 1);

            // Back on the hub, the player claims the free pack.
            hub.HideCollection();
            HubJobTests.RunUntil(() => !LevelCreationSubMenus.MenuActivated, 10);
            free.Click();
            server.RunUntil(() => free.LabelTime.text.StartsWith("07h59"));
            // Opened, the free pack brings the player the silver card still missing, and a duplicate of the card he
            // collected, which stays collected, for its prism.
            area.CenterAnchor.GetComponentInChildren<MacroBooster>().OnClic();
            server.RunUntil(() => !area.IsActive);
            Assert.True(GameTools.Player.Collection.GetPartState("13_1"));
            Assert.Equal("Card_Double", area.DoubleLabel.GetComponent<UILabel>().text);
            HubJobTests.RunUntil(() => hub.HardCurrencyLabel.text == "31", 10);
            Assert.Equal("31", hub.HardCurrencyLabel.text);
            Assert.Equal("[{\"id\":1}]", server.Stored("Collector")["collection"]["02"]["not_collected"].ToJsonString());

            // With both silver gatling cards, the player buys the gatling in his collection for its platinum card's price.
            ShowCollection(hub);
            // The gatling's two new cards, the pack's and the free pack's, show once each on its board.
            Assert.Equal(2, System.Array.FindAll(hub.MyCollection.GetComponentsInChildren<NewCardInUI>(), c => c.Part.Parent.ID == "13").Length);
            NetworkPlayer pulled = BuyWhole(server, "13", "25");
            Assert.Equal(6, pulled.HardCurrency);
            Assert.Contains("\"id\":2", server.Stored("Collector")["collection"]["13"]["unlocked"].ToJsonString());
        }
    }

    /// <summary>A player with both silver gatling cards but too few prisms doesn't get the gatling when he confirms its price.</summary>
    [Fact]
    public void GatlingIsNotGivenForTooFewPrisms()
    {
        using (Online server = new Online())
        {
            server.Player("Saver", 2, () =>
            {
                Online.Update(("hard_currency", 20), ("tutorial_step", 50));
                Online.SetData("ToolTipsId", 0);
                NetworkWrapper.Instance.CollectCard("13", 0);
                NetworkWrapper.Instance.CollectCard("13", 1);
            });
            HubCollection();
            NetworkPlayer pulled = BuyWhole(server, "13", "25");
            Assert.Equal(20, pulled.HardCurrency);
            Assert.Equal("[{\"id\":0},{\"id\":1}]", server.Stored("Saver")["collection"]["13"]["unlocked"].ToJsonString());
        }
    }

    /// <summary>The player opens the idle hub's collection on its Attack tab, which lists the mercenaries.</summary>
    private static void ShowCollection(LevelCreation hub)
    {
        hub.ShowCollection();
        hub.MyCollection.BoardsGrid.GetComponent<GridCollection>().ShowCategory(CollectionCategory.Attack);
        EngineLoop.RunSeconds(2);
    }

    /// <summary>The translations that the Splash scene left; the hub, whose collection the player opens once it is idle.</summary>
    private static void HubCollection()
    {
        SplashTests.Localisation();
        LevelCreation hub = HubJobTests.Hub();
        HubJobTests.RunUntil(() => hub.AnimationEnded, 30);
        ShowCollection(hub);
    }

    /// <summary>
    /// Item 02 bought whole at its board, its cards bought from the store for the price shown; refused by the
    /// store while his prisms, spent elsewhere since his pull, fall short: his prisms and cards unchanged.
    /// </summary>
    [Fact]
    public void ItemIsBoughtWholeFromTheStoreUnlessThePrismsFallShort()
    {
        using (Online server = new Online())
        {
            server.Player("Buyer", 2, () =>
            {
                Online.Update(("hard_currency", 20), ("tutorial_step", 50));
                Online.SetData("ToolTipsId", 0);
            });
            new GameObject("ShopInfos").AddComponent<ShopInfo>();
            HubCollection();
            server.RunUntil(() => ShopInfo.Instance.IsReady);
            // His prisms, spent elsewhere since his pull, fall one short of the price that the board shows.
            Online.Update(("hard_currency", 19));
            NetworkPlayer pulled = BuyWhole(server, "02", "20");
            Assert.Equal(19, pulled.HardCurrency);
            Assert.Equal(20, GameTools.Player.HardCurrency);
            Assert.DoesNotContain("\"02\"", pulled.CollectionRawData);

            // Back at the price, he buys the item: its two silver cards and its gold card, each at its price.
            Online.Update(("hard_currency", 20));
            pulled = BuyWhole(server, "02", "20");
            Assert.Equal(0, pulled.HardCurrency);
            Assert.Equal(0, GameTools.Player.HardCurrency);
            Assert.Equal(3, SimpleJSON.JSON.Parse(pulled.CollectionRawData)["02"]["unlocked"].Count);
        }
    }

    /// <summary>
    /// The player taps the item's board's buy button in the collection (its root holding the confirmation, as the
    /// scene does), checks the price shown and confirms it; the player pulled at the next session.
    /// </summary>
    private static NetworkPlayer BuyWhole(Online server, string item, string price)
    {
        CollectionRoot root = GameObject.Find("Collection").GetComponent<CollectionRoot>();
        CollectionBoard board = System.Array.Find(Object.FindObjectsOfType<CollectionBoard>(), b => b.Item != null && b.Item.ID == item);
        board.CollectButton.SendMessage("OnPress", true);
        server.RunUntil(() => root.ValidationWindow.gameObject.activeSelf);
        Assert.Equal(price, root.ValidationWindow.YesButtonLabel.text);
        root.ValidationWindow.YesMoneyButton.SendMessage("OnPress", true);
        EngineLoop.RunSeconds(2f);
        NetworkPlayer pulled = null;
        NetworkWrapper.Instance.PullPlayer(GameTools.GetPlayerPseudo(), GameTools.GetPlayerHash(), (state, node) => pulled = new NetworkPlayer(GameTools.GetPlayerPseudo(), node));
        server.RunUntil(() => pulled != null);
        return pulled;
    }

    /// <summary>The collection screen: its grid and the board rows the scene wires.</summary>
    internal static CollectionManagerUI Collection()
    {
        GameObject go = new GameObject("Collection");
        go.SetActive(false);
        CollectionManagerUI collection = go.AddComponent<CollectionManagerUI>();
        collection.CSVFile = Resources.Load("Collection/Collection") as TextAsset;
        collection.BoardsGrid = Child(go, "Grid");
        collection.BoardsGrid.AddComponent<UIGrid>();
        collection.BoardsGrid.AddComponent<GridCollection>().buttons = new List<CollectionCategoryButton>();
        GameObject board = collection.BoardPrefab = new GameObject("Board");
        board.SetActive(false);
        CollectionBoard row = board.AddComponent<CollectionBoard>();
        Child(Child(board, "CollectionIllu"), "Texture").AddComponent<UITexture>();
        row.CollectionCache = Child(board, "Cache");
        row.TitleLabel = Child(board, "Title").AddComponent<UILabel>();
        row.CollectButton = Child(board, "Collect");
        BuyCardButton buy = row.CollectButton.AddComponent<BuyCardButton>();
        buy.BuySprites = Child(row.CollectButton, "BuySprites");
        Child(buy.BuySprites, "Price").AddComponent<UILabel>();
        buy.SpritePrism = Child(buy.BuySprites, "Prism").AddComponent<UISprite>();
        buy.Feedback = Child(row.CollectButton, "Feedback");
        buy.Feedback.AddComponent<UILabel>();
        buy.ItemParent = row;
        HubJobTests.Button(row.CollectButton, buy, "ButtonClic");
        row.ActivationButton = Child(board, "Activation");
        CollectionFamePin pin = row.ActivationButton.AddComponent<CollectionFamePin>();
        pin.ItemParent = row;
        pin.EquipThumb = Child(row.ActivationButton, "Thumb");
        pin.ColoredSprite = Child(row.ActivationButton, "Colored").AddComponent<UISprite>();
        row.LabelTimer = Child(board, "Timer").AddComponent<UILabel>();
        row.LabelTimer.gameObject.SetActive(false);
        row.MercsValid = Child(board, "MercsValid");
        board.SetActive(true);
        collection.lockprefab = new GameObject("Lock");
        Child(collection.lockprefab, "BG").AddComponent<UISprite>();
        // The card shown on a board for each part not yet collected.
        collection.NewCardMenuPrefab = new GameObject("NewCard");
        collection.NewCardMenuPrefab.AddComponent<BoxCollider>();
        NewCardInUI newCard = collection.NewCardMenuPrefab.AddComponent<NewCardInUI>();
        newCard.Animator = collection.NewCardMenuPrefab.AddComponent<SpriteAnimable>();
        newCard.Animator.Animations = new List<SpriteAnimableAnimation>();
        Child(collection.NewCardMenuPrefab, "BG").AddComponent<UISprite>();
        // The root above the boards: the prisms counter and the confirmation of a purchase.
        CollectionRoot root = go.AddComponent<CollectionRoot>();
        root.HardCurrencyLabel = Child(go, "HardCurrency").AddComponent<UILabel>();
        root.Feedback = Child(go, "Feedback");
        root.Feedback.AddComponent<UILabel>();
        root.ValidationWindow = PurchaseTests.Confirmation(go);
        go.SetActive(true);
        return collection;
    }

    /// <summary>The hub's booster area ("BoosterMacroManager") and the pack it opens.</summary>
    private static BoosterArea Boosters()
    {
        GameObject go = new GameObject("BoosterArea");
        go.tag = "BoosterMacroManager";
        BoosterArea area = go.AddComponent<BoosterArea>();
        area.Grey = Child(go, "Grey");
        area.Grey.AddComponent<UITexture>();
        area.CollectionButton = Child(go, "CollectionButton");
        area.CollectionButton.AddComponent<UISprite>();
        area.CenterAnchor = Child(go, "Center");
        area.BottomLeftAnchor = Child(go, "BottomLeft");
        area.DoubleLabel = Child(go, "Double");
        area.DoubleLabel.AddComponent<UILabel>();
        area.DoubleLabel.AddComponent<SpriteAnimable>().Animations = new List<SpriteAnimableAnimation>();
        GameObject pack = area.MacroBoosterPrefab = new GameObject("MacroBooster");
        pack.SetActive(false);
        pack.AddComponent<UIButton>();
        pack.AddComponent<BoxCollider>();
        pack.AddComponent<SpriteAnimable>().Animations = new List<SpriteAnimableAnimation>();
        MacroBooster booster = pack.AddComponent<MacroBooster>();
        booster.Visual = Child(pack, "Visual").AddComponent<UITexture>();
        GameObject reward = new GameObject("Reward");
        booster.MacroBoosterRewardPrefab = reward.AddComponent<MapCreationBoosterReward>();
        booster.MacroBoosterRewardPrefab.Visual = Child(reward, "Visual").AddComponent<UISprite>();
        booster.MacroBoosterRewardPrefab.DoubleLabel = Child(reward, "Double").AddComponent<UILabel>();
        pack.SetActive(true);
        return area;
    }

    /// <summary>The hub's free pack button.</summary>
    private static FreeBoosterManager FreePack()
    {
        GameObject go = new GameObject("FreeBooster");
        FreeBoosterManager free = go.AddComponent<FreeBoosterManager>();
        free.TextureBoosters = new[] { Child(go, "Texture").AddComponent<UISprite>() };
        free.LabelTime = Child(Child(go, "Time"), "Label").AddComponent<UILabel>();
        free.CircleInline = Child(go, "Circle");
        return free;
    }

    /// <summary>
    /// The Colour War screen reads the season from the server: before any game of the
    /// season, every colour stands at 0; after a won attack, it plays the season from its opening
    /// state: the winner's colour scores with its crown, its path takes the conquered hexagon, and
    /// the season's countdown runs; after a second win the screen plays it and the path holds two.
    /// </summary>
    [Fact]
    public void ColourWarSeasonShowsTheWinningColourAheadWithItsConqueredHexagon()
    {
        using (Online server = new Online())
        {
            Succes();
            server.Player("Warrior", 2, () => { Online.SetData("TutoGDC", 1); Online.Update(("tutorial_step", 50)); });
            int blue = (int)server.Stored("Blue")["id"];
            ColorwarContainer season = ColourWar();
            server.RunUntil(() => season.TimeEnd != default(System.DateTime));
            EngineLoop.Run(5);
            Assert.All(season.Scores, s => Assert.Equal("0", s.LabelScore.text));
            Assert.Matches(@"^\d+:\d\d:\d\d:\d\d$", season.LabelDateColorWar.text);

            // A win: shown again, the screen starts from the season's opening state and plays the win; a second win
            // is played from the first, whose colour then leads the scores.
            for (int win = 1; win <= 2; win++)
            {
                bool stored = false;
                NetworkWrapper.Instance.StoreGame(new GameStoreDatas(true, GameTools.Player.ID, blue, new JSONClass(), string.Empty, 10, -10, new JSONClass()), (state, node) => stored = true);
                server.RunUntil(() => stored);
                Object.Destroy(season.gameObject);
                EngineLoop.Run(1);
                season = ColourWar();
                server.RunUntil(() => season.TimeEnd != default(System.DateTime));
                ColorScoreUI own = System.Array.Find(season.Scores, s => s.SortingColorIndex == 2);
                Assert.Equal((win - 1).ToString(), own.LabelScore.text);
                EngineLoop.RunSeconds(20f);
                Assert.Equal(win.ToString(), own.LabelScore.text);
                Assert.True(own.BigCrown.activeSelf);
                Assert.Equal("0", System.Array.Find(season.Scores, s => s.SortingColorIndex == 0).LabelScore.text);
                int hexagons = 0;
                season.ColorWarPathRoots[2].HexaProgression.ForEach(h => hexagons += System.Array.FindAll(h.Hexagons, x => x.gameObject.activeSelf).Length);
                Assert.Equal(win, hexagons);
                Assert.Equal(0, season.ColorWarPathRoots[0].HexaProgression[0].SubHexaActivated);
            }
            Assert.Equal(2, season.Scores[0].SortingColorIndex);
        }
    }

    /// <summary>
    /// The day's colour bonus and support bonus go to the colour last in the season's points (after a win of
    /// Green's, colour 1: colour 5, the last of the five still at 0): the Colour War screen's roll stops on that colour
    /// and shows the bonus with the time left in the day to its player, whose attack map then offers both bonuses; a
    /// player of another colour gets neither.
    /// </summary>
    [Fact]
    public void ColourWarBonusReachesThePlayerOfItsColourOnly()
    {
        using (Online server = new Online())
        {
            Succes();
            Online.StoreGame("Green", "Blue", true, 10, -10, "{}", string.Empty, server.RunUntil);
            ColorWarBonusRoll Roll(string name, int colour)
            {
                // The gatling bonus asks for the item 02 owned (its three cards).
                server.Player(name, colour, () =>
                {
                    Online.SetData("TutoGDC", 1);
                    Online.Update(("tutorial_step", 50));
                    for (int card = 0; card < 3; card++)
                    {
                        NetworkWrapper.Instance.CollectCard("02", card);
                    }
                });
                // The hub, which sets up his collection, before the Colour War screen.
                LevelCreation hub = HubJobTests.Hub();
                HubJobTests.RunUntil(() => hub.AnimationEnded, 30);
                ColorwarContainer season = ColourWar();
                server.RunUntil(() => season.BonusRoll.activeSelf);
                EngineLoop.RunSeconds(20f);
                return season.ColorWarBonusRoll;
            }
            LevelAttack AttackMap()
            {
                Application.LoadLevel("LevelAttack");
                EngineLoop.Run(1);
                // The scene's mercenaries: the gatling.
                GameObject mercenaries = new GameObject("MercenariesManager");
                mercenaries.SetActive(false);
                mercenaries.AddComponent<MercenariesManager>().Mercenaries = new List<MercenariesManager.MercenaryInfos> { new MercenariesManager.MercenaryInfos { Index = 2, Name = "Gatling" } };
                mercenaries.SetActive(true);
                LevelAttack attack = HubJobTests.AttackScene("Green");
                attack.BonusCWButton.SetActive(false);
                GameObject parent = Child(attack.BonusCWButton, "Parent");
                Child(parent, "BG_Color").AddComponent<UISprite>();
                attack.Bonus1Button = Child(parent, "Bonus1").transform;
                attack.Bonus2Button = Child(parent, "Bonus2").transform;
                Child(attack.Bonus1Button.gameObject, "Bonus_Img").AddComponent<UISprite>();
                Child(attack.Bonus2Button.gameObject, "Bonus_Img").AddComponent<UISprite>();
                server.RunUntil(() => attack.Started);
                EngineLoop.RunSeconds(5f);
                return attack;
            }

            ColorWarBonusRoll roll = Roll("Last", 5);
            ColorWarBonusInformations bonus = ColorWarState.CurrentBonus;
            Assert.NotEqual(ColorWarState.ColorWarBonus.None, bonus.BonusType);
            Assert.Equal(bonus.Description, roll.LabelDescription.text);
            Assert.Equal(new[] { false, false, false, false, false, true }, System.Array.ConvertAll(roll.ColorOutlines, o => o.activeSelf));
            System.TimeSpan left = System.DateTime.Today.AddDays(1) - System.DateTime.Now - System.TimeSpan.Parse(roll.LabelTimer.text);
            Assert.InRange(left.TotalMinutes, 0, 2);
            Assert.True(ColorWarState.HasSupportBonus());
            LevelAttack attack = AttackMap();
            Assert.True(attack.BonusCWButton.activeSelf);
            Assert.Equal(bonus.SpriteName, attack.Bonus1Button.Find("Bonus_Img").GetComponent<UISprite>().spriteName);
            Assert.Equal(ColorWarState.GetSupportBonus().SpriteName, attack.Bonus2Button.Find("Bonus_Img").GetComponent<UISprite>().spriteName);

            Roll("Other", 2);
            Assert.Equal(ColorWarState.ColorWarBonus.None, ColorWarState.CurrentBonus.BonusType);
            Assert.False(ColorWarState.HasSupportBonus());
            Assert.False(AttackMap().BonusCWButton.activeSelf);
        }
    }

    /// <summary>
    /// The Colour War screen, as the scene wires it: its panel button, score boxes, the six colours' paths and the bonus
    /// roll, which holds each bonus's and support bonus's description and picture (named here after the bonus).
    /// </summary>
    private static ColorwarContainer ColourWar()
    {
        GameObject panelButton = new GameObject("ColorWarPanelButton");
        panelButton.SetActive(false);
        panelButton.AddComponent<ColorWarPanelButton>().Grey = Child(panelButton, "Grey");
        panelButton.GetComponent<ColorWarPanelButton>().InfoPanel = Child(panelButton, "Info");
        panelButton.SetActive(true);
        GameObject go = new GameObject("ColorWar");
        go.SetActive(false);
        ColorwarContainer season = go.AddComponent<ColorwarContainer>();
        season.Couronne = Child(go, "Couronne");
        season.InfoPanel = Child(go, "Info");
        season.HomeRoot = Child(go, "Home");
        season.ScorePanel = Child(go, "Scores");
        season.LabelDateColorWar = Child(Child(go, "Date").AddComponent<UILabel>().gameObject, "Label").AddComponent<UILabel>();
        season.LabelDateNextTurn = Child(go, "NextTurn").AddComponent<UILabel>();
        season.ColorWarButton = new List<ColorWarButton>();
        season.ColorWarPathRoots = new ColorWarPathRoot[6];
        season.Scores = new ColorScoreUI[6];
        for (int colour = 0; colour < 6; colour++)
        {
            GameObject score = Child(season.ScorePanel, "Score" + colour);
            ColorScoreUI ui = season.Scores[colour] = score.AddComponent<ColorScoreUI>();
            ui.BGColor = score.AddComponent<UISprite>();
            ui.LabelScore = Child(score, "Label").AddComponent<UILabel>();
            ui.LittleCrown = Child(score, "LittleCrown");
            ui.BigCrown = Child(score, "BigCrown");
            ui.GiftSprite = Child(score, "Gift").AddComponent<UISprite>();
            GameObject path = Child(go, "Path" + colour);
            ColorWarPathRoot root = season.ColorWarPathRoots[colour] = path.AddComponent<ColorWarPathRoot>();
            root.ColorIndex = colour;
            root.OpponnentPastille = Child(path, "Opponent");
            root.OpponentLink = Child(path, "Link").AddComponent<UISprite>();
            root.SpriteOutline = Child(path, "Outline");
            root.HexaProgression = new List<ColorWarHexaProgression>();
            for (int big = 0; big < 4; big++)
            {
                GameObject hexa = Child(path, "Hexa" + big);
                hexa.AddComponent<UISprite>();
                ColorWarHexaProgression progression = hexa.AddComponent<ColorWarHexaProgression>();
                progression.Hexagons = new UISprite[3];
                progression.hexaSpot = new List<Transform>();
                for (int sub = 0; sub < 3; sub++)
                {
                    progression.Hexagons[sub] = Child(hexa, "Sub" + sub).AddComponent<UISprite>();
                    progression.Hexagons[sub].gameObject.SetActive(false);
                    progression.hexaSpot.Add(Child(hexa, "Spot" + sub).transform);
                }
                root.HexaProgression.Add(progression);
            }
        }
        season.BonusRoll = Child(go, "BonusRoll");
        season.BonusRoll.AddComponent<UIPanel>();
        season.BonusRoll.AddComponent<BoxCollider>();
        ColorWarBonusRoll roll = season.ColorWarBonusRoll = season.BonusRoll.AddComponent<ColorWarBonusRoll>();
        roll.ScreenCenter = Child(go, "Center").transform;
        roll.WindowText = Child(season.BonusRoll, "Window");
        roll.Counter = Child(season.BonusRoll, "Counter");
        roll.ColorOutlines = new GameObject[6];
        for (int colour = 0; colour < 6; colour++)
        {
            roll.ColorOutlines[colour] = Child(season.BonusRoll, "Outline" + colour);
            roll.ColorOutlines[colour].SetActive(false);
        }
        roll.SpriteGift = Child(season.BonusRoll, "Gift").AddComponent<UISprite>();
        roll.SpriteGiftColor = Child(season.BonusRoll, "GiftColor").AddComponent<UISprite>();
        roll.LabelDescription = Child(season.BonusRoll, "Description").AddComponent<UILabel>();
        roll.LabelTimer = Child(season.BonusRoll, "Timer").AddComponent<UILabel>();
        roll.BackgroundGrey = Child(season.BonusRoll, "Grey").AddComponent<UISprite>();
        roll.BonusInformations = new List<ColorWarBonusInformations>();
        foreach (ColorWarState.ColorWarBonus bonus in System.Enum.GetValues(typeof(ColorWarState.ColorWarBonus)))
        {
            roll.BonusInformations.Add(new ColorWarBonusInformations { BonusType = bonus, Description = bonus + " description", SpriteName = bonus.ToString() });
        }
        roll.SupportBonusInformations = new List<ColorWarBonusSupportInformations>();
        foreach (ColorWarState.ColorWarBonusSupport bonus in System.Enum.GetValues(typeof(ColorWarState.ColorWarBonusSupport)))
        {
            roll.SupportBonusInformations.Add(new ColorWarBonusSupportInformations { BonusType = bonus, Description = bonus + " description", SpriteName = bonus.ToString() });
        }
        go.SetActive(true);
        return season;
    }

    /// <summary>The map tutorials' additive scene: the hand ("HandRootMacro") and the text panel, whose validate button is returned.</summary>
    internal static PauseButtonValider HandRoot()
    {
        GameObject handRoot = new GameObject("HandRootMacro");
        GameObject camera = Child(handRoot, "Camera");
        Child(Child(handRoot, "Hand"), "Sprite").AddComponent<SpriteAnimable>().Animations = new List<SpriteAnimableAnimation>();
        TutorialHandManager hand = handRoot.transform.Find("Hand").gameObject.AddComponent<TutorialHandManager>();
        hand.PointPrisonnerEnable = false;
        hand.Root = handRoot.AddComponent<UIRoot>();
        hand.HandCamera = camera.AddComponent<Camera>();
        GameObject container = Child(Child(Child(camera, "Panel"), "bottom"), "container");
        container.AddComponent<SpriteAnimable>().Animations = new List<SpriteAnimableAnimation>();
        container.AddComponent<UIPlayTween>();
        Child(Child(container, "BG"), "TutoTxt").AddComponent<UILabel>();
        GameObject validate = Child(container, "TutoValidButton");
        validate.AddComponent<BoxCollider>();
        return validate.AddComponent<PauseButtonValider>();
    }

    /// <summary>
    /// The workshop, opened from the hub's button, opens on the player's saved boss, built
    /// from its part prefabs; a short slot does not offer the cannon of the other one; an owned
    /// cannon swapped in is stored on the server at once, an unowned one is priced and kept out of
    /// the saved boss; the boss comes back from the server with its parts, and the test fight
    /// brings it down in the boss level.
    /// </summary>
    [Fact]
    public void WorkshopSavesOwnedModulesToTheServerAndKeepsUnownedOnesOut()
    {
        using (Online server = new Online())
        {
            Succes();
            server.Player("Builder", 1);
            // The translations that the Splash scene left; the boss tutorial played to its end, and a light cannon won since.
            SplashTests.Localisation();
            HubJobTests.BossWalkthrough();
            NetworkWrapper.Instance.CollectCard("851", 0);
            BossWorkShopRoot workshop = HubJobTests.NextSessionWorkshop();
            EngineLoop.RunSeconds(2f);
            Assert.Equal("5", workshop.ActivatePriceLabel.text);
            BossGenericMonoBehavior boss = GameObject.FindWithTag("BossRender").GetComponentInChildren<BossGenericMonoBehavior>();
            Assert.Equal("CaterpillarTracks(Clone)", boss.Legs.name);
            Assert.Equal("MissileLauncher(Clone)", boss.LongCannon.name);
            Assert.Equal("HeavyCannon(Clone)", boss.Cannons[0].name);
            Assert.Equal("MineLauncher(Clone)", boss.Cannons[1].name);

            workshop.ModuleRoot.ShortModuleLeft.OnClic();
            Assert.False(workshop.Inventory.GetModule(821, ModuleType.SHORT).activeSelf);
            workshop.Inventory.GetModule(851, ModuleType.SHORT).GetComponent<ModuleSelector>().OnSingleClick();
            server.RunUntil(() => (int)server.Stored("Builder")["boss"]["Cannon1"]["ID"] == 851);
            EngineLoop.RunSeconds(2f);
            Assert.Equal("LightCannon(Clone)", boss.Cannons[1].name);

            workshop.ModuleRoot.ShortModuleRight.OnClic();
            workshop.Inventory.GetModule(850, ModuleType.SHORT).GetComponent<ModuleSelector>().OnSingleClick();
            Assert.True(workshop.EquipeButton.GetComponent<EquipeModuleButton>().PriceRoot.activeInHierarchy);
            Assert.Equal(850, workshop.CurrentData.Cannon0.Id);
            workshop.SaveBoss();

            NetworkPlayer stored = null;
            NetworkWrapper.Instance.PullPlayer("Builder", GameTools.GetPlayerHash(), (state, node) => stored = new NetworkPlayer("Builder", node));
            server.RunUntil(() => stored != null);
            Assert.Equal("BossGeneric/Legs/CaterpillarTracks", stored.SaveBossData.Legs.PrefabPath);
            Assert.Equal("BossGeneric/LongCannon/MissileLauncher", stored.SaveBossData.LongCannon.PrefabPath);
            Assert.Equal("BossGeneric/Cannon/HeavyCannon", stored.SaveBossData.Cannon0.PrefabPath);
            Assert.Equal("BossGeneric/LongCannon/LightCannon", stored.SaveBossData.Cannon1.PrefabPath);
            Assert.Equal(851, GameTools.Player.SaveBossData.Cannon1.Id);

            workshop.TestBoss();
            new GameObject("LoadingScreen").AddComponent<LoadingScreen>();
            server.RunUntil(() => Application.loadedLevelName == "BOSS");
            Assert.Equal(ClassicGameplay.BossModeState.Test, ClassicGameplay.BossModeActive);

            BattleTests.BuildBossLevel();
            EngineLoop.RunSeconds(4f);
            BattleTests.TouchGround(new Vector3(0f, 0f, 30f));
            EngineLoop.RunSeconds(5f);
            BossGenericMonoBehavior fought = SoldiersManager.Instance.GetSquad(0, 100).FirstUnit.GameObject.GetComponent<BossGenericMonoBehavior>();
            Assert.Equal("LightCannon(Clone)", fought.Cannons[1].name);
        }
    }

    /// <summary>
    /// The workshop panel as the hub's prefab holds it (its slots, inventory with its selector, upgrade
    /// row and buttons), and the scene's boss render spot, tagged "BossRender".
    /// </summary>
    internal static BossWorkShopRoot Workshop()
    {
        GameObject render = new GameObject("BossRender") { tag = "BossRender" };
        BossInfoContainer spot = render.AddComponent<BossInfoContainer>();
        spot.BossRenderSpawn = Child(render, "Spawn");
        spot.BossRenderSpawn.AddComponent<BossRender>().RenderCamera = Child(render, "Camera").AddComponent<Camera>();

        GameObject go = new GameObject("BossWorkshop");
        go.SetActive(false);
        BossWorkShopRoot workshop = go.AddComponent<BossWorkShopRoot>();
        workshop.BossViewTexture = Child(go, "BossView").AddComponent<UITexture>();
        workshop.ActivatePriceLabel = Child(go, "ActivatePrice").AddComponent<UILabel>();
        workshop.ButtonActivate = Child(go, "Activate");
        workshop.ButtonActivate.AddComponent<BoxCollider>();
        workshop.ButtonActivate.AddComponent<UIButton>().onClick.Add(new EventDelegate(workshop, "ActiveBoss"));
        workshop.ActivatedButton = Child(go, "Activated");
        workshop.RightPanelTuto = Child(go, "RightPanelTuto");
        workshop.PreviewParent = Child(go, "PreviewParent");
        workshop.EquipeButton = Child(go, "Equip");
        workshop.EquipeButton.AddComponent<UIButton>();
        EquipeModuleButton equip = workshop.EquipeButton.AddComponent<EquipeModuleButton>();
        equip.Workshop = workshop;
        equip.Preview = Child(workshop.PreviewParent, "Preview").AddComponent<SpriteSwapper>();
        equip.Preview.Sprites = new List<Texture>();
        equip.Preview.UITextures = new List<UITexture>();
        equip.SelectionWindow = Child(workshop.PreviewParent, "Selection").AddComponent<UISprite>();
        equip.PriceRoot = Child(workshop.EquipeButton, "Price");
        equip.PriceLabel = Child(equip.PriceRoot, "Label").AddComponent<UILabel>();

        ModuleUpgradeRoot upgrades = Child(go, "Upgrades").AddComponent<ModuleUpgradeRoot>();
        upgrades.Filter = Child(upgrades.gameObject, "Filter");
        upgrades.SelectionWindow = Child(upgrades.gameObject, "Selection").AddComponent<UISprite>();
        upgrades.Upgrade01 = Upgrade(upgrades, equip, BossMonoBehavior.BossPartCannonType.UpgradeA);
        upgrades.Upgrade02 = Upgrade(upgrades, equip, BossMonoBehavior.BossPartCannonType.UpgradeB);
        upgrades.Upgrade03 = Upgrade(upgrades, equip, BossMonoBehavior.BossPartCannonType.UpgradeC);

        BossInventory inventory = workshop.Inventory = Child(go, "Inventory").AddComponent<BossInventory>();
        inventory.Panel = inventory.gameObject.AddComponent<UIPanel>();
        inventory.DragPanel = Child(inventory.gameObject, "Drag").AddComponent<UIDraggablePanel>();
        inventory.DragPanel.gameObject.AddComponent<UIPanel>();
        inventory.InventoryGrid = Child(inventory.DragPanel.gameObject, "Grid").AddComponent<UIGrid>();
        GameObject selector = inventory.ModuleSelectorPrefab = Child(go, "ModuleSelector");
        selector.SetActive(false);
        selector.AddComponent<BoxCollider>();
        ModuleSelector module = selector.AddComponent<ModuleSelector>();
        module.Sprite = Child(selector, "Sprite").AddComponent<UISprite>();
        module.Outline = Child(selector, "Outline");
        module.UpgradeRoot = upgrades;
        module.EquipeButton = equip;

        BossModuleRoot slots = workshop.ModuleRoot = Child(go, "Slots").AddComponent<BossModuleRoot>();
        slots.UpgradeRoot = upgrades;
        slots.MoveModule = Slot(slots, ModuleType.MOVE, equip);
        slots.ShortModuleLeft = Slot(slots, ModuleType.SHORT, equip);
        slots.ShortModuleRight = Slot(slots, ModuleType.SHORT, equip);
        slots.ShortModuleLeft.SameTypeSlot = slots.ShortModuleRight;
        slots.ShortModuleRight.SameTypeSlot = slots.ShortModuleLeft;
        slots.LongModule = Slot(slots, ModuleType.LONG, equip);
        slots.FrontModule = Slot(slots, ModuleType.FRONT_DECO, equip);
        slots.BackModule = Slot(slots, ModuleType.BACK_DECO, equip);
        go.SetActive(true);
        return workshop;
    }

    private static ModuleSlot Slot(BossModuleRoot slots, ModuleType type, EquipeModuleButton equip)
    {
        GameObject go = Child(slots.gameObject, type.ToString());
        go.AddComponent<UIButton>();
        ModuleSlot slot = go.AddComponent<ModuleSlot>();
        slot.ModuleType = type;
        slot.Inventory = equip.Workshop.Inventory;
        slot.UpgradeRoot = slots.UpgradeRoot.gameObject;
        slot.Visual = Child(go, "Visual").AddComponent<UISprite>();
        slot.Outline = Child(go, "Outline");
        slot.EquipeButton = equip;
        return slot;
    }

    private static ModuleUpgradeSelector Upgrade(ModuleUpgradeRoot root, EquipeModuleButton equip, BossMonoBehavior.BossPartCannonType index)
    {
        GameObject go = Child(root.gameObject, index.ToString());
        go.AddComponent<UIButton>();
        ModuleUpgradeSelector upgrade = go.AddComponent<ModuleUpgradeSelector>();
        upgrade.UpgradeIndex = index;
        upgrade.Root = root;
        upgrade.EquipButton = equip;
        upgrade.OnButton = Child(go, "On");
        upgrade.OffButton = Child(go, "Off");
        upgrade.LockInfoOn = Child(go, "LockOn");
        upgrade.LockInfoOff = Child(go, "LockOff");
        return upgrade;
    }

    private static void OfflinePlayer()
    {
        NetworkWrapper.Instance.OldCreateAccount("Bob", 2, (state, node) => { });
        NetworkWrapper.Instance.PullPlayer("Bob", OfflineVersion.Hash, (state, node) => GameTools.Player = new NetworkPlayer("Bob", node));
    }

    /// <summary>The achievements manager as the first scene holds it, with the shipped CSV.</summary>
    internal static SuccesManager Succes()
    {
        GameObject go = new GameObject("SuccesManager");
        go.SetActive(false);
        SuccesManager manager = go.AddComponent<SuccesManager>();
        manager.CSVFiles = new List<TextAsset> { Resources.Load("Succes/Succes") as TextAsset };
        go.SetActive(true);
        return manager;
    }

    /// <summary>What the hub leaves for the meta panels: its inventory and the item catalogue (no scene Awake).</summary>
    internal static LevelCreation Hub()
    {
        GameObject items = new GameObject("MacroItemInfos");
        items.AddComponent<MacroItemInfos>().Items = new List<ItemInfos>();
        GameObject go = new GameObject("LevelCreation");
        go.SetActive(false);
        LevelCreation hub = go.AddComponent<LevelCreation>();
        hub.Inventory = new Inventory();
        hub.MoneyLabel = Child(go, "MoneyLabel").AddComponent<UILabel>();
        hub.KeyLabel = Child(go, "KeyLabel").AddComponent<UILabel>();
        hub.HardCurrencyLabel = Child(go, "HardCurrencyLabel").AddComponent<UILabel>();
        LevelCreation.Instance = hub;
        return hub;
    }
    internal static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }
}
