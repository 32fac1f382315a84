/*
 * Runs a drag-and-drop decorating minigame. A touch that lands on a customization object spawns a
 * piece that follows the finger, and a touch on a color swatch selects that pool instead. On
 * release, a radius-1 circle cast decides whether the piece rests on the sandcastle or on an
 * earlier castle piece. Kept pieces go into placedObjects; the others get a Rigidbody2D, are
 * thrown with the release velocity and are handed back to the pool three seconds later. Start must
 * run before any touch arrives, because it builds the sprite pool and fills customizables and the
 * swatch scale and order values that SelectPool reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ELLEDEX.Functions;
using MM.Interfaces;
using UnityPooler;
namespace DORVEVO{
    public class MinigameCustomizationController : MonoBehaviour, ITouchLong
    {
        // #region Members & Modes
        [Header("References")]
        public Collider2D sandcastleCollider;
        public Transform spawnedObjectsParent;
        public SpriteRenderer coloredLine;
        /// <summary>
        /// The selected pool's parent is moved here. ReleaseSpawnedCustomizable also measures
        /// castle pieces against its x position.
        /// </summary>
        public Transform selectedPoolPosition;

        public Material hueMaterial;
        /// <summary>
        /// Index 0 must exist and its collider must carry an SVGRenderer, because Start reads that
        /// swatch's scale and sorting order as the unselected baseline.
        /// </summary>
        public CustomizationPool[] pools;
        public PoolableGameObject[] objectsToMakePools;

        [Header("Read Only")]
        public int currentPoolIndex;
        /// <summary>
        /// When true, a release skips the overlap test and counts as in the castle, unless the
        /// piece lands within 8 units of selectedPoolPosition on x.
        /// </summary>
        public bool selectedObjectIsCastle;

        [SerializeField]
        private GameObject spawnedObject;

        [SerializeField]
        private CustomizationObject selectedObject;

        public CustomizationObject[] customizables;

        public GameObject spritePooler;
        // #endregion
        // #region Get Set
        [HideInInspector]public int currentSpawnedIndex;
        /// <summary>
        /// While true, OnTouchBegan cancels every touch.
        /// </summary>
        private bool inEnding;

        /// <summary>
        /// Seconds the current piece has been dragged. It is reset when a touch begins and when it
        /// ends.
        /// </summary>
        private float objectSpawnedTimer;

        /// <summary>
        /// Number of pre-made instances for each entry of objectsToMakePools.
        /// </summary>
        public int numberToPool = 2;
        private Vector3 colorNotSelectedScale;
        private Vector3 colorSelectedScale;

        private int colorNotSelectedOrder;
        /// <summary>
        /// Sorting order given to the selected swatch so that it draws above the unselected ones.
        /// </summary>
        private int colorSelectedOrder = 2;

        /// <summary>
        /// Colliders of castle pieces kept by ReleaseSpawnedCustomizable. Hits on these also count
        /// as in the castle, so pieces can be stacked on earlier ones.
        /// </summary>
        public List<Collider2D> castleColliders = new List<Collider2D>();
        /// <summary>
        /// Until the first customization object is touched, unselected pool parents stay active and
        /// the customizables keep their idle pulse.
        /// </summary>
        private bool firstClick = true;
        // #endregion
        // #region Init & Destroy
        List<GameObject> placedObjects = new List<GameObject>();
        private void Start()
        {
            firstClick = true;

            //create objects for pooling
            spritePooler = new GameObject("empty_customization_sprite");
            spritePooler.transform.position = ELLEDEX.Constants.Vectors.One * 1000;
            spritePooler.AddComponent<SpriteRenderer>().material = hueMaterial;
            spritePooler.AddComponent<BoxCollider2D>().isTrigger = true;
            spritePooler.AddComponent<DraggableObject>();
            spritePooler.AddComponent<HueSpriteController>();
            
            // The template is made poolable, not kept across scenes and capped at 100, and these
            // settings are made before the pool is filled.
            PoolableGameObject pGo = spritePooler.AddComponent<PoolableGameObject>();
            pGo.persistAcrossScenes = false;
            pGo.useCap = true;
            pGo.capAmount = 100;
            
            // The sprite pool is pre-filled with 10 copies of the template; GetSprite draws from
            // it.
            GameObjectPool.PopulatePool(spritePooler, 10);

            for (int i = 0; i < objectsToMakePools.Length; i++)
            {
                objectsToMakePools[i].PopulatePool(numberToPool);
            }

            // Collected once. CustomizationObjects that appear later are never matched by
            // FindCustomizationObjectHit.
            customizables = FindObjectsOfType<CustomizationObject>();

            // The first swatch's current scale and sorting order become the unselected baseline.
            // The selected scale is 25% larger; for example, a scale of 1 becomes 1.25.
            colorNotSelectedScale = pools[0].collider2D.transform.localScale;
            colorNotSelectedOrder = pools[0].collider2D.GetComponent<SVGImporter.SVGRenderer>().sortingOrder;
            colorSelectedScale = colorNotSelectedScale * 1.25f;
            // This runs while firstClick is still true, so the other pool parents are moved but
            // stay active.
            SelectPool(0);

            for (int i = 0; i < customizables.Length; i++)
            {
                // Each customizable pulses between its scale and 115% of it without end, until the
                // first touch on one of them cancels the tween in OnTouchBegan.
                ELLEDEX.Tween.Launch(LeanTween.scale(customizables[i].gameObject, customizables[i].transform.localScale * 1.15f, 0.5f),
                            null).setEaseInOutSine().setLoopPingPong(-1);
            }

            // callback into touch manager
            ELLEDEX.TouchManager.AddTouchListener(this);
        }

        private void OnDestroy()
        {
            // Unregisters this controller from the touch manager so that it gets no further touch
            // callbacks.
            ELLEDEX.TouchManager.RemoveTouchListener(this);
        }

        /// <summary>
        /// Pieces that carry a PoolableGameObject go back to GameObjectPool and the rest are
        /// destroyed; after that the list is emptied.
        /// </summary>
        public void ResetMinigame()
        {
            int n = placedObjects.Count;
            for (int i = 0; i < n; i++)
            {
                if(placedObjects[i].GetComponent<PoolableGameObject>())
                {
                    GameObjectPool.Release(placedObjects[i]);
                }
                else
                {
                    Destroy(placedObjects[i]);
                }
            }

            placedObjects.Clear();
        }
        // #endregion
        // #region Mechanic
        /// <summary>
        /// Checks is one of the raycasts list hit a customization object
        /// </summary>
        /// <param name="hits">Rayvast list</param>
        /// <param name="selectedObject">Found object</param>
        /// <returns>False if none of the raycasts hit a customization object</returns>
        private bool FindCustomizationObjectHit(RaycastHit2D[] hits, out CustomizationObject selectedObject)
        {
            // A hit only counts if its point is nearer its own transform than every earlier
            // candidate, starting from 100 units, and closest shrinks even for non-customizable
            // hits. For example, a non-customizable hit at 3 units sets closest to 3, so a later
            // customizable hit at 5 is skipped. The first qualifying match returns at once.
            float closest = 100f;
            selectedObject = null;

            for (int i = 0; i < hits.Length; ++i)
            {
                RaycastHit2D hit = hits[i];
                if (hit.transform != null && closest > Vector3.Distance(hit.point, hit.transform.position))
                {
                    closest = Vector3.Distance(hit.point, hit.transform.position);
                    for (int j = 0; j < customizables.Length; j++)
                    {
                        if (customizables[j].transform.Equals(hit.transform))
                        {
                            selectedObject = customizables[j];
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Checks is one of the raycasts hit a the color selector.
        /// </summary>
        /// <param name="hits">Raycast list.</param>
        /// <returns>False if none of the raycast hit a color selector.</returns>
        private bool ColorHit(RaycastHit2D[] hits)
        {
            // Uses the same nearest-to-pivot filter as FindCustomizationObjectHit. A matching
            // swatch is selected right away as a side effect of the check.
            float closest = 100f;


            for (int i = 0; i < hits.Length; ++i)
            {
                RaycastHit2D hit = hits[i];
                if (hit.transform != null && closest > Vector3.Distance(hit.point, hit.transform.position))
                {
                    closest = Vector3.Distance(hit.point, hit.transform.position);
                    for (int j = 0; j < pools.Length; j++)
                    {
                        if (pools[j].collider2D.transform.Equals(hit.transform))
                        {
                            SelectPool(j);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Enlarges the chosen swatch, raises its sorting order and moves its pool parent to
        /// selectedPoolPosition. Every other swatch returns to the baseline scale and order, and
        /// its parent is moved aside.
        /// </summary>
        private void SelectPool(int index)
        {
            currentPoolIndex = index;
            
            // The line tint is optional; without coloredLine only the swatches change.
            if(coloredLine)
            {
                coloredLine.color = pools[currentPoolIndex].color;
            }

            for (int i = 0; i < pools.Length; i++)
            {
                if (i.Equals(currentPoolIndex))
                {
                    pools[i].collider2D.transform.localScale = colorSelectedScale;
                    pools[i].collider2D.GetComponent<SVGImporter.SVGRenderer>().sortingOrder = colorSelectedOrder;
                    pools[i].parent.transform.position = selectedPoolPosition.position;
                    pools[i].parent.gameObject.SetActive(true);
                }
                else
                {
                    pools[i].collider2D.transform.localScale = colorNotSelectedScale;
                    pools[i].collider2D.GetComponent<SVGImporter.SVGRenderer>().sortingOrder = colorNotSelectedOrder;
                    // Each unselected parent gets its own spot at Vectors.One times (20 + 3i); for
                    // example, index 2 goes to 26 times Vectors.One.
                    pools[i].parent.transform.position = ELLEDEX.Constants.Vectors.One * (20f + (i * 3f));
                    // Unselected parents are hidden only once firstClick has been cleared.
                    if (!firstClick)
                    {
                        pools[i].parent.gameObject.SetActive(false);
                    }
                }
            }
        }
        /// <summary>
        /// Handles a piece that is already in the scene being dragged and released. If the overlap
        /// test at its position touches neither the sandcastle nor a registered castle piece, the
        /// piece is thrown off.
        /// </summary>
        public void ReleaseDraggableObject(GameObject draggable, float velocityXScreen, float velocityYScreen)
        {
            bool _inCastle = false;
            // A cast with zero direction works as an overlap test of radius 1 at the given
            // position.
            RaycastHit2D[] hits = Physics2D.CircleCastAll(draggable.transform.position, 1f, Vector2.zero);
            // The number of registered castle colliders is read once, before the hits are scanned.
            int n = castleColliders.Count;
            for (int i = 0; i < hits.Length; ++i)
            {
               if (hits[i].collider.Equals(sandcastleCollider)) {
                    _inCastle = true;
                    break;
                }

                for (int c = 0; c < n; c++)
                {
                    if (hits[i].collider.Equals(castleColliders[c]))
                    {
                        _inCastle = true;
                        break;
                    }
                }
            }

            if (!_inCastle)
            {
                // A piece thrown off the castle goes back to the pool, so it is no longer placed.
                placedObjects.Remove(draggable);
                // Converting the screen origin and the velocity treated as a screen point, then
                // subtracting the two, turns the screen-space velocity into a world-space vector
                // without the camera's offset.
                Vector3 _pressedPos = Camera.main.ScreenToWorldPoint(Vector3.zero); 
                Vector3 _currentRemovePos = Camera.main.ScreenToWorldPoint(new Vector3(velocityXScreen, velocityYScreen, 0.0f));
                Vector3 _velocityThrow = _currentRemovePos - _pressedPos;
                Rigidbody2D _rgb2d = draggable.GetComponent<Rigidbody2D>();
                if (_rgb2d == null)
                {
                    // The first throw adds a Rigidbody2D so that physics moves the piece.
                    _rgb2d = draggable.gameObject.AddComponent<Rigidbody2D>();
                }
                _rgb2d.velocity = _velocityThrow;

                // Random spin between 300 and 800 degrees per second.
                _rgb2d.angularVelocity = UnityEngine.Random.Range(300f, 800f);
                // Three seconds later the piece goes back to the sprite pool.
                ReleaseSpriteAfterTime(_rgb2d.gameObject, 3f);
            }
        }

        /// <summary>
        /// Release the spawned customisation object.
        /// </summary>
        /// <param name="velocityXScreen">object's velocity X.</param>
        /// <param name="velocityYScreen">object's velocity Y.</param>
        private void ReleaseSpawnedCustomizable(float velocityXScreen = 0, float velocityYScreen = 0)
        {
            // Castle pieces skip the overlap test and count as placed, unless they are dropped
            // within 8 units of selectedPoolPosition on x. For example, a piece at x 3 against a
            // center of 0 is sunk and destroyed.
            bool _inCastle = selectedObjectIsCastle;
            
            if (_inCastle)
            {
                float _diffBetweenPPositionAndPoolCenter = Mathf.Abs(spawnedObject.transform.position.x - selectedPoolPosition.position.x);
                if(_diffBetweenPPositionAndPoolCenter < 8f)
                {
                    // The piece moves to y -30 over one second and is destroyed after two, so the
                    // tween finishes first.
                    LeanTween.moveY(spawnedObject, -30, 1).setEaseInBack();
                    Destroy(spawnedObject, 2f);
                    spawnedObject = null;
                    selectedObject = null;
                    return;
                }                
                // Registering this collider lets later pieces stack on top of this one.
                castleColliders.Add(spawnedObject.GetComponent<Collider2D>());
            }
            else
            {
                RaycastHit2D[] hits = Physics2D.CircleCastAll(spawnedObject.transform.position, 1f, Vector2.zero);
                int n = castleColliders.Count;
                for (int i = 0; i < hits.Length; ++i)
                {
                    if (hits[i].collider.Equals(sandcastleCollider))
                    {
                        _inCastle = true;
                        break;
                    }

                    for (int c = 0; c < n; c++)
                    {
                        if (hits[i].collider.Equals(castleColliders[c]))
                        {
                            _inCastle = true;
                            break;
                        }
                    }
                }
            }
            
            if (!_inCastle)
            {
                Vector3 _pressedPos = Camera.main.ScreenToWorldPoint(Vector3.zero); 
                Vector3 _currentRemovePos = Camera.main.ScreenToWorldPoint(new Vector3(velocityXScreen, velocityYScreen, 0.0f));
                Vector3 _velocityThrow = _currentRemovePos - _pressedPos;
                Rigidbody2D _rgb2d = spawnedObject.GetComponent<Rigidbody2D>();
                if (_rgb2d == null)
                {
                    _rgb2d = spawnedObject.AddComponent<Rigidbody2D>();
                }
                // Gravity is set to 1 so the thrown piece falls.
                _rgb2d.gravityScale = 1;
                _rgb2d.velocity = _velocityThrow;

                _rgb2d.angularVelocity = UnityEngine.Random.Range(300f, 800f);
                ReleaseSpriteAfterTime(_rgb2d.gameObject, 3f);
            }
            else
            {
                // Kept pieces are recorded so that ResetMinigame can clear them.
                placedObjects.Add(spawnedObject);
                // Pieces whose source has no objectToSpawn are tweened to the source's
                // startingScale; other pieces keep the scale they were spawned with.
                if(selectedObject != null && selectedObject.objectToSpawn == null)
                {
                    ELLEDEX.Tween.Launch(LeanTween.scale(spawnedObject.gameObject, selectedObject.startingScale, 0.5f),
                            null).setEaseInOutSine();
                }
            }

            // Both fields are cleared so that the next OnTouchBegan can spawn again.
            spawnedObject = null;
            selectedObject = null;
        }

        /// <summary>
        /// Gets a sprite from the pool.
        /// </summary>
        /// <returns>Sprite gameobject.</returns>
        public GameObject GetSprite()
        {
            // Returns an instance of the empty sprite template built in Start.
            return GameObjectPool.Get(spritePooler);
        }

        /// <summary>
        /// Releases the sprite and puts it in the pool.
        /// </summary>
        /// <param name="gameObject">Sprite gameobject.</param>
        public void ReleaseSprite(GameObject gameObject)
        {
            GameObjectPool.Release(gameObject);
        }

        /// <summary>
        /// Releases the sprite after time.
        /// </summary>
        /// <param name="gameObject">Gameobject to release.</param>
        /// <param name="time">Time to release after.</param>
        public void ReleaseSpriteAfterTime(GameObject gameObject, float time)
        {
            // The coroutine runs on the MapPoolableObjects singleton, so destroying this
            // controller does not stop it. If there is no singleton, the object is never released.
            if (Singleton<MapPoolableObjects>.Instance != null)
                Singleton<MapPoolableObjects>.Instance.StartCoroutine(ReleaseAfterTimeCR(gameObject, time));
        }

        /// <summary>
        /// Release a sprite after a given amount of time.
        /// </summary>
        /// <param name="gameObject">Sprite gameobject.</param>
        /// <param name="time">Time to wait for.</param>
        /// <returns>Yields for wait for time.</returns>
        internal IEnumerator ReleaseAfterTimeCR(GameObject gameObject, float time)
        {
            yield return new WaitForSeconds(time);
            ReleaseSprite(gameObject);
        }
        // #endregion
        // #region Listeners
        public void OnTouchBegan(Vector3 worldPos)
        {
            // A piece still being dragged, or the ending state, cancels the new long touch at
            // once.
            if(spawnedObject != null || inEnding)
            {
                Singleton<ELLEDEX.TouchManager>.Instance.ForceEndLongTouch();
                return;
            }
            // The drag timer restarts for each new touch.
            objectSpawnedTimer = 0f;
            RaycastHit2D[] hits = Physics2D.CircleCastAll(worldPos, 1f, Vector2.zero);
            // Customization objects are checked before swatches. A touch on neither ends the long
            // touch, so no drag updates follow.
            if (FindCustomizationObjectHit(hits, out selectedObject))
            {
                // The first spawn stops the idle pulse on every customizable and restores its
                // starting scale. From then on, SelectPool hides unselected pool parents.
                if(firstClick)
                {
                    for (int i = 0; i < customizables.Length; i++)
                    {
                        ELLEDEX.Tween.CancelTweensInGameObject(customizables[i].gameObject, false);
                        customizables[i].transform.localScale = customizables[i].startingScale;
                    }
                    firstClick = false;
                }
                spawnedObject = selectedObject.InstantiateObject(worldPos);
            }
            else if (!ColorHit(hits))
            {
                Singleton<ELLEDEX.TouchManager>.Instance.ForceEndLongTouch();
                return;
            }
        }

        public void OnTouchUpdated(Vector3 worldPos)
        {
            if (spawnedObject == null)
            {
                return;
            }
            objectSpawnedTimer += Time.deltaTime;
            // The piece keeps its own z, so only x and y follow the finger.
            worldPos.z = spawnedObject.transform.position.z;
            spawnedObject.transform.position = worldPos;
        }

        public void OnTouchEnded(Vector3 worldPos, float velocityXScreen, float velocityYScreen)
        {
            if (spawnedObject == null)
            {
                return;
            }

            // Screen-space velocities are passed on to the throw calculation in
            // ReleaseSpawnedCustomizable.
            ReleaseSpawnedCustomizable(velocityXScreen, velocityYScreen);
            objectSpawnedTimer = 0f;
        }
        // #endregion
    }
}
