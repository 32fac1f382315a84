namespace DORVEVO
{
    /// <summary>
    /// The same contract under the name the map objects of namespace DORVEVO use bare.
    /// </summary>
    public interface IUpdateDependsOnPlayerDistance : Manager.IUpdateDependsOnPlayerDistance
    {
    }
}
