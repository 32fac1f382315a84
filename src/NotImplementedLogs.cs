/*
 * Logs a message under the NotImplemented filter through ConsoleProDebug.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public static class NotImplementedLogs {

    public static void Log(string message)
    {
        ConsoleProDebug.LogToFilter(message, "NotImplemented");
    }
    
}
