/*
 * Shows or hides its own GameObject by the "full_product" preference: with activateIfFullVersion
 * set it is active only at 1, otherwise only at 0.
 */
using ELLEDEX.IAP;
using UnityEngine;
using UnityEngine.Events;

namespace CR
{
	public class ActivateDependingOfUserTypeCR : MonoBehaviour
	{
		public bool activateIfFullVersion;

		void Awake()
		{
			// The handler is static-event based, so purchases re-evaluate visibility even while
			// inactive; OnDestroy removes it.
			IAPManager.OnProductBoughtCallbackString += ActivateDependingOfFullVersion;
		}

		void OnEnable()
		{
			ActivateDependingOfFullVersion();
		}

		public void ActivateDependingOfFullVersion(string productId = "")
		{
			if (activateIfFullVersion)
			{
				this.gameObject.SetActive(PlayerPrefs.GetInt("full_product") == 1);
			}
			else
			{
				this.gameObject.SetActive(PlayerPrefs.GetInt("full_product") == 0);
			}
		}

		void OnDestroy()
		{
			IAPManager.OnProductBoughtCallbackString -= ActivateDependingOfFullVersion;
		}
	}
}
