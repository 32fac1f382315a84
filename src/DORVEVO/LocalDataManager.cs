/*
 * Keeps one LocalData asset loaded lazily from Resources. It holds the session info and a list of
 * local file paths. The static helpers act on that asset or on DataManager.UserInfo.
 */
using System.Collections.Generic;
using UnityEngine;
using ELLEDEX;

namespace DORVEVO {
	[CreateAssetMenu (fileName = "LocalData.asset", menuName = "Custom/Underwater Local Data Config", order = 1)]
	public class LocalDataManager : ScriptableObject {
		static LocalDataManager instance;
		[Header ("GA Session")]
		public UserSessionInfoUnderwater UserSession = new UserSessionInfoUnderwater ();
		[Header ("Data Paths")]
		public List<string> LocalFilePaths = new List<string>();

		public static LocalDataManager Instance {
			get {
				// On a failed load this logs an error and still returns null.
				if (!HasInstance) {
					Debug.LogError ("Could not load Localization Settings from Resources");
				}
				return instance;
			}
			set {
				instance = value;
			}
		}
		
		/// <summary>
		/// While nothing is cached, every access tries Resources.Load again.
		/// </summary>
		static bool HasInstance {
			get {
				if (instance == null) {
					instance = Resources.Load<LocalDataManager> ("LocalData");
				}
				return instance != null;
			}
		}

		public static void ClearLocalPathsStatic() {
			// Does nothing when the asset cannot be loaded.
			if (Instance) {
				Instance.ClearLocalPaths ();
			}
		}

		public void ClearLocalPaths() {
			this.LocalFilePaths.Clear ();
		}

		public static void ClearUserDataWithoutPlayerPrefsStatic() {
			if (DataManager.UserInfo != null) {
				DataManager.UserInfo.ClearData ();
			} else {
				Debug.LogError ("something went wrong, reimplement this function");
			}
		}
	}
}
