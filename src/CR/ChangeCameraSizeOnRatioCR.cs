/*
 * Sets the attached camera's orthographic size once at Start: bigRatioSize above aspect 1.55,
 * smallRatioSize otherwise, with specialGrueSize used on narrower screens when a DataRoadworks has
 * carID 3 or -1.
 */
using CR.Managers;
using ELLEDEX.Functions;
using UnityEngine;

namespace CR
{
	[RequireComponent(typeof(Camera))]
	[ExecuteInEditMode]
	public class ChangeCameraSizeOnRatioCR :  MonoBehaviour {

		public float bigRatioSize = 7.7f;
		public float smallRatioSize = 10f;

		DataRoadworks saveParams;
		public bool useBigCarsSpecialSize = true;
		public float specialGrueSize = 9f;

		void Start()
		{
			bool isScreenBigFormat = ScreenInfo.GetAspectRatio() > 1.55f;

			saveParams = FindObjectOfType<DataRoadworks>();

			if (!isScreenBigFormat && useBigCarsSpecialSize && saveParams != null)
			{
				if (saveParams.carID == 3 || saveParams.carID == -1)
					GetComponent<Camera>().orthographicSize = specialGrueSize;
				else
					GetComponent<Camera>().orthographicSize = isScreenBigFormat ? bigRatioSize : smallRatioSize;
			}
			else
				GetComponent<Camera>().orthographicSize = isScreenBigFormat ? bigRatioSize : smallRatioSize;
		}
	}
}
