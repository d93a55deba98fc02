/*
 * In Awake, sets the object's active state to ActiveStateToSet (false by default) when
 * VersionHiding holds ANDROID, NOT_EDITOR, PRODUCTION or NOT_CHEAT; the other four values change
 * nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectDeactiver : MonoBehaviour
{
	public enum VersionType
	{
		PRODUCTION,
		OFFLINE,
		ANDROID,
		IOS,
		EDITOR,
		NOT_EDITOR,
		CHEAT,
		NOT_CHEAT
	}

	public List<VersionType> VersionHiding;
	public bool ActiveStateToSet = false;

	void Awake()
	{
		if (VersionHiding.Contains(VersionType.ANDROID))
			this.gameObject.SetActive(ActiveStateToSet);

		if (VersionHiding.Contains(VersionType.NOT_EDITOR))
			this.gameObject.SetActive(ActiveStateToSet);

		if (VersionHiding.Contains(VersionType.PRODUCTION))
			this.gameObject.SetActive(ActiveStateToSet);

		if (VersionHiding.Contains(VersionType.NOT_CHEAT))
			this.gameObject.SetActive(ActiveStateToSet);
	}
}
