// Stand-in for the Facebook SDK for Unity (sign-in service): IFacebook, IOSFacebook, FBComponentFactory and HttpMethod.
using UnityEngine;

namespace Facebook
{
    /// <summary>A platform implementation of the SDK. FB answers every call itself here, so it has no members.</summary>
    public interface IFacebook
    {
    }

    /// <summary>The iOS implementation: a component that does nothing.</summary>
    public class IOSFacebook : MonoBehaviour, IFacebook
    {
    }

    public enum HttpMethod
    {
        GET,
        POST
    }

    /// <summary>Finds or adds the SDK's components on one kept game object.</summary>
    public static class FBComponentFactory
    {
        public const string GameObjectName = "UnityFacebookSDKPlugin";

        public static T GetComponent<T>() where T : MonoBehaviour
        {
            GameObject holder = GameObject.Find(GameObjectName);
            if (holder == null)
            {
                holder = new GameObject(GameObjectName);
                Object.DontDestroyOnLoad(holder);
            }
            T component = holder.GetComponent<T>();
            if (component == null)
            {
                component = holder.AddComponent<T>();
            }
            return component;
        }
    }
}
