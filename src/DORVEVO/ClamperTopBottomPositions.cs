/*
 * Holds a top and a bottom Transform plus a tag for player, camera or other.
 */
using UnityEngine;

namespace DORVEVO {
	public class ClamperTopBottomPositions : MonoBehaviour {
		public Transform topPos;
		public Transform bottomPos;
		public enum ClamperType {
			Player, Camera, Other
		}
		public ClamperType Type = ClamperType.Other;

	}
}
