using System.Collections;
using System.Collections.Generic;
using ELLEDEX;
using UnityEngine;
using UnityEngine.SceneManagement;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace CR {
	public static class Tools
	{

		#region Scenes
		
		//This function can be use from any scene to load the game without passing from the main scene
		public static class Scenes
		{
			//Just a shortcut to load the right game scene
			public static void LoadRoadScene()
			{
				if(Singleton<ScenesManager>.Instance != null)
					Singleton<ScenesManager>.Instance.FadeAndLoadSceneAddressable("Roadworks_Game");
			}

            //Same process but for Addressables
			public static IEnumerator ReloadRoadSceneCR(bool fade = true)
			{
				if (fade)
					yield return Singleton<ScenesManager>.Instance.StartCoroutine(Singleton<ScenesManager>.Instance.Fade(1f));

				Singleton<ScenesManager>.Instance.InvokeBeforeSceneUnloaded();

				yield return SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene().buildIndex);
				
				Singleton<ScenesManager>.Instance.GetCam().gameObject.SetActive(true);

				WaitForEndOfFrame wfeof = new WaitForEndOfFrame ();
				yield return wfeof;

				yield return Singleton<ScenesManager>.Instance.StartCoroutine(Singleton<ScenesManager>.Instance.LoadSceneAndSetActive("Roadworks_Game"));
				
				Singleton<ScenesManager>.Instance.GetCam().gameObject.SetActive(false);

				yield return wfeof;
				
				Singleton<ScenesManager>.Instance.InvokeOnSceneLoaded(SceneManager.GetActiveScene().name);

				if (fade)
					yield return Singleton<ScenesManager>.Instance.StartCoroutine(Singleton<ScenesManager>.Instance.Fade(0f));
			}
		}
		#endregion
	}
}
