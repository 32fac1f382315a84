/*
 * Runs a two-step vehicle and map picker: a tap on one of four signpost panels drops the panels
 * and brings in three televisions, and a tap on a television starts an animation of carl that ends
 * by raising the platform and loading the "Roadworks_Game" scene. OnTouchEnded handles both picks
 * and starts the coroutine chains MovePanelsDown → ShowTelevisions and HideTelevisions → LiftCar →
 * CarlOnAir → FillCarlWithColor → ChangeCarlOnAir → ReturnCarlToGround → LiftPlatformUp. The picks
 * are written to the DataRoadworks singleton as carID and mapID. panelSelected, televisionSelected
 * and isInteractable gate which touch step runs. Most LeanTween descriptors go into tweensToCancel
 * so each stage can stop the previous one. Separately, more than three close taps during the
 * animation skip straight to the game scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ELLEDEX;
using UnityEngine.UI;
using CR.Interfaces;
using SVGImporter;
using CR.Managers;
using JALRITO.Managers;

namespace CR
{
	/// <summary>
	/// Receives touch callbacks through IInteractable and implements ISoundLoader with empty load
	/// and unload hooks.
	/// </summary>
	public class SecondMenuCarSelector : MonoBehaviour, IInteractable, ISoundLoader
	{
		[Header("Firebase")]
		public string sceneEventName = "level_screen";
		/// <summary>
		/// Filled when a television is picked, from that television's firebaseCarEventsNames entry
		/// for the current carID, and passed to GaManagerRoadworks.StartRoadLevel.
		/// </summary>
		public string modeVehicleEventName = string.Empty;

		[Header("Sounds")]
		public string[]onPanelsMovingSound;
		/// <summary>
		/// Played for both the panel pick and the television pick.
		/// </summary>
		public string onPanelTouchedSound = "Test";
		public string onCarlLiftingSound = "Test";
		public string onCarlTransformingSound = "Test";
		public string onCarlTransformedSound = "Test";
		public string onCarlFallsSound = "Test";
		public string onCarlTouchesGroundSound = "Test";
		public string onPlatformAscendsSound = "Test";

		[Header("Panel Values")]
		public string panelSelectedName = "null";
		/// <summary>
		/// positioningTime is the length of each panel's slide, and waitingTime is the pause
		/// between starting one panel and the next; the comeback pair drives
		/// MovePanelsToStartPosition.
		/// </summary>
		public float panelsPositioningTime = 1f, panelsWaitingTime = 0.25f,
		panelsComebackPositioningTime = 1f, panelsComebackWaitingTime = 0.25f;
		public GameObject particlesWhenPanelSelected;

		[Header("Television Values")]
		public float televisionsPositioningTime = 1f;
		public float televisionsWaitingTime = 0.25f, televisionsComebackPositioningTime = 0.5f, televisionsComebackWaitingTime = 0.25f;
		/// <summary>
		/// FillCarlWithColor grows the masker from zero to this uniform scale over colorMaskerTime
		/// seconds, and ChangeCarlOnAir runs when it finishes.
		/// </summary>
		public float colorMaskerTargetScale = 30f, colorMaskerTime = 2f;
		/// <summary>
		/// Fraction of the curve added per second in Update: at 2, one pass from 0.001 to 0.999
		/// takes about 0.5 s, so the lightning loops about twice a second.
		/// </summary>
		public float curveSpeed = 2f;

		[Header("Panels")]
		public Transform[] panelsPositions;
		public Transform[] postPositions;
		public PanelSelector p_foreuse, p_bulldozer, p_pelleteuse, p_grue;

		[Header("Televisions")]
		public TelevisionSelector televisionLeft;
		public TelevisionSelector televisionMiddle, televisionRight;


		[Header("Carl")]
		public GameObject carl;
		public GameObject defaultVehicle;
		public GameObject platformParent;
		public Transform carlColorMasker;
		public GameObject carlTransformationParticles;
		/// <summary>
		/// While renderTrail is true, Update drives its position along the curve.
		/// </summary>
		public FollowBezierCurveBasic lightningFollowCurve;
		/// <summary>
		/// Carl rises to this point, and the transformation particles spawn here.
		/// </summary>
		public Transform centerPosition;

		[Header("Manual Assignations Outside Prefab")]
		public Transform platformNotInteractable;
		public RectTransform cityButton, goBackButton, mainMenuButton;

		[Header("Stocked Tweens")]
		public List<LTDescr> tweensToCancel = new List<LTDescr>();

		private PanelSelector[] panels;
		private float startingXCityButton;
		/// <summary>
		/// Set only in LiftCarlCR, as the completion callback of carl's rise.
		/// </summary>
		private System.Action onCompleteCallback;
		private Vector3 carlStartPosition;
		private bool renderTrail = false;
		/// <summary>
		/// Update keeps this between 0.001 and 0.999 and wraps it back to 0.001 at the top.
		/// </summary>
		private float curvePos = 0.001f;
		private bool isLoadingScene = false;
		/// <summary>
		/// skipSceneTimer, numberOfTouches and lastTouchPos track the tap-to-skip gesture.
		/// </summary>
		private float skipSceneTimer;
		private int numberOfTouches;
		private float maxTouchDistanceToSkip = 5f;
		private Vector3 lastTouchPos;

		private PanelSelector panelSelected;
		private TelevisionSelector televisionSelected;
		/// <summary>
		/// Frame counter: the television start positions are captured once, on the eighth Update.
		/// </summary>
		[HideInInspector] private int numUpdates;
		/// <summary>
		/// Remembers each television's first scale and its running pulse tween id. Repeated pulses
		/// then restart from the same size instead of shrinking a little more each time.
		/// </summary>
		private Dictionary<GameObject, Vector3> televisionBaseScales = new Dictionary<GameObject, Vector3>();
		private Dictionary<GameObject, int> televisionPulseIds = new Dictionary<GameObject, int>();

		/// <summary>
		/// Gates OnTouchEnded only; OnTouchBegan checks the selections instead.
		/// </summary>
		[Header("Read Only")][SerializeField]private bool isInteractable = true;
		public bool IsInteractable
		{
			get { return this.isInteractable; }
			set { this.isInteractable = value; }
		}

		void Start()
		{
			// InitPanelsWithGameMode runs again whenever OnSubscribed fires, so panel availability
			// refreshes after a subscription. OnDestroy removes the handler.
			IAPEvraLioWorld.OnSubscribed += InitPanelsWithGameMode;
			if (DataRoadworks.Instance != null)
			{
				DataRoadworks.Instance.pnjIndex = -1;
			}

			this.curvePos = 0.001f;
			IsInteractable = true;
			// The masker starts at zero so the colour fill begins fully hidden.
			carlColorMasker.localScale = ELLEDEX.Constants.Vectors.Zero;
			InitPanelsWithGameMode();

			// Used by ReturnCarlToGround as the landing spot when the picked panel has no
			// carStartPos.
			carlStartPosition = carl.transform.position;
			// HideCityButton and ShowCityButton slide relative to this captured x.
			if(cityButton != null)
				startingXCityButton = cityButton.anchoredPosition.x;

			if(DataRoadworks.Instance)
				DataRoadworks.Instance.ResetCamAndPlayerPos();

			numUpdates = 0;

			if(tweensToCancel == null)
			{
				tweensToCancel = new List<LTDescr>();
			}
			// Touch handlers ask BlockingCanvasRoadworksManager.ColliderIsAllowed before acting.
			// That check depends on these three canvas groups, and OnDestroy removes them again.
			BlockingCanvasRoadworksManager.AddPanel(UIManager.GetFullVersionTools.canvasGroup);
			BlockingCanvasRoadworksManager.AddPanel(UIManager.ForParentsTools.canvasGroup);
			BlockingCanvasRoadworksManager.AddPanel(UIManager.PopupTools.PopupPanel.canvasGroup);
		}

		void Update()
		{
			// numUpdates goes 0 to 7 over the first eight frames and then stays at 8. Nothing else
			// in Update runs during those frames, and the television setup happens only when it
			// equals 7.
			if(numUpdates <= 7)
			{
				if(numUpdates >= 7)
				{
					ConsoleProDebug.LogToFilter("test", "Debug");
					SetTelevisionStart(ref televisionLeft);
					SetTelevisionStart(ref televisionMiddle);
					SetTelevisionStart(ref televisionRight);
				}
				numUpdates++;
				return;
			}

			// The window starts counting at the first counted tap; after more than 5 s, both the
			// count and the timer reset.
			if(numberOfTouches > 0)
			{
				skipSceneTimer += Time.deltaTime;
				if(skipSceneTimer > 5f)
				{
					numberOfTouches = 0;
					skipSceneTimer = 0;
				}
			}
			// For example, four taps within 5 s, each within 5 units of the previous one, make
			// numberOfTouches 4 and request the load. isLoadingScene makes sure it is requested
			// only once, here or in the platform coroutine.
			if(numberOfTouches > 3 && isLoadingScene == false)
			{
				Singleton<ScenesManager>.Instance.FadeAndLoadSceneAddressable("Roadworks_Game");
				isLoadingScene = true;
			}

			if(renderTrail)
			{
				// With curveSpeed 2 and a 0.016 s frame, curvePos grows by 0.032 per frame.
				curvePos += Time.deltaTime * curveSpeed;
				curvePos = Mathf.Clamp(curvePos, 0.001f, 0.999f);
				if(curvePos >= 0.999f)
				{
					curvePos = 0.001f;
				}
				lightningFollowCurve.position = curvePos;
			}
		}

		void OnDestroy()
		{
			UnloadSounds();
			// Each removal checks for its tool first, mirroring the three registrations in Start.
			if (UIManager.GetFullVersionTools)
			{
				BlockingCanvasRoadworksManager.RemovePanel(UIManager.GetFullVersionTools.canvasGroup);
			}
			if (UIManager.ForParentsTools)
			{
				BlockingCanvasRoadworksManager.RemovePanel(UIManager.ForParentsTools.canvasGroup);
			}
			if (UIManager.PopupTools != null)
			{
				BlockingCanvasRoadworksManager.RemovePanel(UIManager.PopupTools.PopupPanel.canvasGroup);
			}
			IAPEvraLioWorld.OnSubscribed -= InitPanelsWithGameMode;
		}

		public void OnTouchBegan()
		{
			// Taps count only after both a panel and a television are picked, so only during
			// carl's animation, and only for touch id 0.
			if(panelSelected == null || televisionSelected == null
				|| CCTouchInfo.GetCurrentTouchID(transform) != 0)
				return;

			if (!BlockingCanvasRoadworksManager.ColliderIsAllowed())
			{
				// The touch is forced to end when a blocking canvas is open, so it is not
				// processed further.
				CCTouchInfo.ForceTouchEnd(transform, false);
				return;
			}

			// A tap adds to the count only if it lands within maxTouchDistanceToSkip (5 units) of
			// the previous tap and no load is pending; any other tap resets the count to zero.
			float distance = Vector3.Distance(CCTouchInfo.GetCurrentTouchPosition(transform), lastTouchPos);
			if (!isLoadingScene && distance < maxTouchDistanceToSkip)
			{
				numberOfTouches++;
			}
			else  
			{
				numberOfTouches = 0;
			}
			// The position is stored on every counted or resetting tap, so distances are always
			// measured from the latest tap.
			lastTouchPos = CCTouchInfo.GetCurrentTouchPosition(transform);


		}

		public void OnTouchFixedUpdate()
		{

		}

		public void OnTouchEnded()
		{
			if(isInteractable == false)
				return;

			if (!BlockingCanvasRoadworksManager.ColliderIsAllowed())
			{
				return;
			}
            
			// First step: pick a panel. If several overlapped colliders have a SpriteRenderer, the
			// last one in the array wins.
			if(panelSelected == null)
			{
				// check which panel was touched
				Collider2D[] cols = Physics2D.OverlapPointAll(CCTouchInfo.GetCurrentTouchPosition(transform));
				Collider2D realCol = null;
				for(int i = 0; i < cols.Length; i++)
				{
					if(cols[i].GetComponent<SpriteRenderer>())
					{
						realCol = cols[i];
					}
				}

				if(realCol == null)
				{
					return;
				}

				for(int i = 0; i < panels.Length; i++)
				{
					if(panels[i].col.Equals(realCol))
					{
                        
						// Available panel: input is locked and carID is recorded; lastCarID is set
						// only if it is still -1. The MovePanelsDown chain then takes over.
						if(panels[i].gameModeAvailable)
						{
							isInteractable = false;
							panelSelected = panels[i];
							panelSelectedName = panels[i].panel.name;
							Singleton<DataRoadworks>.Instance.carID = panels[i].carID;
							if(Singleton<DataRoadworks>.Instance.lastCarID == -1)
							{
								Singleton<DataRoadworks>.Instance.lastCarID = panels[i].carID;
							}
							SoundManager.PlaySound(onPanelTouchedSound);
							StartCoroutine(MovePanelsDown(realCol, panelsWaitingTime));
						}
						else
						{
							// Locked panel: the full-version panel opens and the click is logged,
							// and any exception is only logged.
							try
							{
								UIManager.GetFullVersionTools.Open(false);
								FirebaseAnalytics.LogEvent("click_getFullVersion_secondMenu_open");
								GaManagerRoadworks.LogGoogleAnalytics("click_getFullVersion_secondMenu_open");
							}
							catch
							{
								Debug.LogError("something went wrong while retrieveng getfullversion canvas");
							}
						}
					}
				}
			}
			// This is not an else branch, so it also runs on the touch that just picked a panel.
			// It returns there unless the touched collider is one of the three televisions.
			if(televisionSelected == null && panelSelected != null)
			{
				// check which television was touched
				Collider2D[] cols = Physics2D.OverlapPointAll(CCTouchInfo.GetCurrentTouchPosition(transform));
				Collider2D realCol = null;
				for(int i = 0; i < cols.Length; i++)
				{
					// Television colliders may carry either an SVGRenderer or a SpriteRenderer;
					// again the last match wins.
					if(cols[i].GetComponent<SVGRenderer>() || cols[i].GetComponent<SpriteRenderer>())
					{
						realCol = cols[i];
					}
				}

				if(realCol == null)
				{
					Debug.Log("No collider touched");
					return;
				}

				if(televisionRight.col.Equals(realCol))
				{
					televisionSelected = televisionRight;

				}
				else if(televisionLeft.col.Equals(realCol))
				{
					televisionSelected = televisionLeft;
				}
				else if(televisionMiddle.col.Equals(realCol))
				{
					televisionSelected = televisionMiddle;
				}
				else
				{
					return;
				}

				// firebaseCarEventsNames must hold an entry for every carID a panel can set, or
				// this index throws.
				modeVehicleEventName = televisionSelected.firebaseCarEventsNames[Singleton<DataRoadworks>.Instance.carID];
				IsInteractable = false;
				// Cancelling by GameObject also stops the idle pulse started by PulseTelevision,
				// before a single shrink to 80 % and back plays as press feedback.
				LeanTween.cancel(televisionSelected.television);
				tweensToCancel.Add(LeanTween.scale(televisionSelected.television, televisionSelected.television.transform.localScale * 0.8f, 0.25f).setEaseInOutSine().setLoopPingPong(1));
				Singleton<DataManager>.Instance.RestartRandomSeed();
				Singleton<DataRoadworks>.Instance.mapID = televisionSelected.mapID;
				// lastMapID, like lastCarID, is written only the first time, while it is still -1.
				if(Singleton<DataRoadworks>.Instance.lastMapID == -1)
				{
					Singleton<DataRoadworks>.Instance.lastMapID = televisionSelected.mapID;
				}
                
				SoundManager.PlaySound(onPanelTouchedSound);

				GaManagerRoadworks.StartRoadLevel(this.modeVehicleEventName);
				GaManagerRoadworks.StartRoadMode(false);
				GaManagerRoadworks.SetCurrentScreen("road", ScreenTypeRoadworks.Game);
				FirebaseAnalytics.currentFirebaseScreen = "city";
				// Passing true makes HideTelevisions end by lifting carl instead of bringing the
				// panels back.
				StartCoroutine(HideTelevisions(true, televisionsPositioningTime, televisionsWaitingTime));
			}
		}

		public void LoadSounds()
		{
		}

		public void UnloadSounds()
		{
		}

		public bool KeepSounds()
		{
			return false;
		}

		public void InitPanelsWithGameMode()
		{
			// The parameterless overload serves Start and the OnSubscribed handler.
			InitPanelsWithGameMode(string.Empty);
		}

		public void InitPanelsWithGameMode(string product)
		{
			// The free vehicle defaults to "grue" unless PlayerPrefs stores "free_vehicle".
			// Premium unlocks every panel, the static flags unlock foreuse, bulldozer and
			// pelleteuse, and the free choice is always unlocked. For example, a non-premium
			// player with free_vehicle "pelleteuse" and no flags gets only p_pelleteuse.
			string choice = "grue";
			if(PlayerPrefs.HasKey("free_vehicle"))
			{
				choice = PlayerPrefs.GetString("free_vehicle");
			}
			bool premiumAvailable = DataRoadworks.IsPremiumUser;

			// Without a DataRoadworks instance the flags go straight onto the panels. Otherwise
			// they are stored in data first and then copied back to the panels.
			if(Singleton<DataRoadworks>.Instance == null)
			{
				p_grue.gameModeAvailable = premiumAvailable;
				p_foreuse.gameModeAvailable = premiumAvailable || DataRoadworks.ForeuseAvailable;
				p_bulldozer.gameModeAvailable = premiumAvailable || DataRoadworks.BulldozerAvailable;
				p_pelleteuse.gameModeAvailable = premiumAvailable || DataRoadworks.PelleteuseAvailable;
				if(choice == "grue")
				{
					p_grue.gameModeAvailable = true;
				}
				else if(choice == "pelleteuse")
				{
					p_pelleteuse.gameModeAvailable = true;
				}
				else if(choice == "foreuse")
				{
					p_foreuse.gameModeAvailable = true;
				}
				else if(choice == "bulldozer")
				{
					p_bulldozer.gameModeAvailable = true;
				}
			}
			else
			{
				Singleton<DataRoadworks>.Instance.data.gameMode_grue = premiumAvailable;
				Singleton<DataRoadworks>.Instance.data.gameMode_foreuse = premiumAvailable || DataRoadworks.ForeuseAvailable;
				Singleton<DataRoadworks>.Instance.data.gameMode_bulldozer = premiumAvailable || DataRoadworks.BulldozerAvailable;
				Singleton<DataRoadworks>.Instance.data.gameMode_pelleteuse = premiumAvailable || DataRoadworks.PelleteuseAvailable;
				if(choice == "grue")
				{
					Singleton<DataRoadworks>.Instance.data.gameMode_grue = true;
				}
				else if(choice == "pelleteuse")
				{
					Singleton<DataRoadworks>.Instance.data.gameMode_pelleteuse = true;
				}
				else if(choice == "foreuse")
				{
					Singleton<DataRoadworks>.Instance.data.gameMode_foreuse = true;
				}
				else if(choice == "bulldozer")
				{
					Singleton<DataRoadworks>.Instance.data.gameMode_bulldozer = true;
				}
				p_foreuse.gameModeAvailable = Singleton<DataRoadworks>.Instance.data.gameMode_foreuse;
				p_bulldozer.gameModeAvailable = Singleton<DataRoadworks>.Instance.data.gameMode_bulldozer;
				p_pelleteuse.gameModeAvailable = Singleton<DataRoadworks>.Instance.data.gameMode_pelleteuse;
				p_grue.gameModeAvailable = Singleton<DataRoadworks>.Instance.data.gameMode_grue;
			}

			// Moves the free vehicle's panel and post to slot 0. For "bulldozer": bulldozer 0,
			// pelleteuse 1, foreuse 2, grue 3. "grue" and unknown values leave the scene placement
			// untouched.
			if(choice == "bulldozer")
			{
				p_foreuse.panel.transform.position = panelsPositions[2].position;
				p_bulldozer.panel.transform.position = panelsPositions[0].position;
				p_pelleteuse.panel.transform.position = panelsPositions[1].position;
				p_grue.panel.transform.position = panelsPositions[3].position;
				p_foreuse.post.transform.position = postPositions[2].position;
				p_bulldozer.post.transform.position = postPositions[0].position;
				p_pelleteuse.post.transform.position = postPositions[1].position;
				p_grue.post.transform.position = postPositions[3].position;
			}
			else if(choice == "pelleteuse")
			{
				p_foreuse.panel.transform.position = panelsPositions[1].position;
				p_bulldozer.panel.transform.position = panelsPositions[3].position;
				p_pelleteuse.panel.transform.position = panelsPositions[0].position;
				p_grue.panel.transform.position = panelsPositions[2].position;
				p_foreuse.post.transform.position = postPositions[1].position;
				p_bulldozer.post.transform.position = postPositions[3].position;
				p_pelleteuse.post.transform.position = postPositions[0].position;
				p_grue.post.transform.position = postPositions[2].position;
			}
			else if(choice == "foreuse")
			{
				p_foreuse.panel.transform.position = panelsPositions[0].position;
				p_bulldozer.panel.transform.position = panelsPositions[2].position;
				p_pelleteuse.panel.transform.position = panelsPositions[3].position;
				p_grue.panel.transform.position = panelsPositions[1].position;
				p_foreuse.post.transform.position = postPositions[0].position;
				p_bulldozer.post.transform.position = postPositions[2].position;
				p_pelleteuse.post.transform.position = postPositions[3].position;
				p_grue.post.transform.position = postPositions[1].position;
			}

			// The panels array order (foreuse, bulldozer, pelleteuse, grue) is independent of the
			// on-screen slots chosen above. This method also runs again on subscription, so it
			// must be safe to repeat: a signpost that is pulsing keeps the size it started from.
			panels = new PanelSelector[4];
			panels[0] = p_foreuse;
			panels[1] = p_bulldozer;
			panels[2] = p_pelleteuse;
			panels[3] = p_grue;
            
			for(int i = 0; i < panels.Length; i++)
			{
				// Init then applies each panel's availability state.
				if(panels[i].animator != null && panels[i].animator.theTween == null)
				{
					panels[i].animator.SetStartingScale();
				}
				panels[i].Init(panels[i].gameModeAvailable);
			}
		}

		/// <summary>
		/// Same rise as LiftCar, but it first cancels stored tweens and routes the completion
		/// through onCompleteCallback.
		/// </summary>
		public void LiftCarl()
		{
			CancelTweens();
			goBackButton.GetComponent<Button>().interactable = false;
			DebugManager.Log("called liftcarl");
			StartCoroutine(LiftCarlCR());
		}

		public void LoadDefaultCarl(Button button)
		{
			// Ignored while no ScenesManager exists or a fade is running. Otherwise both ids
			// become -1 and the platform lifts without any panel or television being picked.
			if (!Singleton<ScenesManager>.Instance || 
				Singleton<ScenesManager>.Instance.IsFading)
				return;
			button.interactable = false;
			Singleton<DataRoadworks>.Instance.carID = -1;
			Singleton<DataRoadworks>.Instance.mapID = -1;
			LiftPlatformUp();
		}

		/// <summary>
		/// After 0.2 s, carl moves to centerPosition over 1.5 s, tilted 3.5 degrees below this
		/// object's z angle, and CarlOnAir starts on arrival.
		/// </summary>
		public IEnumerator LiftCar()
		{
			goBackButton.GetComponent<Button>().interactable = false;
			DebugManager.Log("called liftcarl");
			yield return new WaitForSeconds(0.2f);
			tweensToCancel.Add(LeanTween.move(carl, centerPosition.position, 1.5f).setEaseInOutSine()
				.setOnComplete(CarlOnAir));
			tweensToCancel.Add(LeanTween.rotateZ(carl, this.transform.eulerAngles.z - 3.5f, 1.5f)
				.setEaseInOutSine());
			SoundManager.PlaySound(onCarlLiftingSound);


		}

		public void GoBackToPanelChoice()
		{
			SetGoBackButton(false, 1f);
			SetMainMenuButton(true, 1f, 1f);

			SoundManager.PlaySound("SFX/UI/UI_Return_02.wav");
			// Passing false sends the televisions off, clears televisionSelected and brings the
			// panels back.
			StartCoroutine(HideTelevisions(false, televisionsComebackPositioningTime, televisionsComebackWaitingTime));
			ShowCityButton();
		}

		/// <summary>
		/// Both ids are reset to -1 before HideAll clears the screen. LiftPlatformUp is invoked by
		/// its name string after 0.75 s, so renaming that method breaks this call.
		/// </summary>
		public void GoToMinigamesCity()
		{
			Singleton<DataRoadworks>.Instance.mapID = -1;
			Singleton<DataRoadworks>.Instance.carID = -1;
			this.IsInteractable = false;
			FirebaseAnalytics.currentFirebaseScreen = "city";
			GaManagerRoadworks.StartRoadMode(true);
			GaManagerRoadworks.SetCurrentScreen("city", ScreenTypeRoadworks.Game);
			HideAll();
			this.Invoke("LiftPlatformUp", 0.75f);
		}

		#region Tween Animations
		/// <summary>
		/// The city button's interactable state also acts as a flag: MovePanelsDown and
		/// ShowTelevisions stop early once it is false.
		/// </summary>
		void HideCityButton()
		{
			if(cityButton == null)
				return;
            
			cityButton.GetComponent<Button>().interactable = false;
			// Slides 160 units right of its captured x.
			Tween.Launch(LeanTween.moveX(cityButton, startingXCityButton + 160f, 1f).setEaseInOutSine());
		}

		void ShowCityButton()
		{
			if(cityButton == null)
				return;

			// The button becomes clickable again only when the slide finishes.
			Tween.Launch(LeanTween.moveX(cityButton, startingXCityButton, 1f).setEaseInOutSine(),
				() => 
				{
					cityButton.GetComponent<Button>().interactable = true;
				});
		}

		void HideAll()
		{
			// Stops every running coroutine and stored tween before starting new ones.
			CancelTweens();
			StopAllCoroutines();
			SetGoBackButton(false, 0.5f);
			SetMainMenuButton(false, 0.5f);
			HideCityButton();
			// A null collider makes MovePanelsDown drop all four panels with no selected one and
			// skip the televisions.
			StartCoroutine(MovePanelsDown(null, 0.2f));
			// goesToMinigames true moves all three televisions out and ends there, without lifting
			// carl or returning the panels.
			StartCoroutine(HideTelevisions(false, 0.7f, 0.15f, true));
		}

		void SetTelevisionStart(ref TelevisionSelector television)
		{
			// The screen-space placement is switched off so it no longer moves the television. The
			// current spot becomes startPos, and the spot 15 units along the television's own up
			// axis becomes outsidePos. The television is left at outsidePos.
			television.television.GetComponent<PlaceObjectInScreenSpaceCR>().enabled = false;
			television.startPos = television.television.transform.position;
			television.television.transform.position += television.television.transform.up * 15f;
			television.outsidePos = television.television.transform.position;
		}


		/// <summary>
		/// Turns on the lightning trail and starts a hover with random durations between 2 and 6 s
		/// (4 × 0.5 to 1.5). FillCarlWithColor cancels these hover tweens at the end of the frame
		/// and starts its own.
		/// </summary>
		void CarlOnAir()
		{
			if(lightningFollowCurve != null)
			{
				lightningFollowCurve.GetComponent<TrailRenderer>().enabled = true;
				renderTrail = true;
			}

			float time = 4f, deviation = 0.3f;
			tweensToCancel.Add(LeanTween.moveLocalX(carl, carl.transform.localPosition.x - deviation, time * Random.Range(0.5f, 1.5f))
				.setEaseInOutSine().setLoopPingPong(-1));

			tweensToCancel.Add(LeanTween.moveLocalY(carl, carl.transform.localPosition.y - deviation, time * Random.Range(0.5f, 1.5f))
				.setEaseInOutSine().setLoopPingPong(-1));

			tweensToCancel.Add(LeanTween.rotateZ(carl, this.transform.eulerAngles.z + 3.5f, time)
				.setLoopPingPong(-1).setEaseInOutSine());

			StartCoroutine(FillCarlWithColor(1f));

		}

		void ChangeCarlOnAir()
		{
			// The masker is set to 200 before the stored tweens are cleared, so carl stays covered
			// while the vehicle swaps underneath.
			CancelTweens();
			carlColorMasker.transform.localScale = Vector3.one * 200f;

			if(lightningFollowCurve != null)
			{
				// The trail is detached to the scene root and set to autodestruct, so it outlives
				// the swap.
				lightningFollowCurve.GetComponent<TrailRenderer>().autodestruct = true;
				renderTrail = false;
				lightningFollowCurve.transform.SetParent(null);
			}

			defaultVehicle.SetActive(false);
			if(carlTransformationParticles != null)
			{
				GameObject g = Instantiate(carlTransformationParticles);
				Vector3 pos = centerPosition.position;
				// The particles are spawned at z -8.
				pos.z = -8f;
				g.transform.position = pos;
			}

            

			//Launch sound at same time transform on color animation
			SoundManager.PlaySound(onCarlTransformedSound);
			// panelSelected must be set here; its carAssigned object replaces defaultVehicle.
			panelSelected.carAssigned.SetActive(true);


			// Shrinking the masker to zero reveals the new vehicle, then ReturnCarlToGround runs.
			tweensToCancel.Add(LeanTween.scale(carlColorMasker.gameObject, ELLEDEX.Constants.Vectors.Zero, 1f).setEaseInExpo()
				.setEaseInOutSine()
				.setOnComplete(ReturnCarlToGround));
		}

		void ReturnCarlToGround()
		{
			// Lands on the panel's carStartPos when it is assigned, otherwise back where carl
			// started.
			Vector3 endPos = panelSelected.carStartPos != null ? panelSelected.carStartPos.position : carlStartPosition;

			SoundManager.PlaySoundWithDelay(onCarlTouchesGroundSound, 0.3f);
			LeanTween.move(carl, endPos, 1f).setEaseInElastic().setEaseOutBounce()
				.setOnComplete(LiftPlatformUp);
		}

		void LiftPlatformUp()
		{
			if (Singleton<DataRoadworks>.Instance != null)
			{
				// disguiseID is reset to 0 before every scene exit that goes through here.
				Singleton<DataRoadworks>.Instance.disguiseID = 0;
			}
			StartCoroutine(LiftPlatformAfterTimeAndLoadNewScene(1f));
		}

		// The panels always move in some way, so its better to have this functions outside and reuse them,
		// instead of constantly declaring the same parameters
		void SetGoBackButton(bool interactable, float tweenTime, float delay = 0f)
		{
			// Showing slides to x 20 and enables the button at once; hiding disables it first and
			// then slides it to x -100.
			if(interactable)
			{
				tweensToCancel.Add(LeanTween.moveX(goBackButton, 20f, tweenTime).setEaseInOutSine().setDelay(delay));
				goBackButton.GetComponent<Button>().interactable = true;
			}
			else
			{
				goBackButton.GetComponent<Button>().interactable = false;
				tweensToCancel.Add(LeanTween.moveX(goBackButton, -100f, tweenTime).setEaseInOutSine().setDelay(delay));
			}
		}

		void SetMainMenuButton(bool interactable, float tweenTime, float delay = 0f)
		{
			if(interactable)
			{
				tweensToCancel.Add(LeanTween.moveX(mainMenuButton, 20f, tweenTime).setEaseInOutSine().setDelay(delay));
				mainMenuButton.GetComponent<Button>().interactable = true;
			}
			else
			{
				mainMenuButton.GetComponent<Button>().interactable = false;
				tweensToCancel.Add(LeanTween.moveX(mainMenuButton, -100f, tweenTime).setEaseInOutSine().setDelay(delay));
			}
		}

		/// <summary>
		/// Cancels by id. An ArgumentException from one entry is logged and the loop goes on, and
		/// the list is cleared afterwards so no id is cancelled twice.
		/// </summary>
		void CancelTweens()
		{
			for(int i = 0, leng = tweensToCancel.Count; i < leng; i++)
			{
				try
				{
					if(tweensToCancel[i] != null)
					{
						LeanTween.cancel(tweensToCancel[i].id);
					}
				}
				catch(System.ArgumentException exception)
				{
					Debug.LogError("Error while trying to cancel tween. Exception code: " + exception.Message);
				}
			}
			tweensToCancel.Clear();
		}
		#endregion

		#region Coroutines
		/// <summary>
		/// With a collider, panelSelected must already be the panel that owns it. That panel
		/// shrinks to 75 % and back, and its animator tween is cancelled when the shrink completes.
		/// The other panels drop to local y -6 one by one, the selected panel drops last, and the
		/// televisions follow.
		/// </summary>
		IEnumerator MovePanelsDown(Collider2D touchCol, float waitSeconds, System.Action onCompleteCallback = null)
		{
			isInteractable = false;
			if(touchCol != null)
			{
				CancelTweens();
			}

			SetMainMenuButton(false, 2f, 0f);

			WaitForSeconds wfs = new WaitForSeconds(waitSeconds);

			if(touchCol != null)
			{
				//First of all, the selected panel must scale up a bit and then appear back
				for(int i = 0; i < panels.Length; i++)
				{
					if(panels[i].col.Equals(touchCol))
					{
						// Combining a delegate with a null callback leaves the action unchanged.
						System.Action endAction = panelSelected.animator.CancelTween;
						endAction += onCompleteCallback;
						tweensToCancel.Add(LeanTween.scale(panelSelected.panel, panelSelected.panel.transform.localScale * 0.75f, 0.2f)
							.setLoopPingPong(1).setEaseInSine().setOnComplete(endAction));
						if(touchCol != null && particlesWhenPanelSelected != null)
						{
							Instantiate(particlesWhenPanelSelected, panelSelected.panel.transform.position, Quaternion.identity);
						}
						yield return wfs;
						break;
					}
				}
			}

			SoundManager.PlayRandomSound(onPanelsMovingSound);

			for(int i = 0; i < panels.Length; i++)
			{
				if(touchCol != null && panels[i].col.Equals(touchCol))
				{
					continue;
				}

				tweensToCancel.Add(LeanTween.moveLocalY(panels[i].panel, -6f, panelsPositioningTime).setEaseInOutSine());
				tweensToCancel.Add(LeanTween.moveLocalY(panels[i].post.gameObject, -6f, panelsPositioningTime).setEaseInOutSine());
				yield return wfs;
			}

			if(touchCol != null)
			{
				tweensToCancel.Add(LeanTween.moveLocalY(panelSelected.panel, -6f, panelsPositioningTime).setEaseInOutSine());
				tweensToCancel.Add(LeanTween.moveLocalY(panelSelected.post.gameObject, -6f, panelsPositioningTime).setEaseInOutSine());
				// The televisions are skipped when the city button is already disabled, as on the
				// HideAll path.
				if(cityButton != null && !cityButton.GetComponent<Button>().IsInteractable())
				{
					yield break;
				}
				yield return ShowTelevisions();
			}
		}

		/// <summary>
		/// Clears the selection and restarts the idle animator tween only on available panels. The
		/// panels then rise back to their startLocalPosition.y one by one, and input is re-enabled
		/// at the end.
		/// </summary>
		IEnumerator MovePanelsToStartPosition(float waitSeconds, System.Action onCompleteCallback = null)
		{
			isInteractable = false;
			panelSelected = null;
			SetGoBackButton(false, 1f, 0f);
			SetMainMenuButton(true, 1f, 1f);

			for (int i = 0; i < panels.Length; i++)
			{
				panels[i].animator.CancelTween();
				// The scale is reset before the idle tween restarts, so a press shrink does not
				// carry over.
				panels[i].animator.transform.localScale = panels[i].animator.startingScale;
				if (panels[i].gameModeAvailable)
				{
					panels[i].animator.Tween();
				}
			}
	
			WaitForSeconds wfs = new WaitForSeconds(waitSeconds);
			SoundManager.PlayRandomSound(onPanelsMovingSound);

			for (int i = 0; i < panels.Length; i++)
			{
				tweensToCancel.Add(LeanTween.moveLocalY(panels[i].panel, panels[i].startLocalPosition.y, panelsComebackPositioningTime).setEaseInOutSine());
				tweensToCancel.Add(LeanTween.moveLocalY(panels[i].post.gameObject, panels[i].startLocalPosition.y, panelsComebackPositioningTime).setEaseInOutSine());
				yield return wfs;
			}

			isInteractable = true;
		}

		IEnumerator ShowTelevisions()
		{
			// Each pause below is followed by a check of the city button. A transition that
			// disables it in the meantime, such as HideTelevisions or HideAll, stops the remaining
			// entrances.
			SetGoBackButton(true, 2f);
			WaitForSeconds wfs = new WaitForSeconds(televisionsWaitingTime);

			Button cityB = cityButton.GetComponent<Button>();
			if(!cityB.IsInteractable())
			{
				yield break;
			}

			// screenSpritePerCarID needs an entry for every carID.
			televisionLeft.screenSpriteRenderer.sprite = televisionLeft.screenSpritePerCarID[Singleton<DataRoadworks>.Instance.carID];
			televisionMiddle.screenSpriteRenderer.sprite = televisionMiddle.screenSpritePerCarID[Singleton<DataRoadworks>.Instance.carID];
			televisionRight.screenSpriteRenderer.sprite = televisionRight.screenSpritePerCarID[Singleton<DataRoadworks>.Instance.carID];

			PulseTelevision(televisionLeft);
			PulseTelevision(televisionMiddle);
			PulseTelevision(televisionRight);

			// The middle television enters first and is the only entrance that plays a sound, then
			// the right and the left follow.
			MoveTelevision(ref televisionMiddle, true, televisionsPositioningTime);
			yield return wfs;
			if(!cityB.IsInteractable())
			{
				yield break;
			}

			MoveTelevision(ref televisionRight, true, televisionsPositioningTime, false);
			yield return wfs;
			if(!cityB.IsInteractable())
			{
				yield break;
			}

			MoveTelevision(ref televisionLeft, true, televisionsPositioningTime, false);
			yield return wfs;
			if(!cityB.IsInteractable())
			{
				yield break;
			}

			isInteractable = true;
		}

		private void PulseTelevision(TelevisionSelector tv)
		{
			GameObject g = tv.television;
			int id;
			// A pulse already running on this television is cancelled. The scale is restored to
			// the first recorded value, then it ping-pongs forever between that value and 90 % of
			// it, for example 1 ↔ 0.9.
			if(televisionPulseIds.TryGetValue(g, out id))
			{
				LeanTween.cancel(id);
			}
			Vector3 baseScale;
			if(!televisionBaseScales.TryGetValue(g, out baseScale))
			{
				baseScale = g.transform.localScale;
				televisionBaseScales[g] = baseScale;
			}
			g.transform.localScale = baseScale;
			televisionPulseIds[g] = LeanTween.scale(g, baseScale * 0.9f, 1f).setEaseInOutSine().setLoopPingPong(-1).id;
		}

		void MoveTelevision(ref TelevisionSelector tv, bool insideScreen, float positioningTime, bool playSound = true)
		{
			if(insideScreen)
			{
				// Entering uses an in-out ease to startPos; leaving uses an ease-in to outsidePos.
				tweensToCancel.Add(LeanTween.move(tv.television, tv.startPos, positioningTime).setEaseInOutSine());
			}
			else
			{
				tweensToCancel.Add(LeanTween.move(tv.television, tv.outsidePos, positioningTime).setEaseInSine());
			}

			if(playSound)
			{
				SoundManager.PlayRandomSound(onPanelsMovingSound);
			}
		}

		IEnumerator HideTelevisions(bool liftCarl, float positioningTime, float waitingTime, bool goesToMinigames = false)
		{
			if(!goesToMinigames)
			{
				// The city button is disabled here, which also stops any ShowTelevisions still
				// running; the minigame path leaves it to HideCityButton.
				cityButton.GetComponent<Button>().interactable = false;
			}

			WaitForSeconds wfs = new WaitForSeconds(waitingTime);
			if(!liftCarl)
			{
				// When going back, televisionLeft stands in as the selection, so the left
				// television leaves last.
				televisionSelected = televisionLeft;
			}
			else if(!goesToMinigames)
			{
				SetGoBackButton(false, 2f);
			}

			if(!goesToMinigames)
			{
				yield return wfs;
				bool playSound = true;
				// Televisions are matched by GameObject name, so the three must have distinct
				// names. The unselected ones leave in middle, right, left order, only the first
				// one plays the sound, and the selected one leaves last.
				if(!televisionMiddle.television.name.Equals(televisionSelected.television.name))
				{
					MoveTelevision(ref televisionMiddle, false, positioningTime, playSound);
					playSound = false;
					yield return wfs;
				}

				if(!televisionRight.television.name.Equals(televisionSelected.television.name))
				{
					MoveTelevision(ref televisionRight, false, positioningTime, playSound);
					playSound = false;
					yield return wfs;
				}

				if(!televisionLeft.television.name.Equals(televisionSelected.television.name))
				{
					MoveTelevision(ref televisionLeft, false, positioningTime, false);
					yield return wfs;
				}

				MoveTelevision(ref televisionSelected, false, positioningTime, false);
				// isInteractable is set back to true here before the next step starts.
				isInteractable = true;
			}
			else
			{
				MoveTelevision(ref televisionMiddle, false, positioningTime);
				yield return wfs;
				MoveTelevision(ref televisionRight, false, positioningTime, false);
				yield return wfs;
				MoveTelevision(ref televisionLeft, false, positioningTime, false);
				yield break;
			}

			if(liftCarl)
			{
				HideCityButton();
				// Carl's lift starts only after every television has left.
				yield return LiftCar();
			}
			else
			{
				// The television selection is cleared before the panels return, so the next tap
				// starts again at the panel step.
				televisionSelected = null;
				yield return MovePanelsToStartPosition(panelsComebackWaitingTime);
			}
		}

		IEnumerator LiftCarlCR()
		{
			yield return new WaitForSeconds(0.2f);
			onCompleteCallback = CarlOnAir;
			tweensToCancel.Add(LeanTween.move(carl, centerPosition.position, 1.5f).setEaseInOutSine()
				.setOnComplete(onCompleteCallback));
			tweensToCancel.Add(LeanTween.rotateZ(carl, this.transform.eulerAngles.z - 3.5f, 1.5f)
				.setEaseInOutSine());
		}

		/// <summary>
		/// Waiting for the end of the frame lets CancelTweens catch the hover tweens that CarlOnAir
		/// started in that same frame. The replacement drift lifts carl 0.5 units once while it
		/// keeps swaying. After waitingTime, the masker grows and ChangeCarlOnAir follows.
		/// </summary>
		IEnumerator FillCarlWithColor(float waitingTime)
		{
			yield return new WaitForEndOfFrame();
			if(tweensToCancel == null)
			{
				tweensToCancel = new List<LTDescr>();
			}

			CancelTweens();

			tweensToCancel.Add(LeanTween.rotateZ(carl, carl.transform.eulerAngles.z + 3.5f, 0.6f).setLoopPingPong(-1)
				.setEaseInOutSine());
			tweensToCancel.Add(LeanTween.moveLocalX(carl, carl.transform.localPosition.x - 0.3f, 4f)
				.setEaseInOutSine().setLoopPingPong(-1));
			tweensToCancel.Add(LeanTween.moveLocalY(carl, carl.transform.localPosition.y + 0.5f, 3f)
				.setEaseInOutSine());

			yield return new WaitForSeconds(waitingTime);

			tweensToCancel.Add(LeanTween.scale(carlColorMasker.gameObject, ELLEDEX.Constants.Vectors.One * colorMaskerTargetScale,
				colorMaskerTime).setOnComplete(ChangeCarlOnAir));
			yield return null;

		}

		IEnumerator LiftPlatformAfterTimeAndLoadNewScene(float time)
		{
			yield return new WaitForSeconds(time);
			CancelTweens();
			// platformNotInteractable is reparented so it rises together with the platform.
			platformNotInteractable.parent = platformParent.transform;

			SoundManager.PlaySound(onPlatformAscendsSound);
			// The rise is not stored in tweensToCancel, so it keeps going through the fade. The
			// scene load is requested 2 s into the 6 s climb.
			LeanTween.moveLocalY(platformParent, 10f, 6f).setEaseInSine();
			yield return new WaitForSeconds(2f);

			if (isLoadingScene == false)
			{
				Singleton<ScenesManager>.Instance.FadeAndLoadSceneAddressable("Roadworks_Game");
				isLoadingScene = true;
			}
		}
		#endregion
	}
}
