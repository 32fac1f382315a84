/*
 * At start, assigns localized title sprites to two UI images based on the device language, with
 * fixed English sprites as the fallback. It scans localizedImages for the first entry whose
 * language equals Application.systemLanguage. It loads that entry's two sprite names through
 * ComponentUtility.GetSpriteFromResources under the two folder constants.
 */
using UnityEngine;
using ELLEDEX.Functions;
using UnityEngine.UI;
using ELLEDEX;

public class AssignSpriteDependingOnDeviceLanguage : MonoBehaviour {
	public Image imageTitleRenderer;
	public Image tomLocalizedImage;
	public LocalizedImage [] localizedImages;

	//helper to test different languages in the editor.
	[Header ("Editing Tools")]
	public bool testLanguage;
	public int languageTestIndex;

	const string tom_title_path = "Textures/Localization/tom_title/";
	const string carl_title_path = "Textures/Localization/carl_title/";

	void Start () {
		Sprite carlTitle = null;
		Sprite tomTitle = null;

		// The first matching entry wins, and later entries for the same language are ignored. When
		// the system language is Unknown, no entry is checked, so both images get the fallback.
		for (int i = 0; i < localizedImages.Length; i++) {
			if (Application.systemLanguage != SystemLanguage.Unknown) {
				if (Application.systemLanguage.Equals (localizedImages [i].language)) {
					carlTitle = ComponentUtility.GetSpriteFromResources (carl_title_path + localizedImages [i].carlTitleName);
					tomTitle = ComponentUtility.GetSpriteFromResources (tom_title_path + localizedImages [i].tomTitleName);
					break;
				}
			}
		}

		// Each image slot is optional, and a null slot is skipped. The fallback also applies when
		// a matching entry was found but its loaded sprite is null.
		if(imageTitleRenderer != null)
			imageTitleRenderer.sprite = carlTitle != null ? carlTitle : ComponentUtility.GetSpriteFromResources(carl_title_path + "en");
		if ( tomLocalizedImage != null)
			tomLocalizedImage.sprite = tomTitle != null ? tomTitle : ComponentUtility.GetSpriteFromResources(tom_title_path + "title_eng");
	}

	[System.Serializable]
	public struct LocalizedImage {
		public SystemLanguage language;
		public string unknownUnityLanguageString;

		public string carlTitleName;
		public string tomTitleName;
	}
}
