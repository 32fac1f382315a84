/*
 * Drives a Spine skeleton in a map through an idle loop, a tap-triggered secondary animation and a
 * cinematic primary animation that also moves the player, the camera and the music volume. Start
 * plays the idle loop and hooks OnAnimationStarted and OnAnimationEnded to the skeleton's
 * animation state. Those handlers set the time scale, sounds and the doing flags by matching the
 * started entry's name against the configured names and the currentAnimation phase. OnUpdate runs
 * through the player-distance listener interface and does three jobs: the 1.7 second countdown to
 * the primary animation, bone tracking while it plays, and the distance-based reset of the
 * secondary animation. InitData builds the editor helper children and triggers, and a static flag
 * and static events announce primary animations to other code.
 */
using MM.Constants;
using System;
using UnityEngine;
using UnityEngine.Events;
using DORVEVO.Manager;
using Polyglot;
using DG.Tweening;
using Spine.Unity;
using Spine;

namespace DORVEVO
{
	/// <summary>
	/// ExecuteInEditMode makes Awake, Start and OnDestroy run in the editor outside play mode too,
	/// so the helper children and gizmo sprites built by InitData stay in place while editing.
	/// </summary>
	[ExecuteInEditMode]
	public class SpineAnimationBase : MonoBehaviour, IUpdateDependsOnPlayerDistance {
		/// <summary>
		/// The phase is stored in currentAnimation; the Spine start and end handlers treat an entry
		/// as the primary or secondary animation only when this phase matches, so the same name
		/// played in another phase is not handled as that animation.
		/// </summary>
		public enum AnimationType
		{
			Idle,
			Primary,
			Secondary
		}

		/// <summary>
		/// Members are turned into strings with ToString and played on the player's Spine skeleton,
		/// so each name must match an animation there exactly, underscores included.
		/// </summary>
		public enum CarlAnimation
		{
			face_happy,
			face_happy2,
			face_idle,
			face_idle_sleep,
			face_idle_whistles,
			face_sad,
			face_speed,
			face_surprise,
			face_wink,
			spectate,
			spectator_surprised
		}

		public SkeletonAnimation skeletonAnimation;

		public string animationId;
		public string mapId;

		public float idleTimeScale = 1;

		/// <summary>
		/// SpineAnimation with dataField lists animation names read from the skeleton assigned to
		/// the skeletonAnimation field.
		/// </summary>
		[SpineAnimation(dataField: "skeletonAnimation")]
		public string idleLoopAnimation;

		/// <summary>
		/// Queued after the primary animation, and after the secondary one when no primary is used;
		/// when its start is seen and it differs from idleLoopAnimation, secondIdleSound plays.
		/// </summary>
		[SpineAnimation(dataField: "skeletonAnimation")]
		public string idleLoopEndedAnimation;

		[SpineSkin]
		public string skinName = "default";

		/// <summary>
		/// Set by InitData; with this false, the passive launch, tap handling and distance reset
		/// all do nothing.
		/// </summary>
		public bool usePasiveAnimation;

		[SpineAnimation(dataField: "skeletonAnimation")]
		public string pasiveAnimationName;

		/// <summary>
		/// Time scales are applied by OnAnimationStarted when the matching entry actually starts,
		/// not when a launch method is called.
		/// </summary>
		public float pasiveTimeScale = 1;

		public float activeTimeScale = 1;

		public bool useActiveAnimation;

		[SpineAnimation(dataField: "skeletonAnimation")]
		public string activeAnimationName;

		/// <summary>
		/// Builds always destroy the gizmo sprites in Start; in the editor they are destroyed only
		/// when this is false.
		/// </summary>
		public bool carlShadowInPlayMode = true;

		public CarlAnimation carlFaceAnimation = CarlAnimation.face_idle_whistles;
		public bool carlFaceAnimationLoop = true;
		public float carlAnimationDelay = 0.0f;
		/// <summary>
		/// Point the player is walked to before a primary animation; Start copies the player's z
		/// onto it so only x and y differ.
		/// </summary>
		public Transform carlPosition;
		public Transform carlLookAtPosition;
		/// <summary>
		/// When true, carlLookAtPosition follows the bone named by carlLookAtSlot on every update
		/// while the primary animation plays.
		/// </summary>
		public bool lookAtSlot;

		[SpineBone]
		public string carlLookAtSlot;

		public Transform cameraPosition;
		public bool useCustomCameraSize;
		public float cameraSize = 15.0f;
		/// <summary>
		/// Used instead of cameraSize when MainCamera reports usingSmallRatio; with the defaults
		/// the size goes to 20 rather than 15, over cameraSizeTime seconds.
		/// </summary>
		public float cameraSizeSmallRatio = 20.0f;
		public float cameraSizeTime = 2.0f;
		public bool useSecondTriggerToExit = true;
		public bool activeAnimationLaunched;

		/// <summary>
		/// Scaled to zero in Start and when the primary animation ends, and to one when it is
		/// started, so these objects show only during primary playback.
		/// </summary>
		public Transform[] setScaleTransformsActiveAnimation;

		public Anim_Star_Rotate_Trigger starAnimation;
		/// <summary>
		/// Shared by all instances: set by whichever primary animation launches, and cleared when
		/// one ends or when any instance is destroyed.
		/// </summary>
		private static bool m_inPrimaryAnimation;

		/// <summary>
		/// True until a primary animation has launched here; nothing in this class sets
		/// activeAnimationLaunched back to false.
		/// </summary>
		public bool Reseted => !activeAnimationLaunched;

		private bool doingPasiveAnimation;
		private bool doingActiveAnimation;

		/// <summary>
		/// Not serialized, so after a reload it is null and InitData gets the existing
		/// "player_info" child again by name.
		/// </summary>
		private GameObject playerInfo;
		public GameObject activeTrigger;
		public GameObject activeExitTrigger;
		public GameObject pasiveTrigger;
		public AnimationType currentAnimation;

		public bool instantiateObject;
		public bool instantiateObjectIsPoolable;
		public float delayInstantiateObject;
		public GameObject prefabToInstantiate;
		public string prefabInstanceCode;
		public Vector3 objectToInstantiateLocalPos;
		public Vector3 objectToInstantiateEulerAngles;
		public bool objectToInstantiateTweenAlpha;
		public bool objectToInstantiateMoveUp;
		public float objectInstantiatedReleaseAfterTime = 1.0f;
		public Color objectToInstantiateColor = Color.white;
		public string actionSound;
		public string firstIdleSound;
		public string secondIdleSound;
		public float actionSoundPitch = 1.0f;
		/// <summary>
		/// Recomputed in Start, so any inspector value is replaced at runtime.
		/// </summary>
		public bool needsReset = true;
		public bool secondaryNeedsDistanceReset;
		/// <summary>
		/// Distance in x and y between the player and the passive trigger beyond which a played
		/// secondary animation is reset.
		/// </summary>
		private float secondaryResetDistance = 60.0f;
		public bool secondaryAnimationBlocked;
		/// <summary>
		/// False from a secondary launch until the reset runs, so each launch is reset at most
		/// once.
		/// </summary>
		[SerializeField] private bool m_reseted = true;
		/// <summary>
		/// Captured in Awake; ResetSecondaryAnimation moves the object back here.
		/// </summary>
		private Vector3 m_startPos;
		/// <summary>
		/// Read once in Start; the primary end fades the music back to this value after the launch
		/// faded it to 0.25.
		/// </summary>
		private float m_startMusicVolume;
		private float m_timerToPlayPrimaryAnimation;
		private bool m_counting;
		/// <summary>
		/// Seconds of counting in OnUpdate before the primary animation launches by itself.
		/// </summary>
		private const float kTimeToWaitToPlayAnimation = 1.7f;
		private bool m_updating = true;
		/// <summary>
		/// Static, so subscribers hear the primary start and end of every instance; the
		/// per-instance events below also carry a position.
		/// </summary>
		public static UnityAction OnPrimaryAnimationStarted;
		public static UnityAction OnPrimaryAnimationFinished;
		public UnityAction<Vector3> onThisPrimaryAnimationFinished;
		public UnityAction<Vector3> onThisPrimaryAnimationStarted;
		public UnityAction<Vector3> onThisSecondaryAnimationStarted;
		public UnityAction<Vector3> onThisSecondaryAnimationFinished;

		private float m_currentDistanceFromPlayer;
		public static bool InPrimaryAnimation => m_inPrimaryAnimation;

		private void Awake () {
			m_startPos = transform.position;
			m_reseted = true;
		}

		private void Start () {
			// This class has no Update of its own, so OnUpdate, and with it the countdown and the
			// distance reset, only run through this listener registration.
			UpdateOnPlayerDistanceManager.AddListener(this);

			if (carlPosition) {
				carlPosition.position = new Vector3(carlPosition.position.x, carlPosition.position.y, PlayerController.Transform.position.z);
			}

			// Hidden from the start so they appear only once the primary Spine animation is
			// started.
			if (setScaleTransformsActiveAnimation != null) {
				for (int i = 0; i < setScaleTransformsActiveAnimation.Length; i++) {
					setScaleTransformsActiveAnimation[i].localScale = Vectors.Zero;
				}
			}

			if (skeletonAnimation == null) {
				skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
			}

			// Without a skeleton Start stops here: the handlers stay unhooked and the star, music
			// volume and gizmo clean-up are skipped.
			if (skeletonAnimation == null) {
				Debug.LogError ("no skeleton animation found, returning", gameObject);
				return;
			}
				
			// Every animation in this class plays on track 0, so each SetAnimation replaces
			// whatever is playing there.
			skeletonAnimation.AnimationState.SetAnimation (0, idleLoopAnimation, true);
			skeletonAnimation.timeScale = idleTimeScale;
			// The doing flags are only set inside these handlers, so the launch guards depend on
			// this subscription.
			skeletonAnimation.AnimationState.Start += OnAnimationStarted;
			skeletonAnimation.AnimationState.End += OnAnimationEnded;
			// A reset is only needed when a passive animation exists and either taps wait for a
			// distance reset or the loop it falls back to differs from the first idle loop.
			needsReset = usePasiveAnimation && (secondaryNeedsDistanceReset || !idleLoopAnimation.Equals (idleLoopEndedAnimation));

			if (starAnimation == null) {
				starAnimation = GetComponentInChildren<Anim_Star_Rotate_Trigger>();
			}

			m_startMusicVolume = ELLEDEX.SoundManager.GetMusicVolume();
			m_timerToPlayPrimaryAnimation = 0.0f;
			m_counting = false;

			// Application.isEditor is true both in edit mode and in play mode inside the editor.
			// Under carlPosition the whole child holding the sprite is destroyed, while on
			// carlLookAtPosition only the component is removed.
			if (!Application.isEditor || !carlShadowInPlayMode) {
				if (carlPosition && carlPosition.GetComponentInChildren<SpriteRenderer>() != null) {
					Destroy(carlPosition.GetComponentInChildren<SpriteRenderer>().gameObject);
				}
				if (carlLookAtPosition && carlLookAtPosition.GetComponent<SpriteRenderer>() != null) {
					Destroy(carlLookAtPosition.GetComponent<SpriteRenderer>());
				}
			}
		}

		private void OnDestroy () {
			UpdateOnPlayerDistanceManager.RemoveListener(this);
			// Clears the shared flag no matter which instance set it.
			m_inPrimaryAnimation = false;
		}

		public void OnStartUpdating () {
			// Re-enables the skeleton object that OnEndedUpdating disabled.
			if (skeletonAnimation) {
				skeletonAnimation.gameObject.SetActive(true);
			}
		}

		public void OnUpdate () {
			// Primary playback takes precedence: while it runs, the countdown does not advance.
			if (doingActiveAnimation) {
				if (lookAtSlot) {
					// The bone is found by name, and UpdateWorldTransform refreshes its world
					// values before they are read.
					var boneToTrack = skeletonAnimation.Skeleton.FindBone(carlLookAtSlot);
					boneToTrack.UpdateWorldTransform();
					Vector3 worldPosition = boneToTrack.GetWorldPosition(skeletonAnimation.transform);
					carlLookAtPosition.transform.position = worldPosition;
					PlayerController.Movement.LookAtTarget(carlLookAtPosition, null);
				}
			}
			else if (m_counting) {
				// At 60 frames per second about 102 frames reach 1.7 seconds;
				// LaunchActiveAnimation stops the counting, so one
				// StartCountingForPrimaryAnimation leads to at most one launch.
				m_timerToPlayPrimaryAnimation += Time.deltaTime;

				if (m_timerToPlayPrimaryAnimation >= kTimeToWaitToPlayAnimation) {
					LaunchActiveAnimation();
				}
			}

			if (usePasiveAnimation && needsReset) {
				// The Vector2 casts ignore z. For example, a player 70 units from the trigger at
				// the same y is past 60 and resets; at 50 nothing happens.
				if (!m_reseted && Vector2.Distance((Vector2) PlayerController.Transform.position, pasiveTrigger.transform.position) > secondaryResetDistance) {
					ResetSecondaryAnimation();
					m_reseted = true;
				}
			}
		}

		public void OnEndedUpdating () {
			// Leaving the update range applies a pending reset at once, because OnUpdate's
			// distance check stops running.
			if (!m_reseted && usePasiveAnimation && needsReset) {
				ResetSecondaryAnimation();
				m_reseted = true;
			}
			if (skeletonAnimation) {
				skeletonAnimation.gameObject.SetActive(false);
			}
		}

		public Transform Transform() => transform;

		public bool IsUpdating() => m_updating;

		public void SetUpdating(bool update) {
			// Without a manager instance the flag is forced on, so the object never stays marked
			// as not updating.
			if (UpdateOnPlayerDistanceManager.Instance == null) {
				m_updating = true;
			} else {
				m_updating = update;
			}
		}

		public float CurrentDistanceFromPlayer() => m_currentDistanceFromPlayer;

		public void SetCurrentDistance(float distance) {
			m_currentDistanceFromPlayer = distance;
		}

		/// <summary>
		/// Builds or re-enables the helper children for the chosen modes and disables those of an
		/// unused mode. Every lookup goes through CreateOrGetGOAndPlaceAsChild, so calling this
		/// again reuses children with the same names instead of duplicating them.
		/// </summary>
		public void InitData(bool isActive, bool isPasive) {
			useActiveAnimation = isActive;
			usePasiveAnimation = isPasive;

			SkeletonAnimation skeleton = GetComponentInChildren<SkeletonAnimation>();

			// With no SkeletonAnimation below this object, a "skeleton_animation" child is made
			// and given a new one.
			GameObject animationContainer = (skeleton != null) ? skeleton.gameObject : CreateOrGetGOAndPlaceAsChild ("skeleton_animation");
			if (!skeleton)
			{
				skeleton = animationContainer.AddComponent<SkeletonAnimation>();
			}

			if (isActive) {
				SpriteRenderer sprite = null;
				if (playerInfo) {
					playerInfo.SetActive(true);
				} else {
					// animationContainer is reused as a scratch reference: it holds player_info
					// here, the gizmo child below, and the triggers child after this branch.
					animationContainer = CreateOrGetGOAndPlaceAsChild ("player_info");
					playerInfo = animationContainer;
					carlLookAtPosition = CreateOrGetGOAndPlaceAsChild ("player_look_at", playerInfo.transform).transform;
					sprite = carlLookAtPosition.gameObject.GetComponent<SpriteRenderer>();
					if (sprite == null) {
						sprite = carlLookAtPosition.gameObject.AddComponent<SpriteRenderer>();
					}
					sprite.sprite = Resources.Load<Sprite>("Textures/EditorGUI/carl_look_at");
					// Editor icons are tinted black at alpha 200 out of 255.
					sprite.color = new Color32((byte) 0, (byte) 0, (byte) 0, (byte) 200);
					sprite = null;
					carlPosition = CreateOrGetGOAndPlaceAsChild ("player_position", animationContainer.transform).transform;
					// Placed 5 units left of and 3 units above player_info in local space, with z
					// kept.
					carlPosition.localPosition = new Vector3(-5, 3, carlPosition.localPosition.z);
					carlPosition.transform.rotation = Quaternion.identity;
					animationContainer = CreateOrGetGOAndPlaceAsChild ("player_position_gizmo", carlPosition);
					animationContainer.transform.localEulerAngles = new Vector3(0.0f, -90.0f, 0.0f);
					sprite = animationContainer.gameObject.GetComponent<SpriteRenderer>();
					if (sprite == null) {
						sprite = animationContainer.gameObject.AddComponent<SpriteRenderer>();
					}
					sprite.sprite = Resources.Load<Sprite>("Textures/EditorGUI/carl_submarine");
					sprite.color = new Color32((byte) 0, (byte) 0, (byte) 0, (byte) 200);
					sprite = null;
				}

				if (cameraPosition) {
					cameraPosition.gameObject.SetActive(true);
				} else {
					cameraPosition = CreateOrGetGOAndPlaceAsChild ("cam_position", transform).transform;
					cameraPosition.localPosition = new Vector3(-3, 1.5f, cameraPosition.localPosition.z);
					sprite = cameraPosition.gameObject.GetComponent<SpriteRenderer>();
					if (sprite == null) {
						sprite = cameraPosition.gameObject.AddComponent<SpriteRenderer>();
					}
					sprite.sprite = Resources.Load<Sprite>("Textures/EditorGUI/camera_icon");
					sprite.color = new Color32((byte) 0, (byte) 0, (byte) 0, (byte) 200);
					sprite = null;
				}
			} else {
				if (playerInfo) {
					playerInfo.gameObject.SetActive(false);
				}
				if (cameraPosition) {
					cameraPosition.gameObject.SetActive(false);
				}
			}

			// Triggers are parented under the local skeleton, since the field is only set at the end.
			animationContainer = CreateOrGetGOAndPlaceAsChild ("triggers", skeleton.transform);

			CircleCollider2D col = null;
			if (isActive) {
				if (activeTrigger) {
					activeTrigger.SetActive(true);
				} else {
					// When adding, the child is looked up a second time; that call returns the
					// object the first call created.
					col = CreateOrGetGOAndPlaceAsChild ("active_animation_trigger", animationContainer.transform).GetComponent<CircleCollider2D>();
					if (col == null) {
						col = CreateOrGetGOAndPlaceAsChild ("active_animation_trigger", animationContainer.transform).AddComponent<CircleCollider2D>();
					}
					activeTrigger = col.gameObject;
					// Layers are set by number (10 here, 12 and 9 below), which decides which
					// colliders these triggers interact with under the project's layer settings.
					col.gameObject.layer = 10;
					
					col.radius = 12;
					col.isTrigger = true;
					col = null;
				}

				if (activeExitTrigger) {
					activeExitTrigger.SetActive(true);
				} else {
					BoxCollider2D box = CreateOrGetGOAndPlaceAsChild ("active_animation_reset_trigger", animationContainer.transform).GetComponent<BoxCollider2D>();
					if (box == null) {
						box = CreateOrGetGOAndPlaceAsChild ("active_animation_reset_trigger", animationContainer.transform).AddComponent<BoxCollider2D>();
					}
					activeExitTrigger = box.gameObject;
					box.gameObject.layer = 12;
					// The exit box is 90 by 45, far larger than the radius 12 entry circle.
					box.size = new Vector2(90, 45);
					box.isTrigger = true;
					box = null;
				}

			} else {
				if (activeTrigger) {
					activeTrigger.SetActive(false);
				}
				if (activeExitTrigger) {
					activeExitTrigger.SetActive(false);
				}
			}

			if (isPasive) {
				if (pasiveTrigger) {
					pasiveTrigger.SetActive(true);
				} else {
					col = CreateOrGetGOAndPlaceAsChild ("pasive_animation_trigger", animationContainer.transform).GetComponent<CircleCollider2D>();
					if (col == null) {
						col = CreateOrGetGOAndPlaceAsChild ("pasive_animation_trigger", animationContainer.transform).AddComponent<CircleCollider2D>();
					}
					pasiveTrigger = col.gameObject;
					col.isTrigger = true;
					// Radius 2 keeps the tap area close to the object.
					col.radius = 2;
					col.gameObject.layer = 9;

					LaunchSecondaryAnimationOnTap tap = col.gameObject.GetComponent<LaunchSecondaryAnimationOnTap>();

					if (!tap) {
						tap = col.gameObject.AddComponent<LaunchSecondaryAnimationOnTap>();
					}

					// Gives the tap component this instance as its animator.
					tap.animator = this;

					col = null;
				}
			} else {
				if (pasiveTrigger) {
					pasiveTrigger.SetActive(false);
				}
			}


			// Assigned last, so until here skeletonAnimation can still be null or point at an
			// earlier skeleton.
			skeletonAnimation = skeleton;
		}



		/// <summary>
		/// Sets the phase back to Idle, restarts the first idle loop over track 0 and shows the
		/// star again.
		/// </summary>
		public void ResetAnimationToFirstLoopIdle () {
			currentAnimation = AnimationType.Idle;
			skeletonAnimation.AnimationState.SetAnimation (0, idleLoopAnimation, true);
			if (starAnimation) {
				starAnimation.ShowStar();
			}
		}

		/// <summary>
		/// The trigger and position are restored only for passive objects, but the block and doing
		/// flags are cleared in every case.
		/// </summary>
		public void ResetSecondaryAnimation () {
			if (usePasiveAnimation) {
				pasiveTrigger.SetActive(true);
			
				transform.position = m_startPos;					
				
				ResetAnimationToFirstLoopIdle ();
			}

			secondaryAnimationBlocked = false;
			doingPasiveAnimation = false;
		}

		/// <summary>
		/// The timer restarts at zero, so stopping and starting again waits the full 1.7 seconds.
		/// </summary>
		public void StartCountingForPrimaryAnimation () {
			m_timerToPlayPrimaryAnimation = 0.0f;
			m_counting = true;
		}

		public void StopCountingForPrimaryAnimation () {
			m_counting = false;
		}

		public void LaunchCustomActiveAnimation (string animationName) {
			// doingActiveAnimation is set only by OnAnimationStarted, so this guard blocks a
			// relaunch only once the Spine entry has started.
			if (!useActiveAnimation || doingActiveAnimation || String.IsNullOrEmpty (animationName)) {
				return;
			}

			currentAnimation = AnimationType.Primary;
			// Set before the player is moved, so other code sees the primary state during
			// placement as well.
			m_inPrimaryAnimation = true;
			activeAnimationLaunched = true;

			if (starAnimation == null) {
				starAnimation = GetComponentInChildren<Anim_Star_Rotate_Trigger>();
			}
			if (starAnimation != null) {
				starAnimation.HideStar();
			}
			
			if (PlayerController.Animation != null) {
				PlayerController.Animation.HideEnteredActiveAnimationZone (true);
			}

			// With both points set, touch movement is locked, the player walks to carlPosition,
			// then turns to carlLookAtPosition, and only then does the Spine animation start;
			// otherwise it starts at once.
			if (carlPosition && carlLookAtPosition) {
			
				PlayerController.Movement.AllowTouchMovement = false;

				UnityAction launchAnimation = new UnityAction(() => {
					LaunchActiveAnimationAfterPlacement(animationName);
				});

				PlayerController.Movement.GoToPosition(carlPosition.position, () => {
					PlayerController.Movement.LookAtTarget(carlLookAtPosition, launchAnimation);
				}, false);
			} else {
				LaunchActiveAnimationAfterPlacement(animationName);
			}

			if (MainCamera.Instance) {
				if (MainCamera.Instance.WidescreenEffect) {
					MainCamera.Instance.WidescreenEffect.ShowCinematicBars();
				}
				if (cameraPosition) {
					MainCamera.Instance.GoToPosition(cameraPosition, null);
				}

				float cameraSizeToUse = MainCamera.Instance.usingSmallRatio ? cameraSizeSmallRatio : cameraSize;

				MainCamera.Instance.SetOrtographicSize(useCustomCameraSize, cameraSizeToUse, cameraSizeTime, null);
			}

			if (OnPrimaryAnimationStarted != null) {
				OnPrimaryAnimationStarted();
			}

			// Fades the music from its current volume to 0.25 over one second with sine easing;
			// OnAnimationEnded fades it back.
			ELLEDEX.Tween.LaunchValue (ELLEDEX.SoundManager.Instance.gameObject, ELLEDEX.SoundManager.GetMusicVolume(), 0.25f, 1.0f, null).setEaseInOutSine().setOnUpdate(ELLEDEX.SoundManager.SetMusicVolume);
		}

		public void LaunchActiveAnimation () {
			StopCountingForPrimaryAnimation ();

			// The analytics call is made only when animationId is set.
			if (!string.IsNullOrEmpty(animationId))
			{
				GAManagerUnderwater.LogPrimaryAnimation(mapId, animationId);
			}

			LaunchCustomActiveAnimation (activeAnimationName);
			if (onThisPrimaryAnimationStarted != null) {
				onThisPrimaryAnimationStarted (transform.position);
			}
		}

		public void LaunchCustomPasiveAnimation (string animationName) {
			// With secondaryNeedsDistanceReset, a launch sets secondaryAnimationBlocked, so later
			// taps do nothing until the distance reset clears it.
			if (!usePasiveAnimation || doingPasiveAnimation || String.IsNullOrEmpty (animationName) || secondaryAnimationBlocked) {
				return;
			}

			currentAnimation = AnimationType.Secondary;

			m_reseted = false;
			if (secondaryNeedsDistanceReset) {
				secondaryAnimationBlocked = true;
			}

			if (onThisSecondaryAnimationStarted != null) {
				onThisSecondaryAnimationStarted (transform.position);
			}

			if (instantiateObject) {
				if (delayInstantiateObject <= 0.0f) {
					InstantiatePasiveAnimationExtraGameObject ();
				} else {
					// Invoke finds the method by its name string, so renaming the method breaks
					// the delayed call; for example, a delay of 0.5 spawns the object half a
					// second after the tap.
					Invoke ("InstantiatePasiveAnimationExtraGameObject", delayInstantiateObject);
				}
			}

			skeletonAnimation.AnimationState.SetAnimation (0, animationName, false);
			// The animation plays once, then a loop is queued with no delay: the first idle loop
			// when a primary animation exists, otherwise the ended loop.
			skeletonAnimation.AnimationState.AddAnimation (0, (useActiveAnimation) ? idleLoopAnimation : idleLoopEndedAnimation, true, 0);
		}

		public void LaunchPasiveAnimation () {
			LaunchCustomPasiveAnimation (pasiveAnimationName);
		}

		public void OnTapOnObject (Vector3 worldPos) {
			if (usePasiveAnimation) {
				Debug.Log ("tapped secondary animation: " + gameObject.name, gameObject);
				LaunchPasiveAnimation ();
			}
		}

		/// <summary>
		/// Transform.Find checks direct children by name, so an existing child is returned
		/// unchanged; a new child is placed at local origin under parent, which defaults to this
		/// object.
		/// </summary>
		public GameObject CreateOrGetGOAndPlaceAsChild (string name, Transform parent = null) {
			if (parent == null)
			{
				parent = transform;
			}

			if (parent.Find(name))
			{
				return parent.Find(name).gameObject;
			}
			else
			{
				GameObject child = new GameObject(name);
				child.transform.SetParent(parent);
				child.transform.localPosition = Vector3.zero;
				return child;
			}
		}


		private void OnAnimationStarted (TrackEntry entry) {
			// Both the name and the phase must match; an idle name falls through to the last
			// branch.
			if (entry.Animation.name.Equals (pasiveAnimationName) && currentAnimation.Equals(AnimationType.Secondary)) {
				ConsoleProDebug.LogToFilter (gameObject.name + ": started secondary animation", "Spine");
				SMSound snd = ELLEDEX.SoundManager.PlaySound (actionSound, false);
				
				if (snd != null) {	
					snd.SetPitch (actionSoundPitch);
				}
				skeletonAnimation.timeScale = pasiveTimeScale;
				// Until this runs, a second passive launch is not yet blocked by the doing flag.
				doingPasiveAnimation = true;

			}
			else if (entry.Animation.name.Equals (activeAnimationName) && currentAnimation.Equals(AnimationType.Primary)) {
				SMSound snd = ELLEDEX.SoundManager.PlaySound (actionSound, false);
				
				if (snd != null) {	
					snd.SetPitch (actionSoundPitch);
				}

				ConsoleProDebug.LogToFilter (gameObject.name + ": started primary animation", "Spine");
				skeletonAnimation.timeScale = activeTimeScale;
				doingActiveAnimation = true;
				// The player's spectator mode is switched on at the actual start and off again in
				// OnAnimationEnded.
				PlayerController.Animation.InSpectatorMode = true;
			}
			else if (entry.Animation.name.Equals (idleLoopAnimation) || entry.Animation.name.Equals (idleLoopEndedAnimation)){
				ConsoleProDebug.LogToFilter (gameObject.name + ": started idle animation", "Spine");

				// The second idle sound plays only when the two loops differ and the ended loop is
				// the one starting.
				if (!idleLoopAnimation.Equals (idleLoopEndedAnimation) && entry.Animation.name.Equals (idleLoopEndedAnimation)) {
					ELLEDEX.SoundManager.PlaySound (secondIdleSound, false);
				}

				skeletonAnimation.timeScale = idleTimeScale;
			}
		}

		private void OnAnimationEnded (TrackEntry entry) {
			if (entry.Animation.name.Equals (pasiveAnimationName) && currentAnimation.Equals(AnimationType.Secondary)) {
				// The phase returns to Idle only when the component's loop flag is off; the doing
				// flag is cleared either way, so another tap can start the animation.
				if (!skeletonAnimation.loop) {
					ConsoleProDebug.LogToFilter (gameObject.name + ": ended secondary animation", "Spine");
					currentAnimation = AnimationType.Idle;
				}
				doingPasiveAnimation = false;

				if (onThisSecondaryAnimationFinished != null) {
					onThisSecondaryAnimationFinished (carlPosition ? carlPosition.position : transform.position);
				}
			}
			else if (entry.Animation.name.Equals (activeAnimationName) && currentAnimation.Equals(AnimationType.Primary)) {
				m_inPrimaryAnimation = false;
				for (int i = 0; i < setScaleTransformsActiveAnimation.Length; i++) {
					setScaleTransformsActiveAnimation[i].localScale = Vectors.Zero;
				}

				// Fades the music back to the volume read in Start over one second.
				ELLEDEX.Tween.LaunchValue (ELLEDEX.SoundManager.Instance.gameObject, ELLEDEX.SoundManager.GetMusicVolume(), m_startMusicVolume, 1.0f, null).setEaseInOutSine().setOnUpdate(ELLEDEX.SoundManager.SetMusicVolume);
				ConsoleProDebug.LogToFilter (gameObject.name + ": ended primary animation", "Spine");
				MainCamera.Instance.SetToStartingOrtographicSize();
				MainCamera.Instance.FollowPlayer();
				doingActiveAnimation = false;

				// The placement lock is undone here only if touch movement is still off at this
				// point.
				if (!PlayerController.Movement.AllowTouchMovement) {
					PlayerController.Movement.AllowTouchMovement = true;
					PlayerController.Movement.SetNotInPosition();
					MainCamera.Instance.SetNotInPosition();
					PlayerController.Movement.ResetDeltaSpeed();
				}

				PlayerController.Movement.AllowDragMode = true;

				PlayerController.Animation.SetCarlIdleFaceAnimation();
				currentAnimation = AnimationType.Idle;
				MainCamera.Instance.WidescreenEffect.HideCinematicBars(true);
				PlayerController.Animation.InSpectatorMode = false;

				if (OnPrimaryAnimationFinished != null) {
					OnPrimaryAnimationFinished();
				}

				if (onThisPrimaryAnimationFinished != null) {
					onThisPrimaryAnimationFinished(carlPosition ? carlPosition.position : transform.position);
				}
			}
		}

		/// <summary>
		/// Runs directly or as the look-at callback. It plays the primary animation once and then
		/// loops idleLoopEndedAnimation.
		/// </summary>
		private void LaunchActiveAnimationAfterPlacement (string animationName) {
			if (doingActiveAnimation || String.IsNullOrEmpty (animationName)) {
				return;
			} else {

				skeletonAnimation.AnimationState.SetAnimation (0, animationName, false);
				skeletonAnimation.AnimationState.AddAnimation (0, idleLoopEndedAnimation, true, 0);

				for (int i = 0; i < setScaleTransformsActiveAnimation.Length; i++) {
					setScaleTransformsActiveAnimation[i].localScale = Vectors.One;
				}

				if (PlayerController.Animation.spine) {
					// The face animation is queued on the player's track 0 after
					// carlAnimationDelay seconds; a non-looping face is followed by face_idle,
					// queued with the delay plus 0.2 seconds.
					PlayerController.Animation.spine.AnimationState.AddAnimation (0, carlFaceAnimation.ToString(), carlFaceAnimationLoop, carlAnimationDelay);
					if (!carlFaceAnimationLoop) {
						PlayerController.Animation.spine.AnimationState.AddAnimation (0, CarlAnimation.face_idle.ToString(), true, carlAnimationDelay + 0.2f);
					}
				}
			}

			// Reached only when the animation was started, because the guard returns before this
			// line.
			PlayerController.Movement.AllowTouchMovement = true;
		}

		private void InstantiatePasiveAnimationExtraGameObject () {
			// The pool is used when the object is poolable and the pool exists; otherwise
			// prefabToInstantiate is cloned if set; with neither, tempGO is null and nothing
			// happens.
			GameObject tempGO = instantiateObjectIsPoolable && MapPoolableObjects.Instance != null ? MapPoolableObjects.Instance.Get (prefabInstanceCode) : prefabToInstantiate != null ? Instantiate (prefabToInstantiate) : null;

			if (tempGO != null) {
				tempGO.transform.SetParent (transform);
				tempGO.transform.localPosition = objectToInstantiateLocalPos;
				tempGO.transform.localEulerAngles = objectToInstantiateEulerAngles;

				if (tempGO.GetComponent<ParticleSystem>() != null) {
					tempGO.GetComponent<ParticleSystem>().Play();
				}

				if (tempGO.GetComponent<SVGImporter.SVGRenderer> () != null) {
					SVGImporter.SVGRenderer rend = tempGO.GetComponent<SVGImporter.SVGRenderer> ();
					rend.color = objectToInstantiateColor;
					// Takes the skeleton mesh's sorting layer, one order higher, so the object
					// draws in front of it.
					rend.sortingLayerID = skeletonAnimation.GetComponent<MeshRenderer>().sortingLayerID;
					rend.sortingOrder = skeletonAnimation.GetComponent<MeshRenderer>().sortingOrder + 1;

					if (objectToInstantiateTweenAlpha) {
						LeanTween.value (0.0f, 1.0f, 0.25f).setEaseInSine().setOnUpdate((float value) => {
							Color colorTemp = rend.color;
							colorTemp.a = value;
							rend.color = colorTemp;
						});

						if (objectInstantiatedReleaseAfterTime > 0.0f) {
							// The fade-out ends just before release: with a lifetime of 1.0 it
							// starts at 0.74, lasts 0.25 and finishes at 0.99.
							LeanTween.value (1.0f, 0.0f, 0.25f).setEaseInSine().setDelay (objectInstantiatedReleaseAfterTime - 0.26f).setOnUpdate((float value) => {
								Color colorTemp = rend.color;
								colorTemp.a = value;
								rend.color = colorTemp;
							});
						}
					}
				}
				else if (tempGO.GetComponent<SpriteRenderer>() != null) {
					SpriteRenderer rend = tempGO.GetComponent<SpriteRenderer>();
					rend.color = objectToInstantiateColor;

					if (objectToInstantiateTweenAlpha) {
						LeanTween.value (0.0f, 1.0f, 0.25f).setEaseInSine().setOnUpdate((float value) => {
							Color colorTemp = rend.color;
							colorTemp.a = value;
							rend.color = colorTemp;
						});

						if (objectInstantiatedReleaseAfterTime > 0.0f) {
							LeanTween.value (1.0f, 0.0f, 0.25f).setEaseInSine().setDelay (objectInstantiatedReleaseAfterTime - 0.26f).setOnUpdate((float value) => {
								Color colorTemp = rend.color;
								colorTemp.a = value;
								rend.color = colorTemp;
							});
						}
					}
				}


				// With a lifetime of zero or less, the object is neither moved nor released nor
				// destroyed here.
				if (objectInstantiatedReleaseAfterTime > 0.0f) {
					if (objectToInstantiateMoveUp) {
						// Rises 2 local units over 0.01 seconds less than the lifetime, so the
						// move ends before release.
						LeanTween.moveLocalY (tempGO, tempGO.transform.localPosition.y + 2,objectInstantiatedReleaseAfterTime - 0.01f);
					}

					if (instantiateObjectIsPoolable && MapPoolableObjects.Instance != null) {
						MapPoolableObjects.Instance.ReleaseAfterTime(ref tempGO, objectInstantiatedReleaseAfterTime);
					} else {
						Destroy (tempGO, objectInstantiatedReleaseAfterTime);
					}
				}
			}
		}
	}
}
