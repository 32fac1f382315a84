namespace CR
{
    /// <summary>
    /// The Roadworks name of the screen placer; its callers read the x position without an argument.
    /// </summary>
    public class PlaceObjectInScreenSpaceCR : PlaceObjectInScreenSpace
    {
        public float GetXPosition()
        {
            return GetXPosition(false);
        }
    }
}
