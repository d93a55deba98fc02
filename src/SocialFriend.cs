/// <summary>
/// Pairs a friend's external network tag with that network's user identifier.
/// </summary>
public class SocialFriend
{
    public string ExternalType;
    public string ExternalID;

    public SocialFriend(string type, string id)
    {
        ExternalType = type;
        ExternalID = id;
    }
}
