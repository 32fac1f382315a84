/*
 * Gives the root folders for local data: under Assets/DataTest in the editor and under
 * Application.persistentDataPath on devices, each ending in a slash.
 */
using UnityEngine;

namespace JALRITO.Constants
{
    public static class LocalUrls
    {
        public static string PersistentErasableDataPath
        {
            get
            {
                return Application.isEditor ? Application.dataPath + "/DataTest/Client/" : Application.persistentDataPath + "/Client/";
            }
        }

        public static string PersistentDataPath
        {
            get
            {
                return Application.isEditor ? Application.dataPath + "/DataTest/Data/" : Application.persistentDataPath + "/Data/";
            }
        }
    }
}
