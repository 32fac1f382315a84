/*
 * Exposes the player object and its components through static properties on a scene singleton, and
 * keeps that object alive across scene changes but shown only in some scenes. Every static getter
 * first calls Init when Instance is null, then returns null if there is still no instance. OnAwake
 * fills missing component references; Start runs it by hand when no instance exists yet, then
 * subscribes to ScenesManager events that OnDestroy removes. Before a scene unloads the object is
 * detached and kept alive, and after each load it is enabled or disabled by scene name.
 */
namespace DORVEVO.Manager
{
    using ELLEDEX;
    using UnityEngine;

    /// <summary>
    /// A singleton that gives access to the player and its components.
    /// </summary>
    public class PlayerController : Singleton<PlayerController>
    {
        [SerializeField]
        private GameObject playerGameObject = null;

        [SerializeField]
        private PlayerMovement playerMovement = null;

        [SerializeField]
        private PlayerTriggerer playerTriggerer = null;

        public PlayerAnimation playerAnimation = null;

        [SerializeField]
        private PlayerCustomization playerCustomization = null;

        public static GameObject GameObject
        {
            get
            {
                if (Instance == null)
                    Init();

                if (Instance != null)
                {
                    // Falls back to the controller's own GameObject when none was assigned, and
                    // stores it so later reads skip this step.
                    if(Instance.playerGameObject == null)
                        Instance.playerGameObject = Instance.gameObject;

                    return Instance.playerGameObject;
                }
                return null;
            }
        }

        public static Transform Transform
        {
            get
            {
                if (Instance == null)
                    Init();

                // Unlike GameObject, this applies no fallback, so it returns null until
                // playerGameObject is assigned or the GameObject property has been read once.
                if (Instance != null && Instance.playerGameObject != null)
                    return Instance.playerGameObject.transform;
                return null;
            }
        }

        public static PlayerMovement Movement
        {
            get
            {
                if (Instance == null)
                    Init();

                if (Instance != null)
                    return Instance.playerMovement;
                return null;
            }
        }

        public static PlayerTriggerer Triggerer
        {
            get
            {
                if (Instance == null)
                    Init();

                if (Instance != null)
                    return Instance.playerTriggerer;
                return null;
            }
        }

        public static PlayerAnimation Animation
        {
            get
            {
                if (Instance == null)
                    Init();

                if (Instance != null)
                    return Instance.playerAnimation;
                return null;
            }
        }

        public static PlayerCustomization Customization
        {
            get
            {
                if (Instance == null)
                    Init();

                if (Instance != null)
                    return Instance.playerCustomization;
                return null;
            }
        }

        /// <summary>
        /// Movement is looked up on this object only, while the triggerer and animation are also
        /// searched in children; playerGameObject and playerCustomization are not filled here.
        /// </summary>
        protected override void OnAwake()
        {
            if (playerMovement == null)
                playerMovement = GetComponent<PlayerMovement>();

            if (playerTriggerer == null)
                playerTriggerer = GetComponentInChildren<PlayerTriggerer>();

            if (playerAnimation == null)
                playerAnimation = GetComponentInChildren<PlayerAnimation>();
        }

        private void Start()
        {
            // When no singleton instance exists by Start, Init and then OnAwake run here and the
            // manual setup is logged.
            if (Instance == null) 
            {
                Init();
                OnAwake();

                Debug.Log(gameObject.name + " initialized manually");
            }

            // OnDestroy removes these same handlers, so the static events keep no reference to a
            // destroyed controller.
            ScenesManager.OnBeforeSceneUnloaded += SetParentNull;
            ScenesManager.OnSceneLoaded += OnSceneLoaded;
        }

        private void OnDestroy()
        {
            ScenesManager.OnBeforeSceneUnloaded -= SetParentNull;
            ScenesManager.OnSceneLoaded -= OnSceneLoaded;
        }

        private void SetParentNull(string sceneName)
        {
            // DontDestroyOnLoad only applies to root objects, so the player must be detached from
            // any parent first to survive the unload.
            transform.SetParent(null);
            DontDestroyOnLoad(gameObject);
        }

        private void OnSceneLoaded(string sceneName)
        {
            // For example "Map_01" or "Underwater_Paintshop" enable the player and "MainMenu"
            // disables it; Contains is case-sensitive, so "map_01" does not match.
            if(sceneName.Contains("Map") || sceneName.Equals("Underwater_Paintshop"))
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
