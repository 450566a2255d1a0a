/*
 * Wraps Unity IAP for one non-consumable product, premium. Start calls Initialize, which registers
 * the product and hands this component to UnityPurchasing as its listener. The store later answers
 * through OnInitialized or OnInitializeFailed. OnInitialized stores the controller and extensions
 * in static fields and reads premium ownership from the receipt. BuyPremium and RestorePurchases
 * refuse to act until that callback has run. A bought product comes back through ProcessPurchase,
 * which marks premium as owned and grants cash.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using System;

public class InAppPurchases : MonoBehaviour, IStoreListener {
    /// <summary>
    /// The ID registered with the store and matched in ProcessPurchase. The code here only ever
    /// sets hasBoughtPremium to true: from an existing receipt or from a completed purchase.
    /// </summary>
    public static string productPremium = "premium";
    public static bool hasBoughtPremium = false;

    /// <summary>
    /// Static, so both are shared by every instance and outlive this component. They stay null
    /// until OnInitialized runs, which is exactly what IsInitialized tests.
    /// </summary>
    private static IStoreController storeController;
    private static IExtensionProvider storeExtensionProvider;

    void Start() {
        // Skips a second request when an earlier instance's store has already initialized.
        if (storeController == null) {
            Initialize();
        }
    }

    private static bool IsInitialized() {
        return storeController != null && storeExtensionProvider != null;
    }

    private void Initialize() {
        if (IsInitialized()) {
            return;
        }
        Debug.Log("IAP Initialization Finished");

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(productPremium, ProductType.NonConsumable);
        // Asynchronous: the store replies later through OnInitialized or OnInitializeFailed. Until
        // then BuyProductID and RestorePurchases only log a failure.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsPremiumPurchased() {
        return IsPurchased(productPremium);
    }

    public void BuyPremium() {
        BuyProductID(productPremium);
    }

    private bool IsPurchased(string productId) {
        Product product = storeController.products.WithID(productId);
        return product.hasReceipt;
    }

    private void BuyProductID(string productId) {
        if (IsInitialized()) {
            Product product = storeController.products.WithID(productId);
            if (product != null && product.availableToPurchase) {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                 storeController.InitiatePurchase(product);
            }
            else {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases() {
        if (!IsInitialized()) {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer) {
            Debug.Log("RestorePurchases started ...");

            var apple = storeExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        Debug.Log("IAP Initialization Finished");
        storeController = controller;
        storeExtensionProvider = extensions;

        // A non-consumable with a receipt is already owned, so this brings premium back on each
        // launch. The |= keeps a true already set during this session.
        hasBoughtPremium |= IsPremiumPurchased();
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
        Debug.Log("IAP Initialization Failed:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
        // Ordinal comparison, so the ID must match exactly, case included.
        if (String.Equals(args.purchasedProduct.definition.id, productPremium, StringComparison.Ordinal)) {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            if (args.purchasedProduct.definition.id.Equals(productPremium)) {
                hasBoughtPremium = true;
                // Premium also grants 10000 cash. The wallet text and, when present, the
                // DisplayUpdator are refreshed so the new amount shows at once.
                CoinController.cash += 10000;
                CoinController.UpdateWalletText();
                if (DisplayUpdator.instance != null) DisplayUpdator.instance.UpdateWallet();
            }
        }
        else {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Complete tells Unity IAP the transaction is finished, so it is not delivered again. It
        // is returned for unrecognized products as well.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
