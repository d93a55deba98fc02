/*
 * Instantiates a prefab loaded from Resources at PathName. It is placed at the current capture
 * point or at the spawn point found by SpawnTagName, and can be parented under it. Any direct
 * child named SpawnPoints is registered with GameplayHelper so its points can be found later.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

[Serializable]
[CategorizeClassAttribute("Micro/Gameplay")]
public class SpawnPrefabs : BehaviorNode
{
    [Order(1)]
    public string PathName;
    [Order(2)]
    public string SpawnTagName;
    [Order(3)]
    public bool CurrentCapturePoint = false;
    [Order(4)]
    public bool SetParent = false;

    public SpawnPrefabs()
    {
    }

    public SpawnPrefabs(string pathName, string spawnTagName, bool currentCapturePoint, bool setParent)
    {
        PathName = pathName;
        SpawnTagName = spawnTagName;
        CurrentCapturePoint = currentCapturePoint;
        SetParent = setParent;
    }

    [XmlIgnore]
    public override Vector2 EditorSize
    {
        get { return new Vector2(200, 120); }
    }

    protected override NodeState UpdateInternal()
    {
        Vector3 position = new Vector3();
        Transform parent = null;
        if (CurrentCapturePoint)
        {
            if (CapturePoint.CurrentPoint == null)
            {
                // Caches the first CapturePoint found in the scene as the current one, which other
                // code reading CapturePoint.CurrentPoint will then see.
                CapturePoint.CurrentPoint = UnityEngine.Object.FindObjectOfType<CapturePoint>();
            }
            if (CapturePoint.CurrentPoint == null)
            {
                Logger.LogError("CapturePoint.CurrentPoint", LogLevel.Log, "NONE");
                // Returning Running instead of Fail retries the spawn on later updates until a
                // capture point exists.
                return NodeState.Running;
            }
            parent = CapturePoint.CurrentPoint.gameObject.transform;
        }
        else
        {
            parent = GameplayHelper.GetSpawnPoint(SpawnTagName);
        }
        // A missing spawn point for SpawnTagName also keeps the node Running, so it waits rather
        // than fails.
        if (parent == null)
        {
            Logger.LogError("parent == null", LogLevel.Log, "NONE");
            return NodeState.Running;
        }

        Debug.Log(parent);
        position = parent.position;

        UnityEngine.Object hop = Resources.Load(PathName);
        GameObject newItem = UnityEngine.Object.Instantiate(hop, position, Quaternion.identity) as GameObject;
        // Naming the clone after the prefab removes Unity's "(Clone)" suffix, so lookups by the
        // prefab name match.
        newItem.name = hop.name;

        if (newItem)
        {
            var spawnPointsParent1 = newItem.transform.FindChild("SpawnPoints");
            if (spawnPointsParent1 != null) GameplayHelper.AddSpawnPointParent(spawnPointsParent1);
        }

        if (SetParent)
        {
            // Setting transform.parent keeps the world position. Resetting localScale then makes
            // the item take on the parent's scale.
            newItem.transform.parent = parent;
            newItem.transform.localScale = Vector3.one;
        }

        return NodeState.Success;
    }

    protected override BehaviorNode CopyInternal()
    {
        return new SpawnPrefabs(PathName, SpawnTagName, CurrentCapturePoint, SetParent);
    }
}
