/*
 * An empty base type that other shells, such as CanonBullet, derive from.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{

}
