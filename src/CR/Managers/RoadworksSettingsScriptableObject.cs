using UnityEngine;

namespace CR.Managers
{
    /// <summary>
    /// Roadworks settings asset ("RoadworksSettings"), loaded by DataRoadworks.
    /// </summary>
    public class RoadworksSettingsScriptableObject : ScriptableObject
    {
    }
}
