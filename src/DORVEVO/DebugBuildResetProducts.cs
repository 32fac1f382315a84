/*
 * A click on the required Button wipes the stored player customization. It then puts the current
 * player back in the default costume and removes its detail, so both the saved data and the
 * visible character are reset.
 */
using UnityEngine;
using UnityEngine.UI;
using ELLEDEX;
using UnityEngine.Purchasing;
using DORVEVO.Constants;
using DORVEVO.Manager;

namespace DORVEVO
{
    [RequireComponent(typeof(Button))]
    public class DebugBuildResetProducts : MonoBehaviour
    {
        void Start()
        {
            this.GetComponent<Button>().onClick.AddListener(ResetCustomization);
        }

        void ResetCustomization()
        {
            PlayerCustomizationData.ResetPlayerCustomization();
            DORVEVO.Manager.PlayerController.Customization.ResetToDefaultCostume();
            DORVEVO.Manager.PlayerController.Customization.RemoveDetail();
        }
    }
}
