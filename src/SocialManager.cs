/*
 * Survives scene loads to collect social providers and the friend IDs they report. SetLeaderboard
 * asks each registered provider to send its score.
 */
using UnityEngine;
using System.Collections.Generic;

public class SocialManager : MonoBehaviour
{
    //cache
    List<SocialFriend> m_friendsListID;

    
    List<ISocialFeaturProvider> m_socialProvider;

    public void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        if (m_socialProvider == null)
            m_socialProvider = new List<ISocialFeaturProvider>();
    }
    public void RegisterProvider(ISocialFeaturProvider provider)
    {
        // The list is created lazily because a provider's Awake may register before this object's
        // Awake runs.
        if(m_socialProvider == null)
            m_socialProvider = new List<ISocialFeaturProvider>();

       m_socialProvider.Add(provider);
    }

    public List<SocialFriend> GetFriendList()
    {
        // Returns null until AddFriend is first called, and after that the live cached list.
        return m_friendsListID;
    } 
    public void AddFriend(List<SocialFriend> newfriend)
    {
        if (m_friendsListID == null)
            m_friendsListID = new List<SocialFriend>();

        // Appends the new friends without removing duplicates.
        m_friendsListID.AddRange(newfriend);
        
    }
    public void SetLeaderboard()
    {
        foreach(ISocialFeaturProvider provider in m_socialProvider)
        {
            provider.SendScore();
        }     
    }

}
