/*
 * Manages one tech tree built from chains listed in Nodes, each saved under its SaveID. Awake
 * flattens the chains into PrivateNodes and finds or creates the tree's "new" marker. Progress is
 * stored as an unlocked count per chain: ReadTechTree rebuilds Sons links and unlocks the first
 * count nodes, and ToNode writes the counts back. ApplyAllNodeEffect walks from Root through
 * unlocked Sons. Setting Save makes Update call SaveTree once on the next frame. SaveTree stores
 * the JSON on the player, notifies NotifyChange scripts and sends it over the network.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace TechTreeSpace
{
    public class TechTree : MonoBehaviour
    {
        public bool DefensiveTree;
        public GameObject NotifyChange;
        public TechTreeRoot Root;
        public List<TechTreeRootNode> Nodes;
        public bool Load;
        public bool Save;
        public bool ApplyEffects;
        [HideInInspector]
        public bool PastilleVisible = false;

        private TechTreeNode m_RootNode;
        /// <summary>
        /// Every node of every chain in chain order, filled once in Awake; AllNodes exposes this
        /// same list.
        /// </summary>
        private List<TechTreeNode> PrivateNodes;
        public List<TechTreeNode> AllNodes { get { return PrivateNodes; } }

        private GameObject m_treePastille;
        // Use this for initialization
        void Awake()
        {
            PrivateNodes = new List<TechTreeNode>();
            foreach (TechTreeRootNode tree in Nodes)
            {
                // A chain ends at the first node whose Son is null.
                for (TechTreeNode node = tree.Node; node != null; node = node.Son)
                {
                    PrivateNodes.Add(node);
                }
            }

            // An existing marker is reused by name. Otherwise one is created only if
            // TreePastilleRoot exists, and whichever marker is found starts hidden.
            m_treePastille = GameObject.Find("newTreePastille");
            if (m_treePastille == null)
            {
                GameObject newTreePastilleRoot = GameObject.Find("TreePastilleRoot");
                if (newTreePastilleRoot != null)
                {
                    m_treePastille = Instantiate(Resources.Load("Feedbacks/newItemPastille")) as GameObject;
                    m_treePastille.transform.parent = newTreePastilleRoot.transform;
                    m_treePastille.transform.localPosition = Vector3.zero;
                    m_treePastille.transform.localScale = Vector3.one;
                    m_treePastille.transform.localRotation = Quaternion.Euler(Vector3.zero);
                    m_treePastille.GetComponent<NewPastilleBehavior>().SetIconRotation(Quaternion.Euler(Vector3.zero));
                    m_treePastille.GetComponent<NewPastilleBehavior>().setNewIcon();
                }
            }
            if (m_treePastille != null)
            {
                m_treePastille.SetActive(false);
            }
            PastilleVisible = false;
        }

        /// <summary>
        /// Undoes Root and every node on this tree's side before reapplying from Root, so calling
        /// it again does not stack effects.
        /// </summary>
        public void ApplyAllNodeEffect()
        {
            Root.UnApplyEffect(DefensiveTree);
            foreach (var node in PrivateNodes)
            {
                if (node.DefensiveNode == DefensiveTree)
                    node.UnApplyEffect();
            }
            ApplyNodeEffect(Root);
        }

        /// <summary>
        /// Nodes on the other defensive side are still traversed but not applied. Recursion enters
        /// only unlocked sons, so a locked son cuts off its whole subtree.
        /// </summary>
        public void ApplyNodeEffect(TechTreeNode parent)
        {
            if (parent.DefensiveNode == DefensiveTree)
            {
                parent.ApplyEffect();
                parent.EffectApplyed = true;
            }

            foreach (TechTreeNode son in parent.Sons)
            {
                if (son.Unlocked)
                    ApplyNodeEffect(son);
            }
        }

        public override string ToString()
        {
            // Always throws; ToNode gives the serialized form.
            throw new Exception("don't use string techtree");
        }

        /// <summary>
        /// Each chain becomes {SaveID: {SaveID: {count: n}}} in the "techtree" array. For example,
        /// chain "atk" with its first two nodes unlocked writes count 2.
        /// </summary>
        public JSONNode ToNode()
        {
            var result = new JSONArray();
            result.Name = "techtree";
            result.AddBracket = true;
            result.UniqueItem = true;
            foreach (var item in Nodes)
            {
                int number = 0;
                for (TechTreeNode node = item.Node; node != null; node = node.Son)
                {
                    // Counting ignores position: unlocked nodes 1 and 3 give 2, which ReadTechTree
                    // restores as the first two nodes.
                    number += node.Unlocked ? 1 : 0;
                }

                var content = new JSONClass();
                content.Add("count", new JSONData(number));

                var root = new JSONClass();
                root.RemoveBracket = true;
                root.Add(item.SaveID, content);
                result.Add(item.SaveID, root);
            }

            var parsedResult = JSON.Parse(result.ToString()); //(un)escape string
            parsedResult.Name = result.Name;
            return parsedResult;
        }

        /// <summary>
        /// With null input, the current Unlocked flags are serialized and read back, because
        /// ResetTreeNodes does not touch Unlocked. Keys are matched to chains ignoring case, and
        /// unknown keys are skipped. Chains missing from the description keep their flags but get
        /// no Sons links, so ApplyNodeEffect never reaches them.
        /// </summary>
        public void ReadTechTree(JSONNode description)
        {
            if (description == null)
            {
                Logger.LogError("Techtree null", LogLevel.Debug, "PlayerInfos");
                ResetTreeNodes();
                description = ToNode();
            }

            ResetTreeNodes();
            if (description.ChildrenDict != null)
            {
                foreach (var item in description.ChildrenDict)
                {
                    int count = item.Value["count"].AsInt;
                    var node = GetNodeByID(item.Key);
                    if (node == null)
                        continue;
                    for (TechTreeNode tNode = GetNodeByID(item.Key).Node; tNode != null; tNode = tNode.Son)
                    {
                        // A chain's first node has no Parent and hangs directly under Root.
                        if (tNode.Parent != null)
                            tNode.Parent.Sons.Add(tNode);
                        else
                            Root.Sons.Add(tNode);
                        tNode.Unlocked = false;
                    }

                    TechTreeNode node2 = GetNodeByID(item.Key).Node;
                    for (int i = 0; i < count; i++)
                    {
                        // A count longer than the chain stops at its end, e.g. count 5 on three
                        // nodes unlocks all three.
                        if (node2 == null)
                            continue;
                        node2.Unlocked = true;
                        node2 = node2.Son;
                    }
                }
            }
        }

        /// <summary>
        /// Case-insensitive SaveID lookup; the first match wins, and null is returned when none
        /// matches.
        /// </summary>
        private TechTreeRootNode GetNodeByID(string id)
        {
            foreach (var item in Nodes)
            {
                if (String.Compare(item.SaveID, id, true) == 0)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Clears all Sons links and applied flags, but leaves Unlocked as it is.
        /// </summary>
        private void ResetTreeNodes()
        {
            Root.Sons.Clear();
            foreach (var item in PrivateNodes)
            {
                item.EffectApplyed = false;
                item.Sons.Clear();
            }
        }

        /// <summary>
        /// Needs a player. Every public instance method named TechTreeModification on
        /// NotifyChange's scripts is invoked with no arguments, so such methods must take no
        /// parameters.
        /// </summary>
        public void SaveTree()
        {
            GameTools.Player.TechTree = ToNode();
            if (NotifyChange != null)
            {
                MonoBehaviour[] m_scripts = NotifyChange.GetComponents<MonoBehaviour>();
                foreach (var script in m_scripts)
                {
                    MethodInfo[] m_methodInfo = script.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance);
                    for (int i = 0; i < m_methodInfo.Length; i++)
                    {
                        if (m_methodInfo[i].Name == "TechTreeModification")
                            m_methodInfo[i].Invoke(script, null);
                    }
                }
            }
            NetworkWrapper.Instance.UpdatePlayerTechtree(GameTools.Player.TechTree, null);

        }

        /// <summary>
        /// Many Save requests within one frame lead to a single SaveTree call.
        /// </summary>
        public void Update()
        {
            if (Save)
            {
                SaveTree();
                Save = false;
            }
        }

        /// <summary>
        /// Counts nodes unlocked by purchase, leaving out those that unlock automatically.
        /// </summary>
        public int GetUpgradeCount()
        {
            int count = 0;
            foreach (var node in PrivateNodes)
            {
                if(node.Unlocked && !node.AutoUnlock)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Looks only at the first node of each chain and skips empty entries. If no chain has a
        /// node, the flag stays true and the success is still reported.
        /// </summary>
        public void CheckOneUpgradeOnEachBranch()
        {
            bool allBranchUnlock = true;
            foreach (var Current in this.Nodes)
            {
                if (Current == null || Current.Node == null)
                    continue;
                allBranchUnlock &= Current.Node.Unlocked;
            }
            if (allBranchUnlock)
                SuccesManager.Instance.CallVerifySucces("AP005", 1);
        }

        /// <summary>
        /// The daily quest marker is requested only when DailyQuestEnable turns from false to true
        /// while the nodes are checked.
        /// </summary>
        public void CheckUnlock()
        {
            bool dailyNodeUnlockStatus = GlobalsVariables.DailyQuestEnable;
            foreach (var node in PrivateNodes)
            {
                node.CheckAutoUnlock(this);
            }

            if (dailyNodeUnlockStatus != GlobalsVariables.DailyQuestEnable && GlobalsVariables.DailyQuestEnable)
            {
                GameTools.Player.DailyQuestManager.NeedShowPastille = true;
            }
        }

        /// <summary>
        /// Shows the marker when any node's required level equals level. PastilleVisible only
        /// changes if a marker is found.
        /// </summary>
        public void HasNewNodeAtLevel(int level)
        {
            bool activeNewNode = false;
            foreach (var node in PrivateNodes)
            {
                if (node.GetRequestLevel() == level)
                    activeNewNode = true;

            }

            if (m_treePastille == null)
            {
                m_treePastille = GameObject.Find("newTreePastille");
            }
            if (m_treePastille != null)
            {
                m_treePastille.SetActive(activeNewNode);
                PastilleVisible = activeNewNode;
            }
        }

        /// <summary>
        /// Returns nodes whose required level equals level, in chain order.
        /// </summary>
        public List<TechTreeNode> GetNewNodesAtLevel(int level)
        {
            List<TechTreeNode> newNodes = new List<TechTreeNode>();
            foreach (var node in PrivateNodes)
            {
                if (node.GetRequestLevel() == level)
                    newNodes.Add(node);

            }

            return newNodes;
        }

        /// <summary>
        /// Returns the branch color of the node's graphic; it falls back to red when the node is
        /// not in this tree or has no graphic node.
        /// </summary>
        public Color GetNodeColor(TechTreeNode nodeGetColor)
        {
            foreach (TechTreeNode node in this.PrivateNodes)
            {
                if (node == nodeGetColor)
                {
                    if (node.GraphicNode == null)
                        continue;
                    return node.GraphicNode.BranchColor;
                }
            }
            return Color.red;
        }

        public void HidePastille()
        {
            if (m_treePastille == null)
            {
                m_treePastille = GameObject.Find("newTreePastille");
            }
            if (m_treePastille != null)
            {
                m_treePastille.SetActive(false);
                PastilleVisible = false;
            }
        }

        /// <summary>
        /// The first node of type T decides the result; if none is found, an error is logged and
        /// false is returned.
        /// </summary>
        internal bool IsNodeAvailable<T>()
        {
            foreach (var opo in PrivateNodes)
            {
                if (opo is T)
                    return opo.Unlocked;
            }
            Logger.LogError("Can't find " + typeof(T));
            return false;
        }
    }
    

}
