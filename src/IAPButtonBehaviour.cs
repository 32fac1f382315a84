using System.Collections;
using ELLEDEX;
using ELLEDEX.IAP;
using Polyglot;
using UnityEngine;
using UnityEngine.ResourceManagement;
using UnityEngine.UI;

/// <summary>
/// One product row of the catalogue store: title, description, icon and price, and a buy button
/// that opens the parent gate before the purchase.
/// </summary>
public class IAPButtonBehaviour : MonoBehaviour
{
    [SerializeField] Text titleText = null;
    [SerializeField] Text descriptionText = null;
    [SerializeField] Text priceText = null;
    public Image iconImage;
    [SerializeField] GameObject starObject = null;
    [SerializeField] GameObject salesObject = null;
    [SerializeField] GameObject boughtObject = null;
    [SerializeField] Button buyButton = null;

    IAPProductDataScriptableObject m_product;

    /// <summary>
    /// Fills the row from the product and waits for its icon; a null product hides the row.
    /// </summary>
    public IEnumerator Initialize(IAPProductDataScriptableObject product)
    {
        m_product = product;
        gameObject.SetActive(product != null);
        if (product == null)
        {
            yield break;
        }

        if (titleText) titleText.text = Localization.Get(product.titleId);
        if (descriptionText) descriptionText.text = Localization.Get(product.descriptionId);
        if (priceText) priceText.text = product.GetLocalizedPriceString();
        if (starObject) starObject.SetActive(product.showStar);
        if (salesObject) salesObject.SetActive(product.onSales);

        if (buyButton)
        {
            buyButton.onClick.RemoveAllListeners();
            buyButton.onClick.AddListener(OnBuyClicked);
        }

        if (iconImage && !string.IsNullOrEmpty(product.iconAddress))
        {
            IAsyncOperation<Sprite> iconOp = AddressablesManager.LoadAsset<Sprite>(product.iconAddress);
            yield return iconOp;
            if (iconOp.Status == AsyncOperationStatus.Succeeded)
            {
                iconImage.sprite = iconOp.Result;
            }
        }

        SetUIDependingOnProductBought();
    }

    void OnBuyClicked()
    {
        string productId = m_product.storeProductId;
        UIManager.ParentsVerificationTools.OpenCalculator(() => Singleton<IAPManager>.Instance.BuyProductWithID(productId));
    }

    /// <summary>
    /// Shows the bought state when the product, or a product it includes, is bought, and stops buying.
    /// </summary>
    public void SetUIDependingOnProductBought()
    {
        if (m_product == null)
        {
            return;
        }

        bool bought = m_product.IsProductBought();
        if (m_product.otherIncludedProductsId != null)
        {
            foreach (string includedId in m_product.otherIncludedProductsId)
            {
                bought |= PlayerPrefs.GetInt(includedId, 0) >= 1;
            }
        }

        if (boughtObject) boughtObject.SetActive(bought);
        if (priceText) priceText.gameObject.SetActive(!bought);
        if (buyButton) buyButton.interactable = !bought;
    }
}
