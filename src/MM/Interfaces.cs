namespace MM.Interfaces
{
    /// <summary>
    /// The framework's interfaces under the names older scripts implement; TouchManager and
    /// IAPManager reach implementers of either name.
    /// </summary>
    public interface ITouchLong : ELLEDEX.Interfaces.ITouchLong { }

    public interface ITouchTapOnObject : ELLEDEX.Interfaces.ITouchTapOnObject { }

    public interface IIapAppHandler : ELLEDEX.Interfaces.IIapAppHandler { }
}
