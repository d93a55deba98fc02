/*
 * Forwards validate and cancel clicks to assignable callbacks, and does nothing while a callback
 * is unset.
 */
using System;
using UnityEngine;

public class ShopValidationKey : MonoBehaviour
{
	public Action Validate;
	public Action Cancel;

	public void OnclickValidate()
	{
		if (Validate != null)
		{
			Validate();
		}
	}

	public void OnClickCancel()
	{
		if (Cancel != null)
		{
			Cancel();
		}
	}
}
