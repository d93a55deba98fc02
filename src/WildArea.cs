/*
 * Marks a wild area by id and holds its runtime lock object, which Unity does not serialize.
 */
using UnityEngine;
public class WildArea : MonoBehaviour
{
    public int AreaId;

    [HideInInspector]
    [System.NonSerialized]
    public GameObject LockTerritoryObj;
  
}
