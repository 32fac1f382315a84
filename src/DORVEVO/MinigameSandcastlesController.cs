/*
 * Runs a sandcastle decorating minigame. It loads a random sandcastle prefab through Addressables,
 * hands it this controller, and forwards every touch to the current SandcastleDecorator, which
 * calls back into the sound, ending, coin and reset methods. Start registers for touches, prepares
 * the scene's random objects and, after a short wait, either adopts a sandcastle already in the
 * scene or starts a new game. Update releases the finished load handle and, while nothing is
 * selected, runs a hint finger that glides from the current decoration to its silhouette.
 */
using DORVEVO.Manager;
using ELLEDEX;
using MM.Constants;
using ELLEDEX.Functions;
using MM.Interfaces;
using Spine.Unity;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.ResourceManagement;

namespace DORVEVO
{
    public class MinigameSandcastlesController : MonoBehaviour, ITouchLong
    {
        /// <summary>
        /// Editor-tunable hue, saturation and brightness values, packed into a Vector3 in that
        /// order by GetValues.
        /// </summary>
        [Serializable]
        public class HueControls
        {
            [Range(0, 1)]
            public float hue;
            [Range(0, 1)]
            public float saturation = 1;
            [Range(-1, 1)]
            public float brightnessCorrection;

            public HueControls()
            {

            }

            public HueControls(float hue, float saturation, float brightnessCorrection)
            {
                this.hue = hue;
                this.saturation = saturation;
                this.brightnessCorrection = brightnessCorrection;
            }

            public Vector3 GetValues() 
            { 
                return new Vector3(hue, saturation, brightnessCorrection); 
            }
        }

        public HueControls[] hueValues = new HueControls[3];

        [Header("References")]
        public MinigameCounter minigameCounter;
        public MinigameRewardCoinsSpawner coinsSpawner;
        public string[] sandcastlesFromResources;
        public Transform[] positions;

        public Transform[] randomObjects;
        public Vector3[] randomObjectsStartScales;

        [Header("Animation")]
        public SkeletonAnimation stars_animation;
        [SpineAnimation(dataField = "stars_animation")] public string animationIdle;
        [SpineAnimation(dataField = "stars_animation")] public string animationAction;
        [SpineSkin(dataField = "stars_animation")] public string[] animationSkins;

        [Header("Sounds")]
        [SerializeField] string m_soundGameFinished = "minigames/sandcastles/minigame_sandcastles_";
        [SerializeField] string m_soundSandcastleConstruction = "minigames/sandcastles/minigame_sandcastles_";
        [SerializeField] string m_soundSandcastleDeconstruction = "minigames/sandcastles/minigame_sandcastles_";
        [SerializeField] string m_soundShapeAppereance = "minigames/sandcastles/minigame_sandcastles_";
        [SerializeField] string m_soundGrabShape = "minigames/sandcastles/minigame_sandcastles_";
        [SerializeField] string m_soundCorrectShape = "minigames/sandcastles/minigame_sandcastles_";
        [SerializeField] string[] m_soundsWrongShape = new string[] { "minigames/sandcastles/minigame_sandcastles_" };

        /// <summary>
        /// Appearance sounds pick a pitch by clamped index, while grab and correct sounds pick at
        /// random, so each table needs at least one value.
        /// </summary>
        [SerializeField] float[] m_shoundShapeAppereancePitches;
        [SerializeField] float[] m_soundGrabShapePitches;
        [SerializeField] float[] m_soundCorrectShapePitches;

        [Header("Tutorial")]
        public GameObject tutorialGroup;
        public SpriteRenderer tutorialFinger;
        public TrailRenderer tutorialTrail;
        public float timeToShowTutorial = 3;
        [SerializeField] float m_tutorialTimer = 0;

        //Cache
        const string path = "Prefabs/Minigames/Minigame_Sandcastle/";
        private float m_soundCooldown = 0;
        private int lastSandCastleId = -1;
        private bool m_inEnding = false;
        private SandcastleDecorator m_currentSandcastle;
        [SerializeField] private bool m_movingTutorial = false;
        private Vector3 m_tutorialSpeed = Vector3.zero;
        /// <summary>
        /// Counts load completions since the last success, which makes it a count of consecutive
        /// failures.
        /// </summary>
        private int m_timesCastleLoaded = 0;
        /// <summary>
        /// Handle of the last sandcastle load, kept until Update sees it finished and releases it.
        /// </summary>
        private IAsyncOperation<GameObject> m_decoratorOp;
        private float decoratorMessageTimer = 0; 
        private float startBackgroundAlpha;

        private Color m_tutorialColor = Color.white;
        private Color m_trailColor = Color.white;

        [SerializeField] float m_spawnCoinsTime = 3.2f;

        private string m_lastSandcastleName = string.Empty;

        IEnumerator Start()
        {
            TouchManager.AddTouchListener(this);

            if (Manager.PlayerController.GameObject != null)
            {
                Manager.PlayerController.GameObject.SetActive(false);
            }

            // Scales are captured before play changes them. Each random object is put on layer 9,
            // and one without a Rigidbody2D gets a static one.
            randomObjectsStartScales = new Vector3[randomObjects.Length];

            for (int i = 0; i < randomObjects.Length; i++)
            {
                randomObjectsStartScales[i] = randomObjects[i].localScale;
                randomObjects[i].gameObject.layer = 9;

                Rigidbody2D r = null;

                if (randomObjects[i].GetComponent<Rigidbody2D>() == null)
                {
                    r = randomObjects[i].gameObject.AddComponent<Rigidbody2D>();
                    r.bodyType = RigidbodyType2D.Static;
                }
            }

            // The counter comes from the inspector, then from children, and is otherwise added, so
            // later calls can rely on it.
            if (minigameCounter == null)
            {
                minigameCounter = GetComponentInChildren<MinigameCounter>();
            }

            if (minigameCounter == null)
            {
                minigameCounter = gameObject.AddComponent<MinigameCounter>();
            }

            // The short wait lets a sandcastle placed in the scene be found before deciding
            // whether to load one.
            yield return new WaitForSeconds(0.15f);

            if (m_currentSandcastle == null)
            {
                m_currentSandcastle = FindObjectOfType<SandcastleDecorator>();
            }

            if (m_currentSandcastle == null)
            {
                StartNewGame();
            }
            else
            {
                // An existing sandcastle is used as it is: no load happens and only the round
                // counter starts.
                m_currentSandcastle.Init(this);

                if (minigameCounter != null)
                {
                    minigameCounter.StartNewGame();
                }
            }

            StopTutorial();

            if (coinsSpawner == null)
            {
                coinsSpawner = GetComponentInChildren<MinigameRewardCoinsSpawner>();
            }
        }

        // Update is called once per frame
        void Update()
        {
            m_soundCooldown += Time.deltaTime;

            if (m_decoratorOp != null)
            {
                decoratorMessageTimer += Time.deltaTime;

                // The load handle is polled once a second rather than every frame, and is released
                // and cleared once IsDone.
                if (decoratorMessageTimer > 1.0f)
                {
                    if (m_decoratorOp.IsDone)
                    {
                        m_decoratorOp.Release();
                        m_decoratorOp = null;
                    }

                    decoratorMessageTimer = 0;
                }
            }

            // The hint timer runs only while the hint is hidden and no decoration is selected.
            // Once it passes timeToShowTutorial, the fully transparent finger is placed on the
            // current decoration and the hint group is shown.
            if (!tutorialGroup.gameObject.activeInHierarchy && m_currentSandcastle != null && m_currentSandcastle.GetSelectedDecoration() == null)
            {
                m_tutorialTimer += Time.deltaTime;

                if (m_tutorialTimer > timeToShowTutorial)
                {
                    m_movingTutorial = true;
                    tutorialFinger.transform.position = m_currentSandcastle.GetCurrentDecoration().decoration.position;
                    m_tutorialColor.a = 0;
                    tutorialFinger.color = m_tutorialColor;
                    tutorialFinger.gameObject.SetActive(true);
                    tutorialGroup.SetActive(true);
                    tutorialTrail.gameObject.SetActive(true);
                    tutorialTrail.Clear();
                    m_tutorialTimer = 0;
                }              
            }
            else if (tutorialGroup.gameObject.activeInHierarchy && m_currentSandcastle != null)
            {
                Vector3 currentDestination = m_currentSandcastle.GetCurrentDecoration().silhouette.position;

                // In the moving phase the finger fades in at 1.2 alpha per second, snapping to 1
                // past 0.9, and eases toward the silhouette with SmoothDamp over about a second.
                // Within 0.4 units of it, the finger switches to fading.
                if (m_movingTutorial)
                {
                    if (m_tutorialColor.a < 0.9f)
                    {
                        m_tutorialColor.a += Time.deltaTime * 1.2f;
                    }
                    else
                    {
                        m_tutorialColor.a = 1;
                    }

                    tutorialTrail.gameObject.SetActive(true);
                    tutorialFinger.transform.position = Vector3.SmoothDamp(tutorialFinger.transform.position, currentDestination, ref m_tutorialSpeed, 1);
                    if (Vector2.Distance(tutorialFinger.transform.position, currentDestination) < 0.4f)
                    {
                        m_movingTutorial = false;
                    }
                }
                else
                {
                    // In the fading phase, once alpha is 0.1 or below, the finger jumps back to
                    // the decoration, the trail is cleared and hidden, and the velocity is zeroed
                    // for the next glide.
                    if (m_tutorialColor.a > 0.1f)
                    {
                        m_tutorialColor.a -= Time.deltaTime * 1.2f;
                    }
                    else
                    {
                        m_movingTutorial = true;
                        m_tutorialColor.a = 0;
                        tutorialFinger.transform.position = m_currentSandcastle.GetCurrentDecoration().decoration.position;
                        tutorialTrail.Clear();
                        tutorialTrail.gameObject.SetActive(false);
                        m_tutorialSpeed = Vectors.Zero;
                    }
                }

                tutorialFinger.color = m_tutorialColor;
                // The trail is never more opaque than the finger, and it is further limited by the
                // remaining distance mapped through NormalizeRange between 0.5 and 5.
                m_trailColor.a = Mathf.Min(m_tutorialColor.a, ELLEDEX.Functions.Math.NormalizeRange(Vector2.Distance(tutorialFinger.transform.position, currentDestination), 0.5f, 5f));
                tutorialTrail.startColor = m_trailColor;
            }
        }

        private void OnDestroy()
        {
            TouchManager.RemoveTouchListener(this);
        }

        public void StartNewGame()
        {
            // A cooldown of 1.5 lets the first grab or wrong-shape sound of a round play at once.
            m_soundCooldown = 1.5f;
            m_inEnding = false;
            // A timer of -5 delays the first hint of a round by five extra seconds, so with
            // timeToShowTutorial at 3 the hint first appears after 8 seconds.
            m_tutorialTimer = -5;

            int castleRNG = UnityEngine.Random.Range(0, sandcastlesFromResources.Length);

            // The castle is rerolled up to ten times while it equals the previous one, so a repeat
            // happens only when every reroll matches, as with a single castle.
            for (int i = 0; castleRNG.Equals(lastSandCastleId) && i < 10; i++)
            {
                castleRNG = DataManager.GetRandomRange(0, sandcastlesFromResources.Length);
            }

            lastSandCastleId = castleRNG;
            m_lastSandcastleName = sandcastlesFromResources[castleRNG];

            string prefabPath = $"{Apps.Underwater}/Addressable_Resources/Prefabs/Minigames/Minigame_Sandcastle/{sandcastlesFromResources[castleRNG]}.prefab";

            m_decoratorOp = AddressablesManager.LoadAsset<GameObject>(prefabPath, SandcastleLoadOperationCompleted);
        }

        void SandcastleLoadOperationCompleted(IAsyncOperation<GameObject> op)
        {
            m_timesCastleLoaded++;

            if (op.Status == AsyncOperationStatus.Succeeded)
            {
                // On success the prefab is instantiated, wired to this controller and given the
                // chosen name, and the failure count resets.
                m_currentSandcastle = Instantiate(op.Result).GetComponent<SandcastleDecorator>();
                m_currentSandcastle.Init(this);
                m_currentSandcastle.name = m_lastSandcastleName;

                if (minigameCounter != null)
                {
                    minigameCounter.StartNewGame();
                }

                m_timesCastleLoaded = 0;
            }
            else
            {
                // A failure starts a fresh random pick, and after ten consecutive failures the
                // main menu scene is loaded instead.
                if (m_timesCastleLoaded < 10)
                {
                    StartNewGame();
                }
                else
                {
                    Singleton<ScenesManager>.Instance.FadeAndLoadSceneAddressable("JALRITO_Underwater_Main_Menu");
                }
            }
        }

        public void PlayEndingAnimation()
        {
            m_inEnding = true;
            PlayGameFinishedSound();
            // A random star skin is applied, the action animation plays once, then idle is queued,
            // and coins follow after m_spawnCoinsTime seconds.
            stars_animation.skeleton.SetSkin(animationSkins[UnityEngine.Random.Range(0, animationSkins.Length)]);
            stars_animation.AnimationState.SetAnimation(0, animationAction, false);
            stars_animation.AnimationState.AddAnimation(0, animationIdle, false, 0);

            StartCoroutine(SpawnCoinsAfterTime(m_spawnCoinsTime));
        }

        public void ResetGame()
        {
            StartNewGame();
        }

        public void ResetGameAfterTime(float time)
        {
            StartCoroutine(ResetAfterTime(time));
        }

        IEnumerator ResetAfterTime(float time)
        {
            yield return new WaitForSeconds(time);
            StartNewGame();
        }

        public void SpawnRewardCoins()
        {
            if (coinsSpawner)
            {
                coinsSpawner.SpawnRewardCoins();
            }
        }

        public void StopTutorial()
        {
            ConsoleProDebug.LogToFilter($"Stop tutorial", "Debug");
            tutorialFinger.color = Colors.Invisible;
            tutorialGroup.SetActive(false);
            m_tutorialTimer = 0;
            m_tutorialSpeed = Vectors.Zero;
            // The speed is reset with an upward component of 2, which gives the finger's next
            // glide its starting velocity.
            m_tutorialSpeed.y = 2;
        }

        IEnumerator SpawnCoinsAfterTime(float time)
        {
            yield return new WaitForSeconds(time);

            SpawnRewardCoins();
        }
        #region SOUNDS
        public void PlayGameFinishedSound()
        {
            SoundManager.PlaySound(m_soundGameFinished);
        }

        public void PlaySandcastleConstructionSound()
        {
            SoundManager.PlaySound(m_soundSandcastleConstruction);
        }

        public void PlaySandcastleDeconstructionSound()
        {
            SoundManager.PlaySound(m_soundSandcastleDeconstruction);
        }

        public void PlayShapeAppereanceSound(int pitchIndex)
        {
            // Out-of-range indices are clamped, so with four pitches an index of 7 plays the
            // fourth.
            pitchIndex = Mathf.Clamp(pitchIndex, 0, m_shoundShapeAppereancePitches.Length - 1);

            SoundManager.PlaySound(m_soundShapeAppereance).SetPitch(m_shoundShapeAppereancePitches[pitchIndex]);
        }

        public void PlayShapeGrabSound()
        {
            // The grab sound waits for the cooldown but does not reset it; only the wrong-shape
            // sound restarts the 1.5 second cooldown that Update advances.
            if (m_soundCooldown >= 1.5f)
            {
                SoundManager.PlaySound(m_soundGrabShape).SetPitch(m_soundGrabShapePitches[UnityEngine.Random.Range(0, m_soundGrabShapePitches.Length)]);
            }
        }

        public void PlayShapeCorrectSound()
        {
            SoundManager.PlaySound(m_soundCorrectShape).SetPitch(m_soundCorrectShapePitches[UnityEngine.Random.Range(0, m_soundCorrectShapePitches.Length)]);
        }

        public void PlayShapeIncorrectSound()
        {
            if (m_soundCooldown >= 1.5f)
            {
                SoundManager.PlayRandomSound(m_soundsWrongShape);
                m_soundCooldown = 0;
            }
        }
        #endregion
        #region ITOUCH
        /// <summary>
        /// Touches are ignored until a sandcastle exists.
        /// </summary>
        public void OnTouchBegan(Vector3 worldPos)
        {      
            if (m_currentSandcastle != null)
            {
                m_currentSandcastle.OnTouchBegan(worldPos);
            }
        }

        public void OnTouchUpdated(Vector3 worldPos)
        {
            if (m_currentSandcastle != null)
            {
                m_currentSandcastle.OnTouchUpdated(worldPos);
            }
        }

        public void OnTouchEnded(Vector3 worldPos, float velocityXScreen, float velocityYScreen)
        {
            if (m_currentSandcastle != null)
            {
                m_currentSandcastle.OnTouchEnded(worldPos, velocityXScreen, velocityYScreen);
            }            
        }
        #endregion
    }
}
