/*
 * A vehicle button on the minigame map that, on a completed tap, advances the stored car ID and
 * reloads the paintshop scene. Start hides the button outside the minigame map; otherwise it
 * enables touches after one second. Start also looks up the scene controllers, the back button and
 * the drag tutorial when none were assigned. While the button is not held, Update wiggles it at
 * random intervals. Touch-begin enlarges the button. Touch-end confirms the release point is still
 * on its collider, then plays the click effects, stops other animations and starts the scene fade,
 * and in every case tweens back to the original scale.
 */
using CR.Managers;
using ELLEDEX;
using UnityEngine;
using UnityEngine.UI;

namespace CR
{
    public class PaintshopChangeVehicleButton : MonoBehaviour, CR.Interfaces.IInteractable
    {
        [Header("Sound")]
        public string onButtonClickedSound = "Test";
        [Header("On Click Effects")]
        public float scaleTime = 0.2f;
        /// <summary>
        /// Added to both x and y of the current scale on touch-begin, so a scale of (1,1) becomes
        /// (1.5,1.5,1).
        /// </summary>
        public float sumScale = 0.5f;
        public GameObject particlesWhenClicked;
        public bool endPingPongMovements;
        [Header("Random Rotation")]
        public Vector2 randomTimerMoveRange = new Vector2(2f, 5f);
        public float rotationDestination = 15f;
        public float rotationTime = 0.2f;
        public int numOfRotations = 5;

        [HideInInspector]
        public TutorialPlaceSpawnedObject dragAndDropTutorial;
        [HideInInspector]
        public Button goBackButton;

        [HideInInspector]
        public PizzaController pizza;
        [HideInInspector]
        public DestroyerSceneController destroyer;
        [HideInInspector]
        public PaintshopControllerCR painter;

        Vector3 originalScale;
        bool isSelected;

        float timer;
        float maxTime;


        #region IInteractable implementation

        bool isInteractable = true;

        public bool IsInteractable
        {
            get
            {
                return isInteractable;
            }
            set
            {
                isInteractable = value;
            }
        }

        #endregion

        void Start()
        {
            // Starts locked; only the minigame map unlocks it through the one-second Invoke, so
            // outside that map it stays hidden and untouchable.
            isInteractable = false;
            if (!DataRoadworks.Instance.isMinigameMap)
            {
                GetComponent<SpriteRenderer>().enabled = false;
            }
            else
            {
                Invoke("EnableIsInteractable", 1f);
            }

            // Parent lookups come first, and the scene-wide searches below run only when neither a
            // pizza nor a destroyer controller was found.
            if (pizza == null && destroyer == null && destroyer == null)
            {
                pizza = GetComponentInParent<PizzaController>();
                destroyer = GetComponentInParent<DestroyerSceneController>();
                painter = GetComponentInParent<PaintshopControllerCR>();
            }

            if (pizza == null && destroyer == null && destroyer == null)
            {
                if (pizza == null)
                {
                    pizza = FindObjectOfType<PizzaController>();
                }

                // The searches stop at the first kind found: a pizza controller, otherwise a
                // destroyer controller, otherwise a paintshop controller.
                if (pizza == null)
                {
                    if (destroyer == null)
                    {
                        destroyer = FindObjectOfType<DestroyerSceneController>();
                    }

                    if (destroyer == null && painter == null)
                    {
                        painter = FindObjectOfType<PaintshopControllerCR>();
                    }
                }
            }

            if (goBackButton == null)
                goBackButton = FindObjectOfType<LoadSceneOnClickCanvasCR>().GetComponent<Button>();

            if (dragAndDropTutorial == null)
                dragAndDropTutorial = FindObjectOfType<TutorialPlaceSpawnedObject>();

            originalScale = transform.localScale;

            maxTime = Random.Range(randomTimerMoveRange.x, randomTimerMoveRange.y);
        }

        void Update()
        {
            if (!isSelected)
            {
                timer += Time.deltaTime;
                if (timer > maxTime)
                {
                    timer = 0;
                    maxTime = Random.Range(randomTimerMoveRange.x, randomTimerMoveRange.y);
                    Tween.CancelTween(gameObject, TweenAction.SCALE_Z);
                    Tween.Launch(LeanTween.rotateZ(gameObject, rotationDestination, rotationTime).setLoopPingPong(numOfRotations));
                }
            }
        }

        public void OnTouchBegan()
        {
            // Touches are ignored during a scene fade. isSelected is set before the interactable
            // check, so even a locked button pauses its idle wiggle timer while it is held.
            if (Singleton<ScenesManager>.Instance.IsFading)
                return;

            isSelected = true;
            if (!IsInteractable)
                return;

            var scale = new Vector3(transform.localScale.x + sumScale, transform.localScale.y + sumScale, 1);

            Tween.Launch(LeanTween.scale(gameObject, scale, scaleTime));
        }

        public void OnTouchFixedUpdate()
        {
            if (!IsInteractable)
                return;
        }

        public void OnTouchEnded()
        {
            if (Singleton<ScenesManager>.Instance.IsFading)
                return;

            isSelected = false;

            if (!IsInteractable)
                return;

            LoadScene();
        }

        void LoadScene()
        {
            // The release counts as a click only when the collider at the touch point is this
            // button's own, so dragging off the button cancels the click.
            if (Physics2D.OverlapPoint(transform.GetCurrentTouchPosition(false)) == GetComponent<Collider2D>())
            {
                // Locks the button at once, so a second release during the fade fails the
                // IsInteractable check in OnTouchEnded.
                isInteractable = false;

                SoundManager.PlaySound(onButtonClickedSound);

                if (goBackButton)
                {
                    goBackButton.interactable = false;
                    // Disables the back button and slides it to x = -150 over 1.5 s.
                    Tween.Launch(LeanTween.moveX(goBackButton.GetComponent<RectTransform>(), -150, 1.5f).setEaseInOutSine());
                }

                if (dragAndDropTutorial)
                {
                    dragAndDropTutorial.animate = false;
                }

                if (particlesWhenClicked)
                {
                    var particles = Instantiate(particlesWhenClicked);
                    particles.transform.position = transform.GetCurrentTouchPosition(false);
                    particles.transform.parent = null;
                }

                if (endPingPongMovements)
                {
                    PingPongRotationInRandomTime[] pingPongs = FindObjectsOfType<PingPongRotationInRandomTime>();
                    foreach (var pt in pingPongs)
                    {
                        pt.CancelTweens();
                        pt.animate = false;
                    }
                }

                // Cycles the vehicle 0, 1, 2, 3; after 3, 3+1 = 4 exceeds 3 and becomes -1, and
                // the next click gives -1+1 = 0.
                DataRoadworks.Instance.carID = DataRoadworks.Instance.carID + 1;
                if (DataRoadworks.Instance.carID > 3)
                {
                    DataRoadworks.Instance.carID = -1;
                }

                Singleton<ScenesManager>.Instance.FadeAndLoadSceneAddressable("Roadworks_Paintshop");
            }

            // Runs whether or not the click counted, which undoes the touch-begin enlargement.
            Tween.CancelTween(gameObject, TweenAction.SCALE);
            SetToOriginalScale();
        }

        void SetToOriginalScale()
        {
            Tween.Launch(LeanTween.scale(gameObject, originalScale, scaleTime), () =>
            {
                GetComponent<ScaleObjectInScreenSpace>().enabled = true;
            });
        }

        void EnableIsInteractable()
        {
            isInteractable = true;
        }
    }
}
