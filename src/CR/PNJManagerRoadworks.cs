/*
 * Keeps one shared PNJ car for the scene, picks which PNJ_Roadworks entry it uses, loads it
 * through Addressables and moves it to whichever trigger asks for it. On Start, SetPNJ settles the
 * index, taking it from DataRoadworks or at random, limited to cache-equipped cars when the map
 * needs them. It then loads the car at the manager's own position and deactivates it. AssignPNJ
 * serves later requests: it reuses pnjGO, waits out a running load, or starts one, and callbacks
 * in onCarRecuperated receive the car once and are cleared. SetPNJCarActive and SetPNJCar let
 * followers park the car back under the manager.
 */
#pragma warning disable 649
using UnityEngine;
using ELLEDEX;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.ResourceManagement;

namespace CR
{
public class PNJManagerRoadworks : Singleton<PNJManagerRoadworks>
{
    [Header("PNJ Info")]
    public PNJ_Roadworks[] pnjs;
    [HideInInspector]
    public SMSound onEventClip = null;
    [Header("Sounds")]
    public string onEndingJumpSound;
    public string onEndingTouchGroundSound;

    /// <summary>
    /// The one car instance shared by every request; it stays null until a load succeeds.
    /// </summary>
    private GameObject pnjGO;
    /// <summary>
    /// This field and the next few hold the arguments of the running load, so that
    /// OnPNJInstantiatedFromAddressables can place the car; they are reset after the load
    /// completes.
    /// </summary>
    private Transform transformPosition;
    private bool withCache;
    private float scaleMultiplier;
    private Transform carWithRemorquePos;
    private float scaleFloat;
    private int carIndex;
    [Header("Read Only")]
    public PNJ_Roadworks pnjInfo;
    /// <summary>
    /// -1 means no car has been chosen yet; SetPnjIndex keeps it equal to DataRoadworks.pnjIndex.
    /// </summary>
    public int pnjIndex = -1;
     /// <summary>
     /// Multicast callbacks waiting for the car; each path that delivers the car invokes them once
     /// and sets this field to null.
     /// </summary>
     UnityAction<GameObject> onCarRecuperated;

    [SerializeField]
    private List<int> carsWithCacheID = new List<int>();
    private int pnjCacheID = -1;
    /// <summary>
    /// True from the Addressables request until its completion handler runs, whether the load
    /// succeeded or not.
    /// </summary>
    private bool loadingPNJ;
    
    public static bool PlayingOnEventClip()
    {
        // True only when the manager exists and its onEventClip has a Source.
        return Singleton<PNJManagerRoadworks>.Instance && Singleton<PNJManagerRoadworks>.Instance.onEventClip != null && Singleton<PNJManagerRoadworks>.Instance.onEventClip.Source != null;
    }

    public static bool PNJExists()
    {
        return Singleton<PNJManagerRoadworks>.Instance && Singleton<PNJManagerRoadworks>.Instance.pnjGO != null;
    }

    public static void SetPNJCar(GameObject go)
    {
        if(Singleton<PNJManagerRoadworks>.Instance != null)
        {
            // Replacing the held car destroys the previous instance so only one exists; passing
            // the same object keeps it.
            if(Singleton<PNJManagerRoadworks>.Instance.pnjGO != null && Singleton<PNJManagerRoadworks>.Instance.pnjGO != go)
            {
                Destroy(Singleton<PNJManagerRoadworks>.Instance.pnjGO);
            }

            Singleton<PNJManagerRoadworks>.Instance.pnjGO = go;
        }
    }

    /// <summary>
    /// With a car already loaded, it is placed again and the callbacks run at once; while it loads,
    /// the request waits for it; otherwise it is loaded and the callbacks run when loading ends.
    /// Callbacks are cleared after one run.
    /// </summary>
    public static void AssignPNJ(Transform transformPos, bool withCache, float scaleMultiplier = 1f, Transform carWithRemorquePos = null, UnityAction<GameObject> onCarRecuperated = null)
    {
        if (Singleton<PNJManagerRoadworks>.Instance != null)
        {
            if (onCarRecuperated != null)
                Singleton<PNJManagerRoadworks>.Instance.onCarRecuperated += onCarRecuperated;

            if (Singleton<PNJManagerRoadworks>.Instance.pnjGO != null)
            {
                Singleton<PNJManagerRoadworks>.Instance.pnjGO = Singleton<PNJManagerRoadworks>.Instance.GetPNJAndPlaceIt(transformPos, withCache, scaleMultiplier, carWithRemorquePos);

                if (Singleton<PNJManagerRoadworks>.Instance.onCarRecuperated != null)
                {
                    Singleton<PNJManagerRoadworks>.Instance.onCarRecuperated(Singleton<PNJManagerRoadworks>.Instance.pnjGO);
                    Singleton<PNJManagerRoadworks>.Instance.onCarRecuperated = null;
                }
            }
            else if (Singleton<PNJManagerRoadworks>.Instance.loadingPNJ)
            {
                // The callback added above is removed and handed to the coroutine, which adds it
                // again when it repeats AssignPNJ. Otherwise it would run once when the load ends
                // and again on the repeated call.
                Singleton<PNJManagerRoadworks>.Instance.onCarRecuperated -= onCarRecuperated;
                Singleton<PNJManagerRoadworks>.Instance.StartCoroutine(Singleton<PNJManagerRoadworks>.Instance.AssignPNJWhenLoaded(transformPos, withCache, scaleMultiplier, carWithRemorquePos, onCarRecuperated));
            }
            else
            {
                // Callbacks stay in onCarRecuperated and run from the completion handler; if the
                // load fails, they stay queued for the next request.
                Singleton<PNJManagerRoadworks>.Instance.LoadPNJCarFromAddressables(transformPos, withCache, scaleMultiplier, carWithRemorquePos);
            }
        }
    }

    private IEnumerator AssignPNJWhenLoaded(Transform transformPos, bool withCache, float scaleMultiplier, Transform carWithRemorquePos, UnityAction<GameObject> onCarRecuperated)
    {
        yield return new WaitWhile(() => loadingPNJ);
        AssignPNJ(transformPos, withCache, scaleMultiplier, carWithRemorquePos, onCarRecuperated);
    }

    public static void SetPNJCarActive(bool active)
    {
        if (Singleton<PNJManagerRoadworks>.Instance != null && Singleton<PNJManagerRoadworks>.Instance.pnjGO != null)
        {
            if(!active)
            {
                // Parks the car under the manager, whose Start moved it to (-18000, 18000).
                Singleton<PNJManagerRoadworks>.Instance.pnjGO.transform.parent = Singleton<PNJManagerRoadworks>.Instance.transform;

                WheelJointCarMovement carMovement = Singleton<PNJManagerRoadworks>.Instance.pnjGO.GetComponent<WheelJointCarMovement>();

                // Body, motors and wheels are zeroed before deactivation, so the car starts still
                // when it is reactivated.
                carMovement.SetAutomaticDrive(false, 0);
                carMovement.carRigidbody2D.velocity = Vector2.zero;
                carMovement.carRigidbody2D.angularVelocity = 0f;
                carMovement.dirSpeed = 0f;

                for (int i = 0; i < carMovement.wheelsMotors.Length; i++)
                {
                    carMovement.wheelsMotors[i].motorSpeed = 0f;
                }

                for (int j = 0; j < carMovement.wheels.Length; j++)
                {
                    carMovement.wheels[j].GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                    carMovement.wheels[j].GetComponent<Rigidbody2D>().angularVelocity = 0f;
                }
            }

            Singleton<PNJManagerRoadworks>.Instance.pnjGO.SetActive(active);
        }
    }

    protected void Start()
    {
        // The first car loaded by SetPNJ is placed at this transform and parented to it.
        transform.position = new Vector3(-18000, 18000);
        StartCoroutine(SetPNJ());
    }

    public void SetPnjIndex(int index)
    {
        // Written to both managers so that GeneratePNJ, which reads either one, sees the same
        // index.
        Singleton<PNJManagerRoadworks>.Instance.pnjIndex = index;
        Singleton<CR.Managers.DataRoadworks>.Instance.pnjIndex = Singleton<PNJManagerRoadworks>.Instance.pnjIndex;
    }

    private IEnumerator SetPNJ()
    {
        if (Singleton<PNJManagerRoadworks>.Instance == null)
        {
            Debug.LogError("No PNJ Manager Instance in game");
            yield break;
        }
        //Transfer data from data manager to pnj manager

        if (CR.Managers.DataRoadworks.Instance.pnjIndex >= 0)
        {
            pnjIndex = CR.Managers.DataRoadworks.Instance.pnjIndex;
            pnjCacheID = CR.Managers.DataRoadworks.Instance.pnjIndex;
        }
        else
        {
            pnjIndex = -1;
            pnjCacheID = -1;
        }

        // Defaults to requiring a cache-equipped car when no MapGenerator2 or selected map is
        // found.
        bool needsCacheAvailable = true;

        MapGenerator2 mapGen = FindObjectOfType<MapGenerator2>();

        if (mapGen != null && mapGen.SelectedMap != null)
        {
            needsCacheAvailable = mapGen.SelectedMap.needsPNJWithCache;
        }

        if (needsCacheAvailable)
        {
            if (carsWithCacheID == null)
                carsWithCacheID = new List<int>();
            else
                carsWithCacheID.Clear();

            // Collects the indices of entries with hasCache; for example, with hasCache on entries
            // 1 and 4 the list is [1, 4].
            for (int i = 0; i < Instance.pnjs.Length; i++)
            {
                if (Instance.pnjs[i].hasCache)
                    carsWithCacheID.Add(i);
            }

            if (carsWithCacheID.Count <= 0)
            {
                Debug.LogError("There are no cars with cache. Check to have at least one with it");
            }

            if (pnjIndex == -1)
            {
                yield return new WaitForSeconds(0.05f);

                // The random pick is a position in the cache list; the car index is the id stored
                // there.
                int length = Instance.carsWithCacheID.Count;
                // With the list [1, 4], a random position of 1 selects car 4.
                SetPnjIndex(carsWithCacheID[ELLEDEX.DataManager.GetRandomRange(0, length)]);
                carsWithCacheID.Clear();
                // Setting the list to null makes a later run of SetPNJ create it again above.
                carsWithCacheID = null;
            }

            Instance.pnjCacheID = Instance.pnjIndex;
        }
        else if (pnjIndex == -1)
        {

            yield return new WaitForSeconds(0.05f);

            SetPnjIndex(ELLEDEX.DataManager.GetRandomRange(0, Instance.pnjs.Length));
        }

        // pnjIndex must be a valid entry here; pnjInfo then supplies the size, trailer and sound
        // lookups used elsewhere.
        pnjInfo = pnjs[Singleton<PNJManagerRoadworks>.Instance.pnjIndex];

        // Loads the car at the manager's position; OnPNJAssigned stores it and hides it.
        AssignPNJ(this.transform, needsCacheAvailable, 1, null, OnPNJAssigned);
    }

    private void OnPNJAssigned(GameObject pnj)
    {
        pnjGO = pnj;
        pnjGO.SetActive(false);
    }

    private GameObject GetPNJAndPlaceIt(Transform transformPosition, bool withCache, float scaleMultiplier, Transform carWithRemorquePos)
    {
        if (pnjGO == null)
            return null;

        // A negative multiplier mirrors the car: scaleMultiplier -1 with carSize 1.3 gives
        // scaleFloat -1.3 and scale (-1.3, 1.3, 1), while 1 gives (1.3, 1.3, 1).
        float scaleFloat = scaleMultiplier * pnjInfo.carSize;

        pnjGO.transform.localScale = (scaleMultiplier >= 0) ?
            new Vector3(scaleFloat, scaleFloat, 1) :
            new Vector3(scaleFloat, -scaleFloat, 1);

        //We place the car and it's parent over the schollaritytrigger if we have one
        Vector3 v = (carWithRemorquePos != null && Singleton<PNJManagerRoadworks>.Instance.pnjInfo.carWithRemorque) ? carWithRemorquePos.position : transformPosition.position;
        //We need to set the z position of the car to an exact value, otherwise the carls will attract it
        v.z = -0.500f;

        pnjGO.transform.position = v;
        // Parenting to the requesting transform makes the car move with it; isKinematic is cleared
        // so that physics drives it again.
        pnjGO.transform.parent = transformPosition;
        pnjGO.GetComponent<Rigidbody2D>().isKinematic = false;

        if (withCache)
        {
            try
            {
                // Reusing a cache-equipped car resets its ground mesh; if there is none, the null
                // reference is caught and logged.
                pnjGO.GetComponentInChildren<DynamicGroundMesh>().ResetGround();
            }
            catch
            {
                Debug.Log("no dynamic ground mesh to reset");
            }
        }
        pnjGO.SetActive(true);

        return pnjGO;
    }

    private void LoadPNJCarFromAddressables(Transform transformPosition, bool withCache, float scaleMultiplier, Transform carWithRemorquePos = null)
    {
        carIndex = Singleton<PNJManagerRoadworks>.Instance.pnjIndex;

        //If we need a pnj with cache, but our pnj doesn't have it, we set pnj to car number 1
        if (withCache && !Singleton<PNJManagerRoadworks>.Instance.pnjs[carIndex].hasCache)
        {
            // A cache request for an entry without cache falls back to entry 0, and pnjInfo
            // follows it; from here on, carIndex rather than pnjIndex drives the prefab path, the
            // size and the cache checks.
            pnjInfo = pnjs[0];
            carIndex = 0;
        }

        string path = "Roadworks/Addressable_Resources/Prefabs/PNJ/" + Singleton<PNJManagerRoadworks>.Instance.pnjs[carIndex].carName + ".prefab";
        scaleFloat = scaleMultiplier * Singleton<PNJManagerRoadworks>.Instance.pnjs[carIndex].carSize;
        this.transformPosition = transformPosition;
        this.withCache = withCache;
        this.scaleMultiplier = scaleMultiplier;
        this.carWithRemorquePos = carWithRemorquePos;
        // Set before the request, so that AssignPNJ calls made meanwhile queue behind this load.
        loadingPNJ = true;
        AddressablesManager.Instantiate<GameObject>(path, OnPNJInstantiatedFromAddressables, null);
    }

    private void OnPNJInstantiatedFromAddressables(IAsyncOperation<GameObject> op)
    {
        // Cleared first so that waiting AssignPNJWhenLoaded coroutines resume even after a failed
        // load; they then start a new load, since pnjGO stays null.
        loadingPNJ = false;
        if(op.Status == AsyncOperationStatus.Succeeded)
        {
            GameObject pnj = op.Result;
            Singleton<PNJManagerRoadworks>.Instance.pnjGO = pnj;

            // Uses the same mirroring rule as GetPNJAndPlaceIt, with the scaleFloat computed when
            // the request was made.
            pnj.transform.localScale = (scaleMultiplier >= 0) ? new Vector3(scaleFloat, scaleFloat, 1) : new Vector3(scaleFloat, -scaleFloat, 1);

            //We place the car and it's parent over the schollaritytrigger if we have one
            Vector3 v = (carWithRemorquePos != null && Singleton<PNJManagerRoadworks>.Instance.pnjs[Singleton<PNJManagerRoadworks>.Instance.pnjIndex].carWithRemorque) ? carWithRemorquePos.position : transformPosition.position;

            //We need to set the z position of the car to an exact value, otherwise the carls will attract it
            v.z = -0.500f;

            pnj.transform.position = v;
            pnj.transform.parent = transformPosition;

            //If the pnj car doesn't have cache, we don't change anything
            if (!Singleton<PNJManagerRoadworks>.Instance.pnjs[carIndex].hasCache)
            {
                // Cars without cache skip the cache toggling and go straight to the callbacks.
                if (Singleton<PNJManagerRoadworks>.Instance.onCarRecuperated != null)
                {
                    Singleton<PNJManagerRoadworks>.Instance.onCarRecuperated(Singleton<PNJManagerRoadworks>.Instance.pnjGO);
                    Singleton<PNJManagerRoadworks>.Instance.onCarRecuperated = null;
                }
                return;
            }

            if (Singleton<PNJManagerRoadworks>.Instance.pnjs[carIndex].carWithRemorque)
            {
                try
                {
                    // Trailer cars show the Remorque child only when a cache was requested.
                    pnj.transform.Find("Remorque").gameObject.SetActive(withCache);
                }
                catch
                {
                    Debug.LogError("Remorque gameObject couldn't be retrieved from PNJ car " + pnj.name);
                }
            }
            else
            {
                try
                {
                    if (pnj.transform.Find("Body").Find("Cache terre") != null)
                    {
                        // Other cars toggle the Cache sprite instead, and the Cache terre sprite
                        // when it exists.
                        pnj.transform.Find("Body").Find("Cache terre").GetComponent<SpriteRenderer>().enabled = withCache;
                    }
                    pnj.transform.Find("Body").Find("Cache").GetComponent<SpriteRenderer>().enabled = withCache;
                }
                catch
                {
                    Debug.LogError("Cache gameObject couldn't be retrieved from PNJ car " + pnj.name);
                }
            }

            if (Singleton<PNJManagerRoadworks>.Instance.onCarRecuperated != null)
            {
                Singleton<PNJManagerRoadworks>.Instance.onCarRecuperated(Singleton<PNJManagerRoadworks>.Instance.pnjGO);
                Singleton<PNJManagerRoadworks>.Instance.onCarRecuperated = null;
            }
        }
        else
        {
            Debug.LogError("PNJ NOT FOUND!");
        }

        // Resets the stored request fields once the callbacks have run.
        transformPosition = null;
        scaleMultiplier = 1;
        carWithRemorquePos = null;
    }
}

[System.Serializable]
public class PNJ_Roadworks
{
    public string carName = string.Empty;
    public float carSize = 1.300f;
    public bool hasCache = false;
    public bool carWithRemorque = false;

    public string onEnterScreenSound;
    public string onEventActionSound;
    public string onFinishEventSound;

    public string onEndingEnterSound;
    public string onEndingFinishSound;

    /// <summary>
    /// Copies the settings field by field; onEndingEnterSound is not among them and keeps its
    /// default.
    /// </summary>
    public PNJ_Roadworks(PNJ_Roadworks copyFrom)
    {
        carName = copyFrom.carName;
        carSize = copyFrom.carSize;
        this.hasCache = copyFrom.hasCache;
        this.carWithRemorque = copyFrom.carWithRemorque;
        this.onEnterScreenSound = copyFrom.onEnterScreenSound;
        this.onFinishEventSound = copyFrom.onFinishEventSound;
        this.onEndingFinishSound = copyFrom.onEndingFinishSound;
        this.onEventActionSound = copyFrom.onEventActionSound;
    }
}
}
