/// <summary>
/// The analytics tracker GAManager holds: the same as FakeGoogleAnalytics, which sends nothing.
/// </summary>
public class CustomGoogleAnalyticsV4 : FakeGoogleAnalytics
{
}
