/*
 * Scrolls a RawImage's texture by shifting its UV rectangle every frame at speed, keeping the UV
 * size read at start. The texture's wrap mode decides whether the image repeats as it moves.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CR {
    //--------------------------------------------------------------
    /// <summary>
    /// Move UI image
    /// </summary>   
    public class MoveUIImage : MonoBehaviour {
        #region Private variables
        private RawImage image;
        private Vector2 size;
        private Vector2 texOffset = Vector2.zero;
        #endregion

        #region Public variables
        public Vector2 speed = new Vector2(0.01f, 0.0f);
        #endregion

        #region Methods
        //------------------------------------------------------
        // Start()
        //------------------------------------------------------
        private void Start() {
            image = GetComponent<RawImage>();
            size = image.uvRect.size;
        }

        //------------------------------------------------------
        // Update()
        //------------------------------------------------------
        private void Update() {
            if (image != null) {
                // The offset grows by speed times frame time. With the default 0.01 on x, the
                // image moves one full texture width every 100 seconds.
                texOffset += new Vector2(Time.deltaTime * speed.x, Time.deltaTime * speed.y);
                image.uvRect = new Rect(texOffset, size);
            }
        }
        #endregion
    }
}
