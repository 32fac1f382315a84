// Stand-in for Unity IAP's UnityEngine.Purchasing.Security (the Unity IAP package is not on this machine): receipt types and a validator that, as on any desktop player, cannot validate.
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException() { }
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }

    public enum GooglePurchaseState { Purchased, Cancelled, Refunded, Deferred }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; }
        public string transactionID { get; }
        public DateTime purchaseDate { get; }
        public GooglePurchaseState purchaseState { get; }
        public string purchaseToken { get; }
    }

    public class UnityChannelReceipt : IPurchaseReceipt
    {
        public string productID { get; }
        public string transactionID { get; }
        public DateTime purchaseDate { get; }
    }

    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public string productID { get; }
        public string transactionID { get; }
        public DateTime purchaseDate { get; }
        public string originalTransactionIdentifier { get; }
        public DateTime subscriptionExpirationDate { get; }
        public DateTime cancellationDate { get; }
        public int quantity { get; }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, byte[] unityChannelPublicKey, string appBundleId) { }

        // This player has no platform store to check receipts against.
        public IPurchaseReceipt[] Validate(string unityIAPReceipt) => throw new IAPSecurityException("Cannot validate receipts on this platform");
    }

    // The obfuscated store keys Unity IAP generates into a project; none were generated here.
    public class GooglePlayTangle { public static byte[] Data() => Array.Empty<byte>(); }
    public class AppleTangle { public static byte[] Data() => Array.Empty<byte>(); }
    public class UnityChannelTangle { public static byte[] Data() => Array.Empty<byte>(); }
}
