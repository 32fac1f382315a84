/*
 * Wraps a row of map pieces around the player on x. Each frame, a piece more than playerMargins
 * right of the player moves back by xMargin, and one more than that to the left moves forward by
 * it.
 */
using UnityEngine;

using DORVEVO.Manager;

namespace DORVEVO {
	public class MapLooper : MonoBehaviour {
		public Transform[] mapPieces;
		public float xMargin;
		public float playerXPosition;
		public float playerMargins = 30f;

		
		Vector3 replacedPosition;

		void Start() {
			// The span is the sum of the last and first pieces' world x at Start, e.g. 150 and −50
			// give 100; at least one piece is needed.
			xMargin = mapPieces[mapPieces.Length-1].position.x + mapPieces[0].position.x;
            
		}

		// Update is called once per frame
		void Update () {
			// Does nothing until a player exists.
			if (PlayerController.Transform == null) { return; }
			playerXPosition = PlayerController.Transform.position.x;
			for (int i = 0; i < mapPieces.Length; i++) {
				// Destroyed or unset pieces are skipped.
				if (mapPieces[i] == null) { continue; }
				if (mapPieces [i].position.x > playerXPosition + playerMargins) {
					
					replacedPosition = mapPieces [i].position;
					replacedPosition.x -= xMargin;
					mapPieces [i].position = replacedPosition;

				} else if (mapPieces [i].position.x < playerXPosition - playerMargins) {
					replacedPosition = mapPieces [i].position;
					replacedPosition.x += xMargin;
					mapPieces [i].position = replacedPosition;
				}
			}
		}
	}
}
