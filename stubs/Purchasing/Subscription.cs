// Stand-in for Unity IAP's SubscriptionManager, SubscriptionInfo and MiniJson (the Unity IAP package is not on this machine).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum Result { True, False, Unsupported }

    public class ReceiptParserException : Exception
    {
        public ReceiptParserException() { }
        public ReceiptParserException(string message) : base(message) { }
    }
    public class NullReceiptException : ReceiptParserException { }
    public class StoreSubscriptionInfoNotSupportedException : ReceiptParserException
    {
        public StoreSubscriptionInfoNotSupportedException(string message) : base(message) { }
    }

    // Reads a subscription's state from its product's receipt. Only the platform stores' receipts carry it; this machine has
    // none, so a product without a receipt throws NullReceiptException and any other store throws as Unity does for its fake store.
    public class SubscriptionManager
    {
        readonly string receipt;

        public SubscriptionManager(Product product, string intro_json)
        {
            receipt = product?.receipt;
        }

        public SubscriptionInfo getSubscriptionInfo()
        {
            if (receipt != null && MiniJson.JsonDecode(receipt) is Dictionary<string, object> wrapper
                && wrapper.TryGetValue("Store", out object store) && wrapper.ContainsKey("Payload"))
                throw new StoreSubscriptionInfoNotSupportedException("Store not supported: " + store);
            throw new NullReceiptException();
        }
    }

    public class SubscriptionInfo
    {
        readonly string productId;
        readonly DateTime purchaseDate, expireDate;
        readonly Result subscribed, expired, cancelled, freeTrial, autoRenewing, introductoryPeriod;
        readonly string introductoryPrice;
        readonly TimeSpan introductoryPricePeriod;
        readonly long introductoryPricePeriodCycles;

        internal SubscriptionInfo(string productId, DateTime purchaseDate, DateTime expireDate, Result subscribed, Result expired,
            Result cancelled, Result freeTrial, Result autoRenewing, Result introductoryPeriod, string introductoryPrice,
            TimeSpan introductoryPricePeriod, long introductoryPricePeriodCycles)
        {
            this.productId = productId; this.purchaseDate = purchaseDate; this.expireDate = expireDate;
            this.subscribed = subscribed; this.expired = expired; this.cancelled = cancelled; this.freeTrial = freeTrial;
            this.autoRenewing = autoRenewing; this.introductoryPeriod = introductoryPeriod; this.introductoryPrice = introductoryPrice;
            this.introductoryPricePeriod = introductoryPricePeriod; this.introductoryPricePeriodCycles = introductoryPricePeriodCycles;
        }

        public string getProductId() => productId;
        public DateTime getPurchaseDate() => purchaseDate;
        public DateTime getExpireDate() => expireDate;
        public Result isSubscribed() => subscribed;
        public Result isExpired() => expired;
        public Result isCancelled() => cancelled;
        public Result isFreeTrial() => freeTrial;
        public Result isAutoRenewing() => autoRenewing;
        public Result isIntroductoryPricePeriod() => introductoryPeriod;
        public TimeSpan getRemainingTime() => expireDate > DateTime.UtcNow ? expireDate - DateTime.UtcNow : TimeSpan.Zero;
        public string getIntroductoryPrice() => introductoryPrice;
        public TimeSpan getIntroductoryPricePeriod() => introductoryPricePeriod;
        public long getIntroductoryPricePeriodCycles() => introductoryPricePeriodCycles;
    }

    // JSON text to plain objects: Dictionary<string, object>, List<object>, string, long, double, bool or null; null for invalid text.
    public static class MiniJson
    {
        public static object JsonDecode(string json)
        {
            if (json == null) return null;
            try
            {
                using JsonDocument doc = JsonDocument.Parse(json);
                return Convert(doc.RootElement);
            }
            catch (JsonException) { return null; }
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : (object)e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
