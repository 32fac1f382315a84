using CR;
using ELLEDEX;
using UnityEngine;

namespace CR
{
	//This class modifies the Color shader value (white by default) to not show the red tone we need as default for the tutorial bricos
	[ExecuteInEditMode]
	public class CorrectSpritesDefault : MonoBehaviour
	{
		void OnEnable () {
			// This changes sharedMaterial, so every renderer using that material turns white, and
			// in edit mode the material asset itself changes.
			GetComponent<SpriteRenderer> ().sharedMaterial.SetColor ("_Color", Color.white);
		}
	}
}
