using UnityEngine;

namespace FlyingWormConsole3
{
    /// <summary>
    /// Console Pro remote server.
    /// It's a NOP server since it's a debug script
    /// </summary>
    public class ConsoleProRemoteServer : MonoBehaviour
    {
        public bool useNATPunch = false;

        public int port = 51000;

        /// <summary>
        /// Only logs; port and useNATPunch are not read here.
        /// </summary>
        public void Awake()
        {
            Debug.Log("Console Pro Remote Server is disabled in release mode, please use a Development build or define DEBUG to use it");
        }
    }
}
