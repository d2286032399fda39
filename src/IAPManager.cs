/*
 * Registers one non-consumable no-ads product with the store and answers ownership and
 * availability queries for it. Awake keeps a single persistent instance and starts asynchronous
 * initialization. Until OnInitialized stores the controller and extensions, every query returns
 * false or null, and buying or restoring only logs. A completed purchase is checked with local
 * receipt validation and, if valid, the banner ad is removed and the layout refreshed; restores on
 * Apple platforms do the same once ownership is seen.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;

public class IAPManager : MonoBehaviour, IStoreListener
{
    public static IAPManager instance;

    private IStoreController controller;
    private IExtensionProvider extensions;

    void Awake()
    {
        // A later copy destroys itself, so the first instance stays the only one.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        
        instance = this;
        DontDestroyOnLoad(gameObject);

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // The internal id no_ads maps to the same store id on both Google Play and the Apple App
        // Store.
        builder.AddProduct(string.Format("no_ads"), ProductType.NonConsumable,
        new IDs() {
            {string.Format("fruit_factory_no_ads"), GooglePlay.Name},
            {string.Format("fruit_factory_no_ads"), AppleAppStore.Name},
        });

        // Results arrive through OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    #region Initializer
    public bool IsInitialized()
    {
        // Both are set together in OnInitialized, so this stays false until that callback runs.
        return controller != null && extensions != null;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;
        // Ad setup is triggered from here, after the controller is available.
        AdManager.Instance.InitAds();
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAPManager.OnInitializeFailed()");

        // Reasons not listed here produce only the first log line.
        switch (error)
        {
            case InitializationFailureReason.PurchasingUnavailable:
                {
                    Debug.Log("Purchasing Unavailable: In-App Purchases disabled in device settings.");
                    break;
                }

            case InitializationFailureReason.NoProductsAvailable:
                {
                    Debug.Log("NoProducts Available: No products available for purchase.");
                    break;
                }

            case InitializationFailureReason.AppNotKnown:
                {
                    Debug.Log("App Not Known: The store reported the app as unknown.");
                    break;
                }
        }
    }
    #endregion

    #region Metodos
    public Product GetProduct(string productId)
    {
        if (IsInitialized() == false)
        {
            return null;
        }

        return controller.products.WithID(productId);
    }

    public bool IsNoAdsPurchased()
    {
        return IsProductPurchased("no_ads");
    }

    public bool IsProductPurchased(string productId)
    {
        if (IsInitialized() == false)
        {
            return false;
        }

        Product purchasedProduct = controller.products.WithID(productId);
        // Ownership of a non-consumable shows as a receipt on the product.
        return purchasedProduct != null && purchasedProduct.hasReceipt;
    }

    public bool IsProductAvailableToPurchase(string productId)
    {
        if (IsInitialized() == false)
        {
            return false;
        }

        Product purchasedProduct = controller.products.WithID(productId);
        return purchasedProduct != null && purchasedProduct.availableToPurchase;
    }

    public void BuyProduct(string productId)
    {
        Debug.Log(string.Format("IAPManager.BuyProduct({0})", productId));

        if (IsInitialized())
        {
            Product purchasedProduct = controller.products.WithID(productId);

            // Unknown ids and unavailable products are only logged; no failure callback is raised
            // from here.
            if (purchasedProduct != null && purchasedProduct.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", purchasedProduct.definition.id));
                controller.InitiatePurchase(purchasedProduct);
            }
            else
            {
                Debug.Log("Buy Product: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("Buy Product FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        Debug.Log("IAPManager.RestorePurchases()");

        if (IsInitialized() == false)
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restore is only attempted on iOS and macOS players; other platforms just log.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            IAppleExtensions apple = extensions.GetExtension<IAppleExtensions>();
            // The callback runs whatever the result flag is, refreshes the layout and removes the
            // banner only if the no-ads receipt is now present.
            apple.RestoreTransactions((result) =>
            {
                UIManager.instance.CheckLayout();
                if (IsNoAdsPurchased())
                {
                    AdManager.Instance.DestroyBanner();
                }
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }
    #endregion

    #region "Callbacks"
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        bool validPurchase = true;
        // The validator checks receipt signatures against the embedded Google Play and Apple data
        // and the app's identifier.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

        try
        {
            // Validate throws IAPSecurityException for an invalid receipt, which the catch turns
            // into validPurchase = false; the loop below only logs receipt details.
            IPurchaseReceipt[] result = validator.Validate(e.purchasedProduct.receipt);
            Debug.Log("Receipt is valid. Contents:");
            foreach (IPurchaseReceipt productReceipt in result)
            {
                Debug.Log(productReceipt.productID);
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);

                GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
                if (null != google)
                {
                    Debug.Log(google.transactionID);
                    Debug.Log(google.purchaseState);
                }

                AppleInAppPurchaseReceipt apple = productReceipt as AppleInAppPurchaseReceipt;
                if (null != apple)
                {
                    Debug.Log(apple.originalTransactionIdentifier);
                    Debug.Log(apple.subscriptionExpirationDate);
                    Debug.Log(apple.cancellationDate);
                    Debug.Log(apple.quantity);
                }
            }
        }
        catch (IAPSecurityException)
        {
            Debug.Log("Invalid receipt, not unlocking content");
            validPurchase = false;
        }

        // Any valid purchase removes the banner, since no_ads is the only product registered.
        if (validPurchase == true)
        {
            AdManager.Instance.DestroyBanner();
            UIManager.instance.CheckLayout();
        }

        // Complete is returned even for invalid receipts, so the store treats the transaction as
        // finished either way.
        return PurchaseProcessingResult.Complete;
    }
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.Log("IAPManager.OnPurchaseFailed()");

        // Only logs; no state changes on failure.
        switch (p)
        {
            case PurchaseFailureReason.PurchasingUnavailable:
                {
                    Debug.Log("Purchasing Unavailable: The system purchasing feature is unavailable.");
                    break;
                }

            case PurchaseFailureReason.ExistingPurchasePending:
                {
                    Debug.Log("Existing Purchase Pending: A purchase was already in progress when a new purchase was requested.");
                    break;
                }

            case PurchaseFailureReason.ProductUnavailable:
                {
                    Debug.Log("Product Unavailable: The product is not available to purchase on the store.");
                    break;
                }

            case PurchaseFailureReason.SignatureInvalid:
                {
                    Debug.Log("Signature Invalid: Signature validation of the purchase's receipt failed.");
                    break;
                }

            case PurchaseFailureReason.UserCancelled:
                {
                    Debug.Log("User Cancelled: The user opted to cancel rather than proceed with the purchase.");
                    break;
                }

            case PurchaseFailureReason.PaymentDeclined:
                {
                    Debug.Log("Payment Declined: There was a problem with the payment.");
                    break;
                }

            case PurchaseFailureReason.DuplicateTransaction:
                {
                    Debug.Log("Duplicate Transaction: A duplicate transaction error when the transaction has already been completed successfully.");
                    break;
                }

            case PurchaseFailureReason.Unknown:
                {
                    Debug.Log("Unknown: A catch-all for unrecognized purchase problems.");
                    break;
                }
        }
    }
    #endregion
}
