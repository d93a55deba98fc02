/*
 * Builds and drives one vertical branch of a tech tree: Initialize creates one node object per
 * TechTreeNode along the Son chain plus a closing Seuil node in a UIGrid, then selection, buying
 * and unbuying update those nodes and the saved tree. Selecting a node marks the branch selected
 * and sets target values (m_CollidExpectedBox, m_CollidExpectedBoxAnticipation, RecenterTimer).
 * Update then animates m_CollidBoxScale between 1 (narrow) and 2 (wide) and resizes the collider,
 * sprites and offsets to match. Initialize must run before Update, because Update and
 * SetVisualSize use the grid, tweener, grey background and sprite-width table it fills in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TechTreeBranch : MonoBehaviour
{
    public GameObject Visual;
    public GameObject BranchPanel;
    public GameObject ScrollBar;
    public GameObject NodeDescriptionPanel;
    public bool HalfSizeBoxMarge = false;
    public TechTreeNode BranchNodeRoot;
    public GameObject BranchNodePrefab;
    public GameObject BranchNodeSeuilPrefab;
    public GameObject DragPanel;
    public GameObject CloseButton;
    public Transform BranchTitle;
    [NonSerialized]
    [HideInInspector]
    public GameObject BranchNodeRootGameObject;

    /// <summary>
    /// Must be called once before the branch is used. BoxWidth is replaced by the collider's real
    /// width, and each sprite's width is recorded after the tree is created so that SetVisualSize
    /// can widen from it.
    /// </summary>
    public void Initialize()
    {
        CloseButton = transform.FindChild("TweenGOPosition/NodeDesc/Close").gameObject;
        m_InitialPosition = transform.localPosition;
        m_LastScale = transform.localScale;
        BoxWidth = (int)(collider as BoxCollider).size.x;
        _Tree =  GameObject.Find("TechTree").GetComponent<TechTreeSpace.TechTree>();
        CreateTree();
        NodeDescriptionPanel.SetActive(false);
        SpriteToBaseSize = new Dictionary<UISprite, int>();
        List<UISprite> list = GenericTool.GetComponentsInChildren<UISprite>(Visual.transform);
        foreach (UISprite s in list)
        {
            // Guards against a sprite appearing twice in the list, which would make Add throw.
            if(!SpriteToBaseSize.ContainsKey(s))
                SpriteToBaseSize.Add(s, s.width);
        }
        _Tweener = GetComponent<UIPlayTween>();
        _nodeContainer = GetComponentInChildren<TreeNodeContainer>();
        _GreyBG = Visual.transform.Find("GreyBG").GetComponent<UISprite>();
    }

    void RefreshTree()
    {
        RefreshBranch();
        SendMessageUpwards("UpdatePlayerInfo");
    }

    /// <summary>
    /// Refreshes lock views and colliders. If any node shows its new-node pastille, it scrolls that
    /// node into view and leaves only that node clickable.
    /// </summary>
    public void RefreshBranch()
    {
        if (CloseButton != null)
        {
            bool tutoIsDone = GameTools.Player.TutorialStep >= 10;
            CloseButton.SetActive(tutoIsDone);
        }

        List<TechTreeGraphicNode> graphNodeList = GenericTool.GetComponentsInChildren<TechTreeGraphicNode>(transform);
        bool newGraphicNode = false;
        int newNodePos = 0;
        int Iter = 0;
        foreach (TechTreeGraphicNode gnode in graphNodeList)
        {
            // Node clicks are only allowed once TutorialStep is past 9.
            gnode.collider.enabled = GameTools.Player.TutorialStep > 9;
            gnode.SetNodeLock();
            gnode.SetUnLockView(_Tree);
            bool isActive = gnode.SetNewNodePastille(_Tree, true);
            newGraphicNode |= isActive;
            // If several nodes are new, the last one in child order wins.
            if (isActive) newNodePos = Iter;
            ++Iter;
        }

        if (newGraphicNode)
        {
            int valueChange = 0;
            // Scrolls only when the branch has more than 5 nodes and the new one is past index 3.
            // Example: 8 nodes, new node at index 5 gives limit = min(8-1-5, 2) = 2 and
            // valueChange = 5-4+2 = 3 cell heights.
            if (graphNodeList.Count > 5 && newNodePos > 3)
            {
                int limit = Mathf.Min(graphNodeList.Count - 1 - newNodePos, 2);
                valueChange = newNodePos - 4 + limit;
            }
            
            UIPanel panel = BranchPanel.GetComponent<UIPanel>();
            Vector4 range = panel.clipRange;
            // The clip range moves up by the same amount the panel moves down, so the visible
            // window stays put while the content scrolls.
            range.y = range.y + valueChange * _BranchGrid.cellHeight;
            panel.clipRange = range;
            panel.transform.localPosition = panel.transform.localPosition - new Vector3(0, valueChange * _BranchGrid.cellHeight, 0);
            // newGraphicNode is always true here, so dragging is switched off while a new node is
            // being shown.
            BranchPanel.GetComponent<UIDraggablePanel>().enabled = !newGraphicNode;
            for (int i = 0; i < graphNodeList.Count; ++i )
            {
                TechTreeGraphicNode gnode = graphNodeList[i];
                if (i != newNodePos)
                {
                    gnode.collider.enabled = false;
                }
            }
        }
    }

    public void ActiveBranchrootCollider()
    {
        BranchNodeRootGameObject.collider.enabled = true;
    }

    /// <summary>
    /// Walks the Son chain from BranchNodeRoot and creates one grid child per node. Names count
    /// down from "node99", and the Seuil node gets the next name after the last node.
    /// </summary>
    void CreateTree()
    {
        bool tutoIsDone = GameTools.Player.TutorialStep >= 10;

        _BranchGrid = GenericTool.GetComponentInChildren<UIGrid>(BranchPanel.transform);
        int counter = 99;
        TechTreeNode currentBranchNode = BranchNodeRoot;
        while (currentBranchNode != null)
        {
            var node = Instantiate(BranchNodePrefab) as GameObject;
            node.name = "node" + (counter--).ToString("D2");
            PrepareTreeNode(node, currentBranchNode);
            currentBranchNode = currentBranchNode.Son;
            if (!tutoIsDone)
            {
                node.collider.enabled = false;
            }

            // Only the first node created, which is the one for BranchNodeRoot, is kept here.
            if (BranchNodeRootGameObject == null)
            {
                BranchNodeRootGameObject = node;
            }
        }
        var nodeSeuil = Instantiate(BranchNodeSeuilPrefab) as GameObject;
        nodeSeuil.name = "node" + (counter--).ToString("D2");
        MultipleUIDragPanelContents contentBehavior = nodeSeuil.GetComponent<MultipleUIDragPanelContents>();
        contentBehavior.VerticaldraggablePanel = BranchPanel.GetComponent<UIDraggablePanel>();
        contentBehavior.HorizontaldraggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        nodeSeuil.transform.parent = _BranchGrid.transform;
        _BranchGrid.repositionNow = true;

        // With 6 or fewer grid children (the Seuil node included) nothing needs scrolling, so the
        // scroll bar and dragging are turned off.
        if ((_BranchGrid.transform.childCount < 7))
        {
            ScrollBar.SetActive(false);
            BranchPanel.GetComponent<UIDraggablePanel>().enabled = false;
        }

        // Coroutines can only start on an active object, so the delayed scroll-bar check is
        // skipped when the branch is hidden.
        if (gameObject.activeInHierarchy && tutoIsDone)
        {
            StartCoroutine(EnableScrollBar());
        }
    }

    IEnumerator EnableScrollBar()
    {
        // The short wait gives the grid time to process repositionNow before the children are
        // counted.
        yield return new WaitForSeconds(0.1f);
        ScrollBar.SetActive((_BranchGrid.transform.childCount > 6));
    }

    /// <summary>
    /// Links a TechTreeNode and its node object both ways: graphnode.Node and
    /// branchNode.GraphicNode. It also hooks the node into both the branch's vertical drag panel
    /// and the enclosing horizontal one.
    /// </summary>
    void PrepareTreeNode(GameObject node, TechTreeNode branchNode)
    {
        TechTreeGraphicNode graphnode = node.GetComponent<TechTreeGraphicNode>();
        MultipleUIDragPanelContents contentBehavior = node.GetComponent<MultipleUIDragPanelContents>();
        contentBehavior.VerticaldraggablePanel = BranchPanel.GetComponent<UIDraggablePanel>();
        contentBehavior.HorizontaldraggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        graphnode.Node = branchNode;
        graphnode.BranchColor = BranchColor;
        graphnode.PrepareNode();
        node.transform.parent = _BranchGrid.transform;
        branchNode.GraphicNode = graphnode;
        graphnode.SetUnLockView(_Tree);
    }

    /// <summary>
    /// Re-enables dragging and node colliders that RefreshBranch may have turned off. It then marks
    /// the branch selected, moves the highlight from any previous node to this one, and starts the
    /// description-panel sequence.
    /// </summary>
    public void OnNodeSelected(TechTreeGraphicNode graphNode)
    {
        if (_Tree != null)
        {
            _Tree.PastilleVisible = false;
        }
        BranchPanel.GetComponent<UIDraggablePanel>().enabled = _BranchGrid.transform.childCount > 6;
        var nodeList = GenericTool.GetComponentsInChildren<TechTreeGraphicNode>(transform);
        bool tutoIsDone = GameTools.Player.TutorialStep >= 10;
        for (int i = 0; i < nodeList.Count; ++i )
        {
            TechTreeGraphicNode gnode = nodeList[i];
            if (tutoIsDone)
            {
                gnode.collider.enabled = true;
            }
        }
        OnBranchSelect(true);
        string soundName = string.Empty;
        // A different sound plays when switching from one node to another than when opening the
        // branch from no selection.
        if (_CurentNode != null)
        {
            _CurentNode.OnSelec(false);
            soundName = "Gui_TechTree_Slot_Focus";
        }
        else
        {
            soundName = "Gui_TechTree_Category_Open";
        }

        AudioController.Play(soundName);
        _CurentNode = graphNode;
        _CurentNode.OnSelec(true);
        StartCoroutine(DrawNodePanel(graphNode.Node));
    }

    /// <summary>
    /// Recenters the branch toward its widened position, then widens it. It fills the description
    /// and shows the panel after the widening time, checking m_Selected after each wait because the
    /// branch may be unselected meanwhile.
    /// </summary>
    IEnumerator DrawNodePanel(TechTreeNode node)
    {
        var dragContents = GetComponent<UIDragPanelContents>();
        m_CollidExpectedBoxAnticipation = 2;
        // Skips the recenter when the box is already fully wide.
        if (m_CollidBoxScale != m_CollidExpectedBoxAnticipation)
        {
            dragContents.draggablePanel.ForceItemOnCenter(dragContents, GetBoxWidthAnticipation());
        }
        RecenterTimer = 0.25f;
        yield return new WaitForSeconds(m_transitionStepTime);
        if (m_Selected)
        {
            m_CollidExpectedBox = 2;
            RecenterTimer = 0.25f;

            TechTreeNodeDescriptor descriptor = NodeDescriptionPanel.GetComponent<TechTreeNodeDescriptor>();
            descriptor.SetDescription(node.description, node.Title);

            Analytics.Instance.ReadTechnologyInformation(node.Title);

            // Removes any TweenAlpha left by PlayButtosnAnimations and restores full alpha, so a
            // faded button shows again.
            UIWidget[] widgets = descriptor.GiftSprite.GetComponentsInChildren<UIWidget>();         
            for(int i = 0 ; i < widgets.Length; ++i)
            {
                UIWidget w = widgets[i];
                Destroy(w.GetComponent<TweenAlpha>());
                w.alpha = 1;
            }
            
            UIWidget[] widgets2 = descriptor.NoGiftSprite.GetComponentsInChildren<UIWidget>();
            for (int i = 0; i < widgets2.Length; ++i)
            {
                UIWidget w = widgets2[i];
                Destroy(w.GetComponent<TweenAlpha>());
                w.alpha = 1;
            }

            // The gift button shows only for a locked node with a reward whose required level the
            // player has reached. The no-gift button covers the same case without a reward.
            descriptor.GiftSprite.SetActive(!node.Unlocked && node.HasReward() && !(GameTools.Player.Level < node.GetRequestLevel()));                               
            descriptor.NoGiftSprite.SetActive(!node.Unlocked && (!node.HasReward()) && !(GameTools.Player.Level < node.GetRequestLevel()));

            // With the default AnimationSpeed of 4 this waits 0.25 s, the time Update takes to
            // move m_CollidBoxScale from 1 to 2.
            yield return new WaitForSeconds(1f / AnimationSpeed);
            if (m_Selected)
            {
                if (_CurentNode != null)
                {
                    NodeDescriptionPanel.SetActive(true);
                    yield return new WaitForSeconds(0.01f);
                    if (!node.Unlocked)
                    {
                        if (node.HasReward())
                        {
                            NodeDescriptionPanel.GetComponent<TechTreeNodeDescriptor>().GiftCount.text = "+" + node.GetRewardCount().ToString();
                        }
                    }
                }
            }
        }
    }

    bool LevelHighEnough()
    {
        return GameTools.Player.Level >= _CurentNode.Node.GetRequestLevel();
    }

    /// <summary>
    /// Adds the node's cost to the cost of every locked ancestor found up to the root. Example:
    /// node 50, locked parent 30, unlocked grandparent gives 80.
    /// </summary>
    bool OwnEnoughMoney()
    {
        int sumMoneray = 0;
        TechTreeNode node = _CurentNode.Node;
        if (node != null)
        {
            sumMoneray += node.RequestCost;
            TechTreeNode parent = node.Parent;
            while (parent != null)
            {
                if (!parent.Unlocked)
                    sumMoneray += parent.RequestCost;
                parent = parent.Parent;
            }
        }
        return GameTools.Player.Money >= sumMoneray;
    }

    /// <summary>
    /// Does nothing when offline. Both checks run, so a missing level and missing money can both
    /// flash their labels, in red fading to grey, before the purchase is refused.
    /// </summary>
    public void OnNodeBuy()
    {
        if (OfflineVersion.IsOffline)
        {
            return;
        }
        bool requestValid = true;
        if (!LevelHighEnough())
        {
            _CurentNode.LevelLabel.transform.localScale = Vector3.one;
            var scaleTween = TweenScale.Begin(_CurentNode.LevelLabel.gameObject, 0.5f, 0.8f * Vector3.one);
            scaleTween.tweenGroup = 10;
            _CurentNode.LevelLabel.color = Color.red;
            var colorTween = TweenColor.Begin(_CurentNode.LevelLabel.gameObject, 1f, new Color(0.33f, 0.33f, 0.33f));
            colorTween.tweenGroup = 10;
            requestValid = false;
        }
        if (!OwnEnoughMoney())
        {
            _CurentNode.MedalLabel.transform.localScale = 0.6f * Vector3.one;
            var scaleTween = TweenScale.Begin(_CurentNode.MedalLabel.gameObject, 0.5f, 0.4f * Vector3.one);
            scaleTween.tweenGroup = 10;
            _CurentNode.MedalLabel.color = Color.red;
            var colorTween = TweenColor.Begin(_CurentNode.MedalLabel.gameObject, 1f, new Color(0.33f, 0.33f, 0.33f));
            colorTween.tweenGroup = 10;
            requestValid = false;
        }
        if (!requestValid)
        {
            AudioController.Play("Gui_Wrong_Gen");
            return;
        }
        TechTreeNode node = _CurentNode.Node;
        if(node != null)
        {
            TechTreeNodeDescriptor nodeDescriptor = NodeDescriptionPanel.GetComponent<TechTreeNodeDescriptor>();
            // Returns before saving or refreshing if the node is already owned.
            if (node.Unlocked)
                return;   

            DailyQuestSingleton.Instance.PushDailyQuest("M1043", 1);
            
            AudioController.Play("Gui_TechTree_Slot_Buy");
            node.UnlockNode(this);

            LevelCreation.Instance.ModifyPlayerMoney(-node.RequestCost, true, true);
            // Charges for and unlocks ancestors upward, stopping at the first one that is already
            // unlocked.
            TechTreeNode parent = node.Parent;
            while (parent != null)
            {
                if (!parent.Unlocked)
                {
                    LevelCreation.Instance.ModifyPlayerMoney(-parent.RequestCost, true, true);
                    parent.UnlockNode(this);
                    parent = parent.Parent;
                }else
                    parent = null;
            }

            node.UnlockFirstTime();

            StartCoroutine(PlayButtosnAnimations(node, nodeDescriptor));


            // At TutorialStep 5 the purchase is reported as a mines technology.
            if (GameTools.Player.TutorialStep == 5)
            {
                Analytics.Instance.BuyMinesTechnology(node.Title, node.RequestCost, 0);
            }
            else
            {
                Analytics.Instance.BuyTechnology(node.Title, node.RequestCost, 0);
            }
        }
        // Runs even when the selected node has no TechTreeNode.
        _Tree.SaveTree();
        RefreshTree();

        if (GameTools.Player.TutorialStep == 5)
        { 
            TutoMacroManager.WaitPlayerInput = false; 
        }
    }

    /// <summary>
    /// Bounces the visible button, then fades all its widgets to alpha 0 over 0.5 s. DrawNodePanel
    /// undoes that fade the next time the panel is drawn.
    /// </summary>
    IEnumerator PlayButtosnAnimations(TechTreeNode node, TechTreeNodeDescriptor descriptor)
    {
        if(node.HasReward())
        {
            GenericTool.TweenBumpBounce(descriptor.GiftSprite.gameObject, .15f, 1, .9f, true);
            yield return new WaitForSeconds(0.5f);
            UIWidget[] widgets = descriptor.GiftSprite.GetComponentsInChildren<UIWidget>();
            for(int i = 0 ; i < widgets.Length ; ++i)
            {
                UIWidget w = widgets[i];
                TweenAlpha.Begin(w.gameObject, 0.5f, 0);
            }
        }
        else
        {

            GenericTool.TweenBumpBounce(descriptor.NoGiftSprite.transform.Find("Button").gameObject, .15f, 1, .9f, true);
            yield return new WaitForSeconds(0.5f);
                UIWidget[] widgets = descriptor.NoGiftSprite.GetComponentsInChildren<UIWidget>();
            for(int i = 0 ; i < widgets.Length ; ++i)
            {
                UIWidget w = widgets[i];
                TweenAlpha.Begin(w.gameObject, 0.5f, 0);
            }
        }
    }

    /// <summary>
    /// Relocks the selected node and every node below it on the Son chain. No money is returned.
    /// </summary>
    public void OnNodeUnBuy()
    {
        TechTreeNode node = _CurentNode.Node;
        if (node != null)
        {
            node.Unlocked = false;
            TechTreeNode sonOfNode = node.Son;
            while (sonOfNode != null)
            {
                sonOfNode.Unlocked = false;
                sonOfNode = sonOfNode.Son;
            }
        }
        _Tree.SaveTree();
        RefreshTree();
    }

    public void OnNodeUnSelected()
    {
        if (_CurentNode != null)
        {
            _CurentNode.OnSelec(false);
            AudioController.Play("Gui_TechTree_Category_Close");
        }
        _CurentNode = null;
        NodeDescriptionPanel.SetActive(false);
        // Makes Update run its resize pass on the next frame while the box is still wider than
        // narrow.
        m_ForceUpdate = m_CollidBoxScale > 1;
        m_CollidExpectedBox = 1;
        m_CollidExpectedBoxAnticipation = 1;
    }
    
    /// <summary>
    /// RecenterTimer set below zero stops NeedRefresh from asking for a recenter. The box is
    /// recomputed without its margin and the tween plays in reverse.
    /// </summary>
    public void OnUnSelect()
    {
        RecenterTimer = -1;
        OnNodeUnSelected();
        useBoxMargin = false;
        ComputeBoxSize();
        _Tweener.Play(false);        
    }

    public void OnBranchSelect(bool Select)
    {
        if (Select)
        {
            m_Selected = true;
            OnSelectMyself();
            // TechTreeBranchContainer receives this message and unselects every other branch.
            gameObject.SendMessageUpwards("OnBranchSelected", this);
        }
        else
        {
            _Tweener.Play(Select);
            m_Selected = false;
            OnUnSelect();
        }     
        if (_nodeContainer != null)
        {
            _nodeContainer.EnableColliders(Select);
        }
    }

    public bool IsSelected()
    {
        return m_Selected;
    }

    void OnSelectMyself()
    {
        _Tweener.Play(true);
        // The switch sound plays only when the branch was not already selected, not when it is
        // selected again as another node is chosen.
        if (!useBoxMargin)
        {
            AudioController.Play("Gui_TechTree_Category_Swich");
        }
        RecenterTimer = 0.5f;
        // Makes Update send NeedRefresh for the next half second.
        m_CallNeedRefresh = 0.5f; 
        useBoxMargin = true;
        ComputeBoxSize();
        
    }

    IEnumerator SetWideActive()
    {
        yield return new WaitForSeconds(0.5f);
    }

    public void Update()
    {
        if (GameTools.Player == null)
            return;

        RecenterTimer -= Time.deltaTime;
        bool isActive;
        Vector3  pos = DragPanel.transform.localPosition;
        // Shows the branch panel only while the branch lies within 1000 units of the drag panel's
        // scroll offset, allowing for a 650 offset, or while TutorialStep is below 12. Example:
        // branch x 1650 and drag x -1000 give |1000 - 1000| = 0, so it is shown.
        isActive = (Mathf.Abs(-pos.x - (transform.localPosition.x - 650)) < 1000) || GameTools.Player.TutorialStep < 12;

        BranchPanel.SetActive(isActive);

        if (m_LastScale != transform.localScale || m_CallNeedRefresh > 0)
        {
            gameObject.SendMessageUpwards("NeedRefresh", _CurentNode != null || RecenterTimer > 0);
            m_LastScale = transform.localScale;
        }
        m_CallNeedRefresh -= Time.deltaTime;

        // Stops here once the scale has reached its target, unless OnNodeUnSelected forced one
        // more pass.
        if (m_CollidBoxScale == m_CollidExpectedBox && !m_ForceUpdate)
        {
            return;
        }
        m_ForceUpdate = false;
        m_LastScale = transform.localScale;
        gameObject.SendMessageUpwards("NeedRefresh", _CurentNode != null);
        float step = 0;
        if (m_CollidBoxScale > m_CollidExpectedBox)
        {
            step = -Time.deltaTime * AnimationSpeed;
        }
        else
        {
            step = Time.deltaTime * AnimationSpeed;
        }
        // The clamp makes the scale land exactly on 1 or 2, so the equality check above ends the
        // animation. At the default speed of 4, a full change takes 0.25 s.
        m_CollidBoxScale = Mathf.Clamp(m_CollidBoxScale + step, 1, 2);
        ComputeBoxSize();

        // At scale 2 the branch panel sits at x -128, the title at -210 and the scroll bar at 125,
        // and the grey background reaches alpha 1.
        BranchPanel.transform.localPosition = new Vector3(-3 - 125 * (m_CollidBoxScale - 1), BranchPanel.transform.localPosition.y, 0);
        BranchTitle.localPosition = new Vector3(-85 - 125 * (m_CollidBoxScale - 1), BranchTitle.localPosition.y, 0);
        if (ScrollBar != null)
        {
            ScrollBar.transform.localPosition = new Vector3(125 * (m_CollidBoxScale - 1), ScrollBar.transform.localPosition.y, 0);
        }
        _GreyBG.alpha = m_CollidBoxScale - 1;
        SetVisualSize();

    }

    /// <summary>
    /// Width goes linearly from BoxWidth to BoxWidthWide as the scale goes from 1 to 2, plus the
    /// margin times the scale while selected. Example: scale 2 with a full margin of 30 gives 450 +
    /// 60 = 510, and with a half margin 450 + 30 = 480, centered at (480 - 452) / 2 = 14.
    /// </summary>
    void ComputeBoxSize()
    {
        int boxMargin = HalfSizeBoxMarge ? BoxMargin / 2 : BoxMargin;
        BoxCollider collid = collider as BoxCollider;
        if (collid != null)
        {
            float finalBoxWidth = Mathf.Lerp(BoxWidth, BoxWidthWide, m_CollidBoxScale - 1);
            if (useBoxMargin)
            {
                finalBoxWidth += (boxMargin * m_CollidBoxScale);
                if (HalfSizeBoxMarge)
                {
                    collid.center = new Vector3((finalBoxWidth - (202 + 25 * 10 * (m_CollidBoxScale - 1))) / 2, 0, 0);
                }
            }
            else
            {
                collid.center = Vector3.zero;
            }
            collid.size = new Vector3(finalBoxWidth, 760, 1);
        }
    }

    /// <summary>
    /// Gives the local position to center on, computed from the target scale instead of the current
    /// one, and always including the margin. Example: target 2, margin 30, widths 200 and 450 give
    /// 510 / 2 × 1.55 − 100 = 295.25 past the initial position.
    /// </summary>
    Vector3 GetBoxWidthAnticipation()
    {
        BoxCollider collid = collider as BoxCollider;
        int boxMargin = HalfSizeBoxMarge ? BoxMargin / 2 : BoxMargin;

        float finalBoxWidth = boxMargin * m_CollidExpectedBoxAnticipation + Mathf.Lerp(BoxWidth, BoxWidthWide, m_CollidExpectedBoxAnticipation - 1);

        return m_InitialPosition + new Vector3(finalBoxWidth / 2 * (1.55f) - 100, 0, 0);
    }

    public void OnClick()
    {
    }

    /// <summary>
    /// Each sprite grows by 250 × (scale − 1) from its recorded width, the same 250 added in
    /// ComputeBoxSize's half-margin center formula.
    /// </summary>
    void SetVisualSize()
    {
        foreach (UISprite s in Visual.GetComponentsInChildren<UISprite>())
        {
            s.width = (int)(SpriteToBaseSize[s] + 25 * 10 * (m_CollidBoxScale - 1));
        }

    }
    #region Private Members

    public float AnimationSpeed = 4;
    Vector3 m_LastScale = Vector3.one;
    float m_CallNeedRefresh = 0;
    bool useBoxMargin = false;
    float m_transitionStepTime = .25f;
    public Color BranchColor = Color.white;
    /// <summary>
    /// Ranges from 1 (narrow) to 2 (wide). Update moves it toward m_CollidExpectedBox.
    /// </summary>
    private float m_CollidBoxScale = 1;
    /// <summary>
    /// Counts down each frame. While it is positive, NeedRefresh reports that a recenter is wanted.
    /// </summary>
    float RecenterTimer;
    //size of the box
    float m_CollidExpectedBox = 1;
    //posistion of the box for recenter
    float m_CollidExpectedBoxAnticipation = 1;
    bool m_ForceUpdate = false;
    int BoxWidth = 200;
    int BoxWidthWide = 450;
    int BoxMargin = 30;
    Vector3 m_InitialPosition;
    Dictionary<UISprite, int> SpriteToBaseSize;
    UIPlayTween _Tweener;
    TechTreeSpace.TechTree _Tree;
    TechTreeGraphicNode _CurentNode;
    UIGrid _BranchGrid;
    TreeNodeContainer _nodeContainer;
    UISprite _GreyBG;
    bool m_Selected;

#endregion

}
