/*
 * Reports unlock state from PlayerPrefs integer flags, where 1 or more counts as bought and the
 * full-product flag unlocks each individual product. BuyAllProductsForced and ResetPurchases write
 * all four flags together and, only in play mode, invoke IAPManager.OnProductBoughtCallbackString
 * with an empty string.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

using ELLEDEX.IAP;
using ELLEDEX;
using System.Security.Cryptography.X509Certificates;

namespace DORVEVO.IAP {
	public class IAPUnderwater : Singleton<IAPUnderwater> {

		public static bool WinterProductBought{
			get{
				return (PlayerPrefs.GetInt("cs_full_product", 0) >= 1) || PlayerPrefs.GetInt("cs_winter_product", 0) >= 1;
			}
		}
		public static bool NightProductBought{
			get{
				return (PlayerPrefs.GetInt("cs_full_product", 0) >= 1) || PlayerPrefs.GetInt("cs_night_product", 0) >= 1;
			}
		}
		public static bool AlienProductBought{
			get{
				return (PlayerPrefs.GetInt("cs_full_product", 0) >= 1) || PlayerPrefs.GetInt("cs_alien_product", 0) >= 1;
			}
		}
		public static bool AllProductsBought{
			get{
				// True with the full flag alone, or when all three individual flags are set.
				return (PlayerPrefs.GetInt("cs_full_product", 0) >= 1) || (PlayerPrefs.GetInt("cs_winter_product", 0) >= 1 && PlayerPrefs.GetInt("cs_night_product", 0) >= 1 && PlayerPrefs.GetInt("cs_alien_product", 0) >= 1);
			}
		}
		public static bool NoProductsBought{
			get{
				if (PlayerPrefs.GetInt("cs_winter_product", 0) >= 1) {
					return false;
				}
				return PlayerPrefs.GetInt("cs_winter_product", 0) < 1 && PlayerPrefs.GetInt("cs_night_product", 0) < 1 && PlayerPrefs.GetInt("cs_alien_product", 0) < 1;
			}
		}

		public static void BuyAllProductsForced(){
			PlayerPrefs.SetInt("cs_winter_product", 1);
			PlayerPrefs.SetInt("cs_night_product", 1);
			PlayerPrefs.SetInt("cs_alien_product", 1);
			PlayerPrefs.SetInt("cs_full_product", 1);
			
			// Outside play mode the flags change with no callback.
			if (Application.isPlaying) {
				IAPManager.OnProductBoughtCallbackString?.Invoke (string.Empty);
			}
		}

		public static void ResetPurchases(){
			PlayerPrefs.SetInt("cs_winter_product", 0);
			PlayerPrefs.SetInt("cs_night_product", 0);
			PlayerPrefs.SetInt("cs_alien_product", 0);
			PlayerPrefs.SetInt("cs_full_product", 0);
			
			if (Application.isPlaying) {
				IAPManager.OnProductBoughtCallbackString?.Invoke (string.Empty);
			}
		}
	}
}
