using ELLEDEX;
using ELLEDEX.IAP;
using UnityEngine;
using UnityEngine.Purchasing;

[CreateAssetMenu(fileName = "[GAME]_[PRODUCTID].asset", menuName = "IAP/New Product", order = 0)]
public class IAPProductDataScriptableObject : ScriptableObject
    { 
    /// <summary>
    /// The store id of the product where you need to define using the same consts 
    /// from your store (google play store, Ios apple store or amazon store)
    /// </summary>
    public string storeProductId;

    /// <summary>
    /// here you can add more other products id if this product is one product for all
    /// like for example: item 1 (storeProductId) will include corn (other included product id for example)
    /// </summary>
    public string[] otherIncludedProductsId;

    /// <summary>
    /// product texts (title id and description id and icon address)
    /// selecting the localizated string asset in your localized string asset (Loc KEY)
    /// </summary>
    public string titleId;

    public string descriptionId;

    public string iconAddress;

    /// <summary>
    /// selecting the product type
    /// cosumable is for products that can be used multi-times or hold more than one instance at the same time.
    /// non_cosumable it will grant one time (eg: adds removal)
    /// </summary>
    public ProductType productType = ProductType.NonConsumable;

    /// <summary>
    /// sales
    /// </summary>
    public bool onSales = false;

    public bool showStar = false;
    #region PRODUCT ASSETS ADDREESSABLE


    public void AddProductToBuilder(ConfigurationBuilder builder)
        {
            // Only storeProductId is registered with the builder, under productType.
            builder.AddProduct(storeProductId, productType);
        }

   #endregion

/// <summary>
/// returns the localized product price. 
/// the only way to have the localized text is when the store initliaize
/// </summary>
/// <returns></returns>
    public string GetLocalizedPriceString()
        {
            return Singleton<IAPManager>.Instance.GetLocalizedProductPriceString(this.storeProductId, "***");

        }

        public bool IsProductBought()
        {
            // A product counts as bought when the PlayerPrefs int under its store id is at least
            // 1; a missing key reads as 0, so it counts as not bought.
            return PlayerPrefs.GetInt(storeProductId, 0) >= 1;
        }

        string m_iconAssetName = string.Empty;

        public void ReleaseIconAsset()
        {
            // The asset name is worked out once from iconAddress and cached. Only a .png or .jpg
            // suffix is stripped, and the name is cut at its first dot, so "UI/Icons/gem.v2.png"
            // gives "gem".
            if (string.IsNullOrEmpty(m_iconAssetName))
            {
                if (!string.IsNullOrEmpty(iconAddress))
                {
                    var splittedPath = iconAddress.Split('/');
                    m_iconAssetName = splittedPath[splittedPath.Length - 1];
                    if (m_iconAssetName.EndsWith(".png") || m_iconAssetName.EndsWith(".jpg"))
                        m_iconAssetName = m_iconAssetName.Split('.')[0];
                }
            }

            // With no iconAddress there is no name, so nothing is released.
            if (!string.IsNullOrEmpty(m_iconAssetName))
                AddressablesManager.ReleaseAsset(m_iconAssetName);
        }
    }
