/*
 * Wires the attached Button so that clicking it calls IAPUnderwater.BuyAllProductsForced.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class BuyAllUnderwaterTest : MonoBehaviour
{
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(DORVEVO.IAP.IAPUnderwater.BuyAllProductsForced);
    }
}
