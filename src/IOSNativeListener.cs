using UnityEngine;

/// <summary>
/// Receiver, on an object named "IOSNativeListener", of the iOS native plugin's messages. This
/// build has no iOS cloud storage, so there are never cloud data to read.
/// </summary>
public class IOSNativeListener : MonoBehaviour
{
    /// <summary>
    /// True when saved cloud data were read and applied.
    /// </summary>
    public bool ReadCloudDatas()
    {
        return false;
    }
}
