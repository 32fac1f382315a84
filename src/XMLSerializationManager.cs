/// <summary>
/// The sale and promotion data. This build loads no sale, so no sale is on and the offer panels keep
/// their default texts.
/// </summary>
public class XMLSerializationManager : Singleton<XMLSerializationManager>
{
    [System.Serializable]
    public class SalesData
    {
        public string salesSpecialText1;
        public string salesSpecialText2;
        public string salesSpecialText3;
    }

    public delegate void SalesCallback(UnityEngine.GameObject canvas);

    /// <summary>
    /// Raised once the sale data is worked out.
    /// </summary>
    public static SalesCallback onSalesCallback;

    public bool InSales { get; private set; }

    /// <summary>
    /// Whether the sale data has been worked out (never here: no sale data is loaded).
    /// </summary>
    public bool SalesCalculated { get; private set; }

    public SalesData CurrentSalesData { get; private set; }

    /// <summary>
    /// Refreshes the sale popups of a newly loaded scene; with no sale on there is nothing to show.
    /// </summary>
    public void OnSceneLoaded()
    {
    }

    /// <summary>
    /// Shows the sale canvas when a sale is on; with no sale on there is nothing to show.
    /// </summary>
    public void ShowCanvasIfInPromotionAndNotYetShowed(UnityEngine.GameObject canvas)
    {
    }
}
