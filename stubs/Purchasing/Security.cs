// Stands in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security) and the generated
// tangle classes. There is no key data here: a receipt is valid when the stand-in store issued it
// for this app.
using System;

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public enum GooglePurchaseState { Purchased }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; internal set; }
        public DateTime purchaseDate { get; internal set; }
        public string transactionID { get; internal set; }
        public GooglePurchaseState purchaseState { get; internal set; }
    }

    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public string productID { get; internal set; }
        public DateTime purchaseDate { get; internal set; }
        public string transactionID { get; internal set; }
        public string originalTransactionIdentifier { get; internal set; }
        public DateTime subscriptionExpirationDate { get; internal set; }
        public DateTime cancellationDate { get; internal set; }
        public int quantity { get; internal set; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public class CrossPlatformValidator
    {
        string appId;

        /// <summary>
        /// The key and certificate bytes are ignored, unlike Unity IAP, which uses them to check
        /// receipt signatures; only the bundle ID is kept.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            appId = appBundleId;
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            StandInStore.IssuedReceipt r;
            if (unityIAPReceipt == null || !StandInStore.issued.TryGetValue(unityIAPReceipt, out r))
            {
                throw new IAPSecurityException("The store did not issue this receipt");
            }
            if (r.AppID != appId)
            {
                throw new IAPSecurityException("The receipt is for another app: " + r.AppID);
            }

            if (r.Store == AppleAppStore.Name)
            {
                return new IPurchaseReceipt[]
                {
                    new AppleInAppPurchaseReceipt { productID = r.ProductID, purchaseDate = r.PurchaseDate, transactionID = r.TransactionID, originalTransactionIdentifier = r.TransactionID, quantity = 1 }
                };
            }
            return new IPurchaseReceipt[]
            {
                new GooglePlayReceipt { productID = r.ProductID, purchaseDate = r.PurchaseDate, transactionID = r.TransactionID, purchaseState = GooglePurchaseState.Purchased }
            };
        }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
