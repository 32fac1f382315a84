using UnityEngine;

namespace CR
{
    /// <summary>
    /// A vehicle signpost of the garage: the panel the child taps, its post, whether the vehicle is
    /// unlocked and the vehicle Carl turns into when it is chosen.
    /// </summary>
    [System.Serializable]
    public class PanelSelector
    {
        public GameObject panel;
        public Transform post;
        public Collider2D col;
        public bool gameModeAvailable;
        public int carID;
        public BeepScale animator;
        public GameObject carAssigned;
        public Transform carStartPos;
        /// <summary>
        /// Shown while the vehicle is locked.
        /// </summary>
        public GameObject lockedSign;

        [HideInInspector]
        public Vector3 startLocalPosition;

        /// <summary>
        /// Records where the panel stands (the panels come back there) and shows it locked or pulsing.
        /// </summary>
        public void Init(bool available)
        {
            startLocalPosition = panel.transform.localPosition;

            if (lockedSign != null)
                lockedSign.SetActive(!available);

            if (animator != null)
            {
                animator.CancelTween();
                if (available)
                    animator.Tween();
            }
        }
    }
}
