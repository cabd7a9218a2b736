namespace TELRELOR
{
    /// <summary>
    /// LeanTween event ids a tutorial step waits for (its waitForEvent).
    /// </summary>
    public enum TutorialEvent
    {
        casinosTabClick = 11,
        wildCardsBookmarkClick = 12
    }
}
