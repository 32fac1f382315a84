/*
 * Shows or hides its own GameObject depending on IAPUnderwater.AllProductsBought. It re-checks on
 * every enable and whenever IAPManager raises OnPurchaserInitialized. The handler is added in
 * Awake and removed in OnDestroy, so a destroyed object gets no later callbacks.
 */
using DORVEVO.IAP;
using ELLEDEX;
using ELLEDEX.IAP;
using UnityEngine;

namespace DORVEVO
{
    public class ActivateDependingOfUserTypeUnderwater : MonoBehaviour
    {
        /// <summary>
        /// True shows the object only when AllProductsBought is true; false shows it only when that
        /// flag is false.
        /// </summary>
        public bool activateIfFullVersion = false;

        void Awake()
        {
            IAPManager.OnPurchaserInitialized += ActivateDependingOfFullVersion;
        }

        private void OnEnable()
        {
            ActivateDependingOfFullVersion();
        }

        public void ActivateDependingOfFullVersion()
        {
            if (activateIfFullVersion)
            {
                gameObject.SetActive(IAPUnderwater.AllProductsBought);
            }
            else
            {
                gameObject.SetActive(!IAPUnderwater.AllProductsBought);
            }
        }

        void OnDestroy()
        {
            IAPManager.OnPurchaserInitialized -= ActivateDependingOfFullVersion;
        }
    }
}
