using System.Collections.Generic;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class AppsBuildDataContainerScriptableObject : ScriptableObject
{
    public List<AppBuildDataScriptableObject> AppsBuildData = new List<AppBuildDataScriptableObject>();

    public AppBuildDataScriptableObject CurrentBuildData;

    public static string CurrentApp
    {
        get
        {
            if (HasInstance && instance.CurrentBuildData != null)
            {
                return instance.CurrentBuildData.productName;
            }
            else
            {
                return "JALRITO";
            }
        }
    }

    public UnityEngine.TextAsset globalLocalizationAsset;

    private static AppsBuildDataContainerScriptableObject instance;

    public static AppsBuildDataContainerScriptableObject Instance
    {
        get
        {
            if (!HasInstance)
            {
                Debug.LogError("Could not load Localization Settings from Resources");
            }

            return instance;
        }

        set
        {
            instance = value;
        }
    }

    private static bool HasInstance
    {
        get
        {
            return instance != null;
        }
    }

    private void OnEnable()
    {
        for (int i = AppsBuildData.Count - 1; i >= 0 ; i--)
        {
            if (AppsBuildData[i] == null)
            {
                AppsBuildData.RemoveAt(i);
            }
        }
    }
}
