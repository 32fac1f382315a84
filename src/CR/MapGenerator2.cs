/*
 * Builds a side-scrolling level at scene start and, for the looping city map, keeps moving its
 * blocks around the car. Start picks a MapType from the car and map IDs held in DataRoadworks,
 * chooses a minigame, then loads block prefabs one by one through the InstantiateBlock coroutine,
 * which reuses an already loaded asset or loads it by path. Each spawned block is placed at the
 * running xOffset, which grows by the width of the block's ground collider, so blocks line up end
 * to end in the order they load. After all blocks exist the car is created and OnCarInstantiatedCR
 * places it and hands it to the follow camera. Update works only on the city map, where
 * UpdateBlocks moves blocks that fall too far behind or ahead of the car.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

using CR;
using CR.Managers;
using ELLEDEX;

namespace CR
{
    public class MapGenerator2 : MonoBehaviour
    {
        [Header("References and IDs")]
        public GameObject car;
        public Transform carStartPosition;

        public int selectedCarID;
        public int selectedMapID;

        public string[] startBlocksPath;
        public List<string> roadBlocksPath;
        public string[] endBlocksPath;

        public int[] genericEventsPositions;
        public MinigamePossibilities[] genericMinigamePossibilities;



        [Header("Maps")]
        public MapType[] maps;
        public MapType cityWithGamesMap;


        public ParalaxLayer farBackgroundGenerator;
        public ParalaxLayer nearBacgkroundGenerator;

        public float upOffset;
        public string[] specialCityBackgroundsFront;

        [HideInInspector]
        public GameObject endBlock;


        private float lastTickPos; //used for detecting last movement of car
        /// <summary>
        /// Prefix for every block asset key, built as prefix + specificPath + block name +
        /// ".prefab", e.g. with addressableRoadPath and a block named Road1 the key ends in
        /// "LD/Road/Road1.prefab".
        /// </summary>
        private const string kBlocksAddressablesPath = "Roadworks/Addressable_Resources/Prefabs/";

        private MapType selectedMap;

        public string addressableRoadPath = "LD/Road/";
        public string addressableMinigamePath = "LD/Minigames/";

        public Color nearCityColor;

        [HeaderAttribute("Road Blocks")]
        public bool dontRepeatBlocks = true;


        /// <summary>
        /// Names of every prefab spawned so far, added once per spawn, so a name can appear more
        /// than once; InstantiateBlock checks it before loading.
        /// </summary>
        [SerializeField]
        private List<string> instantiatedBlockNames = new List<string>();
        /// <summary>
        /// Running x position, relative to this transform, where the next block goes; each placed
        /// or forward-moved block adds its ground width and each block moved backward subtracts it.
        /// </summary>
        private float xOffset;
        /// <summary>
        /// Index into selectedMap.eventBlocksPath when events are placed in fixed order.
        /// </summary>
        private int eventIndex;
        private MinigamePossibilities freeMinigame;
        [HideInInspector]
        public EndGameAnimationController endingController;
        private float timer;
        /// <summary>
        /// One slot per city block, filled with block x minus car x on each check; it is sized only
        /// in the city branch of Start, which is the only map on which Update calls UpdateBlocks.
        /// </summary>
        private float[] distances;

        [SerializeField]
        private float blocksSize;


        public MapType SelectedMap
        {
            get
            {
                return selectedMap;
            }
        }


        /// <summary>
        /// Every block placed by PositionInstance, in placement order; UpdateBlocks reads it with
        /// the same index as distances.
        /// </summary>
        private List<GameObject> listOfMaps = new List<GameObject>();

        /// <summary>
        /// Switches the parallax layers to the city look as soon as DataRoadworks exists,
        /// subscribing to its init event when it is not ready yet.
        /// </summary>
        private void Awake()
        {
            if(farBackgroundGenerator == null) //safety for items preview scene
            {
                return;
            }

            if(DataRoadworks.Instance != null)
            {
                OnDataInitParallaxCallback();
            }
            else
            {
                DataRoadworks.OnInitializedSingleton += OnDataInitParallaxCallback;
            }
        }

        /// <summary>
        /// Runs as a coroutine so each block finishes loading before the next is asked for, which
        /// keeps xOffset order equal to mapBlocks order.
        /// </summary>
        private IEnumerator Start()
        {
            DataRoadworks.Instance.isMinigameMap = false;

            selectedCarID = DataRoadworks.Instance.carID;
            selectedMapID = DataRoadworks.Instance.mapID;

            if(DataRoadworks.Instance != null)
            {
                // A carID of -1 also forces mapID to -1, so the check below always takes the
                // city-with-games map in that case.
                if(DataRoadworks.Instance.carID == -1)
                {
                    DataRoadworks.Instance.mapID = -1; //forcing car to go to city with games
                }
            }

            if (DataRoadworks.Instance.mapID.Equals(-1))
            {
                selectedMap = cityWithGamesMap;
                DataRoadworks.Instance.isMinigameMap = true;
            }
            else
            {
                // Takes the first entry whose carID and mapID both match; with no match
                // selectedMap stays null and the fallback below runs.
                for (int i = 0; i < maps.Length; i++)
                {
                    if (selectedCarID == maps[i].carID && selectedMapID == maps[i].mapID)
                    {
                        selectedMap = maps[i];
                        break;
                    }
                }
            }

            // Fallback: sets carID 3 and a mapID from GetRandomRange(0, 4), writes both back to
            // DataRoadworks and searches maps again, taking the first match.
            if(selectedMap == null)
            {
                Debug.LogError("mapID or carID was not valid or empty, setting car automatically");
                DataRoadworks.Instance.mapID = ELLEDEX.DataManager.GetRandomRange(0, 4);
                DataRoadworks.Instance.carID = 3;
                selectedCarID = DataRoadworks.Instance.carID;
                selectedMapID = DataRoadworks.Instance.mapID;

                for (int i = 0; i < maps.Length; i++)
                {
                    if (selectedCarID == maps[i].carID && selectedMapID == maps[i].mapID)
                    {
                        if(selectedMap == null)
                        {
                            selectedMap = maps[i];
                            break;
                        }
                        else
                        {
                            Debug.LogError("Something really really bad happened. Quitting Application");
                            Application.Quit();
                        }
                    }
                }
            }

            // Any map whose mapID is not -1 is built once as a linear level; mapID -1 is the
            // looping city map in the else branch.
            if (selectedMap.mapID != -1) 
            {
                int minigameIndex = 0;

                // For non-premium users the loop keeps the last non-premium entry, e.g. with
                // entries [premium, free, free] freeMinigame is index 2 and minigameIndex is 2.
                if(!DataRoadworks.IsPremiumUser)
                {
                    for (int i = 0; i < genericMinigamePossibilities.Length; i++)
                    {
                        if(genericMinigamePossibilities[i].isPremiumVersion == false)
                        {
                            freeMinigame = genericMinigamePossibilities[i];
                            minigameIndex = i;
                        }
                    }
                }

                // Premium users start with no choice and get one below from the stored path or at
                // random.
                MinigamePossibilities selectedMinigame = DataRoadworks.IsPremiumUser ? null : freeMinigame;
                if (DataRoadworks.IsPremiumUser)
                {
                    Debug.Log("coming back from minigame: " + DataRoadworks.Instance.firstEnteredMinigame);
                    // No minigame stored yet: a random one is chosen and its path stored.
                    if (string.IsNullOrEmpty(DataRoadworks.Instance.currentMinigamePath))
                    {
                        minigameIndex = ELLEDEX.DataManager.GetRandomRange(0, genericMinigamePossibilities.Length);
                        selectedMinigame = genericMinigamePossibilities.Length > 0 ? genericMinigamePossibilities[minigameIndex] : null;
                        DataRoadworks.Instance.currentMinigamePath = genericMinigamePossibilities[minigameIndex].blockPath;
                    }
                    else
                    {
                        //he vuelto del minijuego
                        if(DataRoadworks.Instance.firstEnteredMinigame == true)
                        {
                            // When firstEnteredMinigame is set the stored path is looked up again
                            // so the same minigame returns; with no matching entry
                            // selectedMinigame stays null and the default below is used.
                            for (int i = 0; i < genericMinigamePossibilities.Length; i++)
                            {
                                if (genericMinigamePossibilities[i].blockPath.Equals(DataRoadworks.Instance.currentMinigamePath))
                                {
                                    minigameIndex = i;
                                    selectedMinigame = genericMinigamePossibilities[i];
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Otherwise a random minigame is chosen and, if it equals the stored
                            // one, stepped to the next index with wrap-around, e.g. with 3 entries
                            // a repeat at index 2 becomes 3 and then 0.
                            minigameIndex = ELLEDEX.DataManager.GetRandomRange(0, genericMinigamePossibilities.Length);

                            if (DataRoadworks.Instance.currentMinigamePath == genericMinigamePossibilities[minigameIndex].blockPath)
                            {
                                if (minigameIndex >= genericMinigamePossibilities.Length)
                                {
                                    minigameIndex = 0;
                                }
                                else
                                {
                                    minigameIndex++;
                                }

                                if (minigameIndex >= genericMinigamePossibilities.Length)
                                {
                                    minigameIndex = 0;
                                }
                            }

                            selectedMinigame = genericMinigamePossibilities[minigameIndex];
                        }
                    }
                }
                

                if (selectedMinigame != null)
                {
                    ConsoleProDebug.LogToFilter("Minigame selected: " + selectedMinigame.blockPath, "Player");
                    if (selectedMap.useGenericMinigamesChoice == false)
                    {
                        // When the map does not use the generic choice, minigamePositions is read
                        // with minigameIndex, so it needs at least as many entries as that index
                        // reaches.
                        if (selectedMap.minigamePositions.Length != genericMinigamePossibilities.Length)
                        {
                            Debug.LogWarning("Be careful, minigames positions and minigames possibilities should have the same length");
                        }

                        // The entry is a shared class instance from genericMinigamePossibilities,
                        // so this writes into that inspector entry itself.
                        selectedMinigame.mapPosition = selectedMap.minigamePositions[minigameIndex];
                    }

                }
                else
                {
                    Debug.LogWarning("Something went wrong selecting a minigame. Assigning pizza by default");
                    // Default entry used when no minigame was found.
                    selectedMinigame = new MinigamePossibilities(1, "Prefabs/LD/Minigames/Pizza", false);
                }

                if(selectedMinigame != null)
                {
                    // Stored so the next run of Start can tell which minigame was last used.
                    DataRoadworks.Instance.currentMinigamePath = selectedMinigame.blockPath;
                }
                

                DataRoadworks.Instance.lastMapID = DataRoadworks.Instance.mapID;
                DataRoadworks.Instance.lastCarID = DataRoadworks.Instance.carID;

                // This index picks the start block and is read again below for road blocks,
                // random-order event blocks and non-premium paintshop slots, so those lists must
                // hold more than random entries whenever they are read.
                int random = DataManager.GetRandomRange(0, startBlocksPath.Length);
                yield return InstantiateBlock(startBlocksPath[random], addressableRoadPath);

                eventIndex = 0;

                // Walks mapBlocks in order; each yield waits for the block to load, so blocks are
                // placed in this order.
                for (int i = 0; i < selectedMap.mapBlocks.Length; i++)
                {
                    switch (selectedMap.mapBlocks[i])
                    {
                        case MapType.MapBlock.Road:
                            yield return InstantiateBlock(roadBlocksPath[random],  addressableRoadPath);
                            // Removing the entry shifts the list, so the next road slot reads the
                            // following name at the same index, e.g. [A, B, C] with random 1 gives
                            // B, then the list is [A, C] and the next road is C.
                            if (dontRepeatBlocks == true)
                            {
                                roadBlocksPath.Remove(roadBlocksPath[random]);
                            }

                            break;

                        case MapType.MapBlock.Event:
 
                            // Random order reads and removes at the same index, with the same
                            // shifting effect as the road list.
                            if (selectedMap.randomEventOrder == true)
                            {
                                yield return InstantiateBlock(selectedMap.eventBlocksPath[random], selectedMap.addressableSpecificPath);
                                selectedMap.eventBlocksPath.Remove(selectedMap.eventBlocksPath[random]);
                            }
                            else
                            {
                                Debug.LogError("Addressable name: " + selectedMap.eventBlocksPath[eventIndex]);
                                Debug.LogError("Addressable specific path: " + selectedMap.addressableSpecificPath);
                                // Fixed order takes event paths one after another, one per Event
                                // slot.
                                yield return InstantiateBlock(selectedMap.eventBlocksPath[eventIndex], selectedMap.addressableSpecificPath);
                                eventIndex++;
                            }
       

                            break;

                        case MapType.MapBlock.Minigame:
                            yield return InstantiateBlock(selectedMinigame.blockPath, addressableMinigamePath);
                            break;

                        case MapType.MapBlock.Paintshop:
                            // Premium users get the paintshop block; others get a road block in
                            // that slot, and that road name is not removed from the list.
                            if (DataRoadworks.IsPremiumUser == true)
                            {
                                yield return InstantiateBlock("Paintshop", addressableMinigamePath);
                            }
                            else
                            {
                                yield return InstantiateBlock(roadBlocksPath[random], addressableRoadPath);
                            }

                            break;
                    }
                }

                // The end block is placed last, at the far end of the level.
                random = DataManager.GetRandomRange(0, endBlocksPath.Length);
                yield return InstantiateBlock(endBlocksPath[random], addressableRoadPath);
            }
            else
            {
                // City loop: every event block path is loaded in order, and distances is sized to
                // the same count so it matches listOfMaps when every load succeeds.
                DataRoadworks.Instance.isMinigameMap = true;
                distances = new float[cityWithGamesMap.eventBlocksPath.Count];
                for (int i = 0; i < cityWithGamesMap.eventBlocksPath.Count; i++)
                {

                    yield return InstantiateBlock(cityWithGamesMap.eventBlocksPath[i], cityWithGamesMap.addressableSpecificPath, true);
                }
            }

            // Builds ground for every ZippyTerrain2D the scene search returns, not only those
            // under this generator.
            ZippyTerrain2D[] zippyTerrains = GameObject.FindObjectsOfType<ZippyTerrain2D>();

            for (int i = 0; i < zippyTerrains.Length; i++)
            {
                zippyTerrains[i].CreateGround();
            }

            // Create the Car!
            DataRoadworks.InstantiateCar(OnCarInstantiated);

            // These three panels are registered here and removed again in OnDestroy.
            BlockingCanvasRoadworksManager.AddPanel(ELLEDEX.UIManager.GetFullVersionTools.canvasGroup);
            BlockingCanvasRoadworksManager.AddPanel(ELLEDEX.UIManager.ForParentsTools.canvasGroup);
            BlockingCanvasRoadworksManager.AddPanel(ELLEDEX.UIManager.PopupTools.PopupPanel.canvasGroup);
        }

        private void OnDestroy()
        {
            BlockingCanvasRoadworksManager.RemovePanel(ELLEDEX.UIManager.GetFullVersionTools.canvasGroup);
            BlockingCanvasRoadworksManager.RemovePanel(ELLEDEX.UIManager.ForParentsTools.canvasGroup);
            BlockingCanvasRoadworksManager.RemovePanel(ELLEDEX.UIManager.PopupTools.PopupPanel.canvasGroup);


        }

        /// <summary>
        /// Stays true until the timer passes 2 seconds; while true, checks run every frame and
        /// lastTickPos is left unchanged.
        /// </summary>
        private bool isFirstUpdate = true;
        private void Update()
        {

            // Runs only on the city map and only after OnCarInstantiatedCR has set car.
            if(!DataRoadworks.Instance.isMinigameMap || car == null)
            {
                return;
            }

            timer += Time.deltaTime;

            // Checks run at most every 0.25 seconds, apart from the first phase.
            if(timer > 0.25f || isFirstUpdate)
            {
                // Reloads the scene through the scenes manager once the car is more than 25000
                // units along x.
                if (car.transform.position.x > 25000)
                {
                    Singleton<ScenesManager>.Instance.FadeAndLoadSceneAddressable(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                }

                // The car transform is fetched once and cached.
                if (DataRoadworks.GetCar() != null)
                {
                    if(m_carTransform == null)
                    {
                        m_carTransform = DataRoadworks.GetCar().transform;
                    }
                    
                }

                if(m_carTransform)
                {
                    // Direction comes from comparing the current x with the x stored at the
                    // previous check.
                    bool movingForward = m_carTransform.position.x > lastTickPos;
                    UpdateBlocks(movingForward);
                    if (isFirstUpdate)
                    {
                        // OnCarInstantiatedCR sets the timer to 2, so the next frame ends this
                        // phase; until then lastTickPos keeps the value set there, just left of
                        // the car, so the car counts as moving forward.
                        if (timer > 2.0f)
                        {
                            isFirstUpdate = false;
                        }
                    }
                    else
                    {
                        // Stores the position for the next direction check and restarts the 0.25
                        // second wait.
                        lastTickPos = DataRoadworks.GetCar().transform.position.x;
                        timer = 0;
                    }

                }

            }
        }

        /// <summary>
        /// Reuses an asset already in AddressablesManager.loadedObjects when a block of that name
        /// was spawned before, instantiating it at once; otherwise loads the asset by its full key
        /// and the load callback spawns it, as a city block when isLoopMap is set.
        /// </summary>
        IEnumerator InstantiateBlock(string blockName, string specificPath, bool isLoopMap = false)
        {

            if (instantiatedBlockNames.Contains(blockName))
            {

                int addressablef = -1;
                int auxCount = Singleton<AddressablesManager>.Instance.loadedObjects.Count;
                for (int i = 0; i < auxCount; i++)
                {
                    if (Singleton<AddressablesManager>.Instance.loadedObjects[i].name.Equals(blockName))
                    {
                        addressablef = i;
                        break;
                    }
                }

                // A name already spawned but missing from loadedObjects falls through to a fresh
                // load below.
                if (addressablef >= 0)
                {
                    GameObject go = (GameObject)Singleton<AddressablesManager>.Instance.loadedObjects[addressablef].addressable;

                    if(isLoopMap)
                    {
                        InstantiateCityBlock(go);
                    }
                    else
                    {
                        InstantiateBlock(go);
                    }

                    yield break;
                }
            }

            string fullPath = kBlocksAddressablesPath + specificPath + blockName + ".prefab";

            if(isLoopMap == false)
            {
                // Waits for the load; the callback does the instantiation and placement.
                yield return AddressablesManager.LoadAsset<GameObject>(fullPath, OnAddressableBlockRetrieved);
            }
            else
            {
                yield return AddressablesManager.LoadAsset<GameObject>(fullPath, OnAddressableCityBlockRetrieved);
            }
        }

        /// <summary>
        /// Callback given to DataRoadworks.InstantiateCar; starts a coroutine so placement can wait
        /// a frame.
        /// </summary>
        void OnCarInstantiated(WheelJointCarMovement carScript)
        {
            StartCoroutine(OnCarInstantiatedCR(carScript));
        }

        IEnumerator OnCarInstantiatedCR(WheelJointCarMovement carScript)
        {
            GameObject car = carScript.gameObject;
            // Falls back to the first WheelJointCarMovement found in the scene.
            if (car == null)
            {
                car = GameObject.FindObjectOfType<WheelJointCarMovement>().gameObject;
            }

            if (DataRoadworks.Instance == null)
            {
                DataRoadworks.Instance.selectedCar = car.GetComponent<WheelJointCarMovement>();
                DataRoadworks.OnInitializedSingleton += () => DataRoadworks.Instance.selectedCar = car.GetComponent<WheelJointCarMovement>();
            }

            else
            {
                DataRoadworks.Instance.selectedCar = car.GetComponent<WheelJointCarMovement>();
            }


            // Direction tracking starts from the start position.
            lastTickPos = carStartPosition.position.x;

            FollowCameraCR followCam = Camera.main.GetComponent<FollowCameraCR>();
            if (followCam == null)
            {
                followCam = FindObjectOfType<FollowCameraCR>();
            }
            followCam.OnCarInitialized(car.transform);
            this.car = car;

            // Waits one frame before moving the car.
            yield return null;

            // Uses the saved car position unless it equals ELLEDEX.Constants.Vectors.Zero, in
            // which case carStartPosition is used.
            Vector3 pos = DataRoadworks.Instance.carPos == ELLEDEX.Constants.Vectors.Zero ? carStartPosition.position : DataRoadworks.Instance.carPos;
            if(DataRoadworks.Instance.isMinigameMap)
            {
                // On the city map the car starts 2 units further right, the timer is set so
                // Update's first phase ends on the next frame, lifting is turned off and
                // lastTickPos is set just behind the car.
                pos.x += 2;
                timer = 2;
                lastTickPos = car.transform.position.x - 0.01f;
                carScript.allowLifting = false;
            }
            car.transform.position = pos;

            // The scene fades in once the car is placed.
            Singleton<ScenesManager>.Instance.FadeOut();
        }

        /// <summary>
        /// Going forward, a block more than 90 units behind the car moves to the front end, e.g.
        /// block at 100 and car at 195 give -95; going backward, a block more than 90 units ahead
        /// moves back by the loop length.
        /// </summary>
        void UpdateBlocks(bool isGoingForward)
        {
            for (int i = 0; i < distances.Length; i++)
            {
                distances[i] = listOfMaps[i].transform.position.x - car.transform.position.x;

                if (isGoingForward == true)
                {
                    if (distances[i] < -90)
                    {
                        RepositionInstance(listOfMaps[i]);
                    }
                }
                else
                {
                    if (distances[i] > 90)
                    {
                        RepositionInstanceAtFirst(listOfMaps[i]);
                    }
                }

            }
        }

        void OnDataInitParallaxCallback()
        {
            // Either ID at -1 means the city map, which uses the special front backgrounds and
            // nearCityColor.
            if(DataRoadworks.Instance.mapID == -1 || DataRoadworks.Instance.carID == -1 )
            {
                farBackgroundGenerator.parallaxObjectsPath = specialCityBackgroundsFront;
                nearBacgkroundGenerator.SetColor(nearCityColor);
            }
        }

        /// <summary>
        /// Load callback for city blocks; a failed load is only logged, so that block is skipped.
        /// </summary>
        void OnAddressableCityBlockRetrieved(UnityEngine.ResourceManagement.IAsyncOperation<GameObject> op)
        {
            if (op.Status == UnityEngine.ResourceManagement.AsyncOperationStatus.Succeeded)
            {
                InstantiateCityBlock(op.Result);
            }
            else
            {
                Debug.LogError("City Block Not Found");
            }
        }

        /// <summary>
        /// Load callback for linear-level blocks; a failed load is only logged and no block takes
        /// that slot.
        /// </summary>
        void OnAddressableBlockRetrieved(UnityEngine.ResourceManagement.IAsyncOperation<GameObject> op)
        {
            if (op.Status == UnityEngine.ResourceManagement.AsyncOperationStatus.Succeeded)
            {
                InstantiateBlock(op.Result);
            }
            else
            {
                Debug.LogError("Block not found in addressables");
            }
        }

        /// <summary>
        /// Spawns the prefab, records its name and places it at xOffset; any block with an
        /// EndGameAnimationController becomes endBlock, the last such block winning.
        /// </summary>
        void InstantiateBlock(GameObject prefab)
        {
            GameObject go = Instantiate(prefab);

            instantiatedBlockNames.Add(prefab.name);

            PositionInstance(go);

            EndGameAnimationController endBlock = go.GetComponentInChildren<EndGameAnimationController>();
            if (endBlock != null)
            {
                this.endBlock = go;
                this.endingController = go.GetComponentInChildren<EndGameAnimationController>();
            }
        }

        private Transform m_carTransform;

        /// <summary>
        /// Adds the width of the first ground child to blocksSize before placing the block, so
        /// blocksSize ends as the total loop length.
        /// </summary>
        void InstantiateCityBlock(GameObject prefab)
        {
            GameObject go = Instantiate(prefab);
            for(int i = 0; i < go.transform.childCount; i++)
            {
                if(go.transform.GetChild(i).GetComponent<ZippyTerrain2D>() || go.transform.GetChild(i).GetComponent<TerrainPlatZippyless>()
                    || go.transform.GetChild(i).name.Equals("GroundWithHole", System.StringComparison.Ordinal))
                {
                    blocksSize += go.transform.GetChild(i).GetComponent<Collider2D>().bounds.size.x;
                    break;
                }
            }



            PositionInstance(go);
        }

        /// <summary>
        /// Places the block at xOffset, then advances xOffset by the collider width of the first
        /// child that is a ZippyTerrain2D, which is rebuilt at resolution 1, a TerrainPlatZippyless
        /// or a child named "GroundWithHole"; a block with none of these adds no width, so the next
        /// block starts at the same x.
        /// </summary>
        private void PositionInstance(GameObject go)
        {
            go.transform.position = this.transform.position + new Vector3(xOffset, 0, 0);
            for (int i = 0; i < go.transform.childCount; i++)
            {
                ZippyTerrain2D terrain = go.transform.GetChild(i).GetComponent<ZippyTerrain2D>();
                if (terrain)
                {
                    terrain.resolution = 1;
                    terrain.CreateGround();

                    xOffset += go.transform.GetChild(i).GetComponent<Collider2D>().bounds.size.x;
                    break;
                }
                else if(go.transform.GetChild(i).GetComponent<TerrainPlatZippyless>())
                {
                    xOffset += go.transform.GetChild(i).GetComponent<Collider2D>().bounds.size.x;
                    break;
                }
                else if(go.transform.GetChild(i).name.Equals("GroundWithHole", System.StringComparison.Ordinal))
                {
                    xOffset += go.transform.GetChild(i).GetComponent<Collider2D>().bounds.size.x;
                    break;
                }
            }
            go.transform.SetParent(transform);
            // Only placed blocks enter listOfMaps; moved blocks stay at their first index.
            listOfMaps.Add(go);
        }

        /// <summary>
        /// Moves a block left behind to the current front end and advances xOffset by its width,
        /// making it the new last block.
        /// </summary>
        private void RepositionInstance(GameObject go)
        {
            go.transform.position = this.transform.position + new Vector3(xOffset, 0, 0);
            for (int i = 0; i < go.transform.childCount; i++)
            {
                if (go.transform.GetChild(i).GetComponent<ZippyTerrain2D>() || go.transform.GetChild(i).GetComponent<TerrainPlatZippyless>()
                    || go.transform.GetChild(i).name.Equals("GroundWithHole", System.StringComparison.Ordinal))
                {
                    xOffset += go.transform.GetChild(i).GetComponent<Collider2D>().bounds.size.x;
                    break;
                }
            }
            go.transform.SetParent(transform);

        }


        /// <summary>
        /// Moves a block back by the loop length and reduces xOffset by its width so the front end
        /// follows, e.g. three blocks 50 wide give blocksSize 150 and a block at 200 moves to 50.
        /// </summary>
        private void RepositionInstanceAtFirst(GameObject go)
        {
            go.transform.position -= new Vector3(blocksSize, 0, 0);
            for (int i = 0; i < go.transform.childCount; i++)
            {
                if (go.transform.GetChild(i).GetComponent<ZippyTerrain2D>() || go.transform.GetChild(i).GetComponent<TerrainPlatZippyless>()
                    || go.transform.GetChild(i).name.Equals("GroundWithHole", System.StringComparison.Ordinal))
                {
                    xOffset -= go.transform.GetChild(i).GetComponent<Collider2D>().bounds.size.x;
                    break;
                }
            }
            go.transform.SetParent(transform);

        }
    }

    /// <summary>
    /// Inspector data for one level: which car and map it belongs to and the sequence of blocks
    /// Start builds for it.
    /// </summary>
    [System.Serializable]
    public class MapType
    {
        public string name;

        public int carID;
        public int mapID;

        public enum MapBlock
        {
            Road,
            Minigame,
            Event,
            Paintshop
        } 

        /// <summary>
        /// Block kinds walked in order by Start.
        /// </summary>
        public MapBlock[] mapBlocks;

        /// <summary>
        /// Inserted between the asset prefix and the event block name when event blocks are loaded.
        /// </summary>
        public string addressableSpecificPath = "Events/[CAR]/";
        public bool needsPNJWithCache = true;

        public bool dontRepeatBlocks = true;
        public bool randomEventOrder = true;
        /// <summary>
        /// Start removes entries from this list when randomEventOrder is set.
        /// </summary>
        public List<string> eventBlocksPath;

        public bool useGenericEventPositions = true;
        public int[] eventBlocksPositions;

        public bool useGenericMinigamesChoice = true;
        [Tooltip("the minigame block will overwrite the current block by a minigame of the same mapIndex")]
        public int[] minigamePositions;

        public bool needsLiquidCam;
    }

    /// <summary>
    /// Inspector entry for a minigame block; Start may overwrite mapPosition from the selected map.
    /// </summary>
    [System.Serializable]
    public class MinigamePossibilities
    {
        public string blockPath;
        public bool isPremiumVersion;
        public int mapPosition = 1;

        public MinigamePossibilities(int mapPosition, string path, bool isPremiumVersion)
        {
            this.mapPosition = mapPosition;
            this.blockPath = path;
            this.isPremiumVersion = isPremiumVersion;
        }
    }
}
