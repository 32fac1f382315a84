using UnityEngine;

namespace CR
{
    /// <summary>
    /// copies main camera size
    /// used for the blue background of the main menu
    /// </summary>
    public class CopyMainCameraSize : MonoBehaviour
    {
        private Camera cam;
        private float startCamSize;
        private Transform child;
        private Vector3 startChildSize;
        void Start()
        {
            cam = GetComponent<Camera>();
            startCamSize = cam.orthographicSize;

            // GetChild(0) throws if there is no child, so this object needs at least one child.
            child = transform.GetChild(0);

            if (child != null)
                startChildSize = child.localScale;
        }

        void Update()
        {
            cam.orthographicSize = Camera.main.orthographicSize;

            //child size also changes according to new size
            if (child != null)
            {
                // Scales the child with the zoom; for example start size 10 and main size 15 give
                // a child 1.5 times its start scale.
                float ratio = cam.orthographicSize / startCamSize;
                transform.GetChild(0).localScale = startChildSize * ratio;
            }
        }
    }
}
