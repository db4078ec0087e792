using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
// Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.

public class Purchaser : MonoBehaviour, IStoreListener {
    public delegate void PurchaseSuccess();

    /// <summary>
    /// Raised after the unlock flag has been saved.
    /// </summary>
    public static event PurchaseSuccess PurchaseSuccessHandler;

    /// <summary>
    /// Kept static so the connection outlives this component. Start initializes only while this is
    /// still null.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.


    // Product identifiers for all products capable of being purchased: 
    // "convenience" general identifiers for use with Purchasing, and their store-specific identifier 
    // counterparts for use with and outside of Unity Purchasing. Define store-specific identifiers 
    // also on each platform's publisher dashboard (iTunes Connect, Google Play Developer Console, etc.)

    static string kProductNameGooglePlayNonConsumable;
    static string kProductNameAmazonAppsNonConsumable;
    static string kProductNameAppleNonConsumable;

    /// <summary>
    /// General product id, mapped in InitializePurchasing to the per-store names read from
    /// SettingsManager.
    /// </summary>
    private static string kProductIDNonConsumable = "fullversion";


    public static Purchaser instance;

    /// <summary>
    /// Tells a purchase started here apart from one the store delivers on its own, such as a
    /// restore, so ProcessPurchase can choose the right message. Only BuyProductID sets it.
    /// ProcessPurchase and OnPurchaseFailed clear it.
    /// </summary>
    bool isUserInitiatePurchase;


    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // These must be read before InitializePurchasing, because the builder maps the store ids
        // from them.
        kProductNameGooglePlayNonConsumable = SettingsManager.s.productNameGooglePlay;
        kProductNameAmazonAppsNonConsumable = SettingsManager.s.productNameAmazonApps;
        kProductNameAppleNonConsumable = SettingsManager.s.productNameApple;

        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }

    /// <summary>
    /// Init store IAP prodects
    /// </summary>
    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(kProductIDNonConsumable, ProductType.NonConsumable, new IDs() {

            { kProductNameAppleNonConsumable, AppleAppStore.Name },
            { kProductNameGooglePlayNonConsumable, GooglePlay.Name },
            { kProductNameAmazonAppsNonConsumable, AmazonApps.Name }
        });

        // This is asynchronous. The result comes back through OnInitialized or OnInitializeFailed,
        // and until then purchases and restores show the no-connection notice.
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Determne if store connect to server & init store prodects.
    /// </summary>
    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyNonConsumable()
    {
        // Buy the non-consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(kProductIDNonConsumable);
    }

    void BuyProductID(string productId)
    {

        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously.
                isUserInitiatePurchase = true;

                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");

                // A missing or unavailable product gets the same no-connection notice as an
                // uninitialized store.
                WindowManager.instance.OpenNotification(LocalizationManager.instance.GetLocalizedValue("no_internet_connection"));
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initilization.
            Debug.Log("BuyProductID FAIL. Not initialized.");

            WindowManager.instance.OpenNotification(LocalizationManager.instance.GetLocalizedValue("no_internet_connection"));
        }
    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
        {
            // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");

            WindowManager.instance.OpenNotification(LocalizationManager.instance.GetLocalizedValue("no_internet_connection"));

            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");

                // A true result only means the restore request finished. Any restored product
                // arrives through ProcessPurchase, which shows its own restore message, so the
                // player can see two notifications.
                if (result)
                {
                    WindowManager.instance.OpenNotification(LocalizationManager.instance.GetLocalizedValue("restore_was_successful"));
                }
                else
                {
                    WindowManager.instance.OpenNotification(LocalizationManager.instance.GetLocalizedValue("restore_was_failed"));
                }
            });
        }
        // Otherwise ...
        else
        {
            // ... report that this platform currently does not support restoring purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }


    /// <summary>
    /// Nothing retries here. The controller stays null, so a later InitializePurchasing call starts
    /// a new attempt.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        bool validPurchase = true;

        // Receipts are checked against the tangle data and this app's bundle identifier. Validate
        // throws IAPSecurityException when a receipt does not match.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

        try
        {
            // On Google Play, result has a single product ID.
            // On Apple stores, receipts contain multiple products.
            var result = validator.Validate(args.purchasedProduct.receipt);
            // For informational purposes, we list the receipt(s)
            Debug.Log("Receipt is valid. Contents:");
            foreach (IPurchaseReceipt productReceipt in result)
            {
                Debug.Log(productReceipt.productID);
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);
                
            }
        }
        catch (IAPSecurityException){

            Debug.Log("Invalid receipt, not unlocking content");
            WindowManager.instance.OpenNotification(LocalizationManager.instance.GetLocalizedValue("receipt_verify_was_failed"));
            validPurchase = false;
        }
        
        // Only a receipt that passed validation unlocks the product.
        if (validPurchase){
     

            // The non-consumable product has been purchased by this user.
            if (String.Equals(args.purchasedProduct.definition.id, kProductIDNonConsumable, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

                // When the flag is false, no purchase was started in this session, so the delivery
                // is reported as a restore.
                if (isUserInitiatePurchase == true)
                    WindowManager.instance.OpenNotification(LocalizationManager.instance.GetLocalizedValue("purchase_was_successful"));
                else
                    WindowManager.instance.OpenNotification(LocalizationManager.instance.GetLocalizedValue("restore_was_successful"));

                UnlockProduct();
            }
            // Or ... an unknown product has been purchased by this user. Fill in additional products here....
            else
            {
                Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));

                WindowManager.instance.OpenNotification(LocalizationManager.instance.GetLocalizedValue("product_not_found"));
            }
        }

        // Complete is returned on every path, including a rejected receipt, so the store treats
        // the transaction as finished and does not deliver it again.
        isUserInitiatePurchase = false;
        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    void UnlockProduct() {
        // The "purchase" key is persistent, and RateUsButton reads the same key.
        PlayerPrefs.SetInt("purchase", 1);
        //make all removed content bought

        if (PurchaseSuccessHandler != null)
        {
            PurchaseSuccessHandler();
        }
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        isUserInitiatePurchase = false;
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        string message = String.Empty;
        // UserCancelled and any reason not listed leave message empty, so no notification appears.
        // SignatureInvalid and Unknown share one message.
        switch (failureReason)
        {
            case PurchaseFailureReason.PurchasingUnavailable:
                message = "in_app_purchases_disabled";
                break;
            case PurchaseFailureReason.ExistingPurchasePending:
                message = "in_middle_another_transaction";
                break;
            case PurchaseFailureReason.ProductUnavailable:
                message = "product_not_found";
                break;

            case PurchaseFailureReason.DuplicateTransaction:
                message = "product_already_purchased";
                break;
            case PurchaseFailureReason.SignatureInvalid:
                message = "unknown_failed";
                break;
            case PurchaseFailureReason.UserCancelled:
                break;
            case PurchaseFailureReason.PaymentDeclined:
                message = "payment_declined";
                break;
            case PurchaseFailureReason.Unknown:
                message = "unknown_failed";
                break;
        }

        if (!String.IsNullOrEmpty(message)) {
            WindowManager.instance.OpenNotification(LocalizationManager.instance.GetLocalizedValue(message));
        }
    }
}
