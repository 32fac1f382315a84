/*
 * Runs a connect-the-points minigame. On Start it turns off player touch movement, registers for
 * touches, hides the selection outline and background, and makes sure a MinigameCounter exists. It
 * then either initializes a ConnectPointsCreator already in the scene or loads a random one
 * through Addressables. Touches go straight to the current piece, while Update plays a looping
 * finger tutorial that fades in, glides from the current point to the next one and fades out
 * whenever the player is idle. Public methods let other code move and recolor the outline, control
 * its particles, fade the background, spawn coins and start a new random shape.
 */
using System.Collections;
using ELLEDEX.Functions;
using UnityEngine;
using UnityEngine.ResourceManagement;
using ELLEDEX;
using MM.Constants;
using DORVEVO.Manager;

namespace DORVEVO
{
    public class MinigameConnectionsController : MonoBehaviour, ELLEDEX.Interfaces.ITouchLong
    {
        /// <summary>
        /// A named group of prefab names; StartNewGame picks a group, then a random name within it,
        /// and appends ".prefab" to build the Addressables path.
        /// </summary>
        [System.Serializable]
        public class ConnectionShapes
        {
            public string id;
            public string[] shapesFromResources;
        }

        [Header("Controller")]
        [SerializeField]
        private Transform selectedNumberOutline;
        [SerializeField]
        private MinigameCounter minigameCounter;
        [SerializeField]
        private MinigameRewardCoinsSpawner coinsSpawner;
        public string[] connectionPiecesFromResources;
        public ConnectionShapes[] connectionShapeGroups;
        private const string kPath = "Prefabs/Minigames/Minigame_Connections/";
        /// <summary>
        /// When false, SetOutlineColor returns at once and leaves the outline sprite and particle
        /// colors as they are.
        /// </summary>
        public bool setOutlineColorSameAsNumber = true;
        [SerializeField, Header("Read Only")]
        private int lastShapeIndex = -1;
        public ConnectPointsCreator currentConnectionPiece;
        public SpriteRenderer background;

        [Header("Material Selector")]
        public bool useDefaultMaterials;
        public Material spritesDefaultMaterial;

        [Header("Sounds")]
        public string soundCorrect;
        public string soundIncorrect;
        public string soundEnding;
        public string soundFinalTween;

        [Header("Tutorial")]
        public GameObject tutorialGroup;
        public SpriteRenderer tutorialFinger;
        public TrailRenderer tutorialTrail;
        [SerializeField]
        private float m_tutorialTimer;
        public float timeToShowTutorial = 5f;
        public float firstTimeToShowTutorial = 3f;
        [SerializeField]
        private bool m_movingTutorial = false;
        private Color m_tutorialColor = Color.white;
        private Color m_trailColor = Color.white;
        private ParticleSystem m_selectedNumberParticles;
        private SpriteRenderer m_spriteRend;
        /// <summary>
        /// Background alpha captured in Start and restored by TweenBackground(true).
        /// </summary>
        private float m_startBackgroundAlpha;
        /// <summary>
        /// SmoothDamp velocity state, zeroed on each tutorial restart so the finger starts from
        /// rest.
        /// </summary>
        private Vector3 m_tutorialSpeed;

        public Transform SelectedNumberOutline => selectedNumberOutline;

        private void Start()
        {
            // Disable movement
            if (PlayerController.Movement != null) {
                PlayerController.Movement.AllowTouchMovement = false;
            }

            // Add Touch Logic Listener
            TouchManager.AddTouchListener(this);

            // Get outline gameobject and make it far away
            if (selectedNumberOutline)
            {
                // Keeps the outline out of view until SetOutlinePosition places it.
                selectedNumberOutline.position = Vectors.Far;
                m_spriteRend = selectedNumberOutline.GetComponent<SpriteRenderer>();
                m_selectedNumberParticles = selectedNumberOutline.GetComponent<ParticleSystem>();
                if (m_selectedNumberParticles == null) {
                    m_selectedNumberParticles = selectedNumberOutline.GetComponentInChildren<ParticleSystem>();
                }
                if (m_selectedNumberParticles) {
                    m_selectedNumberParticles.Play();
                }
            }
            
            if (coinsSpawner == null)
            {
                coinsSpawner = GetComponentInChildren<MinigameRewardCoinsSpawner>();
            }

            if (background == null)
            {
                // GetComponentInChildren also checks this GameObject, so a SpriteRenderer here
                // would be picked first.
                background = GetComponentInChildren<SpriteRenderer>();
            }
            if (background) {
                Color col = background.color;
                m_startBackgroundAlpha = col.a;
                // Background starts transparent and disabled; the stored alpha is the fade-in
                // target.
                col.a = 0f;
                background.color = col;
                background.enabled = false;
            }

            lastShapeIndex = -1;
            // Make sure we have a game counter
            if (minigameCounter == null) {
                minigameCounter = GetComponentInChildren<MinigameCounter>();
            }
            if (minigameCounter == null) {
                // Adding the component guarantees minigameCounter is non-null from here on.
                minigameCounter = gameObject.AddComponent<MinigameCounter>();
            }
            
            // Check if it is not null
            if (currentConnectionPiece == null) {
                currentConnectionPiece = FindObjectOfType<ConnectPointsCreator>();
            }

            // Without a piece the shape is loaded asynchronously; StartNewGame restarts the
            // counter itself, so only the other branch calls it here.
            if (currentConnectionPiece == null) {
                StartCoroutine(StartNewGame());
            } else {
                if (minigameCounter != null) {
                    minigameCounter.StartNewGame();
                }
                currentConnectionPiece.gameObject.SetActive(true);
                currentConnectionPiece.Init();
            }

            // With the defaults 5 and 3 the timer starts at 2, so the first tutorial appears after
            // about 3 idle seconds and later ones after 5.
            m_tutorialTimer = timeToShowTutorial - firstTimeToShowTutorial;
        }

        private void Update()
        {
            // While there is no piece, or it is finishing or moving a line, the tutorial freezes
            // in its current state.
            if (currentConnectionPiece == null || currentConnectionPiece.inEndingConnected || currentConnectionPiece.movingLine) {
                return;
            }

            // Idle counting runs only while no point is selected and the ending animation is not
            // playing.
            if (!tutorialGroup.gameObject.activeInHierarchy && currentConnectionPiece.selectedPoint == null && !currentConnectionPiece.inEndingAnimation)
            {
                m_tutorialTimer += Time.deltaTime;
                if (m_tutorialTimer > timeToShowTutorial)
                {
                    m_movingTutorial = true;
                    // The finger starts fully transparent on the current point before the group is
                    // shown.
                    tutorialFinger.transform.position = currentConnectionPiece.GetCurrentPoint().transform.position;
                    m_tutorialColor.a = 0f;
                    tutorialTrail.gameObject.SetActive(true);
                    tutorialTrail.Clear();
                    tutorialFinger.color = m_tutorialColor;
                    tutorialFinger.gameObject.SetActive(true);
                    tutorialGroup.gameObject.SetActive(true);
                    m_tutorialTimer = 0f;
                }
            }
            else if (tutorialGroup.gameObject.activeInHierarchy)
            {
                if (currentConnectionPiece.inEndingAnimation)
                {
                    tutorialGroup.gameObject.SetActive(false);
                    return;
                }

                // A currentPointIndex of -1 sends the finger toward points[1], which requires the
                // piece to have at least two points.
                Vector3 nextPointTutorial = currentConnectionPiece.currentPointIndex == -1 ? currentConnectionPiece.points[1].transform.position : currentConnectionPiece.GetNextPoint().transform.position;
                if (m_movingTutorial)
                {
                    if (m_tutorialColor.a < 0.9f)
                    {
                        // Fades in at 1.2 alpha per second; from 0 it passes 0.9 in about 0.75 s,
                        // then snaps to 1.
                        m_tutorialColor.a += (Time.deltaTime * 1.2f);
                    }
                    else
                    {
                        m_tutorialColor.a = 1f;
                    }
                    tutorialTrail.gameObject.SetActive(true);

                    // SmoothDamp with a one-second smooth time; arrival is checked only in X and
                    // Y, within 0.1 units.
                    tutorialFinger.transform.position = Vector3.SmoothDamp(tutorialFinger.transform.position, nextPointTutorial, ref m_tutorialSpeed, 1f);

                    if (Vector2.Distance(tutorialFinger.transform.position, nextPointTutorial) < 0.1f)
                    {
                        m_movingTutorial = false;
                    }
                }
                else
                {
                    if (m_tutorialColor.a > 0.1f)
                    {
                        // Fades out at 0.9 per second; once at or below 0.1, the finger jumps back
                        // to the current point with its trail cleared and hidden, so no streak is
                        // drawn for the jump.
                        m_tutorialColor.a -= (Time.deltaTime * 0.9f);
                    }
                    else
                    {
                        m_movingTutorial = true;
                        m_tutorialColor.a = 0f;
                        tutorialFinger.transform.position = currentConnectionPiece.GetCurrentPoint().transform.position;
                        tutorialTrail.Clear();
                        tutorialTrail.gameObject.SetActive(false);
                        m_tutorialSpeed = Vectors.Zero;
                    }
                }
                tutorialFinger.color = m_tutorialColor;
                // Trail alpha is limited to the finger's alpha and to a value Math.NormalizeRange
                // computes from the finger's distance to the target over the range 0.5 to 5.
                m_trailColor.a = Mathf.Min(m_tutorialColor.a, Math.NormalizeRange(Vector2.Distance(tutorialFinger.transform.position, nextPointTutorial), 0.5f, 5f, true));
                tutorialTrail.startColor = m_trailColor;
            }
        }

        private void OnDestroy()
        {
            // Unregisters so TouchManager stops calling this object once it is destroyed.
            TouchManager.RemoveTouchListener(this);
        }

        /// <summary>
        /// No null check: selectedNumberOutline must be assigned.
        /// </summary>
        public void SetOutlinePosition(Vector3 position) {
            selectedNumberOutline.position = position;
        }

        /// <summary>
        /// When animate is true the sprite takes the color at alpha 0 and tweens to alpha 1 over
        /// 0.5 s. Existing particles are cleared so that only new ones show the new start color.
        /// </summary>
        public void SetOutlineColor(Color color, bool animate = true) {
            if (!setOutlineColorSameAsNumber) {
                return;
            }
            if (m_spriteRend)
            {
                if (animate) {
                    Color col = color;
                    col.a = 0f;
                    m_spriteRend.color = col;
                    Tween.LaunchAlpha(m_spriteRend.gameObject, 1f, 0.5f).setEaseInOutSine();
                } else {
                    m_spriteRend.color = color;
                }
            }
            if (m_selectedNumberParticles == null)
            {
                return;
            }
            m_selectedNumberParticles.Clear();
            ParticleSystem.MainModule main = m_selectedNumberParticles.main;
            main.startColor = color;
        }

        /// <summary>
        /// Clears and pauses the particles; ResumeParticles plays them again.
        /// </summary>
        public void ClearAndPauseParticles() {
            if (m_selectedNumberParticles == null) {
                return;
            }
            m_selectedNumberParticles.Clear();
            m_selectedNumberParticles.Pause();
        }

        public void ResumeParticles() {
            if (m_selectedNumberParticles == null) {
                return;
            }
            m_selectedNumberParticles.Play();
        }

        /// <summary>
        /// The timer is zeroed, so the next tutorial waits a full timeToShowTutorial of idle time.
        /// </summary>
        public void StopTutorial() {
            ConsoleProDebug.LogToFilter("Stop tutorial", "Debug");
            tutorialFinger.color = Colors.Invisible;
            m_movingTutorial = false;
            m_tutorialSpeed = Vectors.Zero;
            tutorialGroup.gameObject.SetActive(false);
            m_tutorialTimer = 0f;            
        }
        
        /// <summary>
        /// Handle for the current Addressables load, released after the result is used, whether the
        /// load succeeded or not.
        /// </summary>
        private IAsyncOperation<GameObject> operation;
        private IEnumerator StartNewGame() {
            // Restart counter first
            if (minigameCounter != null) {
                minigameCounter.StartNewGame();
            }

            string path;
            // The int Random.Range excludes its upper bound. A repeat of the last group moves to
            // the next one, wrapping to 0. With 3 groups and last 2, a roll of 2 becomes 0, while
            // a roll of 1 stays 1. A single group always yields 0.
            int indexGroup = Random.Range(0, connectionShapeGroups.Length);
            if (indexGroup == lastShapeIndex) {
                indexGroup = lastShapeIndex < connectionShapeGroups.Length - 1 ? lastShapeIndex + 1 : 0;
            }
            lastShapeIndex = indexGroup;
            path = Apps.Underwater + "/Addressable_Resources/Prefabs/Minigames/Minigame_Connections/" + connectionShapeGroups[indexGroup].shapesFromResources[Random.Range(0, connectionShapeGroups[indexGroup].shapesFromResources.Length)] + ".prefab";
            operation = AddressablesManager.LoadAsset<GameObject>(path);

            bool resultFound = false;
            if (operation != null)
            {
                yield return operation;
                if (operation.Status == AsyncOperationStatus.Succeeded)
                {
                    // The instance remains after the loaded asset handle is released below.
                    GameObject go = Instantiate(operation.Result);
                    currentConnectionPiece = go.GetComponent<ConnectPointsCreator>();
                    if (currentConnectionPiece)
                    {
                        // The piece is placed at (100, 100, 100) with its line hidden, and Init
                        // runs only after a 0.2 s wait.
                        currentConnectionPiece.transform.position = Vectors.One * 100f;
                        currentConnectionPiece.lineRenderer.enabled = false;
                        yield return new WaitForSeconds(0.2f);
                        currentConnectionPiece.Init();
                        resultFound = true;
                    }

                }
                operation.Release();
            }

            // A null operation, a failed load or a prefab without ConnectPointsCreator all lead
            // back to the main menu scene.
            if (!resultFound) {
                Singleton<ScenesManager>.Instance.FadeAndLoadSceneAddressable("JALRITO_Underwater_Main_Menu");
            }
        }

        /// <summary>
        /// Fades the background out while the next random shape loads.
        /// </summary>
        public void ResetGame() {
            TweenBackground(false);
            StartCoroutine(StartNewGame());
        }

        public void SpawnRewardCoins() {
            if (coinsSpawner) {
                coinsSpawner.SpawnRewardCoins();
            }
        }

        /// <summary>
        /// Fade-in zeroes the alpha, enables the renderer and tweens to the stored alpha over 1 s.
        /// Fade-out tweens to 0 over 1 s, then DisableBackground turns the renderer off.
        /// </summary>
        public void TweenBackground(bool fadeIn)
        {
            if (background != null)
            {
                if (fadeIn) {
                    Color col = background.color;
                    col.a = 0f;
                    background.color = col;
                    background.enabled = true;
                    Tween.LaunchAlpha(background.gameObject, m_startBackgroundAlpha, 1f).setEaseInOutSine();
                } else {
                    Tween.LaunchAlpha(background.gameObject, 0f, 1f, DisableBackground).setEaseInOutSine();
                }
            }
        }

        private void DisableBackground() {
            background.enabled = false;
        }

        #region Touch

        /// <summary>
        /// Touches go to the current piece and are ignored while it is null, for example during the
        /// async load.
        /// </summary>
        public void OnTouchBegan(Vector3 worldPos)
        {
            if (currentConnectionPiece != null)
            {
                currentConnectionPiece.OnTouchBegan(worldPos);
            }
        }

        public void OnTouchUpdated(Vector3 worldPos)
        {
            if (currentConnectionPiece != null)
            {
                currentConnectionPiece.OnTouchUpdated(worldPos);
            }
        }

        public void OnTouchEnded(Vector3 worldPos, float velocityXScreen, float velocityYScreen)
        {
            if (currentConnectionPiece != null)
            {
                currentConnectionPiece.OnTouchEnded(worldPos, velocityXScreen, velocityYScreen);
            }
        }

        #endregion
    }
}
