/*
 * Builds a row of randomly chosen background or cloud prefabs under this object and scrolls the
 * row against the main camera. Start spawns the row through a coroutine that reuses prefabs
 * already held by AddressablesManager or loads them by address. It then measures the row's span
 * and marks the layer ready, and Update does nothing before that. Each frame, Update places the
 * layer from the camera position, drifts clouds if asked and, when looping, calls RepositionAll.
 * RepositionAll shifts pieces that fell too far behind or ahead of the car by the full span.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CR.Interfaces;
using CR.Managers;
using ELLEDEX;
using SVGImporter;
using UnityEngine;
using UnityEngine.ResourceManagement;

namespace CR
{
    public class ParalaxLayer : MonoBehaviour
    {
        [Header("Spawns")]
        public string addressablesPath = "Roadworks/Addressable_Resources/Prefabs/";

        /// <summary>
        /// Number of prefabs spawned; when looping it also sizes the distances array.
        /// </summary>
        public int numberOfSpawns = 60;

        public Vector3 startScale = new Vector3(1f, 1f, 1f);

        public string[] parallaxObjectsPath;

        /// <summary>
        /// Added to the start position each frame; its z has no effect because Update restores the
        /// start z.
        /// </summary>
        public Vector3 parallaxOffset;

        [Header("Parallax")]
        public Vector2 parallaxMovement = new Vector2(-0.75f, 0f);

        [Header("Clouds")]
        public bool isCloud;

        /// <summary>
        /// Clouds only: when set, Update drifts each cloud every frame, whatever the car is doing.
        /// </summary>
        public bool moveWhenCarIsStopped;

        public Vector2 cloudYRange = new Vector2(0f, 40f);

        public Vector2 cloudScaleRange = new Vector2(0.5f, 1.5f);

        public Vector2 cloudDistanceRange = new Vector2(22f, 40f);

        public Vector2 layersDependingOnScale = new Vector2(-81f, -81f);

        public float cloudSpeed = 0.02f;

        [Header("Loop")]
        public bool loop;

        public bool useCar = true;

        /// <summary>
        /// Pieces farther than this from the car (behind when it moves forward, ahead when it moves
        /// back) are shifted by the span; Mathf.Abs drops the sign.
        /// </summary>
        public float repositionIfDistanceFromCarIsBigerThan = 100f;

        /// <summary>
        /// Chooses between repositioning on a timer and repositioning at intervals of car x.
        /// </summary>
        public bool useTimeToCalculate = true;

        public float timeToUpdatePositions = 5f;

        public float distanceTravelledToUpdatePositions = 10f;

        [Header("Read Only")]
        [SerializeField] private WheelJointCarMovement car;

        /// <summary>
        /// Distance a piece is shifted by when it wraps around; it is summed from widths during
        /// spawning and adjusted in Start.
        /// </summary>
        [SerializeField] private float distanceBetweenAllBlocks;

        /// <summary>
        /// Each piece's x distance from the car, indexed like listOfObjects.
        /// </summary>
        [SerializeField] private float[] distances;

        /// <summary>
        /// Running x offset from the layer's position at which the next spawned piece is placed.
        /// </summary>
        private float xPosProgress = 0f;

        private Transform cameraTransform;

        /// <summary>
        /// Anchor of the parallax formula; PlaceStartOffsetDependingOnCar moves it to 200 units
        /// behind the car.
        /// </summary>
        private Vector3 parallaxStartPos;

        private List<GameObject> listOfObjects = new List<GameObject>();

        private Vector3 finalParallax;

        private float timer;

        /// <summary>
        /// Car x at the last RepositionAll, used to tell forward travel from backward travel.
        /// </summary>
        private float previousXPos = -10000f;

        /// <summary>
        /// Color held by SetColor until spawning finishes; m_changeColor flags that it is still
        /// pending.
        /// </summary>
        private Color m_newColor;
        private bool m_changeColor;
        private Quaternion m_quaternionIdentity;
        /// <summary>
        /// Set once the row is spawned and measured; Update and SetColor wait for it.
        /// </summary>
        private bool m_init;

        private bool isFirstUpdate = true;

        private void Awake()
        {
            m_init = false;
            m_quaternionIdentity = ELLEDEX.Constants.Quaternions.Identity;
        }

        private void OnEnable()
        {
            isFirstUpdate = true;
        }

        private IEnumerator Start()
        {
            transform.localScale = ELLEDEX.Constants.Vectors.One;

            cameraTransform = Camera.main.gameObject.transform;
            parallaxStartPos = transform.position;

            if (isCloud)
            {
                yield return InstantiateCloudsCR();
            }
            else
            {
                yield return InstantiateBGCR();
            }
            yield return null;

            if (!isCloud)
            {
                // Background widths were summed while spawning, and 0.1 per piece is taken off: 60
                // pieces 10 wide give 600 - 6 = 594.
                distanceBetweenAllBlocks -= (numberOfSpawns) * .1f;
            }
            else
            {
                // For clouds the span is the x gap between the first and the last cloud spawned,
                // which lie at the two ends of the row while the gaps in cloudDistanceRange are
                // positive.
                distanceBetweenAllBlocks = Mathf.Abs(listOfObjects[0].transform.position.x -
                    listOfObjects[listOfObjects.Count - 1].transform.position.x);
            }

            m_init = true;

            // A SetColor call that arrived before m_init is applied now that the pieces exist.
            if(m_changeColor)
            {
                SetColor(m_newColor);
                m_changeColor = false;
            }

            if (!loop) yield break;

            // Allocated only when looping, because only RepositionAll writes to it.
            distances = new float[numberOfSpawns];

            if (useCar)
            {
                car = DataRoadworks.GetCar();
                // Falls back to a scene search when DataRoadworks has no car.
                if (car == null) car = FindObjectOfType<WheelJointCarMovement>();

                StartCoroutine(PlaceStartOffsetDependingOnCar());
            }

            // Reset so that the first RepositionAll treats the car as moving forward.
            previousXPos = -10000f;
        }

        /// <summary>
        /// Spawns numberOfSpawns backgrounds in turn, each a random entry of parallaxObjectsPath. A
        /// prefab already held in AddressablesManager is instantiated at once, and the coroutine
        /// then waits a frame. Otherwise the coroutine yields on LoadAsset at addressablesPath +
        /// name + ".prefab", with OnBackgroundLoaded as the callback. A cached entry whose object
        /// is null also falls through to loading.
        /// </summary>
        private IEnumerator InstantiateBGCR()
        {
            string randomBG = string.Empty;
            string address = string.Empty;

            for (int i = 0; i < numberOfSpawns; i++)
            {
                bool foundInMemory = false;

                randomBG = parallaxObjectsPath[DataManager.GetRandomRange(0, parallaxObjectsPath.Length)];
                address = addressablesPath + randomBG + ".prefab";

                int index = AddressablesManager.Instance.FindIndex(randomBG);
                if (index >= 0) //found it in memory, no need to load again
                {
                    GameObject bgLoaded = (GameObject)AddressablesManager.Instance.loadedObjects[index].addressable;

                    if (bgLoaded)
                    {
                        InstantiateBG(bgLoaded);
                        foundInMemory = true;
                        yield return null;
                    }
                }

                if (!foundInMemory)
                {
                    yield return AddressablesManager.LoadAsset<GameObject>(address, OnBackgroundLoaded, false);
                }
            }
        }

        /// <summary>
        /// Same spawning loop as InstantiateBGCR, but for clouds, using OnCloudLoaded and
        /// InstantiateCloud.
        /// </summary>
        private IEnumerator InstantiateCloudsCR()
        {
            string randomCloud = string.Empty;
            string address = string.Empty;

            for (int i = 0; i < numberOfSpawns; i++)
            {
                bool foundInMemory = false;

                randomCloud = parallaxObjectsPath[DataManager.GetRandomRange(0, parallaxObjectsPath.Length)];
                address = addressablesPath + randomCloud + ".prefab";

                int index = AddressablesManager.Instance.FindIndex(randomCloud);
                if (index >= 0) //found it in memory, no need to load again
                {
                    GameObject cloudLoaded = (GameObject)AddressablesManager.Instance.loadedObjects[index].addressable;

                    if (cloudLoaded)
                    {
                        InstantiateCloud(cloudLoaded);
                        foundInMemory = true;
                        yield return null;
                    }
                }

                if (!foundInMemory)
                {
                    yield return AddressablesManager.LoadAsset<GameObject>(address, OnCloudLoaded, false);
                }
            }
        }

        private void Update()
        {
            if (!m_init) return;

            finalParallax = parallaxStartPos + parallaxOffset;
            // Worked x example: start 0, offset 0, camera at 100 and factor -0.75 give 0 - (0 -
            // 100) * -0.75 = -75, so the layer moves against the camera.
            finalParallax.x -= (parallaxStartPos.x - cameraTransform.position.x) * parallaxMovement.x;
            finalParallax.y -= (parallaxStartPos.y - cameraTransform.position.y) * parallaxMovement.y;
            finalParallax.z = parallaxStartPos.z;
            transform.position = finalParallax;

            if (isCloud && moveWhenCarIsStopped)  //for clouds only 
            {
                for (int i = 0; i < listOfObjects.Count; i++)
                {
                    Vector3 pos = listOfObjects[i].transform.position;
                    // Drift on both axes is scaled by startScale.x minus the cloud's x scale, plus
                    // 0.1. With startScale 1, speed 0.02 and factor -0.75, a 0.5 cloud moves
                    // +0.009 per second on x. A 1.5 cloud gets a factor of -0.4 and moves 0.006
                    // per second the other way.
                    pos.x -= (parallaxMovement.x * cloudSpeed * Time.deltaTime) * (startScale.x - listOfObjects[i].transform.localScale.x + .1f);
                    pos.y -= (parallaxMovement.y * cloudSpeed * Time.deltaTime) * (startScale.y - listOfObjects[i].transform.localScale.x + .1f);
                    listOfObjects[i].transform.position = pos;
                }
            }

            if (!loop) return;

            // Timer mode calls RepositionAll once every timeToUpdatePositions seconds, whatever
            // the car's position.
            if (useTimeToCalculate)
            {
                timer += Time.deltaTime;
                if (timer > timeToUpdatePositions)
                {
                    timer = 0f;
                    RepositionAll();
                }
            }
            else
            {
                if (car == null && useCar)
                {
                    car = DataRoadworks.GetCar();
                }
                float carX = car != null ? car.transform.position.x : 0f;

                // Distance mode keeps the whole part of the remainder. With the default 10, car x
                // 123.4 gives 3 and triggers, while 127 gives 7 and does not. It therefore fires
                // whenever the remainder is under 6, often on several frames in a row.
                int carDistance = (int)Mathf.Abs(carX % distanceTravelledToUpdatePositions);

                if (carDistance <= 5 && car != null)
                {
                    // In this mode a nearly stopped car (squared speed under 5) skips
                    // repositioning.
                    if (useCar && Mathf.Abs(car.velocitySqrMagnitude) < 5f) return;

                    RepositionAll();
                }
            }
        }

        private void OnDestroy()
        {
        }

        private void OnBackgroundLoaded(IAsyncOperation<GameObject> op)
        {
            // A failed load spawns nothing, so the row then has fewer pieces than numberOfSpawns.
            if (op.Status == AsyncOperationStatus.Succeeded)
            {
                InstantiateBG(op.Result);
            }
        }

        /// <summary>
        /// Places the piece at the next slot and measures its width from its own Renderer bounds.
        /// When it has no Renderer, or the bounds are zero wide, the first child's Renderer is used
        /// instead. The slot then advances by the width minus 0.05, so neighbours overlap slightly,
        /// and the span grows by the full width.
        /// </summary>
        private void InstantiateBG(GameObject bgPrefab)
        {
            GameObject go = Instantiate(bgPrefab);
            float xPosition = (transform.position.x + xPosProgress);
            go.transform.position = new Vector3(xPosition, transform.position.y, transform.position.z);
            go.transform.rotation = m_quaternionIdentity;
            go.transform.localScale = startScale;
            float width = 0f;
            Renderer renderer = go.transform.GetComponent<Renderer>();
            if (renderer)
            {
                if (renderer.bounds.size.x != 0)
                {
                    width = renderer.bounds.size.x;
                }
                else
                {
                    width = go.transform.GetChild(0).GetComponent<Renderer>().bounds.size.x;
                }
            }
            else
            {
                width = go.transform.GetChild(0).GetComponent<Renderer>().bounds.size.x;
            }
            xPosProgress += (width - .05f);
            distanceBetweenAllBlocks += width;

            // Parented after positioning; SetParent keeps the world position by default.
            go.transform.SetParent(transform);
            listOfObjects.Add(go);
        }

        private void OnCloudLoaded(IAsyncOperation<GameObject> op)
        {
            if (op.Status == AsyncOperationStatus.Succeeded)
            {
                InstantiateCloud(op.Result);
            }
        }

        /// <summary>
        /// Advances the slot by a random gap from cloudDistanceRange instead of a width. The cloud
        /// then gets a random lift from cloudYRange, a random multiple of startScale from
        /// cloudScaleRange, and a random alpha between 0.3 and 1 on its root SpriteRenderer.
        /// </summary>
        private void InstantiateCloud(GameObject cloudPrefab)
        {
            GameObject go = Instantiate(cloudPrefab);
            float xPosition = (transform.position.x + xPosProgress);
            go.transform.position = new Vector3(xPosition, transform.position.y, transform.position.z);
            go.transform.rotation = m_quaternionIdentity;
            xPosProgress += UnityEngine.Random.Range(cloudDistanceRange.x, cloudDistanceRange.y);

            go.transform.SetParent(transform);
            go.transform.position += Vector3.up * UnityEngine.Random.Range(cloudYRange.x, cloudYRange.y);
            float randomScale = UnityEngine.Random.Range(cloudScaleRange.x, cloudScaleRange.y);
            // Set after parenting, so the scale is relative to the layer.
            go.transform.localScale = startScale * randomScale;
            
            SpriteRenderer renderer = go.GetComponent<SpriteRenderer>();
            var color = renderer.color;
            color.a = UnityEngine.Random.Range(.3f, 1f);
            renderer.color = color;

            listOfObjects.Add(go);
        }

        /// <summary>
        /// With useCar off, car x counts as 0 and previousXPos becomes -1000, so every call takes
        /// the forward branch, measured from x 0.
        /// </summary>
        private void RepositionAll(bool forceReposition = false)
        {
            if (car == null && useCar)
            {
                car = DataRoadworks.GetCar();
                if (car == null) return;
            }

            float currentCarXPostion = car != null && useCar ? car.transform.position.x : 0f;

            // Forced mode moves every piece forward by the span, with no distance check.
            if (forceReposition)
            {
                int l = listOfObjects.Count;
                for (int i = 0; i < l; i++)
                {
                    RepositionInstance(listOfObjects[i], true);
                }
            }
            else if (previousXPos <= currentCarXPostion || (useCar && car.velocitySqrMagnitude < 2.0f))
            {
                int l = listOfObjects.Count;
                for (int i = 0; i < l; i++)
                {
                    // Car moved forward or is nearly stopped: pieces more than the threshold
                    // behind it jump ahead by the span. With threshold 100 and span 594, a piece
                    // at -150 from the car goes to +444.
                    distances[i] = listOfObjects[i].transform.position.x - currentCarXPostion;

                    if (distances[i] < -Mathf.Abs(repositionIfDistanceFromCarIsBigerThan))
                    {
                        RepositionInstance(listOfObjects[i], true);
                    }
                }
            }
            else
            {
                int l = listOfObjects.Count;
                for (int i = 0; i < l; i++)
                {
                    // Car moved back: pieces more than the threshold ahead of it jump back by the
                    // span.
                    distances[i] = listOfObjects[i].transform.position.x - currentCarXPostion;

                    if (distances[i] > Mathf.Abs(repositionIfDistanceFromCarIsBigerThan))
                    {
                        RepositionInstance(listOfObjects[i], false);
                    }
                }
            }

            // Recorded for the next call's direction test.
            previousXPos = car != null && useCar ? car.transform.position.x : -1000f;
        }

        /// <summary>
        /// Moves the parallax anchor to 200 units left of the car after a short wait, which shifts
        /// where Update places the layer.
        /// </summary>
        private IEnumerator PlaceStartOffsetDependingOnCar()
        {
            if (car == null || !useCar) yield break;

            //average delay time when you reset the LD, so it doesnt start weird from last spot
            WaitForSeconds wfs = new WaitForSeconds(.12f);
            yield return wfs;

            Vector3 pos = transform.position;
            pos.x = car.transform.position.x - 200f;
            parallaxStartPos = pos;
        }

        /// <summary>
        /// Shifts one piece by the span; only its x changes, and its place in listOfObjects stays
        /// the same.
        /// </summary>
        private void RepositionInstance(GameObject go, bool goingForward)
        {
            Vector3 goPos = go.transform.position;

            if (goingForward)
            {
                goPos.x += distanceBetweenAllBlocks;
            }
            else
            {
                goPos.x -= distanceBetweenAllBlocks;
            }
            go.transform.position = goPos;
        }

        /// <summary>
        /// Before initialization this only stores the color and flags it, and Start applies it once
        /// spawning ends. After that it recolors every SVGRenderer and SpriteRenderer under the
        /// layer, including inactive ones.
        /// </summary>
        public void SetColor(Color color)
        {
            m_newColor = color;

            if(m_init)
            {
                var svgRenderers = GetComponentsInChildren<SVGRenderer>(true);
                for (int i = 0; i < svgRenderers.Length; i++)
                {
                    svgRenderers[i].color = color;
                }
                // Whole colors are replaced, so clouds lose their random alpha and take this
                // color's alpha.
                SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
                for (int i = 0; i < spriteRenderers.Length; i++)
                {
                    spriteRenderers[i].color = color;
                }
            }
            else
            {
                m_changeColor = true;
            }
        }
    }
}
