/*
 * Writes five colours into the renderer's property block as _Color1 to _Color5, recolouring the
 * object without editing a shared material. Start applies a random palette, or baseColors when
 * swapRandomColourAtStart is off. SwapColor either sets the colours at once or starts LerpColor,
 * which fades from the previous baseColors to the new ones over about half a second; baseColors
 * always ends up holding the latest array, which the fade reads as its target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CR {

	[ExecuteInEditMode]
	public class SwapColour : MonoBehaviour {
		public bool swapRandomColourAtStart = true;
		public Color[] baseColors;
		public colorPalettes[] palettes;
		[Header("Edit Mode")]
		public bool updateColorsInEditor = true;
		
		Color[] oldColors;
		MaterialPropertyBlock matPropBlock;
		Renderer rend;
		
		public int paletteIndex; //NOT USING IT AT THE MOMENT, USING RANDOM RANGE INSTEAD


		#region Monobehaviour Functions

		void Start () {
			matPropBlock = new MaterialPropertyBlock();
			rend = GetComponent<Renderer>();

			if (swapRandomColourAtStart) {
				SwapColor(palettes[ELLEDEX.DataManager.GetRandomRange(0, palettes.Length)].colors, false);
			}else
				SwapColor(baseColors, false);

		}

		void Update() {

		}
		#endregion


		[Serializable]
		public class colorPalettes {
			public Color[] colors;
		}
		/// <summary>
		/// Each array must hold at least five colours, since indexes 0 to 4 are read.
		/// </summary>
		public void SwapColor(Color[] colorArray, bool tweenColors = false)  {

			if (!tweenColors) {
                rend.GetPropertyBlock(matPropBlock);
                matPropBlock.SetColor("_Color1", (colorArray[0]));
                matPropBlock.SetColor("_Color2", (colorArray[1]));
                matPropBlock.SetColor("_Color3", (colorArray[2]));
                matPropBlock.SetColor("_Color4", (colorArray[3]));
                matPropBlock.SetColor("_Color5", (colorArray[4]));

                rend.SetPropertyBlock(matPropBlock);
            }
			if (tweenColors) {
				// Kept before baseColors is replaced below; the coroutine's first pass runs before
				// that, at progress 0, so it shows the old colours.
				oldColors = baseColors;
				StartCoroutine (LerpColor ());
			}
			baseColors = colorArray;
		}
		
		IEnumerator LerpColor () {

			float duration = .5f; //Seconds
			float smoothness = 0.02f; //the smaller, the smoother
			float progress = 0; //Progress so far, 1.0 being we reached the goal
			// 0.02 / 0.5 = 0.04 per step, so about 25 steps of 0.02 s reach progress 1.
			float increment = smoothness / duration; //The amount of change to apply
			while (progress < 1){
				rend.GetPropertyBlock(matPropBlock);
                matPropBlock.SetColor("_Color1", Color.Lerp(oldColors[0], baseColors[0], progress));
                matPropBlock.SetColor("_Color2", Color.Lerp(oldColors[1], baseColors[1], progress));
                matPropBlock.SetColor("_Color3", Color.Lerp(oldColors[2], baseColors[2], progress));
                matPropBlock.SetColor("_Color4", Color.Lerp(oldColors[3], baseColors[3], progress));
                matPropBlock.SetColor("_Color5", Color.Lerp(oldColors[4], baseColors[4], progress));

                rend.SetPropertyBlock(matPropBlock);
                progress += increment;
				yield return new WaitForSeconds(smoothness);
			}

			yield return true;
		}
	}
}
