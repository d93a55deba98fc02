/*
 * Points a spawned squad collider back at its owning Squad.
 */
using UnityEngine;

public class SquadCollider : MonoBehaviour
{
    public Squad Squad;
}
