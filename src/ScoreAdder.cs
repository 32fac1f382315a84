/*
 * A pooled collectible that adds scoreToAdd to ScoreManager when it is tapped or entered by the
 * player layer, then moves toward a target transform, or toward the player when there is none, and
 * returns itself to the pool. Init must run on each reuse: it enables contact, holds the collider
 * off for timeToActivateCollider, restores scales and starts a looping spin tween. ReleaseCoin is
 * reached from disable, scene unload and two delayed timers, and resets the state flags each time.
 * The m_consumed flag keeps the score from being added more than once per spawn.
 */
using DORVEVO;
using DORVEVO.Manager;
using ELLEDEX;
using System.Collections;
using UnityEngine;
using UnityPooler;

/// <summary>
/// Script that adds to the score of the level.
/// </summary>
public class ScoreAdder : MonoBehaviour, ELLEDEX.Interfaces.ITouchTapOnObject  {

    const int PlayerLayer = 8;

    public int scoreToAdd = 1;
    public float moveSpeed = 1f;

    public float timeToActivateCollider = 1f;
    public bool constantRotation = true;

    public GameObject spriteGameObject;

    /// <summary>
    /// This gates both taps and trigger contact; Init sets it to true and ReleaseCoin sets it to
    /// false.
    /// </summary>
    public bool allowCarlContact = false;

    public bool IsConsumed {
        get {
            return m_consumed;
        }
    }

    public GameObject halo;
    public float haloAmplitude = 0.5f;
    public float haloFrequency = 0.5f;
    public ParticleSystem starParticles;
    public float haloMinScale = 0.5f;
    public bool rotateZAxis = false;

    bool m_consumed;
    Collider2D m_col2D;
    private LTDescr m_rotationTween;
    private Transform m_coinsGoToPosition;
    private Vector3 m_startSpriteScale;
    [SerializeField]
    private float m_sinus;
    private SpriteRenderer m_sr;
    bool m_touchingPlayer;
    PoolableGameObject poolable;

    void Awake() {
        m_sr = GetComponentInChildren<SpriteRenderer>();
        
        if(m_sr) {
            // This scale is captured once and reapplied by Init, provided a sprite was found here.
            m_startSpriteScale = m_sr.transform.localScale;
        }

        poolable = GetComponent<PoolableGameObject>();
    }

    void Start() {
        // The handler is removed in OnDestroy, so pooled instances do not stay subscribed after
        // they are destroyed.
        ELLEDEX.ScenesManager.OnBeforeSceneUnloaded += ReleaseCoinOnSceneLoaded;
    }

    void OnDestroy() {
        ELLEDEX.ScenesManager.OnBeforeSceneUnloaded -= ReleaseCoinOnSceneLoaded;
    }

    public void Init(float moveSpeed = -1f, Transform coinsGoToPosition = null, bool allowZoneSound = true) {
        allowCarlContact = true;
        m_coinsGoToPosition = coinsGoToPosition;

        // Non-positive values keep the current speed; CoinSpawner passes -1.
        if (moveSpeed > 0f) {
            this.moveSpeed = moveSpeed;
        }



        GetComponentInChildren<SpriteRenderer>().color = Constants.Colors.White;
        m_consumed = false;
        m_touchingPlayer = false;

        if (!m_col2D) {
            m_col2D = GetComponent<Collider2D>();
        }
        if (m_col2D) {
            // Holding the collider off briefly stops a coin spawned over the player from being
            // collected by the trigger at once.
            m_col2D.enabled = false;
            StartCoroutine(EnableCol2DAfterTime());
        }

        transform.localScale = ELLEDEX.Constants.Vectors.One;

        if(spriteGameObject == null) {
            spriteGameObject = gameObject;
        }
        
        // The null check prevents stacked spin tweens on reused coins, and ReleaseCoin cancels and
        // clears the tween so that the next Init starts a fresh one.
        if (spriteGameObject && constantRotation && m_rotationTween == null) {
            if (rotateZAxis) {
                m_rotationTween = LeanTween.rotateAround(spriteGameObject, Vector3.forward, 360, 6f)
                .setLoopPingPong(-1)
                .setEaseInOutSine();
            }
            else {
                m_rotationTween = LeanTween.rotateAround(spriteGameObject, Vector3.up, 360, 2f)
                .setLoopPingPong(-1);
            }
        }

        if(m_sr == null) {
            m_sr = GetComponentInChildren<SpriteRenderer>();
        }

        // A zero start scale means that no sprite was found in Awake, so nothing is restored.
        if (m_sr != null && m_startSpriteScale != Constants.Vectors.Zero) {
            m_sr.transform.localScale = m_startSpriteScale;
        }
    }

    private void OnDisable() {
        ReleaseCoin();
    }

    private void Update() {
        if (halo) {
            // The sine is mapped into the range 0 to haloAmplitude, so with the defaults the halo
            // pulses between 0.5 and 1.0.
            m_sinus = (0.5f * Mathf.Sin(Time.time * haloFrequency) + 0.5f) * haloAmplitude;

            halo.transform.localScale = Vector3.one * (haloMinScale + m_sinus);
        }

        if (m_consumed) {
            Vector3 moveToPosition = m_coinsGoToPosition != null ? m_coinsGoToPosition.position : PlayerController.Transform.position;

            // The coin moves at most moveSpeed units per frame toward the target.
            transform.position = Vector3.MoveTowards(transform.position, moveToPosition, moveSpeed);

            if (!m_touchingPlayer) {
                // Within 0.5 units, a release after 3 seconds is scheduled once; ConsumeScore has
                // already scheduled one after 2.5 seconds, so the earlier of the two returns the
                // coin to the pool.
                if (Vector3.Distance(transform.position, moveToPosition) <= 0.5f) {
                    m_touchingPlayer = true;

                    StartCoroutine(ReleaseAfterTime(3f));
                }
            }
        }
    }

    IEnumerator EnableCol2DAfterTime() {
        yield return new WaitForSeconds(timeToActivateCollider);

        if (m_col2D) {
            m_col2D.enabled = true;
        }
    }

    public bool OnTapOnObject(Vector3 worldPos) {
        if(!allowCarlContact) {
            return true;
        }

        // When the score canvas exists but is hidden, it is brought back through the menu
        // controller if one is present, or otherwise activated directly.
        if (Singleton<DORVEVO.ScoreCanvasController>.Instance != null && Singleton<DORVEVO.ScoreCanvasController>.Instance.gameObject != null && !Singleton<DORVEVO.ScoreCanvasController>.Instance.gameObject.activeInHierarchy) {
            var menuController = FindObjectOfType<MapUIMenuController>();
            if (menuController) {
                menuController.ShowTopMenuButtons();
            }
            else {
                Singleton<DORVEVO.ScoreCanvasController>.Instance.gameObject.SetActive(true);
            }
        }

        ConsumeScore();

        return true;
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        if (allowCarlContact) {
            if (collision.gameObject.layer.Equals(PlayerLayer)) {
                ConsumeScore();
            }
        }

    }

    /// <summary>
    /// releases the coin on scene unloaded (when the level changes)
    /// </summary>
    /// <param name="sceneName"></param>
    void ReleaseCoinOnSceneLoaded(string sceneName) {
        ReleaseCoin();
    }

    /// <summary>
    /// The flags are reset so that a pooled instance comes back unconsumed and ignoring contact
    /// until Init runs.
    /// </summary>
    void ReleaseCoin() {
        if (m_rotationTween != null) {
            LeanTween.cancel(m_rotationTween.uniqueId);
            m_rotationTween = null;
        }


        m_rotationTween = null;
        m_consumed = false;
        allowCarlContact = false;
        m_touchingPlayer = false;
        GameObjectPool.Release(gameObject);
    }

    public void ConsumeScore() {
        if (!m_consumed) {
            

            m_consumed = true;


            ScoreManager.Instance.AddScore(scoreToAdd);

            if (Singleton<DORVEVO.ScoreCanvasController>.Instance) {
                // The coin takes its flight speed from the score canvas's starsSpeed.
                moveSpeed = Singleton<DORVEVO.ScoreCanvasController>.Instance.starsSpeed;

                if (!Singleton<DORVEVO.ScoreCanvasController>.Instance.gameObject.activeInHierarchy) {
                    var menuController = FindObjectOfType<MapUIMenuController>();
                    if (menuController) {
                        menuController.ShowTopMenuButtons();
                    }
                }

                Singleton<DORVEVO.ScoreCanvasController>.Instance.PlayCoinAnimation();

            }

            ScriptableObjectAddressable<DORVEVO.Manager.PlayerCustomizationData>.Instance.UpdateCurrentElementToBuy();

            // The shrink runs from 0.4 to 0.73 seconds, well before the 2.5-second release.
            Tween.LaunchScale(gameObject, Constants.Vectors.Zero, 0.33f)
                .setEaseInOutSine()
                .setDelay(0.4f);

            StartCoroutine(StopParticlesAfterTime(0.25f));
            StartCoroutine(ReleaseAfterTime(2.5f));
        }
    }

    IEnumerator StopParticlesAfterTime(float time) {
        yield return new WaitForSeconds(time);

        if (starParticles) {
            starParticles.Stop();
        }
    }

    IEnumerator ReleaseAfterTime(float time) {
        yield return new WaitForSeconds(time);

        ReleaseCoin();
    }
}
