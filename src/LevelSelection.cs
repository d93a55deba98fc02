using DbObjects;
using GameObjects;

using Solarmax;
using UnityEngine;
using UnitTests;
using DebugTools;
using TcpClientImplementation;

/// <summary>
/// Holds no state or behaviour of its own.
/// </summary>
public class LevelSelection : MonoBehaviour
{
    public LevelSelection()
	{
	}
}
