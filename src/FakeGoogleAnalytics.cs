/*
 * Provides analytics methods with empty bodies, so calls compile and run but record nothing;
 * bundleVersion is only stored.
 */
using UnityEngine;

public class FakeGoogleAnalytics : MonoBehaviour
{
    public string bundleVersion;

    public void StartSession()
    {
    }

    internal void LogEvent(string kUserSession, string info, string kRatio, long ratio)
    {
    }

    internal void LogScreen(string v)
    {
    }

    internal void LogException(string exception, bool isFatal)
    {
    }
}
