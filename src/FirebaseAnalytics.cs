using UnityEngine;

/// <summary>
/// The analytics screen name and events of the offer panels, written to the log; nothing is sent.
/// </summary>
public static class FirebaseAnalytics
{
    public static string currentFirebaseScreen;

    public static void LogEvent(string eventName)
    {
        Debug.Log("Firebase event: " + eventName + " (screen " + currentFirebaseScreen + ")");
    }
}
