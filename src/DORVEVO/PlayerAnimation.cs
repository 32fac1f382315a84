/*
 * Drives the player's Spine skeleton on two tracks and starts or stops the trail particles. Track
 * 0 carries the face and near animations; track 1 carries the helice on and off loops. Two flags
 * make transitions play only on a real change of state: m_isWalking for walk and idle, and
 * m_questionMarkActive for showing and hiding the near animation. On every scene load reported by
 * ScenesManager, and once in Start for the active scene, the component re-finds missing references
 * and returns both tracks to idle.
 */
using UnityEngine;

using Spine.Unity;

using ELLEDEX;

namespace DORVEVO {
    public class PlayerAnimation : MonoBehaviour
    {
        [Header("Spine")]
        public SkeletonAnimation spine;
        [Header("Wave")]
        public PlayerWave TopWave;
        [Header("Trail Particles")]
        public ParticleSystem particles;
        [HideInInspector]
        public Material particlesMatieral;
        [Header("Read Values")]
        [SerializeField]
        private bool m_spectatorMode = false;
        [SerializeField]
        private bool m_isWalking = false;
        [SerializeField][SpineAnimation]
        private string m_idleFace = "face_idle";
        [SerializeField][SpineAnimation]
        private string m_primaryAnimationNear = "spectate";
        [SerializeField][SpineAnimation]
        private string m_heliceOff = "helice_off";
        [SerializeField][SpineAnimation]
        private string m_heliceOn = "helice_on";
        [SerializeField][SpineAnimation]
        private string m_heliceOffToOn = "helice_offtoon";
        [SerializeField][SpineAnimation]
        private string m_heliceOnToOff = "helice_ontooff";
        private bool m_questionMarkActive = true;

        public bool InSpectatorMode
        {
            get { return m_spectatorMode; }
            set { m_spectatorMode = value; }
        }

        public bool InWalkingLoop {
            get {
                return m_isWalking;
            }
        }

        void Awake()
        {
            // With the default false, this starts the flag as true, so the first idle call during
            // scene setup gets past its guard and plays the off transition.
            m_isWalking = !m_isWalking;
        }

        void Start()
        {
            // Reading Renderer.material gives a per-renderer material instance, so changes through
            // particlesMatieral affect only this trail.
            ParticleSystemRenderer mat = (ParticleSystemRenderer)particles.GetComponent<Renderer>();
            particlesMatieral = mat.material;
            // Runs the scene setup for the already active scene; the subscription only catches
            // later loads.
            OnSceneLoaded(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            ScenesManager.OnSceneLoaded += OnSceneLoaded;
        }

        void OnDestroy()
        {
            // Unsubscribes so the static event no longer calls into a destroyed component.
            ScenesManager.OnSceneLoaded -= OnSceneLoaded;
        }

        private void OnSceneLoaded(string sceneName)
        {
            // Only scenes whose name contains "Map" set the flag true, which lets the hide call
            // below switch track 0 to the idle face. In other scenes the flag keeps its last
            // value.
            if (sceneName.Contains("Map")) {
                if (TopWave == null) {
                    TopWave = GameObject.FindObjectOfType<PlayerWave>();
                }
                m_questionMarkActive = true;
            }

			if (spine == null) {
				spine = GetComponent<SkeletonAnimation>();
			}
			if (spine == null) {
				spine = GetComponentInChildren<SkeletonAnimation>();
			}
			HideEnteredActiveAnimationZone(false);
			SetCarlIdleFaceAnimation();
            SetCarlIdleLoopAnimation();
        }

        public void ChangeParticlesTexture(Texture2D texture) {
        }

        public void ChangeSkin(string skinName) {
            if (spine) {
                this.spine.skeleton.SetSkin(skinName);
            }
        }

        public void SetCarlIdleFaceAnimation()
        {
            if (spine) {
                this.spine.AnimationState.SetAnimation(0, m_idleFace, true);
            }
        }

        /// <summary>
        /// Plays the named face once on track 0, then queues the idle face to loop as soon as that
        /// one-shot ends.
        /// </summary>
        public void PlayCarlFaceAnimation(string animationName)
		{
            if (spine) {
                this.spine.AnimationState.SetAnimation(0, animationName, false);
                this.spine.AnimationState.AddAnimation(0, m_idleFace, true, 0f);
            }
        }
		public void PlayCarlHappyFaceAnimation()
		{
			this.PlayCarlFaceAnimation("face_happy");
        }
		
        public void PlayCarlSadFaceAnimation()
        {
            this.PlayCarlFaceAnimation("face_sad");
        }
		
        public void PlayCarlWinkAnimation()
        {
            this.PlayCarlFaceAnimation("face_wink");
        }

        /// <summary>
        /// Does nothing while already walking. Clears track 1 with a very short empty mix, then
        /// plays the off-to-on transition and queues the looping on animation. Particles start only
        /// when a skeleton was found.
        /// </summary>
        public void SetCarlWalkLoopAnimation()
        {
            if (m_isWalking) {
                return;
            }
            m_isWalking = true;

            if (spine == null) {
                spine = GetComponentInChildren<SkeletonAnimation>();
            }
            if (spine != null && spine.AnimationState != null) {
                this.spine.AnimationState.SetEmptyAnimation(1, 0.01f);
                this.spine.AnimationState.SetAnimation(1, m_heliceOffToOn, false);
                this.spine.AnimationState.AddAnimation(1, m_heliceOn, true, 0);

                particles.Play();
            }
            else {
                Debug.LogError("Player Animation not found!");
            }
        }

        public void SetCarlIdleLoopAnimation()
        {
			// Particles stop even when already idle, so every call, including the one at scene
			// setup, leaves the trail off.
			particles.Stop();
			if (!m_isWalking) {
                return;
            }
            m_isWalking = false;

            if (spine == null) {
                spine = GetComponent<SkeletonAnimation>();
            }
            if (spine == null) {
                spine = GetComponentInChildren<SkeletonAnimation>();
            }
            if (spine != null && spine.AnimationState != null) {
                this.spine.AnimationState.SetEmptyAnimation(1, 0.01f);
                this.spine.AnimationState.SetAnimation(1, m_heliceOnToOff, false);
                this.spine.AnimationState.AddAnimation(1, m_heliceOff, true, 0);
            }
            else {
                Debug.LogError("Spine player animation is null");
            }
        }

        /// <summary>
        /// Switches track 0 to the looping near animation once; repeated calls while the flag is
        /// set do nothing.
        /// </summary>
        public void ShowEnteredActiveAnimationZone()
        {
			if (m_questionMarkActive) {
                return;
            }
			m_questionMarkActive = true;

			if (spine == null) {
				spine = GetComponent<SkeletonAnimation>();
			}
			if (spine != null && spine.AnimationState != null) {
				this.spine.AnimationState.SetAnimation(0, m_primaryAnimationNear, true);
			}
		}

        /// <summary>
        /// Returns track 0 to the looping idle face once after a show, overriding any face
        /// animation running on that track.
        /// </summary>
        public void HideEnteredActiveAnimationZone(bool animate = false)
        {
            if (!m_questionMarkActive) {
                return;
            }
            m_questionMarkActive = false;

            if (spine == null) {
                spine = GetComponent<SkeletonAnimation>();
            }
            if (spine != null && spine.AnimationState != null) {
                this.spine.AnimationState.SetAnimation(0, m_idleFace, true);
            }
        }
    }
}
