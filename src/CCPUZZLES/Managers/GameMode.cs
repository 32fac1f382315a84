namespace CCPUZZLES.Managers
{
    /// <summary>
    /// How a puzzle is played: its pieces taken from a deck (Jigsaw, Shapes, Shattered) or swapped in
    /// place (Swap).
    /// </summary>
    public enum GameMode
    {
        Jigsaw,
        Swap,
        Shapes,
        Shattered
    }
}
