/*
 * Drives one bubble that carries an object sprite inside it. Explode hides the bubble, turns off
 * its collider and sine movement, plays sparks and can drop the inside object under gravity.
 * ResetBubble undoes this after a delay: the renderer and collider come back, the object turns
 * kinematic again and returns to the scale, local position and rotation recorded in Awake, and the
 * bubble can grow back from zero. The exploded flag makes Explode act once between resets, and
 * callers read it to skip bubbles that already burst.
 */
using System.Collections;
using UnityEngine;


namespace DORVEVO
{
    [RequireComponent(typeof(SpriteRenderer))]
    [RequireComponent(typeof(WaveSineMovement))]
    public class MinigameBubbleSpawned : MonoBehaviour
    {
        #region Serialized Fields
        public SpriteRenderer bubbleRenderer;
        public SpriteRenderer insideObjectRenderer;
        [SerializeField] SparkParticles m_sparks;
        #endregion
        #region Private Attributes
        /// <summary>
        /// Set by Explode and cleared at the very start of ResetCR, before its delay, while the
        /// renderer and collider stay off until the wait ends.
        /// </summary>
        public bool exploded;
        [HideInInspector] public HueSpriteController hueController;
        Rigidbody2D m_insideObjectRB;
        Collider2D m_collider2D;
        Vector3 m_startBubbleScale;
        Vector3 m_startObjectToFallPos;
        Vector3 m_startObjectInsideScale;

        WaveSineMovement m_sinMovement;
        #endregion
        #region Unity Callbacks
        private void Awake()
        {
            m_sinMovement = GetComponent<WaveSineMovement>();
            m_collider2D = GetComponent<Collider2D>();
            // Falls back to a collider on any child, so the hit collider may not sit on this
            // object.
            if (!m_collider2D)
            {
                m_collider2D = GetComponentInChildren<Collider2D>();
            }
            if (!insideObjectRenderer)
            {
                // The inside object defaults to the first child's SpriteRenderer; its rigidbody,
                // hue controller and start values are all taken from that object.
                insideObjectRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();
            }

            if (!insideObjectRenderer)
            {
                Debug.LogError("No Renderer for inside object!!");
            }

            hueController = insideObjectRenderer.GetComponent<HueSpriteController>();

            m_insideObjectRB = insideObjectRenderer.GetComponent<Rigidbody2D>();
            if (!m_insideObjectRB)
            {
                m_insideObjectRB = insideObjectRenderer.gameObject.AddComponent<Rigidbody2D>();
            }

            // Kinematic keeps the inside object riding with the bubble and ignoring gravity until
            // Explode switches it to Dynamic.
            m_insideObjectRB.bodyType = RigidbodyType2D.Kinematic;


            m_startBubbleScale = bubbleRenderer.transform.localScale;
            if (m_insideObjectRB)
            {
                m_startObjectInsideScale = m_insideObjectRB.transform.localScale;
                m_startObjectToFallPos = m_insideObjectRB.transform.localPosition;
            }

            if (m_sparks == null)
            {
                m_sparks = GetComponentInChildren<SparkParticles>();
            }
        }
        private void OnEnable()
        {
            // The integer Random.Range excludes its upper bound, so index is 0 or 1: 1 leaves the
            // bubble at 0 degrees, 0 turns it 90 degrees, each with about even odds.
            int index = Random.Range(0, 2);
            transform.eulerAngles = new Vector3(0, 0, (index > 0) ? 0 : 90);
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// The reset runs as a coroutine on this component, so this object must be active when it
        /// is called.
        /// </summary>
        public void ResetBubble(float delay, bool tween)
        {
            StartCoroutine(ResetCR(delay, tween));
        }
        public void Explode(bool makeObjectFall)
        {
            if (exploded)
                return;
            exploded = true;
            bubbleRenderer.enabled = false;
            m_collider2D.enabled = false;
            if (m_sinMovement)
            {
                m_sinMovement.move = false;
            }

            if (m_sparks)
            {
                m_sparks.transform.localScale = ELLEDEX.Constants.Vectors.One;
                m_sparks.transform.rotation = ELLEDEX.Constants.Quaternions.Identity;
                m_sparks.Play(false);
            }

            // Only a requested fall makes the object dynamic, with normal gravity and a random
            // spin of 100 to 300 degrees per second.
            if (makeObjectFall && m_insideObjectRB)
            {
                m_insideObjectRB.bodyType = RigidbodyType2D.Dynamic;
                m_insideObjectRB.gravityScale = 1;
                m_insideObjectRB.angularVelocity = Random.Range(100f, 300f);
            }
        }
        #endregion
        #region Private Methods
        IEnumerator ResetCR(float delay, bool tweenScale)
        {
            exploded = false;
            if (tweenScale)
            {
                // With tweenScale the bubble starts at zero scale so the tween at the end can grow
                // it back to the scale captured in Awake.
                bubbleRenderer.transform.localScale = Vector3.zero;
            }
            if (m_sinMovement)
            {
                m_sinMovement.move = true;
            }

            yield return new WaitForSeconds(delay);

            bubbleRenderer.enabled = true;
            m_collider2D.enabled = true;
            if (m_insideObjectRB)
            {
                m_insideObjectRB.bodyType = RigidbodyType2D.Kinematic;
                m_insideObjectRB.velocity = Vector2.zero;
                m_insideObjectRB.angularVelocity = 0f;
                m_insideObjectRB.transform.localScale = m_startObjectInsideScale;
            }
            // Position and rotation are restored only after a physics step has run with the body
            // kinematic and at rest, and only if the object is still active.
            yield return new WaitForFixedUpdate();
            if (m_insideObjectRB && m_insideObjectRB.gameObject.activeInHierarchy)
            {
                m_insideObjectRB.transform.localPosition = m_startObjectToFallPos;
                m_insideObjectRB.transform.rotation = ELLEDEX.Constants.Quaternions.Identity;

            }

            if (tweenScale)
            {
                ELLEDEX.Tween.Launch(LeanTween.scale(gameObject, m_startBubbleScale, 1).setEaseInSine().setEaseOutBack());
            }
        }
        #endregion
    }
}
