// Stand-in for the store behind Unity IAP (no platform store on this machine): a store that answers unpaid, a frame after each request; only a test's own StandInStore call approves.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.Purchasing
{
    // Stand-in-only API (not Unity's): the only way to make the store approve. Cleared by Engine.Reset.
    public static class StandInStore
    {
        // The next InitiatePurchase (one only) succeeds: the product gets a receipt and ProcessPurchase is called.
        public static void ApproveNextPurchase() => StoreSession.approveNextPurchase = true;

        // The next RestoreTransactions succeeds and reports the products bought through an approved purchase since the
        // last reset, plus the ids given here (products the player owns at the store).
        public static void ApproveRestore(params string[] productIds)
        {
            StoreSession.approveRestore = true;
            StoreSession.restoreExtra.Clear();
            if (productIds != null) StoreSession.restoreExtra.AddRange(productIds);
        }

        // The next UnityPurchasing.Initialize answers OnInitializeFailed(reason), as a device without a reachable store does.
        public static void FailNextInitialize(InitializationFailureReason reason) => StoreSession.failNextInitialize = reason;

        // The product ids asked of the store through InitiatePurchase, in order.
        public static IReadOnlyList<string> RequestedPurchases => StoreSession.requested;
    }

    internal sealed class StoreSession : IStoreController, IExtensionProvider
    {
        internal static bool approveNextPurchase, approveRestore;
        internal static InitializationFailureReason? failNextInitialize;
        internal static readonly List<string> restoreExtra = new List<string>();
        internal static readonly List<string> requested = new List<string>();
        static readonly HashSet<string> bought = new HashSet<string>();
        static readonly List<(int frame, int generation, Action action)> pending = new List<(int, int, Action)>();
        static int generation;

        static StoreSession()
        {
            Engine.OnUpdate(Tick);
            Engine.OnReset(() =>
            {
                generation++;
                pending.Clear(); bought.Clear(); requested.Clear(); restoreExtra.Clear();
                approveNextPurchase = approveRestore = false;
                failNextInitialize = null;
            });
        }

        static void Later(Action action) => pending.Add((Time.frameCount + 1, generation, action));

        static void Tick()
        {
            var due = pending.Where(p => p.frame <= Time.frameCount).ToList();
            foreach (var p in due)
            {
                pending.Remove(p);
                if (p.generation == generation) p.action();
            }
        }

        readonly IStoreListener listener;
        readonly ProductCollection collection;
        readonly AppleExtensions apple;
        readonly GooglePlayStoreExtensions google = new GooglePlayStoreExtensions();
        Product inFlight;

        StoreSession(IStoreListener listener, ConfigurationBuilder builder)
        {
            this.listener = listener;
            collection = new ProductCollection(builder.definitions.Select(d => new Product(d, Metadata(d))).ToArray());
            apple = new AppleExtensions(this);
        }

        internal static void Start(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null) throw new ArgumentNullException(nameof(listener));
            var session = new StoreSession(listener, builder);
            InitializationFailureReason? fail = failNextInitialize;
            failNextInitialize = null;
            Later(() =>
            {
                if (fail == null && session.collection.all.Length == 0) fail = InitializationFailureReason.NoProductsAvailable;
                if (fail != null) listener.OnInitializeFailed(fail.Value);
                else listener.OnInitialized(session, session);
            });
        }

        public ProductCollection products => collection;

        public void InitiatePurchase(string productId)
        {
            Product product = collection.WithID(productId);
            if (product == null) Debug.LogWarning("Unable to purchase unknown product with id: " + productId);
            InitiatePurchase(product);
        }

        public void InitiatePurchase(Product product)
        {
            if (product == null) { Debug.Log("Trying to purchase null Product"); return; }
            requested.Add(product.definition.id);
            bool approved = approveNextPurchase;
            approveNextPurchase = false;
            if (inFlight != null)
            {
                Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                return;
            }
            if (!collection.all.Contains(product))
            {
                Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            inFlight = product;
            Later(() =>
            {
                inFlight = null;
                if (!approved) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable); return; }
                bought.Add(product.definition.id);
                GiveReceipt(product);
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        internal void Restore(Action<bool> callback)
        {
            bool approved = approveRestore;
            approveRestore = false;
            var owned = approved ? new HashSet<string>(bought.Concat(restoreExtra)) : new HashSet<string>();
            if (approved) restoreExtra.Clear();
            Later(() =>
            {
                if (approved)
                    foreach (Product product in collection.all.Where(p => owned.Contains(p.definition.id)))
                    {
                        GiveReceipt(product);
                        listener.ProcessPurchase(new PurchaseEventArgs(product));
                    }
                callback?.Invoke(approved);
            });
        }

        // The unified receipt Unity IAP hands over, from its fake store.
        static void GiveReceipt(Product product)
        {
            product.transactionID = Guid.NewGuid().ToString("N");
            product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"ThisIsFakeReceiptData\"}";
        }

        public T GetExtension<T>() where T : Extension.IStoreExtension
        {
            if (apple is T a) return a;
            if (google is T g) return g;
            throw new ArgumentException("No binding for type " + typeof(T));
        }

        // Plausible store data made from the product id (not a price list): a price by the kind of plan the id names, in US dollars.
        static ProductMetadata Metadata(ProductDefinition d)
        {
            string id = d.id.ToLowerInvariant();
            decimal price;
            if (id.Contains("week")) price = 1.99m;
            else if (id.Contains("month")) price = 4.99m;
            else if (id.Contains("year") || id.Contains("annual")) price = 39.99m;
            else if (id.Contains("lifetime") || id.Contains("full")) price = 59.99m;
            else price = 0.99m + id.Sum(c => (int)c) % 5;
            string title = string.Join(" ", d.id.Split(new[] { '_', '-', '.' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(w => char.ToUpperInvariant(w[0]) + w.Substring(1)));
            string kind = d.type == ProductType.Subscription ? "Subscription" : d.type == ProductType.NonConsumable ? "Unlock" : "Item";
            return new ProductMetadata("$" + price.ToString("0.00", CultureInfo.InvariantCulture), title, kind + ": " + title, "USD", price);
        }

        sealed class AppleExtensions : IAppleExtensions
        {
            readonly StoreSession session;

            internal AppleExtensions(StoreSession session) { this.session = session; }

            public void RestoreTransactions(Action<bool> callback) => session.Restore(callback);
            // This store never defers a purchase nor shows promotions, so these have nothing to act on.
            public void RegisterPurchaseDeferredListener(Action<Product> callback) { }
            public void SetStorePromotionVisibility(Product product, AppleStorePromotionVisibility visible) { }
            public void ContinuePromotionalPurchases() { }
            public Dictionary<string, string> GetIntroductoryPriceDictionary() => new Dictionary<string, string>();
        }

        sealed class GooglePlayStoreExtensions : IGooglePlayStoreExtensions { }
    }
}
