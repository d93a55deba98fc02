/// <summary>
/// One news item received with the player's connection ("last_news").
/// </summary>
public class Newsinformations
{
    public string Title;
    public string Content;
}
