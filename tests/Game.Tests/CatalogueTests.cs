/*
 * Tests the store catalogue screen. StartWithCatalogue builds a catalogue asset in code, with a
 * tab-separated localization table, a full product and two categories. It registers a manager
 * scene that adds the store canvas wired to that asset, starts the game and opens the store. The
 * shop field is set only while that scene is built, so it is null until StartGame has run. Each
 * test then taps through UIClick, lets engine time pass, and reads the store's rows, the category
 * selectors, PlayerPrefs and the log.
 */
using System.Collections.Generic;
using System.Linq;
using ELLEDEX;
using ELLEDEX.IAP;
using Host;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CatalogueTests : GameTest
    {
        GetFullVersionCanvasWithEvraLioWorld shop;

        static IAPProductDataScriptableObject Product(string id)
        {
            var product = ScriptableObject.CreateInstance<IAPProductDataScriptableObject>();
            product.storeProductId = id;
            // The title id is the upper-cased store id, so it matches the table's keys:
            // "cs_winter_product" gives "CS_WINTER_PRODUCT", which reads "Winter map".
            product.titleId = id.ToUpper();
            product.iconAddress = "IAP/Icons/" + id + ".png";
            return product;
        }

        static IAPButtonBehaviour Row(string name)
        {
            return Engine.Prefab(name, go =>
            {
                go.AddComponent<RectTransform>();
                Build.Wire(go.AddComponent<IAPButtonBehaviour>());
            }).GetComponent<IAPButtonBehaviour>();
        }

        // The manager scene as the game has it, with the catalogue store as the app's paywall.
        void StartWithCatalogue()
        {
            var catalogue = ScriptableObject.CreateInstance<IAPGameProductsListScriptableObject>();
            catalogue.catalogueId = "shop";
            // The first row names the columns (Key, English). No row covers CS_FULL_PRODUCT, and
            // the second test expects that title shown as "[CS_FULL_PRODUCT]".
            catalogue.localizationAsset = new TextAsset("Key\tEnglish\nCS_WINTER_PRODUCT\tWinter map\nCS_NIGHT_PRODUCT\tNight map");
            catalogue.fullProduct = Product("cs_full_product");
            catalogue.categories = new[]
            {
                new IAPProductsInCategory { categoryId = "Maps", withStar = true, products = new List<IAPProductDataScriptableObject> { Product("cs_winter_product"), Product("cs_night_product") } },
                new IAPProductsInCategory { categoryId = "Everything", products = new List<IAPProductDataScriptableObject> { catalogue.fullProduct } },
            };
            // This runs before StartGame, ahead of any row the store builds.
            catalogue.ImportLocalizationAtRuntime();
            // The builder runs when the game loads the manager scene. The shop field is assigned
            // inside it.
            Engine.RegisterScene(GameHost.ManagerScene, () =>
            {
                ManagerSceneBuilder.Build();
                Canvas canvas = Build.Canvas("Shop");
                var selector = Engine.Prefab("Category", go =>
                {
                    go.AddComponent<RectTransform>();
                    // The tests expect a selector that is not the current one to take this blue,
                    // and the current one to be white.
                    Build.Wire(go.AddComponent<IAPCategorySelector>()).feedbackColor = Color.blue;
                }).GetComponent<IAPCategorySelector>();
                shop = Build.Wire(Build.Add<GetFullVersionCanvasWithEvraLioWorld>(canvas.gameObject,
                    ("IAPCatalogue", catalogue),
                    ("getFullVersionButton", Row("FullVersion")),
                    ("categorySelectorButtonPrefab", selector),
                    ("productElementPrefab", Row("Product")),
                    ("starPrefab", Engine.Prefab("Star", go => go.AddComponent<RectTransform>()))));
                // This swaps the prefab reference for a copy placed under the store canvas. From
                // here on, getFullVersionButton is a scene object.
                shop.getFullVersionButton = Object.Instantiate(shop.getFullVersionButton, canvas.transform);
            });
            StartGame();
            // This checks that the store built in the scene is the one UIManager took as its
            // full-version tool, before opening it.
            Assert.Same(shop, UIManager.GetFullVersionTools);
            UIManager.GetFullVersionTools.Open(false);
            Engine.Run(1f);
        }

        /// <summary>
        /// Reads each row's private titleText, in the order the rows sit under productsParent.
        /// </summary>
        Text[] RowTitles => shop.productsParent.GetComponentsInChildren<IAPButtonBehaviour>().Select(row => (Text)Engine.Get(row, "titleText")).ToArray();

        [Fact]
        public void CatalogueListsTheFirstCategoryAndSwitchesOnATap()
        {
            StartWithCatalogue();

            Assert.Same(shop, IAPManager.Instance.IAPHandler);
            Assert.Equal(new[] { "Winter map", "Night map" }, RowTitles.Select(t => t.text));
            Assert.Equal(Color.white, shop.currentCategorySelector.text.color);
            // Child 1 is the "Everything" selector, the second entry in catalogue.categories.
            IAPCategorySelector everything = shop.categoriesParent.GetChild(1).GetComponent<IAPCategorySelector>();
            Assert.False(everything.separator.activeSelf);

            UIClick.Click(everything.button.gameObject);
            // One second of engine time passes so the store can rebuild its rows before they are
            // read.
            Engine.Run(1f);

            // After the switch, the only row is the full product. Its untranslated key shows in
            // brackets.
            Assert.Equal(new[] { "[CS_FULL_PRODUCT]" }, RowTitles.Select(t => t.text));
            Assert.Equal(Color.blue, shop.categoriesParent.GetChild(0).GetComponent<IAPCategorySelector>().text.color);
        }

        [Fact]
        public void BuyingARowBehindTheGateMarksItBought()
        {
            StartWithCatalogue();
            IAPButtonBehaviour winter = shop.productsParent.GetChild(0).GetComponent<IAPButtonBehaviour>();
            StandInStore.ApproveNextPurchase();

            UIClick.Click(((Button)Engine.Get(winter, "buyButton")).gameObject);
            Engine.Run(1f);
            // The buy tap leads to the parent gate, which Calculator answers with the correct sum
            // before waiting for its feedback.
            Calculator.Answer(right: true);

            // A completed purchase is stored as 1 under the store product id.
            Assert.Equal(1, PlayerPrefs.GetInt("cs_winter_product"));
            Assert.True(((GameObject)Engine.Get(winter, "boughtObject")).activeSelf);
            Assert.False(((Button)Engine.Get(winter, "buyButton")).interactable);
            Assert.True(Logged("purchase_completed_cs_winter_product"));
            // Buying a single product leaves the subscription flag unset.
            Assert.False(JALRITO.Managers.IAPEvraLioWorld.IsSubscribed);
        }
    }
}
