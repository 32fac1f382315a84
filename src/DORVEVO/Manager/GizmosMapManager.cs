/*
 * Singleton that also runs in edit mode and holds the toggles for debug gizmos. OnEnable calls
 * Init when no instance exists, and ShowGizmos returns false while there is none.
 */
using UnityEngine;

using DORVEVO.Manager;
using ELLEDEX;

namespace DORVEVO.Manager {
	[ExecuteInEditMode]
	public class GizmosMapManager : Singleton<GizmosMapManager> {
		public bool showGizmos = true;
		public bool showFishZones = true;
		public bool showCameraSizes = true;
		public bool showAnimationTriggers = true;
		public bool showBezierPaths = true;
		public bool showBubbleZones = true;

		void OnEnable (){
			if (Instance == null) {
				Init ();
			}
		}

		public static bool ShowGizmos(){
			return Instance != null && Instance.showGizmos;
		}
	}
}
