/*
 * Runs a touch-driven anemone minigame that asks the player to find the anemone matching a
 * randomly chosen colour. Start hides the request sprite and thinking bubbles, loads the bubble
 * and spark prefabs asynchronously into pools, and schedules the first request after 2 seconds.
 * RequestNewColor copies one anemone's name and hue values onto the request sprite, then fades the
 * thinking bubbles in one after another. A tap on an anemone whose cooldown timer has run out
 * spawns a bubble above it and plays its action animation, and Update counts the timers down. The
 * requested anemone uses the single preplaced m_bubbleWithObject instead of a pooled bubble, and
 * m_goodAnemoneOnScreen blocks a second one until the next request's scale-in finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.U2D;
using UnityEngine;
using UnityPooler;

using DG.Tweening;
using SVGImporter;

using ELLEDEX;
using MM.Interfaces;
using MM.Constants;
using Spine.Unity;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.Exceptions;

namespace DORVEVO
{
    /// <summary>
    /// Registers itself with TouchManager in Start and unregisters in OnDestroy, so touch callbacks
    /// arrive only while the component exists.
    /// </summary>
    public class MinigameAnemonesController : MonoBehaviour, ITouchLong
    {
        /// <summary>
        /// One tappable anemone. Its name is compared with m_requestedId, and its hue, saturation
        /// and brightness are copied to the request sprite when it is chosen. timer is a cooldown
        /// in seconds: a spawn sets it to m_calldownTime, Update lowers it, and taps count only
        /// when it is at or below zero.
        /// </summary>
        [System.Serializable]
        public class AnemoneClickable
        {
            public string name;
            public Collider2D collider;
            public SkeletonAnimation animation;
            [Spine.Unity.SpineAnimation]
            public string idleAnimation;
            [Spine.Unity.SpineAnimation]
            public string actionAnimation;
            [Range( 0f, 1f )]
            public float hue;
            [Range( 0f, 1f )]
            public float saturation = 1f;
            [Range( -1f, 1f )]
            public float brightnessCorrection;
            public float timer;
        }

        #region VARIABLES

        [Header("References")]
        [SerializeField] private UnityEngine.U2D.SpriteAtlas m_minigameAtlas;
        /// <summary>
        /// One name is picked per request, so the array must hold at least one entry or the
        /// indexing in RequestNewColor throws.
        /// </summary>
        [SerializeField] private string[] requestedSpritesNames;
        [SerializeField] private GameObject m_shark;
        [SerializeField] private Transform m_thinkingBubbles;

        [SerializeField] private SpriteRenderer m_requestedSpriteRenderer;
        [SerializeField] private string bubbleDefaultResource = "Prefabs/Minigames/Minigame_Bubbles/SpawnedBubble";
        [SerializeField] private string sparkParticlesResource = "Prefabs/Minigames/Bubble_Explosion";
        [SerializeField] private int m_poolsStartingNumberToPopulate = 5;
        /// <summary>
        /// A single reused instance, not taken from the pool, that serves as the bubble for the
        /// requested anemone.
        /// </summary>
        [SerializeField] private MinigameBubbleSpawned m_bubbleWithObject;
        [SerializeField] private AnemoneClickable[] anemones;

        [SerializeField] private HueSpriteController m_hueControllerRequestedSprite;
        private Sprite m_requestedSprite;

        [Header( "Params" )]
        [SerializeField] private float m_ySpawnPos = 10f;
        [SerializeField] private float m_bubblesScale = 1f;
        [SerializeField] private float m_calldownTime = 2f;
        [SerializeField] private float m_bubbleScaleTime = 1f;

        [Header( "Read Only" )]
        [SerializeField] private bool m_goodAnemoneOnScreen;
        [SerializeField] private string m_requestedId = string.Empty;
        /// <summary>
        /// Packs the requested hue in x, saturation in y and brightness correction in z.
        /// </summary>
        [SerializeField] private Vector3 m_requestedValues = default(Vector3);
        /// <summary>
        /// Filled in Start, with one entry per thinking-bubble child in child order, so
        /// RequestNewColor and LaunchEndingAnimation can restore each child's scale.
        /// </summary>
        [SerializeField] private Vector3[] m_thinkingBubblesStartScale;
        private Vector3 m_requestedSpriteStartScale;

        private GameObject m_bubblePrefab;
        private GameObject m_sparksPrefab;
        private List<GameObject> createdBubbles = new List<GameObject>();
        #endregion

        #region BASE_METHODS

        void Start()
        {
            // Overwrites any inspector value with the component found on the request renderer.
            m_hueControllerRequestedSprite = m_requestedSpriteRenderer.GetComponent<HueSpriteController>();
            TouchManager.AddTouchListener(this);
            // The scale is stored before being zeroed so RequestNewColor can tween back to it.
            m_requestedSpriteStartScale = m_hueControllerRequestedSprite.transform.localScale;
            m_hueControllerRequestedSprite.transform.localScale = Vectors.Zero;
            m_thinkingBubblesStartScale = new Vector3[m_thinkingBubbles.childCount];
            for (int i = 0; i < m_thinkingBubbles.childCount; ++i)
            {
                m_thinkingBubblesStartScale[i] = new Vector3( m_thinkingBubbles.GetChild( i ).transform.localScale.x, m_thinkingBubbles.GetChild( i ).transform.localScale.y, m_thinkingBubbles.GetChild( i ).transform.localScale.z );
                m_thinkingBubbles.GetChild( i ).transform.localScale = Vectors.Zero;
            }

            // The sprite starts at -7.5 degrees and rocks to +7.5 over 1 second and back; a loop
            // count of -1 repeats forever.
            m_hueControllerRequestedSprite.transform.eulerAngles = new Vector3( 0f, 0f, -7.5f );
            Tween.Launch( LeanTween.rotateZ( m_hueControllerRequestedSprite.gameObject, m_hueControllerRequestedSprite.transform.eulerAngles.z + 15f, 1f ).setEaseInOutSine().setLoopPingPong( -1 ) ) ;

            //Loading sprite instantiation
            ELLEDEX.AddressablesManager.LoadAsset<GameObject>( bubbleDefaultResource, ( IAsyncOperation<GameObject> op ) =>
            {
                // These callbacks run after loading finishes. On a null result the error is logged
                // and the pool stays unfilled; otherwise the pool is prefilled with
                // m_poolsStartingNumberToPopulate copies.
                m_bubblePrefab = op.Result;
                if ( m_bubblePrefab == null )
                {
                    UnityEngine.Debug.LogError("Bubble Prefab could not be retrieved from resources. Path might be wrong: " + bubbleDefaultResource);
                    return;
                }
                GameObjectPool.PopulatePool( m_bubblePrefab, m_poolsStartingNumberToPopulate );
            } );

            ELLEDEX.AddressablesManager.LoadAsset<GameObject>( sparkParticlesResource, ( IAsyncOperation<GameObject> op ) =>
            {
                m_sparksPrefab = op.Result;
                if ( m_sparksPrefab == null )
                {
                    UnityEngine.Debug.LogError("Spark Prefab could not be retrieved from resources. Path might be wrong: " + sparkParticlesResource);
                    return;
                }
                GameObjectPool.PopulatePool( m_sparksPrefab, m_poolsStartingNumberToPopulate );
            } );

            m_bubbleWithObject.transform.position = Vectors.One * 100f;

            // The first request appears 2 seconds after Start.
            StartCoroutine( RequestNewColorAfterTime( 2F ) );
        }

        void Update()
        {
            for ( int i = 0; i < anemones.Length; ++i )
            {
                // Timers may end slightly below zero; the touch check accepts any value at or
                // below zero.
                if (anemones[ i ].timer > 0f)
                    anemones[ i ].timer -= Time.deltaTime;
            }
        }

        private void OnDestroy()
        {
            TouchManager.RemoveTouchListener( this );
        }

        #endregion

        #region CUSTOM_METHODS

        /// <summary>
        /// Executes the first operation about minigame.. Choose a new color to prepare the user.
        /// </summary>
        private void RequestNewColor()
        {
            // The integer Random.Range excludes its upper bound, so every index can be chosen. The
            // sprite and the anemone are picked independently.
            m_requestedSprite = m_minigameAtlas.GetSprite( requestedSpritesNames[Random.Range( 0, requestedSpritesNames.Length )] );
            int rand = Random.Range( 0, anemones.Length );
            m_requestedId = anemones[rand].name;
            m_requestedValues.x = anemones[rand].hue;
            m_requestedValues.y = anemones[rand].saturation;
            m_requestedValues.z = anemones[rand].brightnessCorrection;

            m_requestedSpriteRenderer.sprite = m_requestedSprite;
            m_hueControllerRequestedSprite.hue = m_requestedValues.x;
            m_hueControllerRequestedSprite.saturation = m_requestedValues.y;
            m_hueControllerRequestedSprite.valueCorrection = m_requestedValues.z;
            // Applied only after all three values are set, so the shader receives the complete
            // request.
            m_hueControllerRequestedSprite.SetShaderValues( false );

            float timeDelay = 0.15F;
            for ( int i = 0; i < m_thinkingBubbles.childCount; ++i )
            {
                // Each child is reset to its scale and made invisible before its fade, so every
                // request starts from the same state.
                m_thinkingBubbles.GetChild( i ).localScale = m_thinkingBubblesStartScale[i];
                m_thinkingBubbles.GetChild( i ).GetComponent<SVGRenderer>().color = Colors.Invisible;
                // The loop variable is shared across iterations. Without this copy the callbacks
                // would read the final i, which equals childCount and is out of range.
                int childIndex = i;

                // The fades are staggered by 0.15 seconds. With 3 children, the delays are 0, 0.15
                // and 0.30, and each fades alpha from 0 to 1 over 0.33 seconds.
                Tween.LaunchValue( m_thinkingBubbles.GetChild( childIndex ).gameObject, 0f, 1f, 0.33f )
                   .setEaseInOutSine()
                   .setDelay( childIndex * timeDelay )
                   .setOnUpdate( ( float value ) =>
                   {
                       Color temp = Colors.Invisible;
                       temp.a = value;
                       m_thinkingBubbles.GetChild( childIndex ).GetComponent<SVGRenderer>().color = temp;
                   } );
            }

            // The delay is 0.15 times childCount, so 3 children give 0.45 seconds. On completion
            // the flag clears, letting the requested anemone spawn a bubble again.
            Tween.Launch( LeanTween.scale( m_hueControllerRequestedSprite.gameObject, m_requestedSpriteStartScale, 0.25F ), () =>
            {
                m_goodAnemoneOnScreen = false;
            } ).setDelay( timeDelay * m_thinkingBubbles.childCount ).setEaseInOutSine();

        }

        private IEnumerator RequestNewColorAfterTime( float time )
        {
            yield return new WaitForSeconds( time );
            RequestNewColor();
        }

        #region BUBBLES
        /// <summary>
        /// Instantiates the bubble using object pooling.
        /// </summary>
        /// <returns>The bubble.</returns>
        /// <param name="withInsideObject">If set to <c>true</c> with inside object.</param>
        private MinigameBubbleSpawned InstantiateBubble( bool withInsideObject, Vector3 position, float scale )
        {
            MinigameBubbleSpawned bubble = InstantiateBubbleInternal(withInsideObject);

            bubble.transform.position = position;
            // The bubble grows from zero to (scale, scale, 1) over m_bubbleScaleTime. Its collider
            // is re-enabled because SetBubbleInactive turns it off.
            bubble.transform.localScale = UnityEngine.Vector3.zero;
            bubble.GetComponent<Collider2D>().enabled = true;
            Vector3 finalScale = new Vector3( scale, scale, 1f );
            Tween.Launch( LeanTween.scale( bubble.gameObject, finalScale, m_bubbleScaleTime ).setEaseInOutSine() );
            return bubble;
        }

        /// <summary>
        /// Instantiates the bubble with pooling system.
        /// </summary>
        /// <returns>The bubble internal.</returns>
        /// <param name="withInsideObject">If set to <c>true</c> with inside object.</param>
        private MinigameBubbleSpawned InstantiateBubbleInternal( bool withInsideObject )
        {
            // This bubble has an inside object, a little visual thing to warn the user
            if ( withInsideObject )
            {
                return m_bubbleWithObject;
            }
            else
            {
                // The pool may hand back an instance already in the list, so the Contains check
                // keeps the list free of duplicates.
                GameObject bubbleObj = GameObjectPool.Get( m_bubblePrefab.gameObject );
                MinigameBubbleSpawned bubble = bubbleObj.GetComponent<MinigameBubbleSpawned>();

                // Add list objet to get controlled outside of this class and also then deactivate all elements
                if ( !createdBubbles.Contains( bubbleObj ) )
                {
                    createdBubbles.Add(bubbleObj);
                }

                return bubble;
            }
        }

        private void SetBubbleInactive( MinigameBubbleSpawned bubble, bool waitBeforeRemoving )
        {
            // Disable wave movement
            try
            {
                // A missing component makes GetComponent return null. Setting a field on it then
                // throws, the catch logs the error, and the collider line after it is skipped.
                bubble.GetComponent<WaveSineMovement>().move = false; // Stop moving
                bubble.GetComponent<Collider2D>().enabled = false;     // Disable collider
            }
            catch ( System.Exception err )
            {
                Debug.LogError( "Could not find some components of wave. Error code: " + err.Message );
            }

            // Destroy after certain time
             if ( waitBeforeRemoving )
             {
                bool hasObject = bubble.GetComponent<BubbleExplosionOnTap>() != null ? bubble.GetComponent<BubbleExplosionOnTap>().hasInsideObject : false;
                    // Bubbles holding an object stay 4 seconds so the player can see them; others
                    // are released after 0.5 seconds.
                    float timeToReset = hasObject ? 4f : 0.5f;

                StartCoroutine( ResetBubbleAfterTimeCR( bubble, timeToReset ) );
             }
             else
             {
               // Without the wait, the bubble goes back to the pool at once.
               ReleaseBubbleFromPooler( bubble );
             }
            }

        /// <summary>
        /// Execute the final animation when bubble with right color is found
        /// </summary>
        private void LaunchEndingAnimation()
        {
            Debug.Log("launching ending animation");
            float timeDelay = 0.08F;

            // The loop starts at 1, so child 0 keeps its current scale and colour.
            for (int i = 1; i < m_thinkingBubbles.childCount; ++i)
            {
                m_thinkingBubbles.GetChild(i).localScale = m_thinkingBubblesStartScale[ i ];
                m_thinkingBubbles.GetChild(i).GetComponent<SVGRenderer>().color = Colors.White;
                // Reverses the order, so the child nearest the end gets the shortest delay. With 4
                // children, i=1 gives 2 and i=3 gives 0. The update callback writes to
                // child i, captured in its own local.
                int childIndex = Mathf.Abs( i - m_thinkingBubbles.childCount + 1 );
                // The child actually faded; childIndex above only sets the delay.
                int bubbleIndex = i;

                // Each child fades from alpha 1 to 0 over 0.15 seconds.
                Tween.LaunchValue(m_thinkingBubbles.GetChild(i).gameObject, 1F, 0F, 0.15F)
                    .setEaseInOutSine()
                    .setDelay(childIndex * timeDelay)
                    .setOnUpdate(( float value) =>
                    {
                        Color temp = Colors.Invisible;
                        temp.a = value;
                        m_thinkingBubbles.GetChild( bubbleIndex ).GetComponent<SVGRenderer>().color = temp;
                    } );
            }

            Tween.Launch( LeanTween.scale( m_hueControllerRequestedSprite.gameObject, Vectors.Zero, 0.25F ) ).setEaseInOutSine();
            // The shark starts after 0.15 seconds, reaches the bubble at 0.9 seconds and
            // ping-pongs back once. The bubble is shrunk at 0.74 seconds, just before the shark
            // arrives.
            Tween.Launch( LeanTween.move( m_shark, m_bubbleWithObject.transform.position, 0.75F ) ).setEaseInCirc().setEaseOutSine().setDelay( 0.15F ).setLoopPingPong( 1 );
            Tween.Launch( LeanTween.scale( m_bubbleWithObject.gameObject, Vectors.Zero, 0.1F ) ).setEaseInOutSine().setDelay( 0.74F );

            // The next request follows 1.5 seconds later.
            StartCoroutine( RequestNewColorAfterTime( 1.5F ) );
        }


        /// <summary>
        /// Resets the bubble with a wait time. Useful for the object waiting so the user can see it.
        /// </summary>
        /// <returns>The bubble after time.</returns>
        IEnumerator ResetBubbleAfterTimeCR( MinigameBubbleSpawned bubble, float time )
        {
            yield return new WaitForSeconds( time );
            ReleaseBubbleFromPooler( bubble );
        }

        private void ReleaseBubbleFromPooler( MinigameBubbleSpawned bubble )
        {
            GameObjectPool.Release( bubble.gameObject );
            // Removal does nothing when the bubble is not in the list.
            createdBubbles.Remove( bubble.gameObject );
        }

        #endregion
        #endregion

        #region TOUCH_INTERFACE_METHODS

        public void OnTouchBegan(Vector3 worldPos)
        {
            // A zero direction makes the cast an overlap test of radius 1 at the touch point,
            // returning the first collider found. The == true comparison uses RaycastHit2D's bool
            // conversion, which is true only when a collider was hit.
            RaycastHit2D hitInfo = Physics2D.CircleCast(worldPos,1,Vector2.zero);

            if (hitInfo == true)
            {
                for (int i = 0; i < anemones.Length; ++i)
                {
                    if (anemones[i].collider.Equals(hitInfo.collider))
                    {
                        // Taps on an anemone still cooling down are ignored entirely, including
                        // the flag update below.
                        if (anemones[i].timer <= 0f)
                        {
                            Vector3 pos = hitInfo.collider.transform.position;
                            // Index 1 is y, so the bubble spawns m_ySpawnPos above the anemone.
                            pos[1] += m_ySpawnPos;
                            bool isGood = m_requestedId.Equals(anemones[i].name);
                            // This reduces to !isGood || !m_goodAnemoneOnScreen. Other anemones
                            // always spawn a pooled bubble; the requested one spawns only while
                            // its bubble is not shown.
                            if (!isGood || (isGood && !m_goodAnemoneOnScreen))
                            {
                                InstantiateBubble(isGood, pos, m_bubblesScale);
                                anemones[i].timer = m_calldownTime;
                                // The action plays once on track 0, then the idle loop is queued
                                // after it.
                                anemones[i].animation.AnimationState.SetAnimation(0,anemones[i].actionAnimation,false);
                                anemones[i].animation.AnimationState.AddAnimation(0,anemones[i].idleAnimation,true,0f);
                            }

                            // Make sure only one can be on screen
                            if ( isGood )
                            {
                                // The flag stays set until RequestNewColor's scale tween
                                // completes.
                                m_goodAnemoneOnScreen = true;
                            }
                            // Only the first anemone whose collider matches is handled.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the start of a touch matters here; its end and updates are ignored.
        /// </summary>
        public void OnTouchEnded(Vector3 worldPos, float velocityXScreen, float velocityYScreen)
        {
        }

        public void OnTouchUpdated(Vector3 worldPos)
        {
        }

        #endregion

    }
}
