/*
 * Lets the player pick a paint option in the paintshop and applies it to the car. On Start, each
 * painter compares its disguiseID with the saved IDs in DataRoadworks: a match with disguiseID
 * moves the shared brush onto it, and a match with disguiseIDtmp schedules SetDefaultDisgise,
 * which selects it and dresses the car as soon as a car exists. A touch selects the painter in
 * PaintshopControllerCR, plays a pulse and sounds, and passes the ID to every CarDisguise part of
 * the car.
 */
using CR.Interfaces;
using CR.Managers;
using ELLEDEX;
using UnityEngine;

namespace CR
{
    public class CarPainter : MonoBehaviour, IInteractable
    {
        public Transform brushPosition;
        public string selectedSound;

        /// <summary>
        /// Passed to WearDisguise and ChangeColors, and compared with the controller's current ID
        /// to spot a painter that is already selected.
        /// </summary>
        public int disguiseID = 1;
        public string firebaseName = string.Empty;
        /// <summary>
        /// Cached disguise parts of the car, filled on first car assignment or first touch and
        /// reused after that.
        /// </summary>
        CarDisguise[] disguises;

        PaintshopControllerCR paintshop;

        void Start()
        {
            paintshop = GetComponentInParent<PaintshopControllerCR>();
            if (paintshop && brushPosition && DataRoadworks.Instance != null && DataRoadworks.Instance.disguiseID == disguiseID)
            {
                paintshop.PlaceBrush(this);
            }

            if (DataRoadworks.Instance.disguiseIDtmp == disguiseID)
            {
                // Runs through Invoke after a tiny delay instead of directly inside Start, and
                // also selects this painter in the controller.
                Invoke("SetDefaultDisgise", 0.0001f);
            }
        }

        public void SetDefaultDisgise()
        {
            if (paintshop)
            {
                paintshop.disguiseID = disguiseID;
                paintshop.selectedPainter = this;
                paintshop.PlaceBrush(this);
            }

            // If the car is not spawned yet, the listener applies the disguise once DataRoadworks
            // reports the car.
            if (disguises == null || disguises.Length <= 0)
            {
                if (DataRoadworks.GetCar() != null)
                    OnCarAssigned(DataRoadworks.GetCar());
                else
                    DataRoadworks.Instance.AddOnCarSetListener(OnCarAssigned);
            }
        }

        void OnCarAssigned(WheelJointCarMovement car)
        {
            if (car != null)
                disguises = car.GetComponentsInChildren<CarDisguise>(true);

            if (disguises != null)
            {

                for (int i = 0; i < disguises.Length; i++)
                {
                    if (disguises[i].changeDisguise)
                        disguises[i].WearDisguise(disguiseID);

                    if (disguises[i].changeColors11 || disguises[i].changeColors5)
                        disguises[i].ChangeColors(disguiseID);
                }
            }
        }

        #region IInteractable implementation

        bool isInteractable = true;

        public bool IsInteractable
        {
            get { return isInteractable; }
            set { isInteractable = value; }
        }

        #endregion

        public void OnTouchBegan()
        {
            // Ignores touches while painters are locked and touches on the painter whose ID is
            // already active, so reselecting does nothing.
            if (!IsInteractable || (paintshop != null && paintshop.disguiseID == disguiseID))
                return;

            if (disguises == null || disguises.Length <= 0)
                disguises = FindObjectOfType<WheelJointCarMovement>().GetComponentsInChildren<CarDisguise>();

            if (paintshop)
            {
                paintshop.disguiseID = disguiseID;
                DataRoadworks.Instance.disguiseIDtmp = disguiseID;
                paintshop.selectedPainter = this;
                paintshop.PlaceBrush(this);

                // The pulse and sounds are skipped while a scale tween is still running on this
                // painter, but the selection and disguise update still happen. When the pulse
                // ends, AllowPainters(true) unlocks every painter.
                if (!Tween.HasTweenOfType(gameObject, TweenAction.SCALE))
                {
                    Tween.Launch(LeanTween.scale(gameObject, transform.localScale * 1.1f, 0.25f).setEaseInOutSine().setLoopPingPong(1), () => paintshop.AllowPainters(true));

                    SoundManager.PlayRandomSound(paintshop.bucketSounds);

                    // Starts the selection sound only when none is stored or its source is gone,
                    // so quick taps do not stack it.
                    if (paintshop.selectedSound == null || (paintshop.selectedSound != null && paintshop.selectedSound.Source == null))
                    {
                        paintshop.selectedSound = SoundManager.PlaySound(selectedSound);
                    }
                }
            }

            for (int i = 0; i < disguises.Length; i++)
            {
                if (disguises[i].changeDisguise)
                    disguises[i].WearDisguise(disguiseID);

                if (disguises[i].changeColors11 || disguises[i].changeColors5)
                    disguises[i].ChangeColors(disguiseID);
            }
        }

        public void OnTouchEnded()
        {

        }

        public void OnTouchFixedUpdate()
        {

        }
    }
}
