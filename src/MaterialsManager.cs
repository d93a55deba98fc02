/*
 * Once, on the first Update where TexturesModifier.Instance exists, pushes the player and enemy
 * colors into the "_MyColor" and "_TheirColor" properties of each listed material.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaterialsManager : MonoBehaviour
{
    public List<Material> MaterialsToColor;
    private bool m_initialized;
    
	void Update ()
	{
        if (!m_initialized && TexturesModifier.Instance != null) 
        {
            // The flag is set before the loop and never cleared, so later color changes are not
            // re-applied.
            m_initialized = true;
            foreach (Material material in MaterialsToColor)
            {
                material.SetColor("_MyColor", GameTools.PlayerColor);
                material.SetColor("_TheirColor", GameTools.EnemyColor);
            }
        }
	}
}
