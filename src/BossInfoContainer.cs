/*
 * Holds inspector references to the boss module data and a render spawn point.
 */
using SimpleJSON;
using UnityEngine;

public class BossInfoContainer
    : MonoBehaviour
{
    #region Members
    public BossModuleInfo ModuleInfos;

    public GameObject BossRenderSpawn;
    #endregion
}
