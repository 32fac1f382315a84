/*
 * Keeps the app's subscription state for four store products in the static IsSubscribed flag and
 * in PlayerPrefs integer keys named after the product ids. On awake it registers itself as the
 * IAPManager's purchase handler and hooks the found, not-found and initialization-failed events,
 * then restores state from PlayerPrefs. Purchases and valid receipts both end in Subscribe, which
 * leaves one product key at 1 and raises OnSubscribed. Missing or invalid receipts clear keys and
 * may raise OnSubscriptionsNotFoundCallback. In the Editor, or when store initialization fails,
 * receipts saved locally through IAPManager are read back and sent down the same found/not-found
 * path.
 */
using UnityEngine;
using UnityEngine.Purchasing;

using UnityEngine.Events;
using System.Collections.Generic;
using ELLEDEX;
using System;

namespace JALRITO.Managers {
	public class IAPEvraLioWorld : Singleton<IAPEvraLioWorld>, ELLEDEX.Interfaces.IIapAppHandler {

		/// <summary>
		/// Static so other code can read it without the instance. Subscribe sets it true, and
		/// OnSubscriptionsNotFound sets it false unless the lifetime key is 1.
		/// </summary>
		public static bool IsSubscribed = false;

		/// <summary>
		/// Makes AddProductsToBuilder register the products only once, even if the builder is
		/// configured again.
		/// </summary>
		private bool m_addedProductsToBuilder;

		/// <summary>
		/// Holds the id from the latest Subscribe call. When several receipts are valid, it holds
		/// the last one processed.
		/// </summary>
		public string lastSubscriptionFound = string.Empty;
		public static UnityAction<string> OnSubscribed;
		public static UnityAction OnSubscriptionsNotFoundCallback;
		#region implemented abstract members of Singleton

		protected override void OnAwake ()	
		{
			// The handler can only be assigned once IAPManager exists, so the assignment waits for
			// its initialization event when there is no instance yet.
			if (Singleton<ELLEDEX.IAP.IAPManager>.Instance)
				SetThisAsIAPHandler ();
			else
				Singleton<ELLEDEX.IAP.IAPManager>.OnInitializedSingleton += SetThisAsIAPHandler;

			ELLEDEX.IAP.IAPManager.OnSubscriptionsFound += OnSubscriptionsFound;
			ELLEDEX.IAP.IAPManager.OnSubscriptionsNOTFound += OnSubscriptionsNotFound;
			ELLEDEX.IAP.IAPManager.OnPurchaserInitializationFailed += GetLocalSubscriptionsFromJsonsAndSubscribeIfFoundMatch;

			// Restores the cached state before any store reply arrives. The checks below try
			// lifetime first, then monthly, then yearly, so the lifetime key wins even if a
			// subscription key is also 1.
			IsSubscribed = ProductFoundInPlayerPrefs ();
			DebugIAPEvraLioWorldCanvas.LogText ("Got IsSubscribed from PlayerPrefs: " + IsSubscribed);
			if (IsSubscribed) {
				string isProductFound = string.Empty;
				if (PlayerPrefs.GetInt ("jalrito_lifetime1") == 1)
					isProductFound = "jalrito_lifetime1";
				else if (PlayerPrefs.GetInt ("jalrito_sub_monthly1") == 1)
					isProductFound = "jalrito_sub_monthly1";
				else if (PlayerPrefs.GetInt ("jalrito_sub_year1") == 1)
					isProductFound = "jalrito_sub_year1";

				DebugIAPEvraLioWorldCanvas.LogText ("Subscription found from PlayerPrefs: " + IsSubscribed);
				if (!string.IsNullOrEmpty (isProductFound)) {
					Subscribe (isProductFound);
				}
			} 
			// The Editor has no real store, so fake receipts saved locally are checked at startup.
			if (Application.isEditor) {
				GetLocalSubscriptionsFromJsonsAndSubscribeIfFoundMatch ();
			}
		}

		static void RestoreSubscriptions ()
		{
			PlayerPrefs.SetInt ("jalrito_sub_monthly1", 0);
			PlayerPrefs.SetInt ("free_trial_finished", 0);
			PlayerPrefs.SetInt ("jalrito_sub_year1", 0);
			PlayerPrefs.SetInt ("jalrito_lifetime1", 0);
			IsSubscribed = false;
			OnSubscriptionsNotFound ();
		}

		void OnDestroy ()
		{
			ELLEDEX.IAP.IAPManager.OnSubscriptionsFound -= OnSubscriptionsFound;
			ELLEDEX.IAP.IAPManager.OnSubscriptionsNOTFound -= OnSubscriptionsNotFound;
		}
		#endregion
		#region implemented abstract members of IIapAppHandler

		/// <summary>
		/// Registers the weekly, monthly and yearly ids as subscriptions and the lifetime id as
		/// non-consumable.
		/// </summary>
		public void AddProductsToBuilder (UnityEngine.Purchasing.ConfigurationBuilder builder)
		{
			if (m_addedProductsToBuilder) {
				ConsoleProDebug.LogToFilter ("products already added to builder!", "IAP");
				return;
			}
			m_addedProductsToBuilder = true;
			ConsoleProDebug.LogToFilter ("adding jalrito products to builder", "IAP");
			builder.AddProduct ("jalrito_sub_week1", ProductType.Subscription);
			builder.AddProduct ("jalrito_sub_monthly1", ProductType.Subscription);
			builder.AddProduct ("jalrito_sub_year1", ProductType.Subscription);
			builder.AddProduct ("jalrito_lifetime1", ProductType.NonConsumable);
		}

		/// <summary>
		/// Returns true only for the four known ids, and each of those goes to Subscribe. Any other
		/// product returns false.
		/// </summary>
		public bool OnProductBoughtComplete (UnityEngine.Purchasing.Product p)
		{
			bool foundSubscription = false;

			if (p.definition.id == "jalrito_sub_week1") {
				foundSubscription = true;
				ConsoleProDebug.LogToFilter ("Subscribed weekly!", "IAP");
			} else if (p.definition.id == "jalrito_sub_monthly1") {
				foundSubscription = true;
				ConsoleProDebug.LogToFilter ("subscribed monthly", "IAP");
			} else if (p.definition.id == "jalrito_sub_year1") {
				foundSubscription = true;
				ConsoleProDebug.LogToFilter ("subscribed yearly", "IAP");
			} else if (p.definition.id == "jalrito_lifetime1") {
				foundSubscription = true;
				ConsoleProDebug.LogToFilter ("lifetime bought", "IAP");
			} 

			if (foundSubscription) {
				Subscribe (p.definition.id);
				return true;
			} else {
				return false;
			}
		}



		public void OnProductRecuperated ()
		{
			ELLEDEX.GAManager.LogIAPEvent ("restorepurchase_completed");
		}

		public void OnPurchaseFailed (UnityEngine.Purchasing.Product item, UnityEngine.Purchasing.PurchaseFailureReason r)
		{
		}
		#endregion

		void SetThisAsIAPHandler ()
		{
			Singleton<ELLEDEX.IAP.IAPManager>.Instance.IAPHandler = this;
		}

		/// <summary>
		/// Builds a receipt that ends one day from now and saves it through IAPManager. For
		/// example, a purchase at 10:00 gets a finishDateFileTime of 10:00 the next day, and
		/// OnSubscriptionsFound accepts it until then.
		/// </summary>
		void SaveFakeReceiptForEditor (string productId) {
			var info = new ELLEDEX.IAP.IAPManager.SubscriptionReceiptInfo ();
			info.productId = productId;
			info.nowDateTime = DateTime.Now;
			info.nowDateFileTime = info.nowDateTime.ToFileTime ();
			info.finishDateTime = info.nowDateTime;
			info.finishDateTime = info.finishDateTime.Add (new System.TimeSpan (1, 0, 0, 0));
			info.remainingTime = new System.TimeSpan (1, 0, 0, 0);
			info.finishDateFileTime = info.finishDateTime.ToFileTime ();	
			Singleton<ELLEDEX.IAP.IAPManager>.Instance.SaveLocalSubscriptionReceipt (info);
		}

		public void BuySubscribeMonthly ()
		{
			Singleton<ELLEDEX.IAP.IAPManager>.Instance.BuyProductWithID ("jalrito_sub_monthly1");
			if (Application.isEditor) {
				SaveFakeReceiptForEditor ("jalrito_sub_monthly1");
			}
		}
		public void BuySubscribeAnnual ()
		{
			Singleton<ELLEDEX.IAP.IAPManager>.Instance.BuyProductWithID ("jalrito_sub_year1");
			if (Application.isEditor) {
				SaveFakeReceiptForEditor ("jalrito_sub_year1");
			}
		}
		/// <summary>
		/// No fake receipt is saved for lifetime, so in the Editor only the store call runs.
		/// </summary>
		public void BuySubscribeLifetime ()
		{
			Singleton<ELLEDEX.IAP.IAPManager>.Instance.BuyProductWithID ("jalrito_lifetime1");
		}


		/// <summary>
		/// Clears the monthly, yearly and lifetime keys, then sets the given id's key to 1, so at
		/// most one of those three is 1 afterward. The weekly key is never cleared here. Raises
		/// OnSubscribed and closes the full-version tools panel if one exists.
		/// </summary>
		void Subscribe (string subscriptionId)
		{
			IsSubscribed = true;
			lastSubscriptionFound = subscriptionId;
				
			PlayerPrefs.SetInt ("jalrito_sub_monthly1", 0);
			PlayerPrefs.SetInt ("jalrito_sub_year1", 0);
			PlayerPrefs.SetInt ("jalrito_lifetime1", 0);

			DebugIAPEvraLioWorldCanvas.LogText ("reseted all playerprefs");


			DebugIAPEvraLioWorldCanvas.LogText ("Subscribed and set playerpref to 1: " + subscriptionId);
			PlayerPrefs.SetInt (subscriptionId, 1);
			if (OnSubscribed != null) {
				ConsoleProDebug.LogToFilter ("Calling OnSubscribed", "IAP");
				OnSubscribed (subscriptionId);
			}

			if (UIManager.GetFullVersionTools != null)
				UIManager.GetFullVersionTools.Close();
		}

		public void OnSubscriptionsFound(List<ELLEDEX.IAP.IAPManager.SubscriptionReceiptInfo> subsInfo) {

			ConsoleProDebug.LogToFilter ("Some subscriptions were found when initializing iap! ", "IAP");
			// A lifetime key in PlayerPrefs overrides the whole receipt list, which is then not
			// examined.
			if (PlayerPrefs.GetInt ("jalrito_lifetime1", 0) >= 1) {
				ConsoleProDebug.LogToFilter ("Lifetime bought", "IAP");
				Subscribe ("jalrito_lifetime1");
				return;
			}
			var length = subsInfo.Count;
			for (var i = 0; i < length; i++) {
				if (subsInfo [i] == null)
					continue;

				if (subsInfo [i].productId == "jalrito_sub_week1"
				    || subsInfo [i].productId == "jalrito_sub_monthly1"
				    || subsInfo [i].productId == "jalrito_sub_year1"
				    || subsInfo [i].productId == "jalrito_lifetime1") {

					// An invalid receipt only clears its own key and local copy. IsSubscribed is
					// left unchanged here, so a flag that was already true stays true.
					if (!subsInfo [i].isSubscribed || subsInfo [i].isExpired || subsInfo [i].isCancelled) {

						DebugIAPEvraLioWorldCanvas.LogText ("Unsubscribed from: " + subsInfo [i].productId);
						PlayerPrefs.SetInt (subsInfo [i].productId, 0);
						ELLEDEX.IAP.IAPManager.RemoveLocalSubscription ( subsInfo [i].productId);
					} else {
						if (subsInfo [i].isSubscribed && !subsInfo [i].isExpired) {
							var tiempoActual = DateTime.Now;
							var tiempoTermino = DateTime.FromFileTime (subsInfo[i].finishDateFileTime);
							ConsoleProDebug.LogToFilter ("Found receipt with valid params for product: " + subsInfo [i].productId + " // finish date time = " + tiempoTermino.ToLongDateString(), "IAP");
							// The finish time is stored as a Windows file time and compared with
							// local now. Each valid receipt calls Subscribe, which resets the
							// other keys, so the last valid receipt in list order decides the
							// stored key. On the local path that means monthly beats yearly.
							if (tiempoActual < tiempoTermino) {
								// A valid receipt that is not a free trial sets
								// free_trial_finished to 1. A trial receipt leaves it unchanged.
								if (!subsInfo [i].isFreeTrial)
									PlayerPrefs.SetInt ("free_trial_finished", 1);
								
								ConsoleProDebug.LogToFilter ("Receipt is valid. Subscribing! ", "IAP");
								Subscribe (subsInfo [i].productId);											
							} else {
								ConsoleProDebug.LogToFilter ("Receipt was not in valid days!", "IAP");
							}
						}
					}
				}


			}
		}

		/// <summary>
		/// Static so it can be attached directly to the IAPManager event. Clears the monthly and
		/// yearly keys and their local receipts but keeps the lifetime key.
		/// </summary>
		public static void OnSubscriptionsNotFound() {
			DebugIAPEvraLioWorldCanvas.LogText ("No subscriptions found, reseting subscriptions playerprefs and removing subscriptions");
			PlayerPrefs.SetInt ("jalrito_sub_monthly1", 0);
			PlayerPrefs.SetInt ("jalrito_sub_year1", 0);

			ELLEDEX.IAP.IAPManager.RemoveLocalSubscription ("jalrito_sub_monthly1");
			ELLEDEX.IAP.IAPManager.RemoveLocalSubscription ("jalrito_sub_year1");


			if (PlayerPrefs.GetInt ("jalrito_lifetime1", 0) == 1) {
				DebugIAPEvraLioWorldCanvas.LogText ("It actually is lifetime product bought!, so nothing gets desactivated");
			} else {
				IsSubscribed = false;

				DebugIAPEvraLioWorldCanvas.LogText ("Calling OnSubscriptionsNotFound Callback");

				if (Application.isPlaying) {
					if (Instance != null) {

						if (OnSubscriptionsNotFoundCallback != null) {
							OnSubscriptionsNotFoundCallback ();
						}

					}

				}
			}

		}

		/// <summary>
		/// Checks only the monthly, yearly and lifetime keys, so a weekly key alone gives false.
		/// </summary>
		public static bool ProductFoundInPlayerPrefs ()
		{ 
			return (PlayerPrefs.GetInt ("jalrito_sub_monthly1", 0) == 1
			|| PlayerPrefs.GetInt ("jalrito_sub_year1", 0) == 1
			|| PlayerPrefs.GetInt ("jalrito_lifetime1", 0) == 1);
		}


		void GetLocalSubscriptionsFromJsonsAndSubscribeIfFoundMatch ()
		{
			// Runs only in the Editor or when IAPManager reports it is not initialized. It
			// collects the yearly receipt first, then the monthly one, and reports them, or
			// reports none found when neither exists.
			if (Application.isEditor || !Singleton<ELLEDEX.IAP.IAPManager>.Instance.IsInitialized()) {


				if (Application.isEditor) {
					DebugIAPEvraLioWorldCanvas.LogText ("Is Editor, checking fake receipts!");

				} else {
					DebugIAPEvraLioWorldCanvas.LogText ("No IAP, trying to get local receipts");
				}
				var subscriptions = new List<ELLEDEX.IAP.IAPManager.SubscriptionReceiptInfo>();


				var annualSubscription = Singleton<ELLEDEX.IAP.IAPManager>.Instance.GetLocalSubscription ("jalrito_sub_year1");
				if (annualSubscription != null) {
					subscriptions.Add (annualSubscription);
					annualSubscription = null;
				}

				var monthlySubscription = Singleton<ELLEDEX.IAP.IAPManager>.Instance.GetLocalSubscription ("jalrito_sub_monthly1");
				if (monthlySubscription != null) {
					subscriptions.Add (monthlySubscription);
					monthlySubscription = null;
				}

				if (subscriptions.Count > 0)
					OnSubscriptionsFound (subscriptions);
				else
					OnSubscriptionsNotFound ();

			}
		}
		


	}
}
