/*
 * Only holds an inspector-assigned CratesRoot object; it has no behavior.
 */
using UnityEngine;

public class BossZone : MonoBehaviour
{
    public GameObject CratesRoot;
}
