namespace CR
{
    /// <summary>
    /// Kind of Roadworks screen, for the analytics.
    /// </summary>
    public enum ScreenTypeRoadworks
    {
        Game,
        Menu
    }
}
