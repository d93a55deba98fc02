/*
 * Abstract Unity component; each concrete subclass must implement the parameterless OnClose
 * method.
 */
using UnityEngine;

public abstract class ShopCurrencyPageListener : MonoBehaviour
{
	public abstract void OnClose();
}
