/*
 * Static logging helpers backed by an optional singleton. They cover editor-only console logs,
 * flag-gated logs, a gizmo toggle read from the instance, and an on-screen log that appends lines
 * to a UI Text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ELLEDEX {
    public class DebugManager : Singleton<DebugManager> {

        public bool LodDebug = false;
        public bool LogGizmos = true;
        public Text DebugText;
        static int numberOfLines = 0;
        public static bool logInternet = false;

        /// <summary>
        /// Without an instance, gizmos are off.
        /// </summary>
        public static bool DrawGizmos() {
            if (Instance != null) {
                return Instance.LogGizmos;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Logs only in the editor; in built players the call does nothing.
        /// </summary>
        public static void Log(string message, UnityEngine.Object context = null) {
            if (Application.isEditor) {
                Debug.Log(message, context);
            }
        }
        public static void LogCustom(bool log, string message) {
            if (log) {
                Debug.Log(message);
            }
        }

        public static void LogCanvas(string message) {
            // The filtered console call runs even without an instance or text; only the on-screen
            // append is skipped.
            ConsoleProDebug.LogToFilter(message, "Player");
            if (Instance != null && Instance.DebugText != null) {
                numberOfLines++;
                // The on-screen text only grows, and each message is followed by a newline.
                Instance.DebugText.text += message;
                Instance.DebugText.text += Environment.NewLine;
            }
        }
    }

}
