// Stand-in for the Pushwoosh Unity plugin (push notifications): PushNotificationsAndroid. It never registers and has no token; tags are accepted and sent nowhere.
using UnityEngine;

public class PushNotificationsAndroid : MonoBehaviour
{
    public void setIntTag(string tagName, int tagValue)
    {
    }
}
