/*
 * Shows the subscription state from IAPEvraLioWorld and three PlayerPrefs keys on a UI Text every
 * frame, and gives any code a static LogText call that appends IAP log lines and sends them to the
 * Console Pro "IAP" filter.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugIAPEvraLioWorldCanvas : MonoBehaviour
{
    public Text text;
    public Text logsText;

    private static DebugIAPEvraLioWorldCanvas Instance;

    private void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        if (text)
        {
            text.text = string.Format($"IsSubscribed: {JALRITO.Managers.IAPEvraLioWorld.IsSubscribed} /nMonthly: {PlayerPrefs.GetInt("jalrito_sub_monthly1")} /nYear: {PlayerPrefs.GetInt("jalrito_sub_year1")} /nLifetime: {PlayerPrefs.GetInt("jalrito_lifetime1")}");
            text.text = text.text.Replace("/n", System.Environment.NewLine);
        }
    }

    public static void LogText(string text)
    {
        ConsoleProDebug.LogToFilter(text, "IAP");

        // Before any instance has woken, or when logsText is unset, lines go only to the Console
        // Pro filter.
        if (Instance != null && Instance.logsText != null)
        {
            Instance.logsText.text += text;
            Instance.logsText.text += System.Environment.NewLine;
        }
    }
}
