using System.Collections.Generic;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
using System;
using Polyglot;
using UnityEngine.U2D;

public class AppBuildDataScriptableObject : ScriptableObject
{
    [Header("Main")]
    public string productName;

    [Header("App Settings")]
    public string bundleIdentifier;
    public string bundleVersion;
    public int buildVersionNumber;
    public Texture2D icon;
    public Sprite splashScreenLogo;

    public string companyName = "Example Studio";

    public string scriptingDefineSymbols = "USE_RANDOM";

    public float splashScreenLogoTime = 1.5f;

    [Header("Scenes")]
    [Tooltip("Warning! Make sure only scene are added here (as this is an Object Type)")]
    public UnityEngine.Object[] scenesInBuild;

    [Header("Android")]
    [Tooltip("full path from project 'Application.dataPath' (C://.../Assets/) to the key store you want to use")]
    public string keyStoreNamePath;
    [Tooltip("password for the keystore")]
    public string keyStorePassword;
    [Tooltip("name of the key that you want to use. Same as you would fine as a proposition in player settings")]
    public string keyAliasName;

    [Header("iOS")]
    public string signingTeamID;

    [Header("Layers and Tags")]

    public TextAsset layersAppData;

    [Header("Localization")]

    public UnityEngine.TextAsset[] localizationLocalAssets;

    public void LoadLayersAndTags()
    {
        string finalPath = LayersJsonGenerator.DeserializeCurrentFromJson();

        Debug.Log("final path: " + finalPath);
    }

    public void SaveLayersAndTags()
    {
        _ = LayersJsonGenerator.SerializeCurrentToJson();
    }

    [HideInInspector]
    public int editorIndex;

    public void LoadLocalization()
    {
        if (AppsBuildDataContainerScriptableObject.Instance && Localization.Instance)
        {
            Localization.Instance.InputFiles.Clear();

            LocalizationAsset localizationAsset = new LocalizationAsset();
            localizationAsset.Format = LocalizationAssetFormat.PolyglotV3;
            localizationAsset.TextAsset = AppsBuildDataContainerScriptableObject.Instance.globalLocalizationAsset;

            if (localizationAsset.TextAsset != null)
            {
                Localization.Instance.InputFiles.Add(localizationAsset);
            }

            if (localizationLocalAssets != null)
            {
                for (int i = 0; i < localizationLocalAssets.Length; i++)
                {
                    if (localizationLocalAssets[i] != null)
                    {
                        localizationAsset = new LocalizationAsset();

                        localizationAsset.Format = LocalizationAssetFormat.PolyglotV3;
                        localizationAsset.TextAsset = localizationLocalAssets[i];

                        Localization.Instance.InputFiles.Add(localizationAsset);
                    }
                }
            }

            LocalizationImporter.Refresh();
        }
        else
        {
            Debug.LogError("Singletons not found");
        }
    }

    void OnDestroy()
    {
        if (AppsBuildDataContainerScriptableObject.Instance != null)
        {
            AppsBuildDataContainerScriptableObject.Instance.AppsBuildData.Remove(this);
        }
    }
}
