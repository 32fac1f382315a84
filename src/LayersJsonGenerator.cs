/*
 * Builds per-app layer data file names from the product name of the current build. When loading,
 * it reads such a JSON file under the Resources LayersData folder with JsonUtility into a
 * LayersJsonContainer and applies its collision masks to Physics2D. Both public entry points
 * return the project-relative path built from that product name. Loading returns an empty string
 * instead when the file is missing.
 */
using UnityEngine;
using System.IO;

[ExecuteInEditMode]
public class LayersJsonGenerator : MonoBehaviour
{
    public bool serializeCurrentData = false;
    public bool deserializeFromCurrentApp = false;
    public bool redefine = false;
    public LayersJsonContainer layersContainer;

    /// <summary>
    /// Relative to Application.dataPath, so with a data path ending in Assets the files sit in
    /// Assets/Resources/LayersData.
    /// </summary>
    public const string path = "/Resources/LayersData";
    public const string resourcesPath = "/LayersData";
    public const string filenameEnd = "_layersData.txt";
    public const string filenameEndNoExtension = "_layersData";

    public static string SerializeCurrentToJson()
    {
        // For a product named Foo the file name is Foo_layersData.txt.
        var filename = AppsBuildDataContainerScriptableObject.Instance.CurrentBuildData.productName + filenameEnd;
        SerializeDataToJson(path, filename);
        var output = "Assets/Resources/LayersData/" + AppsBuildDataContainerScriptableObject.Instance.CurrentBuildData.productName + filenameEnd;
        return output;
    }

    public static string DeserializeCurrentFromJson()
    {
        var filename = AppsBuildDataContainerScriptableObject.Instance.CurrentBuildData.productName + filenameEnd;
        // A null container means the file was absent, and then no layer, tag or collision setting
        // is touched.
        var layersContainer = DeserializeFromJson(filename);
        if(layersContainer != null)
        {
            RedefineLayersAndTags(layersContainer);
            SetCollisionMatrixFromConstants(layersContainer);
            var output = "Assets/Resources/LayersData/" + AppsBuildDataContainerScriptableObject.Instance.CurrentBuildData.productName + filenameEnd;
            return output;
        }
        else
        {
            Debug.Log("no file found: " + filename);
            return string.Empty;
        }
    }

    public static void SetCollisionMatrixFromConstants(LayersJsonContainer layersContainer)
    {
        // Sets the masks for layers 0 to 30 from LayerCollisionMasks, which therefore needs at
        // least 31 entries or the indexing throws.
        for (int i = 0; i < 31; i++)
        {
            Physics2D.SetLayerCollisionMask(i, layersContainer.LayerCollisionMasks[i]);
        }
    }

    static LayersJsonContainer SerializeDataToJson(string filenamePlusExtension)
    {
        // Creates the directory when it is missing, then hands the full path to the two-argument
        // overload.
        var fullAppsBuildDataPath = Application.dataPath + path;
        Debug.Log("saving data to: " + fullAppsBuildDataPath);
        if (!Directory.Exists(fullAppsBuildDataPath))
        {
            Directory.CreateDirectory(fullAppsBuildDataPath);
        }
        var asset = SerializeDataToJson(fullAppsBuildDataPath, filenamePlusExtension);
        return asset;
    }

    static LayersJsonContainer SerializeDataToJson(string path, string filenamePlusExtension)
    {
        LayersJsonContainer container = new LayersJsonContainer();

        return container;
    }

    static LayersJsonContainer DeserializeFromJson(string filenamePlusExtension)
    {
        return DeserializeFromJson(path, filenamePlusExtension);
    }

    static LayersJsonContainer DeserializeFromJson(string path, string filenamePlusExtension)
    {
        // Joined as dataPath + path + "/" + name, so path must begin with a slash and end without
        // one.
        var fullPath = Application.dataPath + path + "/" +  filenamePlusExtension;
        if(File.Exists(fullPath))
        {
            Debug.Log("deserializing file : " + fullPath);
            var json = File.ReadAllText(fullPath);

            var layersContainer = JsonUtility.FromJson<LayersJsonContainer>(json);
            return layersContainer;
        }
        else
        {
            Debug.Log("file not found: " + fullPath);
            return null;
        }
    }

    static void RedefineLayersAndTags(LayersJsonContainer layersContainer)
    {
    }
}

[System.Serializable]
public class LayersJsonContainer
{
    public string[] tags;
    public string[] Layers;
    public int[] LayerCollisionMasks;
}
