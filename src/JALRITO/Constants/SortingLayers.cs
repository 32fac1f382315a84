namespace JALRITO.Constants
{
    /// <summary>
    /// Sorting layer ids as used by Unity's sortingLayerID, with Default as 0. The other numbers
    /// must match the project's layers.
    /// </summary>
    public class SortingLayers
    {
        public const int FarBackground = -1335631343;
        public const int NearBackground = 485611753;
        public const int Default = 0;
        public const int Player = 429796591;
        public const int Foreground = 128732895;
        public const int Effects = 793064729;
    }

    /// <summary>
    /// The same sorting layers by name; ToString() gives the layer name.
    /// </summary>
    public enum SortingLayer
    {
        FarBackground,
        NearBackground,
        Default,
        Player,
        Foreground,
        Effects
    }
}
