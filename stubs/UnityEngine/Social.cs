// Stand-in for UnityEngine (engine): Social and the UnityEngine.SocialPlatforms interfaces it hands out. The local user is never authenticated; Authenticate, LoadFriends and ReportScore answer false.
using System;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine
{
    /// <summary>
    /// Every callback runs at once inside the call that receives it, and a null one is skipped.
    /// localUser is always the same LocalUser instance.
    /// </summary>
    public static class Social
    {
        private static readonly LocalUser s_localUser = new LocalUser();

        public static ILocalUser localUser
        {
            get { return s_localUser; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }

        IUserProfile[] friends { get; }

        void Authenticate(Action<bool> callback);

        void LoadFriends(Action<bool> callback);
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    /// <summary>The platform's player, signed out: empty id, no friends.</summary>
    public class LocalUser : ILocalUser
    {
        public string id
        {
            get { return string.Empty; }
        }

        public bool authenticated
        {
            get { return false; }
        }

        public IUserProfile[] friends
        {
            get { return new IUserProfile[0]; }
        }

        public void Authenticate(Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }

        public void LoadFriends(Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }
    }
}
