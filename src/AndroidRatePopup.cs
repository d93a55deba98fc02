/// <summary>
/// Asks the player to rate the game, with the answers Rate, No and Later that RateUtils records
/// to decide when to ask again.
/// </summary>
public static class AndroidRatePopup
{
    public const string TitleKey = "RatePopup_Title";
    public const string ContentKey = "RatePopup_Content";

    public static void ShowRatePopup()
    {
        string title = TitleKey;
        string content = ContentKey;
        if (TranslationBase.Instance != null)
        {
            title = TranslationBase.Instance.GetTranslationFor(TitleKey);
            content = TranslationBase.Instance.GetTranslationFor(ContentKey);
        }

        NetworkWrapper.Instance.StartCoroutine(GenericPopup.CreatePopup(title, content, GenericPopup.PopupType.YesNoLater,
            RateUtils.OnRatedResult, RateUtils.OnDeclineResult, RateUtils.OnRemindResult, 0.5f));
    }
}
