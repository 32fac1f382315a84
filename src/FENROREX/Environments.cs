namespace FENROREX
{
    /// <summary>
    /// The tracing environments; each name is the environment's prefab address, so there are
    /// Constants.Environments.Length of them.
    /// </summary>
    public enum Environments
    {
        Road,
        Pizza,
        Space,
        Sky,
        Sea,
        Forest,
        Farm,
        Desert,
        Snow,
        Garden,
        Beach,
        City
    }
}
