namespace CR
{
    /// <summary>
    /// Why a level, mode or minigame ended, for the analytics.
    /// </summary>
    public enum LogEventCallback
    {
        Return,
        Finished,
        MINIGAME_COMPLETED,
        MINIGAME_CANCELED
    }
}
