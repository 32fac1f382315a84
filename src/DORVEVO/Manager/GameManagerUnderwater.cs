/*
 * Boots the game. OnAwake sets device, physics and app settings, builds two child holders, and
 * initializes the analytics, score, scene and purchase managers under one of them. One second
 * later it starts loading the player customization data by address. When that load reports back,
 * the data is stored if it succeeded and the game is marked initialized either way.
 * OnGameInitializedCallback then fires, and OnGameLoaded either starts the first scene load
 * through the splash screen or fades straight to the main menu screen.
 */
using UnityEngine;
using DG.Tweening;
using ELLEDEX;

using DORVEVO.Constants;
using DORVEVO.IAP;
using UnityEngine.ResourceManagement;
using UnityEngine.Events;


namespace DORVEVO.Manager
{
	public class GameManagerUnderwater : Singleton<GameManagerUnderwater>
	{
		public bool gameInitialized = false;
		public static System.Action OnGameInitializedCallback;
		
		public static PlayerCustomizationData PlayerCustomization {
			get;
			private set;
		}

		public static bool GameInitalized {
			get { return Instance != null && Instance.gameInitialized; }
		}

		protected override void Awake ()
		{
			Init ();
			base.Awake();
		}

		protected override void OnAwake ()
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			Constants.Layers.SetCollisionMatrixFromConstants ();
			ELLEDEX.Constants.Apps.SetCurrentApp (ELLEDEX.Constants.Apps.CurrentAppName.Underwater);

			GameObject localAddressableAssetsGo = new GameObject ();
			localAddressableAssetsGo.name = "Local";
			localAddressableAssetsGo.transform.SetParent (transform);
			localAddressableAssetsGo.transform.SetAsFirstSibling ();
            
			localAddressableAssetsGo = new GameObject ();
			localAddressableAssetsGo.name = "Global";
			localAddressableAssetsGo.transform.SetParent (transform);
			// Each holder is made first sibling, so "Global" ends at index 0 and "Local" at index
			// 1; GetChild(1) below is the "Local" holder.
			localAddressableAssetsGo.transform.SetAsFirstSibling ();
			
			ConsoleProDebug.LogToFilter ("GAUnderwaterManager not initialized for the moment", "NotImplemented");
			GAManagerUnderwater.Init (transform.GetChild(1));
			ScoreManager.Init (transform.GetChild(1));
			SceneInfoSubmarine.Init (transform.GetChild(1));

			IAPUnderwater.Init (transform.GetChild(1));
			// Called by method name, so renaming InitSObject breaks this call without a compile
			// error; it runs one second after the managers above are initialized.
			Invoke ("InitSObject", 1.0f);
			
		}

		void InitSObject ()
		{
			ScriptableObjectAddressable<PlayerCustomizationData>.LoadInstance ("UnderwaterPlayerCustomizationData", OnPlayerCustomizationInitialized);

		}
		
		void SetGameInitAfterAsyncOp (IAsyncOperation<PlayerCustomizationData> op)
		{
			ConsoleProDebug.LogToFilter ("game initialized", "Player");

			if (op.Status == AsyncOperationStatus.Succeeded) {
				PlayerCustomization = op.Result;
			}
			
			gameInitialized = true;

			if(OnGameInitializedCallback!=null){OnGameInitializedCallback();}
			OnGameLoaded ();
		}

		void OnPlayerCustomizationInitialized (PlayerCustomizationData pcd, bool succeed)
		{
			// A failed load leaves PlayerCustomization as it was, but the game is still marked
			// initialized.
			if (succeed) {
				PlayerCustomization = pcd;
			}
			gameInitialized = true;
			
			if(OnGameInitializedCallback!=null){OnGameInitializedCallback();}
			OnGameLoaded ();
		}
		
		void OnGameLoaded ()
		{

			// Chooses between the first-load path with a splash screen and a direct fade to the
			// menu.
			if (ScenesManager.LoadedFromManagerScene) {
				UnderwaterFirstSceneLoad ();
			} else {
				ScenesManager.Instance.FadeOut (1f);
				GAManager.SetCurrentScreen (ScreenType.main_menu_screen);
			}
		}

		public void UnderwaterFirstSceneLoad() {
			DebugManager.LogCanvas("called underwater firts scene load");
			// The listener is added before FirstSceneLoad starts.
			ScenesManager.Instance.AddOnSplashScreenFinishedListener(OnSplashScreenFinished);
			ScenesManager.Instance.FirstSceneLoad();
		}
		
		private void OnSplashScreenFinished() {
			DebugManager.LogCanvas("calling on splash screen finished");
			DebugManager.LogCanvas("Scenes maanager exists: " + (ScenesManager.Instance != null));
			// The main menu is loaded additively, on top of the scenes already open.
			ScenesManager.Instance.LoadSceneAdditive("JALRITO_Underwater_Main_Menu");
			DebugManager.Log("finished calling scenesmanager.instance.loadsceneadditive");
			GAManager.SetCurrentScreen(ScreenType.main_menu_screen);
			DebugManager.LogCanvas("logged current screen");
		}
	}
}
