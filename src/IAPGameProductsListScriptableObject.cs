/*
 * Asset that describes one game's in-app purchase catalogue: an id, a localization table, a
 * full-version product and products grouped into categories. ImportLocalizationAtRuntime loads the
 * TSV text into Polyglot under catalogueId. AddProductsToBuilder registers the products from every
 * category with a Unity Purchasing ConfigurationBuilder.
 */
using System.Collections.Generic;
using Polyglot;
using UnityEngine;
using UnityEngine.Purchasing;

[CreateAssetMenu(fileName = "IAP_[GAME]_Catalogue.asset", menuName = "IAP/IAP Game Catalogue", order = 0)]
public class IAPGameProductsListScriptableObject : ScriptableObject
{
	public string catalogueId;
	public TextAsset localizationAsset;
	public IAPProductDataScriptableObject fullProduct;
	public IAPProductsInCategory[] categories;

	public void ImportLocalizationAtRuntime()
	{
		if (localizationAsset != null)
		{
			Polyglot.LocalizationImporter.ImportTextFileAtRuntime(catalogueId, localizationAsset.text, LocalizationAssetFormat.TSV);
		}
		else
		{
			Debug.LogError("trying to import an unexisting localization file for catalogue: " + catalogueId);
		}
	}
	
	public void AddProductsToBuilder(ConfigurationBuilder builder)
	{
		// Only products inside categories are visited here. A null categories array or a null
		// products list throws, while empty ones add nothing.
		for (int i = 0; i < categories.Length; i++)
		{
			int productsCount = categories[i].products.Count;
			for (int j = 0; j < productsCount; j++)
			{
				categories[i].products[j].AddProductToBuilder(builder);
			}
		}
	}
}

[System.Serializable]
public class IAPProductsInCategory
{
	public string categoryId;
	public string localizedIdKey;
	public bool withStar;
	public List<IAPProductDataScriptableObject> products;
}
