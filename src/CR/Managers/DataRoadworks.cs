/*
 * Holds the roadworks game's session state as a single shared instance: the chosen vehicle, map,
 * disguise and NPC indices, saved car and camera positions, seed settings and which game modes are
 * open. Car spawning runs InstantiateCar, then an Addressables instantiation, then
 * OnCarInstantiated, then SetPlayerCar. SetPlayerCar fires and clears the static OnCarSet
 * listeners and sets carAlreadySet, so later AddOnCarSetListener calls run at once instead of
 * waiting. RestartSaveParams puts the selection back to its unselected values between sessions.
 * Vehicle unlocks come from PlayerPrefs, and subscription status decides which SavedData game
 * modes are enabled.
 */
using System;

using JALRITO.Managers;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.ResourceManagement;

using ELLEDEX;




namespace CR.Managers
{
    public class DataRoadworks : Singleton<DataRoadworks>
    {
        /// <summary>
        /// Index into carNames when InstantiateCar picks a prefab; -1 selects the minigame vehicle
        /// instead.
        /// </summary>
        public int carID;
        public int disguiseID;
        public int disguiseIDtmp;
        [Space]

        public bool isMinigameMap;
        [Space]

        public SavedData data = null;
        public string defaultCarName;
        public WheelJointCarMovement selectedCar;

        [HideInInspector]
        public RoadworksSettingsScriptableObject gameData;

        public string[] carNames = new string[] { "Forreuse", "Bulldozer", "Pelleteuse", "Grue" };
        public Vector3 carPos = Vector3.zero;
        public Vector3 cameraPos = Vector3.zero;

        /// <summary>
        /// Both are set to -1 in OnAwake; RestartSaveParams leaves them untouched.
        /// </summary>
        public int lastCarID = -1;
        public int lastMapID = -1;


        public int mapID = -1;
        public int pnjIndex = -1;

        // Random seed variables for level layout system 
        public UnityEngine.Random.State randomSeed;
        public string currentMinigamePath;
        public bool useCustomSeed = false;
        public int customSeed;

        FollowCameraCR followCamera;
        public FollowCameraCR FollowCamera
        {
            get { return followCamera; }
            set { followCamera = value; }
        }

        #region ONSET_CAR
        /// <summary>
        /// Static pending-listener list; SetPlayerCar invokes it once and then nulls it, so each
        /// subscription fires at most once.
        /// </summary>
        public static UnityAction<WheelJointCarMovement> OnCarSet;
        bool carAlreadySet;

        /// <summary>
        /// After a car has been set, the action is called immediately with selectedCar instead of
        /// being queued, so late subscribers still receive the car. A null action is ignored in
        /// both branches.
        /// </summary>
        public void AddOnCarSetListener(UnityAction<WheelJointCarMovement> action)
        {
            if (carAlreadySet == false)
            {
                if (action != null)
                    OnCarSet += action;
            }
            else
            {
                Debug.Log("car already set! calling action");

                if (action != null)
                    action(selectedCar);
            }
        }
        #endregion

        public bool firstEnteredMinigame=false;
        #region PREMIUM_USER
        public static bool IsPremiumUser{get{return IAPEvraLioWorld.IsSubscribed;}}
        #endregion

        #region UNLOCK_CARS
        /// <summary>
        /// Each vehicle counts as unlocked once its PlayerPrefs integer is at least 1; an absent
        /// key reads as 0, meaning locked.
        /// </summary>
        public static bool BulldozerAvailable{get{ return PlayerPrefs.GetInt("cr_bulldozer_product", 0) >= 1; }}
        public static bool PelleteuseAvailable { get { return PlayerPrefs.GetInt("cr_pelleteuse_product", 0) >= 1; } }
        public static bool ForeuseAvailable { get { return PlayerPrefs.GetInt("cr_foreuse_product", 0) >= 1; } }
        #endregion


        #region PLAYER_MANAGEMENT

        /// <summary>
        /// Returns null when either the instance or its selectedCar is missing, otherwise the
        /// selected car.
        /// </summary>
        public static WheelJointCarMovement GetCar()
        {
            if(Singleton<DataRoadworks>.Instance == null || Singleton<DataRoadworks>.Instance.selectedCar == null)
            {
                DataRoadworks instance = Singleton<DataRoadworks>.Instance;
                if (instance != null && instance.selectedCar != null) return instance.selectedCar;

                return null;
            }

            return Singleton<DataRoadworks>.Instance.selectedCar;
        }

        /// <summary>
        /// Only colliders on layers 9 or 18 are checked. The result is true only when the
        /// collider's root transform is the selected car's transform, so colliders on the car's
        /// children also match. With no car set, the result is false.
        /// </summary>
        public static bool PlayerIsCollider(Collider2D col)
        {
            if (col.gameObject.layer == 9 || col.gameObject.layer.Equals(18))
            {
                WheelJointCarMovement car = GetCar();
                return car != null && col.transform.root.Equals(car.transform);
            }

            return false;
        }

        #endregion


        /// <summary>
        /// Zeroes the saved positions, clears the history indices, loads the settings asset named
        /// RoadworksSettings from Resources and caps the frame rate at 60. Game modes are applied
        /// last, writing into data.
        /// </summary>
        protected override void OnAwake ()
        {
            carPos = ELLEDEX.Constants.Vectors.Zero;
            cameraPos = ELLEDEX.Constants.Vectors.Zero;
            NotImplementedLogs.Log("Check how to load this! 'RoadworksSettings'");
            gameData = Resources.Load<RoadworksSettingsScriptableObject>("RoadworksSettings");

            Application.targetFrameRate = 60;

            lastCarID = -1;
            lastMapID = -1;
            pnjIndex = -1;

            //Save current minigamePath:
            currentMinigamePath = string.Empty;

            //Check type of player! 
            SetApplicationForTypeOfUser();
        }

        /// <summary>
        /// Static, so it can run without an instance; sounds are unloaded first. If no instance
        /// exists, only the sound step happens.
        /// </summary>
        public static void RestartSaveParams()
        {
            if (SoundManager.Instance != null)
                SoundManager.Instance.UnloadSoundsAndLoopSounds();

            if (Singleton<DataRoadworks>.Instance != null)
            {
                Singleton<DataRoadworks>.Instance.carID = -1;
                Singleton<DataRoadworks>.Instance.mapID = -1;
                Singleton<DataRoadworks>.Instance.pnjIndex = -1;
        
                Singleton<DataRoadworks>.Instance.disguiseID = 0;
                Singleton<DataRoadworks>.Instance.carPos = ELLEDEX.Constants.Vectors.Zero;
                Singleton<DataRoadworks>.Instance.cameraPos = ELLEDEX.Constants.Vectors.Zero;
                Singleton<DataRoadworks>.Instance.firstEnteredMinigame = false;
            }
        }

        public static void InstantiateCar(UnityAction <WheelJointCarMovement> onCarSet)
        {
            string carPath = "Roadworks/Addressable_Resources/Prefabs/Drivables/";

            
            // Example: carID 1 gives ".../Drivables/Bulldozer.prefab", and carID -1 gives
            // ".../Drivables/Carl_Minigames.prefab". Any other value outside 0 to 3 throws when
            // indexing carNames.
            string typeOfVehicle = (DataRoadworks.Instance.carID == -1) ? carPath + "Carl_Minigames.prefab" : carPath + DataRoadworks.Instance.carNames[DataRoadworks.Instance.carID] + ".prefab";
            // The listener is registered before instantiation starts, so it is already queued when
            // SetPlayerCar fires.
            if (onCarSet != null) OnCarSet += onCarSet;
            AddressablesManager.Instantiate<GameObject>(typeOfVehicle, null, null).Completed += OnCarInstantiated;
        }

        /// <summary>
        /// A null result is ignored, and the queued listeners are then not invoked. If the
        /// singleton does not exist yet, the assignment waits for its initialization event.
        /// </summary>
        public static void OnCarInstantiated (IAsyncOperation <GameObject> op)
        {
            if (op.Result != null)
            {
                GameObject car = op.Result;
                if(DataRoadworks.Instance != null)
                    DataRoadworks.Instance.SetPlayerCar(car.GetComponent<WheelJointCarMovement>());
                else
                    DataRoadworks.OnInitializedSingleton += () => DataRoadworks.Instance.SetPlayerCar(car.GetComponent<WheelJointCarMovement>());
            }
        }

        /// <summary>
        /// Pending listeners receive the new car and are then cleared. carAlreadySet stays true
        /// from here on, so later subscribers are called directly.
        /// </summary>
        public void SetPlayerCar(WheelJointCarMovement playerCar)
        {
            selectedCar = playerCar;
            if (OnCarSet != null)
            {
                OnCarSet(selectedCar);
                OnCarSet = null;
            }

            carAlreadySet = true;
        }

        public void ResetCamAndPlayerPos()
        {
            cameraPos = ELLEDEX.Constants.Vectors.Zero;
            carPos = ELLEDEX.Constants.Vectors.Zero;
        }

        #region SET_TYPE_OF_USER
        /// <summary>
        /// Premium users get all four modes; everyone else gets only gameMode_grue. This writes
        /// through data, so data must be non-null when it runs.
        /// </summary>
        public void SetApplicationForTypeOfUser()
        {
            if (IsPremiumUser)
            {
                data.gameMode_grue = true;
                data.gameMode_foreuse = true;
                data.gameMode_bulldozer = true;
                data.gameMode_pelleteuse = true;
            }

            else
            {
                data.gameMode_grue = true;
                data.gameMode_foreuse = false;
                data.gameMode_bulldozer = false;
                data.gameMode_pelleteuse = false;
            }
        }
        #endregion
    }

    /// <summary>
    /// Serializable so Unity can serialize these flags; gameMode_foreuse starts true unless
    /// overwritten.
    /// </summary>
    [System.Serializable]
    public class SavedData
    {
        public bool gameMode_bulldozer;
        public bool gameMode_pelleteuse;
        public bool gameMode_grue;
        public bool gameMode_foreuse = true;
    }

}
