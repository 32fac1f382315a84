/*
 * Remembers the player's position and the map scene last unloaded, by listening to
 * ScenesManager.OnBeforeSceneUnloaded, and can load that map again. Start subscribes both
 * handlers, OnDestroy removes them, and LoadLastMapScene turns the stored enum back into a scene
 * name before fading to it.
 */
using UnityEngine;

using ELLEDEX;
using DORVEVO.Constants;

namespace DORVEVO.Manager {
	public class SceneInfoSubmarine : Singleton<SceneInfoSubmarine> {
		public Vector3 lastPlayerPosition;

		public SceneNames.SceneName lastMapScene = SceneNames.SceneName.MainMenu;
		void Start() {
			// Reset at Start, so the value stays MainMenu until a scene unload is seen.
			lastMapScene = SceneNames.SceneName.MainMenu;

			ScenesManager.OnBeforeSceneUnloaded += SavePlayerPosition;
			ScenesManager.OnBeforeSceneUnloaded += AssignMapScene;
		}

		public void LoadLastMapScene() {
			
			string sceneName = SceneNames.GetSceneFromEnum(lastMapScene);
			
			if (SoundManager.Settings != null) {
				SoundManager.Settings.PlayGoBackButtonSound();
			}

			ScenesManager.Instance.FadeAndLoadSceneAddressable(sceneName);
		}

		private void OnDestroy() {
			ScenesManager.OnBeforeSceneUnloaded -= SavePlayerPosition;
			ScenesManager.OnBeforeSceneUnloaded -= AssignMapScene;
		}

		private void SavePlayerPosition(string sceneName) {
			// With no player, the previous position is kept.
			if (PlayerController.Transform == null) { return; }
			this.lastPlayerPosition = PlayerController.Transform.position;
		}

		private void AssignMapScene(string sceneName) {
			// Names are compared exactly, and any unlisted name resets the value to MainMenu.
			if (sceneName.Equals("JALRITO_Underwater_Main_Menu")) {
				this.lastMapScene = SceneNames.SceneName.MainMenu;
			} else if(sceneName.Equals("Underwater_Summer_Map")) {
				this.lastMapScene = SceneNames.SceneName.SummerMap;
			} else if (sceneName.Equals("Underwater_Winter_Map")) {
				this.lastMapScene = SceneNames.SceneName.WinterMap;
			} else if (sceneName.Equals("Underwater_Night_Map")) {
				this.lastMapScene = SceneNames.SceneName.NightMap;
			} else if (sceneName.Equals("Underwater_Alien_Map")) {
				this.lastMapScene = SceneNames.SceneName.AlienMap;
			} else {
				this.lastMapScene = SceneNames.SceneName.MainMenu;
			}
		}
	}
}
