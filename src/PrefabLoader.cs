/*
 * Loads a prefab from Resources asynchronously at AssetPath, places it under this object with an
 * identity local transform, and passes this loader's Links list to the GameObjectLinkContainer on
 * the instance before calling its ReadLinks. The loaded asset must be a GameObject carrying a
 * GameObjectLinkContainer subclass; the list is handed over as the same reference, not copied.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class GameObjectLinkContainer : MonoBehaviour
{
    public List<GameObjectLink> Links;
    public abstract void ReadLinks();
}

[System.Serializable]
public class GameObjectLink
{
    public string Name;
    public GameObject GameObject;
}

public class PrefabLoader : MonoBehaviour
{
    public string AssetPath;

    public List<GameObjectLink> Links;

    private IEnumerator Start()
    {
        ResourceRequest lRequest = Resources.LoadAsync(AssetPath);
        yield return lRequest;
        GameObject lInstance = Instantiate(lRequest.asset) as GameObject;
        lInstance.transform.parent = transform;
        lInstance.transform.localPosition = Vector3.zero;
        lInstance.transform.localRotation = Quaternion.identity;
        lInstance.transform.localScale = Vector3.one;

        GameObjectLinkContainer lDialogueContainer = lInstance.GetComponent<GameObjectLinkContainer>();
        lDialogueContainer.Links = Links;
        lDialogueContainer.ReadLinks();
    }
}
