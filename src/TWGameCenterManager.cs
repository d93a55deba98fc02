/*
 * Signs in the local user through Unity's Social API on wake and registers itself with the
 * SocialManager as a score provider. After a successful sign-in it passes the user ID to
 * NetworkWrapper and loads friends, whose IDs go to the SocialManager tagged GAMECENTER. SendScore
 * reports the player's Elo to board "01".
 */
using UnityEngine;
using System.Collections.Generic;
public class TWGameCenterManager : MonoBehaviour, ISocialFeaturProvider {

    public SocialManager   SocialRoot;

    void Awake()
    {
        Social.localUser.Authenticate(AuthenticateCallBack);
        DontDestroyOnLoad(this.gameObject);
        // RegisterProvider creates the provider list if needed, so this works before the manager's
        // own Awake has run.
        SocialRoot.RegisterProvider(this);
    }

    public void SendScore()
    {

        Social.ReportScore(GameTools.Player.Elo, "01", ScoreSended);
    }
    void ScoreSended(bool succes)
    {
    }
    void AuthenticateCallBack(bool succes)
    {
        if(succes)
        {
            Social.localUser.LoadFriends(GetFriendCallback);
            NetworkWrapper.Instance.SetGameCenterID(Social.localUser.id);
        }
    }

    void GetFriendCallback(bool succes)
    {
        if(succes)
        {
            UnityEngine.SocialPlatforms.IUserProfile[] list = Social.localUser.friends;

            List<SocialFriend> newList = new List<SocialFriend>();
            foreach (UnityEngine.SocialPlatforms.IUserProfile profile in list)
            {
                newList.Add(new SocialFriend("GAMECENTER", profile.id));
            }
            SocialRoot.AddFriend(newList);
        }
    }


}
