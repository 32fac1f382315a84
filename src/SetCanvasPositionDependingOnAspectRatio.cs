/*
 * Places a UI RectTransform at one of two anchored positions, and optionally one of two sizes,
 * depending on whether the aspect ratio from ScreenInfo is at least 1.55. In play mode it applies
 * once at Start and then disables itself. In edit mode it reapplies on every Update, so changes
 * show at once.
 */
using UnityEngine;
using ELLEDEX.Functions;

[ExecuteInEditMode]
public class SetCanvasPositionDependingOnAspectRatio : MonoBehaviour {

	public Vector2 bigRatioAnchoredPosition;
	public Vector2 smallRatioAnchoredPosition;

	public bool updateCanvasSize;
	public Vector2 bigRatioSize;
	public Vector2 smallRatioSize;

	void Start () {
		if (Application.isPlaying){
			SetPosition();
			enabled = false;
		}
		
	}

	void Update () {
		if (!Application.isPlaying){
			SetPosition();
		}
	}

	void SetPosition(){
		RectTransform rect = GetComponent<RectTransform>();

		if (rect){
			var bigRatio = ScreenInfo.GetAspectRatio() >= 1.55f;
			rect.anchoredPosition = (bigRatio) ? bigRatioAnchoredPosition : smallRatioAnchoredPosition;
			if (updateCanvasSize){
				rect.sizeDelta = bigRatio ? bigRatioSize : smallRatioSize;
			}

		}else{
			Debug.LogError("No rect transform found");
		}
	}
}
