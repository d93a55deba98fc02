using System.Collections;
using System.Collections.Generic;

/// <summary>
/// News received with the player's connection, waiting to be shown. CreatePopup shows them one
/// after the other in a generic OK popup, each closed before the next.
/// </summary>
public static class NewsPopup
{
    private static readonly List<Newsinformations> s_news = new List<Newsinformations>();

    /// <summary>
    /// Queues a news item; the same title and content are queued only once.
    /// </summary>
    public static void SetNews(Newsinformations informations)
    {
        if (informations == null)
        {
            return;
        }
        foreach (Newsinformations news in s_news)
        {
            if (news.Title == informations.Title && news.Content == informations.Content)
            {
                return;
            }
        }
        s_news.Add(informations);
    }

    public static bool NewsAvailable()
    {
        return s_news.Count > 0;
    }

    public static IEnumerator CreatePopup()
    {
        while (s_news.Count > 0)
        {
            Newsinformations news = s_news[0];
            s_news.RemoveAt(0);

            bool closed = false;
            System.Action close = () => closed = true;
            yield return GenericPopup.CreatePopup(news.Title, news.Content, GenericPopup.PopupType.OK, close, close, null, 0.5f);
            while (!closed)
            {
                yield return null;
            }
        }
    }
}
