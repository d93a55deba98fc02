/*
 * Publishes the awakened component through a static field and starts an empty selector list,
 * holding grid and selector prefab references.
 */
using System.Collections.Generic;

using UnityEngine;

public class LevelAttack_menu : MonoBehaviour
{
    public static LevelAttack_menu Instance;
    public UIGrid SoldiersGrid;
    public GameObject SoldierSelector;

    private List<GameObject> m_cardsSelectors;
    private int m_initialSoldierPackCount;

    private void Awake()
    {
        Instance = this;
        m_cardsSelectors = new List<GameObject>();
    }

    private void Start()
    {
    }
}
