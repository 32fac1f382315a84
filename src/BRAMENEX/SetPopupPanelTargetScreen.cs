/*
 * Sets FirebaseAnalytics.currentFirebaseScreen to newScreenName whenever the attached Button is
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRAMENEX
{
[RequireComponent(typeof(Button))]
public class SetPopupPanelTargetScreen : MonoBehaviour {

	public string newScreenName = "forParents";

	void Start () 
	{
		GetComponent<Button>().onClick.AddListener(OnButtonClicked);
	}

	void OnButtonClicked()
	{
		FirebaseAnalytics.currentFirebaseScreen = newScreenName;
	}
}
}
