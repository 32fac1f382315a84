/*
 * Runs a bubble that bursts when tapped and can re-form later. Explode spawns spark particles from
 * a pool or by instantiating, hides the bubble sprite, and drops the inner object by making its
 * body dynamic with a random spin. It then fires onExploded. Whether an inner object is present is
 * rolled against insideObjectProportion in Start, ResetCR and CalculateNewExplosionBubble. When
 * reset is on, FixedUpdate counts physics time after a burst and then starts ResetCR. ResetCR
 * freezes and rerolls the inner object, waits one physics step, puts it back in place and grows
 * the bubble from zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace DORVEVO
{
    public class BubbleExplosionOnTap : MonoBehaviour, ELLEDEX.Interfaces.ITouchTapOnObject
    {
        public bool allowed = true;
        /// <summary>
        /// When true, FixedUpdate restores the bubble timeToReset seconds of physics time after it
        /// explodes.
        /// </summary>
        public bool reset = true;
        public float timeToReset = 5f;
        public SpriteRenderer bubble;
        public Rigidbody2D objectToFall;
        public SpriteRenderer spriteInsideObjectRenderer;
        public GameObject particlesExplosion;

        /// <summary>
        /// When set, SetInsideObjectSprite picks the inner object's hue at random from
        /// randomHueValues.
        /// </summary>
        public bool useRandomHue;
        public float[] randomHueValues;

        /// <summary>
        /// Guards Explode against running twice. It is cleared by the reset path and by
        /// CalculateNewExplosionBubble.
        /// </summary>
        public bool exploded;
        float timer;

        /// <summary>
        /// Captured in Start and restored by ResetCR.
        /// </summary>
        [SerializeField]
        Vector3 startObjectToFallPos;
        [SerializeField]
        Vector3 startBubbleScale;
        /// <summary>
        /// Chance in percent that the inner object is present: 30 means a roll in 0..100 below 30,
        /// so about 30% of bubbles. At 0, Start never shows it.
        /// </summary>
        [Range(0f, 100f)]
        public float insideObjectProportion = 100f;

        public bool hasInsideObject = true;

        public UnityAction onExploded;
        /// <summary>
        /// When set, Explode takes sparks from UnityPooler instead of instantiating
        /// particlesExplosion.
        /// </summary>
        GameObject sparkPrefabPooled;

        /// <summary>
        /// Found in Start on objectToFall, or else on spriteInsideObjectRenderer.
        /// </summary>
        public HueSpriteController hueController;

        void Start()
        {
            if (objectToFall != null)
            {
                var result = Random.Range(0f, 100f);
                hasInsideObject = result < insideObjectProportion ? true : false;

                objectToFall.gameObject.SetActive(hasInsideObject);

                startObjectToFallPos = objectToFall.transform.localPosition;
            }

            // bubble is dereferenced without a check, so it must be assigned. This scale is the
            // target of the regrow tween.
            startBubbleScale = bubble.transform.localScale;

            if (objectToFall)
            {
                hueController = objectToFall.GetComponent<HueSpriteController>();
            }
            else if (spriteInsideObjectRenderer)
            {
                hueController = spriteInsideObjectRenderer.GetComponent<HueSpriteController>();
            }
        }

        void FixedUpdate()
        {
            if (exploded && reset)
            {
                // Uses physics time; with Unity's default 0.02 s step, a 5 s reset takes about 250
                // steps.
                timer += Time.fixedDeltaTime;

                if (timer > timeToReset)
                {
                    // Clears the state here so the coroutine is started only once per burst.
                    timer = 0f;
                    exploded = false;

                    StartCoroutine(ResetCR(true));
                }
            }
        }

        IEnumerator ResetCR(bool tweenScale)
        {
            exploded = false;
            // Starts from zero scale so the tween visibly regrows the bubble.
            bubble.transform.localScale = Vector3.zero;
            bubble.enabled = true;

            if (objectToFall)
            {
                var result = Random.Range(0f, 100f);
                hasInsideObject = result < insideObjectProportion ? true : false;
                // Static body with velocities zeroed stops the fall before it is moved back.
                objectToFall.bodyType = RigidbodyType2D.Static;
                objectToFall.angularVelocity = 0f;
                objectToFall.velocity = Vector3.zero;

                objectToFall.gameObject.SetActive(hasInsideObject);
            }

            yield return new WaitForFixedUpdate();

            // Position and rotation are restored only after a physics step, and only if the reroll
            // left the object active.
            if (objectToFall && objectToFall.gameObject.activeInHierarchy)
            {
                objectToFall.transform.localPosition = startObjectToFallPos;
                objectToFall.transform.rotation = Quaternion.identity;
            }
            if (tweenScale)
            {
                ELLEDEX.Tween.Launch(LeanTween.scale(bubble.gameObject, startBubbleScale, 1f).setEaseInSine().setEaseOutBack());
            }          
        }

        #region PUBLIC
        /// <summary>
        /// Rerolls the inner object and freezes it without touching the bubble visuals or position.
        /// The negative default keeps the stored proportion, while 50 stores and uses 50.
        /// </summary>
        public void CalculateNewExplosionBubble(float insideObjectProportion = -1f)
        {
            exploded = false;
            hasInsideObject = false;

            if (insideObjectProportion >= 0f)
            {
                this.insideObjectProportion = insideObjectProportion;
            }

            if (objectToFall)
            {
                var result = Random.Range(0f, 100f);
                hasInsideObject = result <= this.insideObjectProportion ? true : false;
                objectToFall.bodyType = RigidbodyType2D.Static;
                objectToFall.angularVelocity = 0f;
                objectToFall.velocity = Vector3.zero;

                objectToFall.gameObject.SetActive(hasInsideObject);
            }
        }

        public void SetInsideObjectSprite(Sprite sprite)
        {
            if (objectToFall)
            {
                // Assumes a SpriteRenderer on objectToFall.
                objectToFall.GetComponent<SpriteRenderer>().sprite = sprite;
                if (useRandomHue && hueController)
                {

                    // The integer Random.Range excludes its upper bound, so the index is always
                    // valid. An empty or missing list gives hue 0.
                    hueController.hue = randomHueValues != null && randomHueValues.Length > 0 ? randomHueValues[Random.Range(0, randomHueValues.Length)] : 0f;
                    hueController.SetShaderValues(false);
                }
            }
        }

        public void SetSparksPoolablePrefab(GameObject prefab)
        {
            sparkPrefabPooled = prefab;
        }

        public void Explode()
        {
            if (exploded) return;
            exploded = true;

            // When no pooled prefab is set, particlesExplosion must be assigned.
            GameObject particlesPooled = sparkPrefabPooled != null ?
                UnityPooler.GameObjectPool.Get(sparkPrefabPooled) : Instantiate(particlesExplosion);

            var sparkPooled = particlesPooled.GetComponent<SparkParticles>();

            if (sparkPooled)
            {
                sparkPooled.Play(sparkPrefabPooled != null);
            }
            particlesPooled.transform.position = transform.position;
            bubble.enabled = false;

            // Only an active inner object, one that won the roll, is released to fall.
            if (objectToFall && objectToFall.gameObject.activeInHierarchy)
            {
                objectToFall.bodyType = RigidbodyType2D.Dynamic;
                objectToFall.gravityScale = 1f;
                // Random spin between 100 and 300 degrees per second.
                objectToFall.angularVelocity = Random.Range(100f, 300f);
            }

            if (onExploded != null)
            {
                onExploded();
            }
        }

        public bool OnTapOnObject(Vector3 worldPos)
        {
            Explode();
            return true;
        }
        /// <summary>
        /// On gesture end, turns the first touch's screen point into a world point. A radius-1
        /// circle cast with zero direction then collects every overlapping collider, and the bubble
        /// explodes if one belongs to this transform. Explode's guard makes repeat hits harmless.
        /// </summary>
        private void TapGestureCallback(DigitalRubyShared.GestureRecognizer gesture, System.Collections.Generic.ICollection<DigitalRubyShared.GestureTouch> touches)
        {
            Debug.Log("" + gameObject.name + " GESTURE TOUCH STARTED FOR BUBBLE EXPLOSION");
            Debug.Log(gesture.State.ToString());
            if (gesture.State == DigitalRubyShared.GestureRecognizerState.Began)
            {
                Debug.Log("started");
            }
            else if (gesture.State == DigitalRubyShared.GestureRecognizerState.Ended)
            {
                Debug.Log("ended");
                var touch = FirstTouch(touches);
                var touchPos = new Vector3(touch.X, touch.Y, 0f);
                touchPos = Camera.main.ScreenToWorldPoint(touchPos);
                var colliders = Physics2D.CircleCastAll(touchPos, 1f, Vector2.zero);

                for (int i = 0; i < colliders.Length; ++i)
                {
                    if (colliders[i].transform.Equals(transform))
                    {
                        Explode();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first touch, or a newly constructed GestureTouch when the collection is
        /// empty.
        /// </summary>
        private DigitalRubyShared.GestureTouch FirstTouch(System.Collections.Generic.ICollection<DigitalRubyShared.GestureTouch> touches)
        {
            foreach (DigitalRubyShared.GestureTouch t in touches)
            {
                return t;
            }

            return new DigitalRubyShared.GestureTouch();
        }
        #endregion
    }
}
