/*
 * Holds two UI button references, set in the Unity inspector.
 */
using UnityEngine;

public class BossButtonRoot : MonoBehaviour
{
    public UIButton ActiveButton;

    public UIButton TestButton;
}
