using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELLEDEX.Interfaces;
using Polyglot;
using static ELLEDEX.UIManager;
using UnityEngine;
using UnityEngine.Events;

#pragma warning disable 0649

namespace ELLEDEX.IAP
{
	using UnityEngine.Purchasing;
	using UnityEngine.Purchasing.Extension;
	using UnityEngine.Purchasing.Security;

	//Let's make sure we have Polyglot SDK installed
#if POLYGLOT
	using Polyglot;
#endif

	public class IAPManager : Singleton<IAPManager>, IStoreListener
	{
		[System.Serializable]
		public class SubscriptionReceiptInfo
		{
			//this class is for serialization
			public string productId;
			public bool isSubscribed;
			public bool isExpired;
			public bool isCancelled;
			public bool isFreeTrial;
			public bool isAutoRenewing;
			public DateTime finishDateTime;
			public DateTime nowDateTime;
			public long nowDateFileTime;
			public TimeSpan remainingTime;
			public long finishDateFileTime;
			public SubscriptionReceiptInfo()
			{
				isSubscribed = true;
				isExpired = false;
				isCancelled = false;
				isFreeTrial = false;
				isAutoRenewing = false;
			}
			public SubscriptionReceiptInfo(SubscriptionInfo si)
			{
				productId = si.getProductId();
				isSubscribed = si.isSubscribed() == Result.True;
				isExpired = si.isExpired() == Result.True;
				isCancelled = si.isCancelled() == Result.True;
				isFreeTrial = si.isFreeTrial() == Result.True;
				isAutoRenewing = si.isAutoRenewing() == Result.True;
				remainingTime = si.getRemainingTime();

				nowDateTime = DateTime.Now;
				nowDateFileTime = nowDateTime.ToFileTime();
				finishDateTime = nowDateTime;
				finishDateTime = finishDateTime.Add(remainingTime);
				ConsoleProDebug.LogToFilter("Saved Finish date time to: " + finishDateTime.ToLongDateString(), "IAP");
				finishDateFileTime = finishDateTime.ToFileTime();
			}
		}

		public IIapAppHandler IAPHandler;
		private IStoreController m_Controller;
		private IAppleExtensions m_AppleExtensions;
		private IGooglePlayStoreExtensions m_GooglePlayStoreExtensions;
		private bool m_IsGooglePlayStoreSelected;
		private bool m_IsSamsungAppsStoreSelected;
		private bool m_IsCloudMoolahStoreSelected;
		private bool m_IsUnityChannelSelected;
		private bool m_FetchReceiptPayloadOnPurchase;

		private bool m_PurchaseInProgress;

		public List<SubscriptionReceiptInfo> subscriptionsInfo = new List<SubscriptionReceiptInfo>();

		private CrossPlatformValidator validator;

		public bool firstRestauration;

		public static UnityAction<string> OnProductBoughtCallbackString;
		public static UnityAction<Product> OnProductBoughtCallbackProduct;
		public static UnityAction<string, string> OnProductCanceledCallback;
		public static UnityAction OnPurchaserInitialized;
		public static UnityAction OnPurchaserInitializationFailed;
		public static UnityAction<List<SubscriptionReceiptInfo>> OnSubscriptionsFound;
		public static UnityAction OnSubscriptionsNOTFound;
		public static UnityAction<bool> OnProductRecuperated;

		float m_purchasingTimer;
		bool m_closedPurchasingMango;

		bool recuperatingProduct;
		bool recuperatedProductFound;

		public void AddProductsToBuilder()
		{
			StandardPurchasingModule module = StandardPurchasingModule.Instance();
			var builder = ConfigurationBuilder.Instance(module);
			AddProductsToBuilder(builder);
		}

		private void Start()
		{
			// If we haven't set up the Unity Purchasing reference
			if (IsInitialized())
			{
				// ... we are done here.
				return;
			}
			firstRestauration = true;

			// Create a builder, first passing in a suite of Unity provided stores.
			StandardPurchasingModule module = StandardPurchasingModule.Instance();

			var builder = ConfigurationBuilder.Instance(module);

			m_IsGooglePlayStoreSelected = Application.platform == RuntimePlatform.Android && module.appStore == AppStore.GooglePlay;
			m_IsCloudMoolahStoreSelected = false;
			m_IsUnityChannelSelected = false;

			AddProductsToBuilder(builder);


			m_IsSamsungAppsStoreSelected = false;

			builder.Configure<IAppleConfiguration>().SetApplePromotionalPurchaseInterceptorCallback(OnPromotionalPurchase);
			ConsoleProDebug.LogToFilter("Apple promotional purchase interceptor callback set", "IAP");

			string appIdentifier;

#if UNITY_5_6_OR_NEWER
			appIdentifier = Application.identifier;
#else
        appIdentifier = Application.bundleIdentifier;
#endif
			validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), UnityChannelTangle.Data(), appIdentifier);

			// Now we're ready to initialize Unity IAP.
			UnityPurchasing.Initialize(this, builder);
		}

		private void Update()
		{
			if (m_PurchaseInProgress && !m_closedPurchasingMango)
			{
				m_purchasingTimer += Time.deltaTime;
				if (m_purchasingTimer > 60f)
				{
					PopupTools.CloseWaitingMango(null);
					m_closedPurchasingMango = true;
					m_purchasingTimer = 0;
				}
			}
		}

		public SubscriptionReceiptInfo GetLocalSubscription(string subsProductId)
		{
			string subsFile = subsProductId + ".data";

			if (System.IO.File.Exists(Constants.LocalUrls.PersistentDataPath + subsFile))
			{
				string data = System.IO.File.ReadAllText(Constants.LocalUrls.PersistentDataPath + subsFile);

				if (!string.IsNullOrEmpty(data))
				{
					DebugIAPEvraLioWorldCanvas.LogText("found local subscription: " + subsProductId);

					string previousData = StringCipher.Decrypt(data);
					SubscriptionReceiptInfo sInfo = JsonUtility.FromJson<SubscriptionReceiptInfo>(previousData);
					return sInfo;
				}
			}
			return null;
		}

		public static void RemoveLocalSubscription(string subsId)
		{
			DebugIAPEvraLioWorldCanvas.LogText("Removing subscription local file: " + subsId);
			string subsFile = subsId + ".data";
			if (System.IO.File.Exists(Constants.LocalUrls.PersistentDataPath + subsFile))
			{
				System.IO.File.Delete(Constants.LocalUrls.PersistentDataPath + subsFile);
			}
		}

		public void SaveLocalSubscriptionReceipt(SubscriptionReceiptInfo sri)
		{
			if (sri != null && !string.IsNullOrEmpty(sri.productId))
			{
				DebugIAPEvraLioWorldCanvas.LogText("Saving subscription local file: " + sri.productId);
				string jsonSub = JsonUtility.ToJson(sri);
				string encryptedSub = StringCipher.Encrypt(jsonSub);

				Debug.Log("saved subscription: " + sri.productId + " - " + encryptedSub);
				string subsFile = sri.productId + ".data";
				System.IO.File.WriteAllText(Constants.LocalUrls.PersistentDataPath + subsFile, encryptedSub);
			}
		}


		//  
		// --- IStoreListener
		//
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			// Purchasing has succeeded initializing. Collect our Purchasing references.
			ConsoleProDebug.LogToFilter("IAP Initialized. Calling callback function!", "IAP");
			// Overall Purchasing system, configured with products for this application.
			m_Controller = controller;
			// Store specific subsystem, for accessing device-specific store features.
			m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
			m_GooglePlayStoreExtensions = extensions.GetExtension<IGooglePlayStoreExtensions>();

			StartCoroutine(SetRestoringFalse(3.0f));

			m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

			var dict = m_AppleExtensions.GetIntroductoryPriceDictionary();

			foreach (var item in controller.products.all)
			{
				if (item.availableToPurchase)
				{
					ConsoleProDebug.LogToFilter(string.Join(" - ",
							new[]
							{
							item.metadata.localizedTitle,
							item.metadata.localizedDescription,
							item.metadata.isoCurrencyCode,
							item.metadata.localizedPrice.ToString(),
							item.metadata.localizedPriceString,
							item.transactionID,
							item.receipt,
							"has_receipt:" + item.hasReceipt.ToString()
							}), "IAP");
					m_AppleExtensions.SetStorePromotionVisibility(item, AppleStorePromotionVisibility.Show);

					//this is the usage of SubscriptionManager class
					if (item.receipt != null)
					{
						if (item.definition.type == ProductType.Subscription)
						{
							if (checkIfProductIsAvailableForSubscriptionManager(item.receipt))
							{
								string intro_json = (dict == null || !dict.ContainsKey(item.definition.storeSpecificId)) ? null : dict[item.definition.storeSpecificId];
								SubscriptionManager p = new SubscriptionManager(item, intro_json);
								SubscriptionInfo info = p.getSubscriptionInfo();
								SubscriptionReceiptInfo sri = new SubscriptionReceiptInfo(info);
								subscriptionsInfo.Add(sri);
								SaveLocalSubscriptionReceipt(sri);

								ConsoleProDebug.LogToFilter("product id is: " + info.getProductId(), "IAP");
								ConsoleProDebug.LogToFilter("purchase date is: " + info.getPurchaseDate(), "IAP");
								ConsoleProDebug.LogToFilter("subscription next billing date is: " + info.getExpireDate(), "IAP");
								ConsoleProDebug.LogToFilter("is subscribed? " + info.isSubscribed().ToString(), "IAP");
								ConsoleProDebug.LogToFilter("is expired? " + info.isExpired().ToString(), "IAP");
								ConsoleProDebug.LogToFilter("is cancelled? " + info.isCancelled(), "IAP");
								ConsoleProDebug.LogToFilter("product is in free trial peroid? " + info.isFreeTrial(), "IAP");
								ConsoleProDebug.LogToFilter("product is auto renewing? " + info.isAutoRenewing(), "IAP");
								ConsoleProDebug.LogToFilter("subscription remaining valid time until next billing date is: " + info.getRemainingTime(), "IAP");
								ConsoleProDebug.LogToFilter("is this product in introductory price period? " + info.isIntroductoryPricePeriod(), "IAP");
								ConsoleProDebug.LogToFilter("the product introductory localized price is: " + info.getIntroductoryPrice(), "IAP");
								ConsoleProDebug.LogToFilter("the product introductory price period is: " + info.getIntroductoryPricePeriod(), "IAP");
								ConsoleProDebug.LogToFilter("the number of product introductory price period cycles is: " + info.getIntroductoryPricePeriodCycles(), "IAP");
							}
							else
							{
								ConsoleProDebug.LogToFilter("This product is not available for SubscriptionManager class, only products that are purchase by 1.19+ SDK can use this class.", "IAP");
							}
						}
						else
						{
							ConsoleProDebug.LogToFilter("the product is not a subscription product", "IAP");
						}
					}
					else
					{
						ConsoleProDebug.LogToFilter("the product should have a valid receipt", "IAP");
					}
				}
			}

			if (OnPurchaserInitialized != null)
			{
				OnPurchaserInitialized();
				ConsoleProDebug.LogToFilter("Callback function called!", "IAP");
				OnPurchaserInitialized = null;
			}

			if (subscriptionsInfo != null
			&& subscriptionsInfo.Count > 0
			&& OnSubscriptionsFound != null)
			{
				DebugIAPEvraLioWorldCanvas.LogText("Subscription found!");
				OnSubscriptionsFound(subscriptionsInfo);
			}
			else if (!Application.isEditor && OnSubscriptionsNOTFound != null)
			{
				DebugIAPEvraLioWorldCanvas.LogText("Subscription not found!");
				OnSubscriptionsNOTFound();
				OnSubscriptionsNOTFound = null;
			}
			subscriptionsInfo = null;
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			ConsoleProDebug.LogToFilter("Purchase OK: " + e.purchasedProduct.definition.id, "IAP");
			ConsoleProDebug.LogToFilter("Receipt: " + e.purchasedProduct.receipt, "IAP");
			m_PurchaseInProgress = false;
			m_closedPurchasingMango = false;
			m_purchasingTimer = 0;

			ConsoleProDebug.LogToFilter("Validating receipts!", "IAP");

			// Local validation with the CrossPlatformValidator for Google Play and Apple platforms.
			if (m_IsGooglePlayStoreSelected || (m_IsUnityChannelSelected && m_FetchReceiptPayloadOnPurchase) || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.tvOS)
			{
				try
				{
					var result = validator.Validate(e.purchasedProduct.receipt);
					// For informational purposes, we list the receipt(s)
					ConsoleProDebug.LogToFilter("Receipt is valid. Contents:", "IAP");
					foreach (IPurchaseReceipt productReceipt in result)
					{
						ConsoleProDebug.LogToFilter(productReceipt.productID, "IAP");
						ConsoleProDebug.LogToFilter(productReceipt.purchaseDate.ToString(), "IAP");
						ConsoleProDebug.LogToFilter(productReceipt.transactionID, "IAP");

						GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
						if (null != google)
						{
							ConsoleProDebug.LogToFilter(google.purchaseState.ToString(), "IAP");
							ConsoleProDebug.LogToFilter(google.purchaseToken, "IAP");
						}

						UnityChannelReceipt unityChannel = productReceipt as UnityChannelReceipt;
						if (null != unityChannel)
						{
							ConsoleProDebug.LogToFilter(unityChannel.productID, "IAP");
							ConsoleProDebug.LogToFilter(unityChannel.purchaseDate.ToString(), "IAP");
							ConsoleProDebug.LogToFilter(unityChannel.transactionID, "IAP");
						}

						AppleInAppPurchaseReceipt apple = productReceipt as AppleInAppPurchaseReceipt;
						if (null != apple)
						{
							ConsoleProDebug.LogToFilter(apple.originalTransactionIdentifier, "IAP");
							ConsoleProDebug.LogToFilter(apple.subscriptionExpirationDate.ToString(), "IAP");
							ConsoleProDebug.LogToFilter(apple.cancellationDate.ToString(), "IAP");
							ConsoleProDebug.LogToFilter(apple.quantity.ToString(), "IAP");
						}
					}
				}
				catch (IAPSecurityException exception)
				{
					ConsoleProDebug.LogToFilter("Invalid receipt, not unlocking content. " + exception, "IAP");
					return PurchaseProcessingResult.Complete;
				}
			}

			OnProductBoughtComplete(e.purchasedProduct);

			// Return a flag indicating whether this product has completely been received, or if the application needs 
			// to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still
			// saving purchased products to the cloud, and when that save is delayed. 
			return PurchaseProcessingResult.Complete;
		}

		private void OnProductBoughtComplete(Product p)
		{
			ConsoleProDebug.LogToFilter("Product bought successfully: " + p.definition.id, "IAP");
			DebugIAPEvraLioWorldCanvas.LogText("Product bought: " + p.definition.id);

			recuperatedProductFound = false;
			PlayerPrefs.SetInt(p.definition.id, 1);

			// The handler records the purchase first, so listeners read the new subscription state.
			if (IAPHandler != null)
			{
				recuperatedProductFound = IAPHandler.OnProductBoughtComplete(p);
			}

			if (OnProductBoughtCallbackString != null)
			{
				OnProductBoughtCallbackString(p.definition.id);
			}

			if (OnProductBoughtCallbackProduct != null)
			{
				OnProductBoughtCallbackProduct(p);
			}

			if (recuperatedProductFound)
			{
				ShowPopupsForProductBought();
			}
		}

		public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
		{
			ConsoleProDebug.LogToFilter("Purchase failed: " + item.definition.id + ", reason: " + r.ToString(), "IAP");

			if (IAPHandler != null)
			{
				IAPHandler.OnPurchaseFailed(item, r);
			}

			bool subscriptionAlreadyActive = false;

			if (item.definition.id == "jalrito_sub_year1" || item.definition.id == "jalrito_sub_monthly1")
			{
				if (r == PurchaseFailureReason.Unknown && JALRITO.Managers.IAPEvraLioWorld.IsSubscribed)
				{
					OnProductBoughtComplete(item);
					PopupTools.OpenProductBoughtPanel();
					subscriptionAlreadyActive = true;
				}
			}

			if (!subscriptionAlreadyActive)
			{
				if (OnProductCanceledCallback != null)
				{
					OnProductCanceledCallback(item.definition.id, r.ToString());
				}
				OnProductCanceledCallback = null;

				PopupTools.CloseWaitingMango(PopupTools.OpenProductNotBoughtPanel);
			}

			m_PurchaseInProgress = false;
			m_closedPurchasingMango = false;
			m_purchasingTimer = 0;
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			ConsoleProDebug.LogToFilter("Billing failed to initialize!", "IAP");
			switch (error)
			{
				case InitializationFailureReason.AppNotKnown:
					ConsoleProDebug.LogToFilter("Is your App correctly uploaded on the relevant publisher console?", "IAP");
					break;
				case InitializationFailureReason.PurchasingUnavailable:
					// Ask the user if billing is disabled in device settings.
					ConsoleProDebug.LogToFilter("Billing disabled!", "IAP");
					break;
				case InitializationFailureReason.NoProductsAvailable:
					// Developer configuration error; check product metadata.
					ConsoleProDebug.LogToFilter("No products available for purchase!", "IAP");
					break;
			}

			if (OnPurchaserInitializationFailed != null)
			{
				OnPurchaserInitializationFailed();
				OnPurchaserInitializationFailed = null;
			}
		}

		private void OnTransactionsRestored(bool success)
		{
			if (success)
			{
				// This does not mean anything was restored,
				// merely that the restoration process succeeded.
			}
			else
			{
				//if we fail, we don't want to wait for a resolution;
				recuperatingProduct = false;
			}

			ConsoleProDebug.LogToFilter("RestorePurchases continuing: " + success + ". If no further messages, no purchases available to restore.", "IAP");

			ConsoleProDebug.LogToFilter("...RestorePurchases ended", "IAP");

			StartCoroutine(OnProductRecuperatedCR());
		}

		private IEnumerator OnProductRecuperatedCR()
		{
			ConsoleProDebug.LogToFilter("calling OnProductRecuperated", "IAP");

			if (IAPHandler != null)
			{
				IAPHandler.OnProductRecuperated();
			}

			//this callback is for checking if the purchased was restored, and then the panel "product recuperated" es shown 
			if (OnProductRecuperated != null)
			{
				OnProductRecuperated(recuperatedProductFound);
			}
			yield return new WaitForSeconds(1.76f);

			if (recuperatingProduct && recuperatedProductFound)
			{
				ConsoleProDebug.LogToFilter("something bought found", "IAP");
				PopupTools.CloseWaitingMango(PopupTools.OpenProductRecuperated);
			}
			else
			{
				ConsoleProDebug.LogToFilter("nothing bought found", "IAP");
				PopupTools.CloseWaitingMango(PopupTools.OpenProductNotRecuperated);
			}
			recuperatingProduct = false;
			recuperatedProductFound = false;
		}

		private void OnDeferred(Product item)
		{
			ConsoleProDebug.LogToFilter("Purchase deferred: " + item.definition.id, "IAP");
		}

		private void OnPromotionalPurchase(Product item)
		{
			ConsoleProDebug.LogToFilter("Attempted promotional purchase: " + item.definition.id, "IAP");

			StartCoroutine(ContinuePromotionalPurchases());
		}

		private IEnumerator ContinuePromotionalPurchases()
		{
			ConsoleProDebug.LogToFilter("Continuing promotional purchases in 1 seconds", "IAP");

			yield return new WaitForSeconds(1f);
			ConsoleProDebug.LogToFilter("Continuing promotional purchases now", "IAP");

			m_AppleExtensions.ContinuePromotionalPurchases();
		}

		public void AddProductsToBuilder(ConfigurationBuilder builder)
		{
			ConsoleProDebug.LogToFilter("Adding products to builder", "IAP");
			ConsoleProDebug.LogToFilter("IAP handler is" + IAPHandler, "IAP");
			if (IAPHandler != null)
			{
				IAPHandler.AddProductsToBuilder(builder);
			}
			else
			{
				Debug.LogError("No IAP handler assigned!!");
			}
		}

		public void BuyProductWithID(string productID)
		{
			if (m_PurchaseInProgress)
			{
				ConsoleProDebug.LogToFilter("Please wait, purchase in progress", "IAP");
				PopupTools.OpenProductNotBoughtPanel();
				return;
			}

			if (m_Controller == null)
			{
				ConsoleProDebug.LogToFilter("Purchasing is not initialized", "IAP");
				PopupTools.OpenProductNotBoughtPanel();
				return;
			}

			if (m_Controller.products.WithID(productID) == null)
			{
				ConsoleProDebug.LogToFilter("No product has id " + productID, "IAP");
				PopupTools.OpenProductNotBoughtPanel();
				return;
			}

			m_PurchaseInProgress = true;
			PopupTools.OpenWaitingMango(true);

			// productId is the Product identifier which will be purchased, this will throw exception if it is invalid

			ConsoleProDebug.LogToFilter("Initiating Purchase for Product: " + productID, "IAP");
			m_Controller.InitiatePurchase(m_Controller.products.WithID(productID));
		}

		public void ShowPopupsForProductBought()
		{
			if(!firstRestauration && !recuperatingProduct)
			{
				StartCoroutine(OpenProductBoughtAfterTime(1f));
			}
		}

		IEnumerator OpenProductBoughtAfterTime(float time)
		{
			yield return new WaitForSeconds(time);
			PopupTools.CloseWaitingMango(PopupTools.OpenProductBoughtPanel);
		}

		public void RestorePurchases()
		{
			ConsoleProDebug.LogToFilter("recuperate product button clicked", "IAP");
			PopupTools.OpenWaitingMango(true);
			recuperatingProduct = true;
			recuperatedProductFound = false;
			m_AppleExtensions.RestoreTransactions(OnTransactionsRestored);
		}

		public void Login()
		{
			return;
		}

		public void ValidateReceipt()
		{
			// Remote validation is only supported for the Xiaomi store
			if (!m_IsUnityChannelSelected)
			{
				Debug.Log("Remote purchase validation is only supported for the Xiaomi store");
				return;
			}

			return;
		}

		private void UpdateProductPendingUI(Product p, int secondsRemaining)
		{
			Debug.Log("pending time, seconds remaining: " + secondsRemaining);
		}

		public bool IsInitialized()
		{
			// Only say we are initialized if both the Purchasing references are set.
			return Instance != null && m_Controller != null;
		}

		public static bool PurchaserIsInitialized()
		{
			// Only say we are initialized if both the Purchasing references are set.
			return Instance != null && Instance.m_Controller != null;
		}

		bool checkIfProductIsAvailableForSubscriptionManager(string receipt)
		{
			var receipt_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(receipt);
			if (!receipt_wrapper.ContainsKey("Store") || !receipt_wrapper.ContainsKey("Payload"))
			{
				ConsoleProDebug.LogToFilter("The product receipt does not contain enough information", "IAP");
				return false;
			}
			var store = (string)receipt_wrapper["Store"];
			var payload = (string)receipt_wrapper["Payload"];
			if (payload != null)
			{
				switch (store)
				{
					case GooglePlay.Name:
						{
							var payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(payload);
							if (!payload_wrapper.ContainsKey("json"))
							{
								ConsoleProDebug.LogToFilter("The product receipt does not contain enough information, the 'json' field is missing", "IAP");
								return false;
							}
							var original_json_payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode((string)payload_wrapper["json"]);
							if (original_json_payload_wrapper == null || !original_json_payload_wrapper.ContainsKey("developerPayload"))
							{
								ConsoleProDebug.LogToFilter("The product receipt does not contain enough information, the 'developerPayload' field is missing", "IAP");
								return false;
							}
							var developerPayloadJSON = (string)original_json_payload_wrapper["developerPayload"];
							var developerPayload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(developerPayloadJSON);
							if (developerPayload_wrapper == null || !developerPayload_wrapper.ContainsKey("is_free_trial") || !developerPayload_wrapper.ContainsKey("has_introductory_price_trial"))
							{
								ConsoleProDebug.LogToFilter("The product receipt does not contain enough information, the product is not purchased using 1.19 or later", "IAP");
								return false;
							}
							return true;
						}

					case AppleAppStore.Name:
					case AmazonApps.Name:
					case MacAppStore.Name:
						return true;
					default:
						return false;
				}
			}
			else
			{
				return false;
			}
		}

		bool NeedRestoreButton()
		{
			return Application.platform == RuntimePlatform.IPhonePlayer ||
				Application.platform == RuntimePlatform.OSXPlayer ||
				Application.platform == RuntimePlatform.tvOS ||
				Application.platform == RuntimePlatform.WSAPlayerX86 ||
				Application.platform == RuntimePlatform.WSAPlayerX64 ||
				Application.platform == RuntimePlatform.WSAPlayerARM ||
				m_IsSamsungAppsStoreSelected ||
				m_IsCloudMoolahStoreSelected;
		}

		bool NeedLoginButton()
		{
			return m_IsUnityChannelSelected;
		}

		bool NeedValidateButton()
		{
			return m_IsUnityChannelSelected;
		}

		/// <summary>
		/// Use IAPManager.Instance.GetLocalizedProductPriceString() for strings to abide to App Store and Google Play guidelines
		/// </summary>
		public decimal GetLocalizedProductPriceDecimal(string productId)
		{
			if (IsInitialized() == false || m_Controller.products == null || m_Controller.products.all.Length <= 0)
			{
				Debug.Log("store not prepared");
				return new decimal(0);
			}

			for (int i = 0; i < m_Controller.products.all.Length; i++)
			{
				if (m_Controller.products.all[i] != null && m_Controller.products.all[i].definition.id.Contains(productId))
				{
					return m_Controller.products.all[i].metadata.localizedPrice;
				}
			}

			return new decimal(0);
		}

		/// <summary>
		/// Get the localized price string of a product, formatted with the culture of its store currency when possible.
		/// </summary>
		public string GetLocalizedProductPriceString(string productId, string fallbackText = "***")
		{
			if (IsInitialized() == false || m_Controller.products == null || m_Controller.products.all.Length <= 0)
			{
				Debug.Log("store not prepared");
				return fallbackText;
			}

			decimal productPrice = new decimal(0);
			string isoCurrencyCode = string.Empty;
			string localizedPriceString = fallbackText;

			for (int i = 0; i < m_Controller.products.all.Length; i++)
			{
				if (m_Controller.products.all[i] != null && m_Controller.products.all[i].definition.id.Equals(productId))
				{
					productPrice = m_Controller.products.all[i].metadata.localizedPrice;
					isoCurrencyCode = Application.isEditor ? "EUR" : m_Controller.products.all[i].metadata.isoCurrencyCode;
					localizedPriceString = m_Controller.products.all[i].metadata.localizedPriceString;
					ConsoleProDebug.LogToFilter("iso currency code: " + isoCurrencyCode, "Debug");
				}
			}

			if (productPrice != new decimal(0))
			{
				System.Globalization.CultureInfo productCulture = CultureInfoFromCurrencyISO(isoCurrencyCode);

				if (Application.isEditor)
				{
					if (productCulture != null)
						ConsoleProDebug.LogToFilter("culture info from isoCurrencyCode: " + productCulture.EnglishName, "Debug");
				}

				if (productCulture != null)
				{
					return productPrice.ToString("C", productCulture);
				}
				return localizedPriceString;
			}

			ConsoleProDebug.LogToFilter("not found localized price", "Debug");
			return localizedPriceString;
		}

		public string GetPriceWithCurrencySymbol(decimal price)
		{
			if (IsInitialized() == false || m_Controller.products == null || m_Controller.products.all.Length <= 0)
			{
				Debug.Log("store not prepared");
				return "***";
			}

			string isoCurrencyCode = Application.isEditor ? "EUR" : m_Controller.products.all[0].metadata.isoCurrencyCode;
			System.Globalization.CultureInfo productCulture = CultureInfoFromCurrencyISO(isoCurrencyCode);

			if (Application.isEditor)
			{
				if (productCulture != null)
					ConsoleProDebug.LogToFilter("culture info from isoCurrencyCode: " + productCulture.EnglishName, "Debug");
			}

			if (productCulture != null)
			{
				return price.ToString("C", productCulture);
			}
			return price.ToString();
		}

		private System.Globalization.CultureInfo CultureInfoFromCurrencyISO(string isoCode)
		{
			System.Globalization.CultureInfo[] cultures = System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures);

			foreach (System.Globalization.CultureInfo culture in cultures)
			{
				System.Globalization.RegionInfo region = new System.Globalization.RegionInfo(culture.Name);
				if (region.ISOCurrencySymbol == isoCode)
					return culture;
			}

			return null;
		}

		public string GetCurrencySymbol()
		{
			string retVal = string.Empty;
			if (IsInitialized() == false || m_Controller.products == null || m_Controller.products.all.Length <= 0)
				return retVal;

			if (Application.isEditor)
			{
				return "€";
			}

			string locPriceToUse = m_Controller.products.all[0].metadata.localizedPriceString;

			for (int i = 0; i < locPriceToUse.Length; i++)
			{
				if (locPriceToUse[i] != '.' && locPriceToUse[i] != ',' && locPriceToUse[i] != '1' && locPriceToUse[i] != '2' && locPriceToUse[i] != '3' && locPriceToUse[i] != '4' && locPriceToUse[i] != '5' && locPriceToUse[i] != '6' && locPriceToUse[i] != '7' && locPriceToUse[i] != '8' && locPriceToUse[i] != '9' && locPriceToUse[i] != '0' && locPriceToUse[i] != ' ')
				{
					retVal += locPriceToUse[i];
				}
			}

			return retVal;
		}

		public string GetCurrencySymbolFromString(string priceString = null)
		{
			string retVal = string.Empty;
			if (IsInitialized() == false || m_Controller.products == null || m_Controller.products.all.Length <= 0)
				return retVal;

			if (Application.isEditor)
			{
				return "€";
			}

			string locPriceToUse;

			if (priceString == null)
			{
				locPriceToUse = m_Controller.products.all[0].metadata.localizedPriceString;
			}
			else
			{
				locPriceToUse = priceString;
			}
			Debug.Log("Check priccing !!! : " + locPriceToUse);

			for (int i = 0; i < locPriceToUse.Length; i++)
			{
				if (locPriceToUse[i] != '.' && locPriceToUse[i] != ',' && locPriceToUse[i] != '1' && locPriceToUse[i] != '2' && locPriceToUse[i] != '3' && locPriceToUse[i] != '4' && locPriceToUse[i] != '5' && locPriceToUse[i] != '6' && locPriceToUse[i] != '7' && locPriceToUse[i] != '8' && locPriceToUse[i] != '9' && locPriceToUse[i] != '0' && locPriceToUse[i] != ' ')
				{
					retVal += locPriceToUse[i];
				}
			}

			return retVal;
		}

		public bool CurrencySymbolPositionedBeforePrice(string priceString = null)
		{
			if (IsInitialized() == false || m_Controller.products == null || m_Controller.products.all.Length <= 0)
				return true;

			if (Application.isEditor)
			{
				return false;
			}

			string locPriceToUse;

			if (priceString == null)
			{
				locPriceToUse = m_Controller.products.all[0].metadata.localizedPriceString;
			}
			else
			{
				locPriceToUse = priceString;
			}

			Debug.Log("Check priccing !!! : " + locPriceToUse);

			int latest_iterator = 0;

			for (int i = 0; i < locPriceToUse.Length; i++)
			{
				if (locPriceToUse[i] != '.' && locPriceToUse[i] != ',' && locPriceToUse[i] != '1' && locPriceToUse[i] != '2' && locPriceToUse[i] != '3' && locPriceToUse[i] != '4' && locPriceToUse[i] != '5' && locPriceToUse[i] != '6' && locPriceToUse[i] != '7' && locPriceToUse[i] != '8' && locPriceToUse[i] != '9' && locPriceToUse[i] != '0' && locPriceToUse[i] != ' ')
				{
					latest_iterator = i;
				}
			}

			return latest_iterator < (locPriceToUse.Length / 2);
		}

		public string GetCurrencySymbol(string code)
		{
			var region = (from culture in System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures)
						  where culture.Name.Length > 0 && !culture.IsNeutralCulture
						  select new { culture, region = new System.Globalization.RegionInfo(culture.Name) }
						  into a
						  where string.Equals(a.region.ISOCurrencySymbol, code, StringComparison.InvariantCultureIgnoreCase)
						  select a.region).First();
			return region.CurrencySymbol;
		}

		private void LogProductDefinitions()
		{
			var products = m_Controller.products.all;
			foreach (var product in products)
			{
				ConsoleProDebug.LogToFilter(String.Format("id: {0}\nstore-specific id: {1}\ntype: {2}\nenabled: {3}\n",
			product.definition.id,
			product.definition.storeSpecificId,
			product.definition.type.ToString(),
			product.definition.enabled ? "enabled" : "disabled"), "IAP");
			}
		}

		IEnumerator SetRestoringFalse(float timeToWait)
		{
			yield return new WaitForSeconds(timeToWait);
			firstRestauration = false;
			ConsoleProDebug.LogToFilter("restoring purchase finished with success", "IAP");
		}
	}
}
