/// <summary>
/// A social platform (Game Center, Google Play Games) registered with SocialManager, which hands it
/// the player's score.
/// </summary>
public interface ISocialFeaturProvider
{
    void SendScore();
}
