/*
 * Moves background layers against camera motion to make parallax and, for looping layers, moves
 * far-off pieces across by a layer-wide span so the background keeps covering the player. Awake
 * picks a parent and caches the main camera. Start collects each layer's child pieces and derives
 * its scale and span. LateUpdate applies each frame's camera x change to the pieces and calls
 * RepositionLoopPieces after every two seconds of camera movement. previousCamPos and
 * lastPlayerXPosition carry state between frames, and PauseParallaxXTime stops motion for a set
 * time.
 */
using UnityEngine;

using DORVEVO.Manager;

namespace DORVEVO {
    public class BackgroundParallax : MonoBehaviour {
        // public keywords
        public ForceAndBackgrounds[] parallaxEffects;
        /// <summary>
        /// Lerp rate per second: each frame a piece moves smoothing * Time.deltaTime of the way to
        /// its target, so 1 with a 0.02 s frame covers 2% of that frame's offset.
        /// </summary>
        public float smoothing = 1f;

        /// <summary>
        /// One entry per layer, holding the negated effectForce, filled in Start in the same order
        /// as parallaxEffects.
        /// </summary>
        private float[] parallaxScales;
        private Transform cam;
        private Vector3 previousCamPos;

        // Inspector variables
        [SerializeField] private Transform parent;
        [SerializeField] bool useTeleporterAsParent = true;
        /// <summary>
        /// Pieces of layers flagged moveOnlyWhenPlayerIsNear that are farther than this from the
        /// player on x are left unmoved.
        /// </summary>
        [SerializeField] float playerMinDistanceToMove = 50f;

        [SerializeField] bool play = true;

        /// <summary>
        /// pausedTimeToWait, pausedForXTime and timer drive the timed pause that PauseParallaxXTime
        /// starts and LateUpdate counts down.
        /// </summary>
        private float pausedTimeToWait = 0f;
        private bool pausedForXTime = false;
        private float timer = 0f;
        /// <summary>
        /// Seconds of camera movement counted toward the next loop reposition.
        /// </summary>
        private float loopTimer = 0f;

        /// <summary>
        /// Pieces within this x distance of the player are never repositioned.
        /// </summary>
        private float distanceToReplace = 300f;
        /// <summary>
        /// Player x at the last reposition, compared with the current x to tell which way the
        /// player moved.
        /// </summary>
        private float lastPlayerXPosition;

        // LIFE-CYCLE
        void Awake() {
            // A TeleportPlayerAndCamera, when found, replaces the serialized parent; otherwise the
            // Inspector value is used.
            if (useTeleporterAsParent) {
                TeleportPlayerAndCamera tpac = FindObjectOfType<TeleportPlayerAndCamera>();
                if (tpac) {
                    parent = tpac.transform;

                }
            }
            transform.SetParent(parent);
            cam = Camera.main.transform;
        }

        void Start() {
            this.previousCamPos = cam.position;

            // asigning corresponding parallax scales
            parallaxScales = new float[parallaxEffects.Length];
            // A layer without a parallaxParent logs an error and keeps its serialized pieces and
            // margin.
            for (int i = 0; i < parallaxEffects.Length; i++) {
                parallaxScales[i] = parallaxEffects[i].effectForce * -1;
                if (parallaxEffects[i].parallaxParent == null) {
                    Debug.LogError ("no parallax parent assigned for: " + parallaxEffects[i].name);
                    continue;
                }
                // Non-looping layers are moved to the scene root; looping layers keep their
                // parent.
                if (!parallaxEffects[i].loop) {
                    parallaxEffects[i].parallaxParent.SetParent(null);
                }
                // The layer's direct children, in hierarchy order, become its pieces, and the
                // first and last of them set the span below.
                parallaxEffects[i].pieces = new Transform[parallaxEffects[i].parallaxParent.childCount];
                for (int j = 0; j < parallaxEffects[i].pieces.Length; j++) {
                    parallaxEffects[i].pieces[j] = parallaxEffects[i].parallaxParent.GetChild(j);
                }
                // asigning margins
                if (parallaxEffects[i].isSprite) {
                    // Sprite span is the absolute sum of the last piece's local x, its renderer
                    // width and the first piece's local x, e.g. pieces at 0, 20 and 40 with width
                    // 20 give |40 + 20 + 0| = 60; the last piece needs a SpriteRenderer.
                    var sprite = parallaxEffects[i].pieces[parallaxEffects[i].parallaxParent.childCount - 1];
                    parallaxEffects[i].xMargin = Mathf.Abs ((sprite.localPosition.x + sprite.GetComponent<SpriteRenderer> ().bounds.size.x + parallaxEffects[i].pieces[0].localPosition.x));
                } else {
                    // Non-sprite span adds the last piece's local x, the x distance between that
                    // piece's first and last children, 15 and the first piece's local x; the last
                    // piece must have children.
                    var lastChild = parallaxEffects[i].pieces[parallaxEffects[i].parallaxParent.childCount - 1];
                    parallaxEffects[i].xMargin = Mathf.Abs(lastChild.localPosition.x + Mathf.Abs(lastChild.GetChild (lastChild.childCount -1).transform.localPosition.x - lastChild.GetChild (0).transform.localPosition.x) + 15 + parallaxEffects[i].pieces[0].localPosition.x);
                }
            }

            lastPlayerXPosition = PlayerController.Transform.position.x;
        }

        // PUBLIC METHODS
        public void PlayParallax(bool play) {
            this.play = play;
        }

        /// <summary>
        /// LateUpdate resumes play once more than time seconds have passed.
        /// </summary>
        public void PauseParallaxXTime(float time) {
            PlayParallax(false);
            this.pausedTimeToWait = time;
            this.timer = 0f;
            this.pausedForXTime = true;
        }


        void LateUpdate() {
            
            // Counted even while stopped, so the pause can end.
            if (pausedForXTime) {
                this.timer += Time.deltaTime;
                if (this.timer > pausedTimeToWait) {
                    this.pausedForXTime = false;
                    this.timer = 0f;
                    this.PlayParallax(true);
                }
            }

            // for each layer
            if (play) {
                // On frames where the camera stays still nothing moves and the loop timer does not
                // advance.
                if (!previousCamPos.Equals (cam.position)) {
                for (int i = 0; i < parallaxEffects.Length; i++) {

			            // calculate the force/speed diference * scale
			            float forceDiferenceBetweenCams = (previousCamPos.x - cam.position.x) * parallaxScales[i];

			            // for their pieces
			            for (int j = 0; j < parallaxEffects[i].pieces.Length; j++) {
				            if (parallaxEffects[i].moveOnlyWhenPlayerIsNear) {
					            if (Mathf.Abs (PlayerController.Transform.position.x - parallaxEffects[i].pieces[j].position.x) > playerMinDistanceToMove) {
						            continue;
					            }
				            }

				            // calculate next x position
				            float backgroundTargetPosX = parallaxEffects[i].pieces[j].position.x + forceDiferenceBetweenCams;
				            Vector3 backgroundTargetPos = new Vector3 (backgroundTargetPosX, parallaxEffects[i].pieces[j].position.y, parallaxEffects[i].pieces[j].position.z);

				            // Example: camera from x 10 to 12 with effectForce 0.5 gives (10 − 12)
				            // × −0.5 = 1, so the target is one unit right. The lerp covers only
				            // part of that, and the remainder is not carried into later frames.
				            parallaxEffects[i].pieces[j].position = Vector3.Lerp (parallaxEffects[i].pieces[j].position, backgroundTargetPos, smoothing * Time.deltaTime);
			            }
		            }

		            // reposition loop
			            loopTimer += Time.deltaTime;
			            // Repositioning happens at most once per two seconds of moving frames.
			            if (loopTimer > 2f) {
				            RepositionLoopPieces();
				            loopTimer = 0f;
			            }
                }
            }
			
	        // Updated even while stopped, so camera motion during a pause is never applied on
	        // resume.
	        previousCamPos = cam.position;
        }

        public void RepositionLoopPieces() {
            float playerXPosition = PlayerController.Transform.position.x;
            for(int j = 0; j < parallaxEffects.Length; ++j) {
                if (!parallaxEffects[j].loop) { continue;  }
                for (int i = 0; i < parallaxEffects[j].pieces.Length; ++i) {

	                if (parallaxEffects[j].pieces[i] == null) { continue; }

	                Vector3 piecePosition = parallaxEffects[j].pieces[i].position;
                    // if player moved negative x
                    float xDistance = piecePosition.x - playerXPosition;
                    // Example: player moving right at x 500 with a piece at 100 gives xDistance
                    // −400, beyond 300, so the piece jumps right by xMargin, to 160 with a span of
                    // 60; pieces on the player's far side stay put.
                    if (Mathf.Abs(xDistance) > distanceToReplace) {
                        // Equal positions count as moving left, so only pieces right of the player
                        // can shift.
                        if (lastPlayerXPosition < playerXPosition) {
                            // at the right
                            if (xDistance < 0) {
                                piecePosition.x += parallaxEffects[j].xMargin;
                            }
                        } else {
                            // if player moved positive x
                            // at the left
                            if (xDistance > 0) {
                                piecePosition.x -= parallaxEffects[j].xMargin;
                            }

                        }
                    }

                    parallaxEffects[j].pieces[i].position = piecePosition;
                }
            }

            lastPlayerXPosition = PlayerController.Transform.position.x;
        }


        /// <summary>
        /// Per-layer settings. pieces and xMargin are overwritten in Start from the
        /// parallaxParent's children.
        /// </summary>
        [System.Serializable]
        public class ForceAndBackgrounds {
            public string name;
            public Transform parallaxParent;
            public float effectForce;
            public Transform[] pieces;
            public float xMargin;
            public bool moveOnlyWhenPlayerIsNear = false;
            public bool loop = true;
            public bool isSprite = true;
        }
    }
}
