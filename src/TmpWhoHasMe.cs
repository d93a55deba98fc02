/*
 * Component with empty Awake and Update, so it has no behaviour of its own.
 */
using UnityEngine;

public class TmpWhoHasMe : MonoBehaviour
{
    void Awake()
    {
    }

    void Update()
    {
    }
}
