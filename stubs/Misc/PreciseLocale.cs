// Stand-in for the PreciseLocale plug-in (device locale, not on this machine): language, region and currency symbol of this machine's culture.
using System.Globalization;

public static class PreciseLocale
{
    static CultureInfo Culture => string.IsNullOrEmpty(CultureInfo.CurrentCulture.Name) ? new CultureInfo("en-US") : CultureInfo.CurrentCulture;
    static RegionInfo Region
    {
        get
        {
            try { return new RegionInfo(Culture.Name); }
            catch (System.ArgumentException) { return new RegionInfo("US"); }
        }
    }

    public static string GetLanguage() => Culture.TwoLetterISOLanguageName;
    public static string GetRegion() => Region.TwoLetterISORegionName;
    public static string GetCurrencySymbol() => Region.CurrencySymbol;
}
