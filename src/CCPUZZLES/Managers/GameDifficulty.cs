namespace CCPUZZLES.Managers
{
    /// <summary>
    /// Picks the list of puzzle prefabs and the piece scale in the deck.
    /// </summary>
    public enum GameDifficulty
    {
        Easy,
        Medium,
        Hard
    }
}
