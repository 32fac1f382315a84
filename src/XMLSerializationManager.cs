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

    public bool InSales { get; private set; }

    public SalesData CurrentSalesData { get; private set; }
}
