/*
 * Runs a colour-matching minigame in which a shark asks for one colour, shown on a wobbling
 * request sprite, and the player taps the bubbles whose inside object has that hue. Start
 * registers for touches, hides the player, shrinks the bubbles, slides the shark in, and after two
 * seconds LaunchFirstGame builds a fixed first round from firstColorRequested and
 * firstBubbleColors; later rounds come from LaunchNewGame with random colours.
 * m_isSameAsRequestedColors marks matching bubbles and m_colorsLeft counts matches not yet tapped.
 * Each correct tap sends the shark to eat that bubble, and the tap that brings the count to zero
 * ends the round through LaunchEndingAnimation, which bursts the rest and starts a new round.
 * Update shows a hint finger after idle time and eases the shark's eye toward the last touch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using ELLEDEX.Functions;
using MM.Constants;
using ELLEDEX;
using DORVEVO.Manager;
using MM.Interfaces;
using System;
using SVGImporter;

namespace DORVEVO
{
    /// <summary>
    /// TouchManager calls the touch callbacks below once Start has registered this object;
    /// OnDestroy removes it again.
    /// </summary>
    public class MinigameBubblesControllerV2 : MonoBehaviour, ITouchLong
    {
        #region Serialized Fields
        [Header("References")]
        public MinigameRewardCoinsSpawner coinsSpawner;
        public MinigameCounter minigameCounter;
        [Header("Sprites")]
        [SerializeField] SpriteAtlas m_minigameAtlas;
        [SerializeField] string[] requestedSpritesNames;

        [Header("Shark")]
        [SerializeField] GameObject m_shark;
        [SerializeField] SVGRenderer m_sharkRenderer;
        [SerializeField] SVGRenderer[] m_sharkExtraSvgs;
        [SerializeField] SVGColorSubstitution m_sharkColors;
        [SerializeField] SVGAsset m_sharkSVG_default;
        [SerializeField] SVGAsset m_sharkSVG_openMouth;
        [SerializeField] Transform m_sharkEye;
        [SerializeField] float m_sharkEyeForce;

        [Header("Requested Colors")]
        [SerializeField] Transform m_thinkingBubbles;
        [SerializeField] SVGRenderer m_requestedSpriteRenderer;

        [Header("Bubbles & Colors")]
        [SerializeField] MinigameBubbleSpawned[] m_bubbles;
        /// <summary>
        /// A bubble counts as a match by comparing hue alone, so two palette entries with equal hue
        /// count as the same colour even if saturation or brightness differ.
        /// </summary>
        [SerializeField] BubbleColors[] colors;

        [Header("Sounds")]
        [SerializeField] string m_soundCorrectClick = "minigames/colors/minigame_colors_";
        [SerializeField] string m_soundIncorrectClick = "minigames/colors/minigame_colors_";
        [SerializeField] string m_soundGameFinished = "minigames/colors/minigame_colors_";
        [SerializeField] string m_soundFallingObject = "minigames/colors/minigame_colors_";
        [SerializeField] string[] m_soundsSharkBite = new string[] { "minigames/colors/minigame_colors_" };

        [Header("First Game Values")]
        public string firstColorRequested = "red";
        /// <summary>
        /// Read by bubble index in LaunchFirstGame, so it needs at least as many entries as
        /// m_bubbles.
        /// </summary>
        public string[] firstBubbleColors = new string[5];

        [Header("Tutorial")]
        public GameObject tutorialGroup;
        public SpriteRenderer tutorialFinger;


        [Header("Read Only")]
        [SerializeField] int m_colorsLeft;
        [SerializeField] BubbleColors m_requestedColor;
        [SerializeField] bool m_sharkIsMoving;

        #endregion
        #region Private Attributes
        private Sprite m_requestedSprite;
        /// <summary>
        /// Both arrays run parallel to m_bubbles and are sized in Start; a bubble is marked
        /// consumed on any tap, right or wrong, so the hint skips it.
        /// </summary>
        [SerializeField] private bool[] m_isSameAsRequestedColors;
        [SerializeField] private bool[] m_isConsumed;
        /// <summary>
        /// True from the start of the ending until the next round's thinking bubbles finish
        /// growing; while set, the hint timer does not run.
        /// </summary>
        [SerializeField] private bool m_inEnding;

        [SerializeField] private float m_tutorialTimer;
        [SerializeField] float m_timeToShowTutorial = 5;
        [SerializeField] float m_firstShowTutorialTime = 3;

        private Vector3 m_sharkTargetPos;
        private Vector3 m_sharkStartPos;
        private Vector3 m_sharkEndPos;
        private Vector3 m_sharkOutsidePos;
        LTDescr moveTween;
        bool m_sharkRotating;


        Vector3 m_eyeDirectionVector;
        Vector3 m_eyeStartLocalPos;
        Vector3 m_sharkEyeCurrentLookAtPos;
        Vector3 m_eyeSpeed;
        Vector3 m_fingerStartScale;

        /// <summary>
        /// Cached and reused by CloseMouthCR on every bite instead of allocating a new wait each
        /// time.
        /// </summary>
        WaitForSeconds wfsMouth = new WaitForSeconds(.15f);
        #endregion
        #region public properties      
        /// <summary>
        /// stainColor tints the request sprite, sharkColor goes to the first shark colour
        /// substitution and sharkColorDetails to the others and to the extra SVGs; hue, saturation
        /// and brightnessCorrection feed a bubble's HueSpriteController.
        /// </summary>
        [System.Serializable]
        public class BubbleColors
        {
            public string id;
            public Color32 stainColor = Color.white;
            public Color32 sharkColor = Color.white;
            public Color32 sharkColorDetails = Color.white;
            [Range(0, 1)]
            public float hue;
            [Range(0, 2)]
            public float saturation = 1;
            [Range(-1, 1)]
            public float brightnessCorrection;
            public float timer;
        }
        #endregion
        #region Unity Callbacks

        private void Start()
        {
            TouchManager.AddTouchListener(this);
            LoadSounds();

            if (PlayerController.Movement != null)
            {
                // Player movement is turned off and the player hidden for the minigame, but only
                // when a movement component exists.
                PlayerController.Movement.AllowTouchMovement = false;
                PlayerController.GameObject.SetActive(false);
            }

            m_inEnding = false;
            if (tutorialFinger != null && tutorialGroup != null)
            {
                m_fingerStartScale = tutorialFinger.transform.localScale;
                tutorialFinger.color = ELLEDEX.Constants.Colors.Invisible;
                tutorialGroup.gameObject.SetActive(false);
            }



            // The request sprite starts at -7.5 degrees and swings 15 degrees to +7.5 and back,
            // one second each way, forever.
            m_requestedSpriteRenderer.transform.eulerAngles = new Vector3(0, 0, -7.5f);
            Tween.Launch(LeanTween.rotateZ(m_requestedSpriteRenderer.gameObject, m_requestedSpriteRenderer.transform.eulerAngles.z + 15, 1).setEaseInOutSine().setLoopPingPong(-1));


            m_isSameAsRequestedColors = new bool[m_bubbles.Length];
            m_isConsumed = new bool[m_bubbles.Length];

            m_thinkingBubbles.localScale = ELLEDEX.Constants.Vectors.Zero;
            for (int i = 0; i < m_bubbles.Length; i++)
            {
                m_isSameAsRequestedColors[i] = false;
                m_isConsumed[i] = false;
                m_bubbles[i].transform.localScale = ELLEDEX.Constants.Vectors.Zero;
            }

            // The shark enters from 50 units left of its start position, 1.5 s after a 2 s delay
            // that matches the wait in LaunchFirstGame; the point 50 units right is where it swims
            // off at the end of a round.
            m_sharkStartPos = m_shark.transform.position;
            m_eyeStartLocalPos = m_sharkEye.transform.localPosition;
            m_sharkEndPos = m_sharkStartPos;
            m_sharkEndPos.x += 50;
            m_sharkOutsidePos = m_sharkStartPos;
            m_sharkOutsidePos.x -= 50;
            m_shark.transform.position = m_sharkOutsidePos;


            LeanTween.move(m_shark, m_sharkStartPos, 1.5f).setEaseInOutSine().setDelay(2);




            // Looks for a counter on a child first and adds one here only if none is found.
            if (minigameCounter == null)
            {
                minigameCounter = GetComponentInChildren<MinigameCounter>();
            }
            if (minigameCounter == null)
            {
                minigameCounter = gameObject.AddComponent<MinigameCounter>();
            }

            // The timer starts at 5 - 3 = 2 with the defaults, so the first hint appears after 3
            // idle seconds instead of 5.
            m_tutorialTimer = m_timeToShowTutorial - m_firstShowTutorialTime;
            StartCoroutine(LaunchFirstGame(2));
            m_sharkEyeCurrentLookAtPos = Vector3.zero;
        }
        void Update()
        {
            if (!tutorialGroup.gameObject.activeInHierarchy && !m_inEnding)
            {
                m_tutorialTimer += Time.deltaTime;
                if (m_tutorialTimer > m_timeToShowTutorial)
                {
                    Vector3 worldPos = Vector3.zero;
                    for (int i = 0; i < m_isSameAsRequestedColors.Length; i++)
                    {
                        if (m_isSameAsRequestedColors[i] && !m_isConsumed[i])
                        {
                            worldPos = m_bubbles[i].transform.position;
                            break;
                        }
                    }
                    // Vector3.zero means no unconsumed match was found; the timer is reset either
                    // way, so the search repeats after another full interval.
                    if (worldPos != Vector3.zero)
                    {
                        PlayTutorial(worldPos);
                    }
                    m_tutorialTimer = 0;
                }

            }

            if (m_sharkEye)
            {
                // A 0.2 s smoothing time, with m_eyeSpeed carrying the velocity between frames,
                // eases the eye toward the target set by OnTouchUpdated.
                m_sharkEye.localPosition = Vector3.SmoothDamp(m_sharkEye.localPosition, m_sharkEyeCurrentLookAtPos, ref m_eyeSpeed, .2f);
            }

        }

        private void OnDestroy()
        {
            TouchManager.RemoveTouchListener(this);
            UnloadSounds();
        }
        #endregion


        /// <summary>
        /// Does nothing while a hint is already showing; the finger fades in, pulses its scale to
        /// 0.85 and ping-pongs between its own offset and the group's origin at the target bubble.
        /// </summary>
        void PlayTutorial(Vector3 worldPosition)
        {
            if (tutorialGroup == null || tutorialFinger == null || tutorialGroup.gameObject.activeInHierarchy)
                return;

            tutorialFinger.transform.localScale = m_fingerStartScale;
            tutorialGroup.transform.position = worldPosition;

            Tween.LaunchAlpha(tutorialFinger.gameObject, 1, .5f).setDelay(.1f).setEaseInOutSine();
            Tween.LaunchScale(tutorialFinger.gameObject, 0.85f, .5f).setDelay(.1f).setEaseInOutSine().setLoopPingPong(-1);
            Tween.Launch(LeanTween.moveLocal(tutorialFinger.gameObject, ELLEDEX.Constants.Vectors.Zero, .5f).setDelay(.1f).setEaseInOutSine().setLoopPingPong(-1));

            tutorialGroup.gameObject.SetActive(true);
        }
        /// <summary>
        /// Cancelling the finger tweens and making it invisible lets the next PlayTutorial fade it
        /// in again from zero alpha.
        /// </summary>
        void StopTutorial()
        {
            if (tutorialGroup.gameObject.activeInHierarchy)
            {
                tutorialGroup.gameObject.SetActive(false);
                Tween.CancelTweensInGameObject(tutorialFinger.gameObject, true);
                tutorialFinger.color = ELLEDEX.Constants.Colors.Invisible;
            }
        }

        IEnumerator LaunchFirstGame(float timeToWait)
        {
            yield return new WaitForSeconds(timeToWait);
            int colorIndex = -1;
            // There is no break, so if several entries share the id, the last one wins.
            for (int i = 0; i < colors.Length; i++)
            {
                if (colors[i].id.Equals(firstColorRequested))
                {
                    colorIndex = i;
                }
            }

            // An unknown first colour falls back to a random round, still flagged as the first
            // game, so the hint timer is not pushed back.
            if (colorIndex == -1)
            {
                LaunchNewGame(true, true);
                yield break;
            }


            m_requestedSprite = m_minigameAtlas.GetSprite(requestedSpritesNames[UnityEngine.Random.Range(0, requestedSpritesNames.Length)]);
            m_requestedColor = colors[colorIndex];
            m_requestedSpriteRenderer.color = colors[colorIndex].stainColor;

            m_colorsLeft = 0;
            var delay = .2f;
            for (int i = 0; i < m_bubbles.Length; i++)
            {
                // A bubble whose id is not in the palette is not recoloured and keeps its previous
                // sprite and hue values.
                for (int e = 0; e < colors.Length; e++)
                {
                    if (colors[e].id.Equals(firstBubbleColors[i]))
                    {
                        SetColorValuesFromId(firstBubbleColors[i], m_bubbles[i].insideObjectRenderer, m_bubbles[i].hueController);
                    }
                }

                if (SoundManager.Settings != null)
                {
                    SoundManager.Settings.PlayOpenPositivePopupSoundWithDelay(delay * i);
                }
                // Bubbles reappear one after another 0.2 s apart, so bubble 3 returns after 0.6 s,
                // each with a popup sound on the same delay.
                m_bubbles[i].ResetBubble(delay * i, true);
                // The match is decided from the hue set just above, before the bubble has
                // reappeared.
                m_isSameAsRequestedColors[i] = m_bubbles[i].hueController.hue.Equals(m_requestedColor.hue);
                if (m_isSameAsRequestedColors[i])
                {
                    m_colorsLeft++;
                }
            }
            // Passing false keeps the colours set here; LaunchNewGame then only clears the
            // consumed flags, recolours the shark and shows the thinking bubbles.
            LaunchNewGame(false, true);
        }

        void LaunchNewGame(bool setRequestedColors = true, bool isFirstGame = false)
        {


            if (minigameCounter)
                minigameCounter.StartNewGame();

            m_sharkIsMoving = false;


            // A new request must be picked before the bubbles are coloured below, because
            // SetColorValuesToRenderer puts m_requestedSprite on every bubble.
            if (setRequestedColors)
                SetRequestedValues();

            for (int i = 0; i < m_isConsumed.Length; i++)
            {
                m_isConsumed[i] = false;
            }

            // Expects at least one substitution entry; the first takes the main shark colour and
            // every later one the detail colour, and UpdateColors applies them.
            m_sharkColors.ColorsToChange[0].newColor = m_requestedColor.sharkColor;
            for (int i = 1; i < m_sharkColors.ColorsToChange.Length; i++)
            {
                m_sharkColors.ColorsToChange[i].newColor = m_requestedColor.sharkColorDetails;
            }
            for (int i = 0; i < m_sharkExtraSvgs.Length; i++)
            {
                m_sharkExtraSvgs[i].color = m_requestedColor.sharkColorDetails;
            }
            m_sharkColors.UpdateColors();


            if (setRequestedColors)
            {
                // Two random bubbles are forced to the requested colour; if both picks are equal
                // only one is forced. The random colours of the others can also match, and every
                // match is counted: with picks 1 and 1 and a random hit on bubble 4, m_colorsLeft
                // ends at 2.
                int index1Hue = UnityEngine.Random.Range(0, m_bubbles.Length);
                int index2Hue = UnityEngine.Random.Range(0, m_bubbles.Length);

                m_colorsLeft = 0;
                var delay = .2f;
                for (int i = 0; i < m_bubbles.Length; i++)
                {
                    SetColorValuesToRenderer(m_bubbles[i].insideObjectRenderer, m_bubbles[i].hueController, i.Equals(index1Hue) || i.Equals(index2Hue));
                    if (SoundManager.Settings != null)
                    {
                        SoundManager.Settings.PlayOpenPositivePopupSoundWithDelay(delay * i);
                    }
                    m_bubbles[i].ResetBubble(delay * i, true);
                    m_isSameAsRequestedColors[i] = m_bubbles[i].hueController.hue.Equals(m_requestedColor.hue);
                    if (m_isSameAsRequestedColors[i])
                    {
                        m_colorsLeft++;
                    }
                }
            }


            // The thinking bubbles grow over 1 s after a 1 s delay, and m_inEnding clears only
            // when that finishes, so hints stay paused until then.
            Tween.LaunchScale(m_thinkingBubbles.gameObject, ELLEDEX.Constants.Vectors.One, 1, () =>
            {
                m_inEnding = false;
            }).setDelay(1).setEaseInOutSine();

            if (!isFirstGame)
            {
                // Starting at -2 adds two seconds before the next hint, 7 seconds in all with the
                // defaults.
                m_tutorialTimer = -2;
            }
        }

        void SetRequestedValues()
        {
            int index = UnityEngine.Random.Range(0, colors.Length);
            m_requestedSprite = m_minigameAtlas.GetSprite(requestedSpritesNames[UnityEngine.Random.Range(0, requestedSpritesNames.Length)]);
            m_requestedColor = colors[index];
            m_requestedSpriteRenderer.color = colors[index].stainColor;
        }

        void SetColorValuesToRenderer(SpriteRenderer rend, HueSpriteController hueController, bool sameAsRequested)
        {
            rend.sprite = m_requestedSprite;
            if (sameAsRequested)
            {
                hueController.hue = m_requestedColor.hue;
                hueController.saturation = m_requestedColor.saturation;
                hueController.valueCorrection = m_requestedColor.brightnessCorrection;
            }
            else
            {
                // A non-forced bubble draws any palette entry, which may be the requested one.
                int index = UnityEngine.Random.Range(0, colors.Length);
                hueController.hue = colors[index].hue;
                hueController.saturation = colors[index].saturation;
                hueController.valueCorrection = colors[index].brightnessCorrection;
            }

            hueController.SetShaderValues(false);
        }
        /// <summary>
        /// Takes the first entry with the given id and falls back to a random entry when none
        /// matches.
        /// </summary>
        void SetColorValuesFromId(string colorCode, SpriteRenderer rend, HueSpriteController hueController)
        {
            rend.sprite = m_requestedSprite;
            int index = -1;
            for (int i = 0; i < colors.Length; i++)
            {
                if (colors[i].id.Equals(colorCode))
                {
                    index = i;
                    break;
                }
            }
            if (index == -1)
            {
                index = UnityEngine.Random.Range(0, colors.Length);
            }

            hueController.hue = colors[index].hue;
            hueController.saturation = colors[index].saturation;
            hueController.valueCorrection = colors[index].brightnessCorrection;

            hueController.SetShaderValues(false);
        }



        /// <summary>
        /// PErform a delay and launch new Game
        /// </summary>
        /// <param name="time"> time to Wait</param>
        IEnumerator LaunchNewGameAfterTime(float time)
        {
            yield return new WaitForSeconds(time);
            LaunchNewGame(true, false);
        }



        /// <summary>
        /// Runs when the bite tween completes: the mouth closes 0.15 s later, and the shark swims
        /// back over 0.75 s after 0.25 s, clearing m_sharkIsMoving only when it arrives.
        /// </summary>
        void SharkGoesToStartPosition()
        {
            m_sharkIsMoving = true;
            StartCoroutine(CloseMouthCR());
            moveTween = LeanTween.move(m_shark, m_sharkStartPos, 0.75f).setDelay(0.25f).setOnComplete(() =>
              {
                  m_sharkIsMoving = false;
              }).setEaseInCirc().setEaseOutSine();
        }

        IEnumerator CloseMouthCR()
        {
            SoundManager.PlayRandomSound(m_soundsSharkBite);
            yield return wfsMouth;
            m_sharkRenderer.vectorGraphics = m_sharkSVG_default;
        }


        void EatBubbleIngredient(MinigameBubbleSpawned bubble)
        {
            m_sharkIsMoving = true;
            m_sharkTargetPos = (bubble.transform.position);
            // Keeping the shark's own z means it moves only in x and y toward the bubble.
            m_sharkTargetPos.z = m_shark.transform.position.z;

            SoundManager.PlaySound(m_soundCorrectClick);
            if (moveTween != null)
            {
                // Cancelling without calling onComplete lets a quick second correct tap retarget
                // the shark without first running the return or the ending of the earlier bite.
                LeanTween.cancel(moveTween.uniqueId, false);
                moveTween = null;
            }


            // The caller has already lowered m_colorsLeft, so zero here means this was the last
            // match and the bite ends the round.
            if (m_colorsLeft > 0)
            {
                SoundManager.PlayRandomSound(m_soundsSharkBite);
                moveTween = LeanTween.move(m_shark, m_sharkTargetPos, 0.75f).setOnComplete(SharkGoesToStartPosition).setEaseInCirc().setEaseOutSine().setDelay(0.15f);
            }
            else
            {
                moveTween = LeanTween.move(m_shark, m_sharkTargetPos, 0.75f).setOnComplete(LaunchEndingAnimation).setEaseInCirc().setEaseOutSine().setDelay(0.15f);
            }


            m_sharkRenderer.vectorGraphics = m_sharkSVG_openMouth;

            // The bubble swells to 1.5 and back over 0.44 s each way, then shrinks to zero over
            // 0.1 s from 0.74 s, ending at 0.84 s, just before the shark, starting after 0.15 s
            // and moving for 0.75 s, arrives at 0.9 s.
            Tween.LaunchScale(bubble.gameObject, 1.5f, .88f * .5f).setLoopPingPong(1).setEaseInOutSine();
            Tween.LaunchScale(bubble.gameObject, ELLEDEX.Constants.Vectors.Zero, 0.1f).setEaseInOutSine().setDelay(0.74f);
        }

        /// <summary>
        /// Runs when the last bite arrives. The shark spins after 0.5 s with the finish sound,
        /// swims off to the right from 1.25 s, jumps to the left outside point and swims back to
        /// its start. Unburst bubbles drop their objects, the thinking bubbles shrink, and a new
        /// random round starts after 2.5 s.
        /// </summary>
        void LaunchEndingAnimation()
        {
            UnityEngine.Debug.Log("launching ending animation");
            m_sharkIsMoving = true;
            m_inEnding = true;

            if (moveTween != null)
            {
                LeanTween.cancel(moveTween.uniqueId);
                moveTween = null;
            }

            StartCoroutine(CloseMouthCR());

            if (coinsSpawner != null)
            {
                coinsSpawner.SpawnRewardCoins();
            }




            Tween.LaunchRotationZ(m_shark.gameObject, 360, 0.75f).setEaseInOutSine().setDelay(0.5f).setOnStart(() =>
              {
                  SoundManager.PlaySound(m_soundGameFinished);
              });

            moveTween = LeanTween.move(m_shark, m_sharkEndPos, 1f).setOnComplete(()=>
            {
                m_shark.transform.position = m_sharkOutsidePos;
                m_shark.transform.rotation = ELLEDEX.Constants.Quaternions.Identity;
                LeanTween.move(m_shark, m_sharkStartPos, 1f).setEaseInOutSine().setDelay(0.05f);
                m_sharkIsMoving = false;
                m_sharkRotating = false;
            }).setDelay(1.25f).setEaseInOutSine();


            for (int i = 0; i < m_bubbles.Length; i++)
            {
                if (!m_bubbles[i].exploded)
                {
                    m_bubbles[i].Explode(true);
                }
            }
            Tween.LaunchScale(m_thinkingBubbles.gameObject, ELLEDEX.Constants.Vectors.Zero, .5f).setEaseInOutSine();


            StartCoroutine(LaunchNewGameAfterTime(2.5f));
        }

        void LoadSounds()
        {
        }

        void UnloadSounds()
        {
        }

        public void OnTouchBegan(Vector3 worldPos)
        {
            // A hit is matched against each bubble's root object, so only a collider on that root
            // counts. Explode turns that collider off, so a burst bubble cannot be tapped again
            // before its reset.
            RaycastHit2D hit = ELLEDEX.Functions.Touch.OverlapTouch(worldPos);
            if (hit)
            {
                for (int i = 0; i < m_bubbles.Length; i++)
                {
                    if (hit.collider.gameObject.Equals(m_bubbles[i].gameObject))
                    {
                        if (m_isSameAsRequestedColors[i])
                        {
                            m_colorsLeft--;
                            m_bubbles[i].Explode(false);

                            EatBubbleIngredient(m_bubbles[i]);
                        }
                        else
                        {
                            // A wrong tap also bursts the bubble and drops its object, but
                            // m_colorsLeft does not change.
                            m_bubbles[i].Explode(true);
                            SoundManager.PlaySound(m_soundIncorrectClick);
                            SoundManager.PlaySoundWithDelay(m_soundFallingObject,.2f,true,false);
                        }
                        m_isConsumed[i] = true;
                        StopTutorial();
                        break;
                    }
                }

                // Tapping the shark spins its renderer once, only while it is neither moving nor
                // already spinning, and ends the current long touch in TouchManager.
                if (!m_sharkRotating && !m_sharkIsMoving && hit.collider.gameObject.Equals(m_sharkRenderer.gameObject))
                {
                    m_sharkRotating = true;
                    Tween.LaunchRotationZ(m_sharkRenderer.gameObject, 360, 0.5f, () =>
                     {
                         m_sharkRotating = false;
                     }).setEaseInOutSine();
                    TouchManager.Instance.ForceEndLongTouch();
                }



            }
        }
        public void OnTouchUpdated(Vector3 worldPos)
        {
            if (m_sharkEye == null)
            {
                return;
            }

            worldPos.z = transform.position.z;

            // Touches within 2 units of the eye are ignored, so the eye keeps its last target.
            if (Vector3.Distance(m_sharkEye.position, worldPos) < 2)
            {
                return;
            }

            Vector3 direction = worldPos - m_sharkEye.position;
            m_eyeDirectionVector = direction.normalized;
            m_sharkEyeCurrentLookAtPos = m_eyeStartLocalPos;
            // The target is the rest position moved by the unit direction times m_sharkEyeForce;
            // with a force of 0.3 and a touch straight to the right, the eye settles 0.3 units
            // right of rest.
            m_sharkEyeCurrentLookAtPos.x += m_eyeDirectionVector.x * m_sharkEyeForce;
            m_sharkEyeCurrentLookAtPos.y += m_eyeDirectionVector.y * m_sharkEyeForce;
        }
        /// <summary>
        /// Nothing resets the eye target on release, so the eye keeps looking toward the last
        /// touch.
        /// </summary>
        public void OnTouchEnded(Vector3 worldPos, float velocityXScreen, float velocityYScreen)
        {

        }



    }
}
