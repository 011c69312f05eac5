/*
 * Sets up Unity IAP with three consumable coin packs and one non-consumable ad-removal product,
 * each with the same ID on Google Play and the Apple App Store. Start registers the products and
 * begins initialization. When the store calls OnInitialized, the stored controller lets the Buy
 * methods and RestorePurchases act; before then they return without effect. OnInitialized also
 * copies each product's localized price into the premium shop labels. For a successful purchase
 * the store calls ProcessPurchase, which credits Account, plays a sound, notifies the HUD and
 * saves.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Each constant is both the internal product ID and the store ID on both platforms.
    /// </summary>
    private const string gold_coins_60 = "60_gold_coins";
    private const string gold_coins_500 = "500_gold_coins";
    private const string gold_coins_3500 = "3500_gold_coins";

    private const string turn_off_ads = "turn_off_ads";

    /// <summary>
    /// Null until OnInitialized runs, and each Buy method and RestorePurchases check it first.
    /// </summary>
    private IStoreController controller;
    private IExtensionProvider extensions;
    private IAppleExtensions m_AppleExtensions;
    private IGooglePlayStoreExtensions m_GooglePlayStoreExtensions;

    void Start()
    {
        var builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());

        builder.AddProduct(IAPManager.gold_coins_60, ProductType.Consumable, new IDs{
            { IAPManager.gold_coins_60, GooglePlay.Name },
            { IAPManager.gold_coins_60, AppleAppStore.Name }
        });
        builder.AddProduct(IAPManager.gold_coins_500, ProductType.Consumable, new IDs{
            { IAPManager.gold_coins_500, GooglePlay.Name },
            { IAPManager.gold_coins_500, AppleAppStore.Name }
        });
        builder.AddProduct(IAPManager.gold_coins_3500, ProductType.Consumable, new IDs{
            { IAPManager.gold_coins_3500, GooglePlay.Name },
            { IAPManager.gold_coins_3500, AppleAppStore.Name }
        });
        builder.AddProduct(IAPManager.turn_off_ads, ProductType.NonConsumable, new IDs{
            { IAPManager.turn_off_ads, GooglePlay.Name },
            { IAPManager.turn_off_ads, AppleAppStore.Name }
        });

        // Initialization is asynchronous, and the result arrives through OnInitialized or
        // OnInitializeFailed on this object.
        UnityPurchasing.Initialize (this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("Called when Unity IAP is ready to make purchases.");
        this.controller = controller;
        this.extensions = extensions;
        Debug.Log("==" + controller.products);

        // Shop price labels get the store's localized price strings, so they follow the player's
        // store currency; products with other IDs are skipped.
        foreach (var item in controller.products.all) {
            switch (item.definition.id) {
                case IAPManager.gold_coins_60:
                    HUD.Instance().premiumShop.GetComponent<PremiumShop>().gold1Price.text = item.metadata.localizedPriceString;
                    break;
                case IAPManager.gold_coins_500:
                    HUD.Instance().premiumShop.GetComponent<PremiumShop>().gold2Price.text = item.metadata.localizedPriceString;
                    break;
                case IAPManager.gold_coins_3500:
                    HUD.Instance().premiumShop.GetComponent<PremiumShop>().gold3Price.text = item.metadata.localizedPriceString;
                    break;
                case IAPManager.turn_off_ads:
                    HUD.Instance().premiumShop.GetComponent<PremiumShop>().turnOffAdsPrice.text = item.metadata.localizedPriceString;
                    break;
                default:
                    break;
            }
        }

        m_GooglePlayStoreExtensions = extensions.GetExtension<IGooglePlayStoreExtensions>();
    }

    void OnTransactionsRestored(bool success)
    {
        Debug.Log("Transactions restored." + success);
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed=" + error);
    }

     public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("PurchaseProcessingResult=" + e.purchasedProduct + "; e=" + e);
        // A coin pack adds its size to Nekos, e.g. 500 for 500_gold_coins. The ad-removal case
        // sets TurnOffAdsBought to 1 and saves before the shop label is refreshed.
        switch (e.purchasedProduct.definition.id) {
            case IAPManager.gold_coins_60:
                Account.Nekos += 60;
                Sounds.Instance().BuySuccess();
                HUD.Instance().OnPurchaseSuccess();
                Account.Save();
                break;
            case IAPManager.gold_coins_500:
                Account.Nekos += 500;
                Sounds.Instance().BuySuccess();
                HUD.Instance().OnPurchaseSuccess();
                Account.Save();
                break;
            case IAPManager.gold_coins_3500:
                Account.Nekos += 3500;
                Sounds.Instance().BuySuccess();
                HUD.Instance().OnPurchaseSuccess();
                Account.Save();
                break;
            case IAPManager.turn_off_ads:
                Account.TurnOffAdsBought = 1;
                Account.Save();
                Sounds.Instance().BuySuccess();
                HUD.Instance().OnPurchaseSuccess();
                HUD.Instance().premiumShop.GetComponent<PremiumShop>().UpdateTurnOffAdsPriceLabel();
                break;
            default:
                break;
        }
        // Complete tells Unity IAP the transaction is finished, so consumable packs can be bought
        // again; unknown IDs are completed without granting anything.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.Log("OnPurchaseFailed=" + i + " product=" + p);
    }

    /// <summary>
    /// Only starts the store flow, and the outcome arrives later through ProcessPurchase or
    /// OnPurchaseFailed.
    /// </summary>
    public void BuyTurnOffAds() {
        Debug.Log ("controller=" + controller);
        if (controller == null) {
            return;
        }
        controller.InitiatePurchase(controller.products.WithID(IAPManager.turn_off_ads));
    }

    /// <summary>
    /// The three coin pack methods follow the same pattern as BuyTurnOffAds.
    /// </summary>
    public void BuyCoins60() {
        Debug.Log ("controller=" + controller);
        if (controller == null) {
            return;
        }
        controller.InitiatePurchase(controller.products.WithID(IAPManager.gold_coins_60));
    }

    public void BuyCoins500() {
        Debug.Log ("controller=" + controller);
        if (controller == null) {
            return;
        }
        controller.InitiatePurchase(controller.products.WithID(IAPManager.gold_coins_500));    
    }

    public void BuyCoins3500() {
        Debug.Log ("controller=" + controller);
        if (controller == null) {
            return;
        }
        controller.InitiatePurchase(controller.products.WithID(IAPManager.gold_coins_3500));
    }

    /// <summary>
    /// Uses the Google Play extension kept in OnInitialized; the callback only logs the result.
    /// </summary>
    public void RestorePurchases() {
         if (controller == null) {
            return;
        }
        m_GooglePlayStoreExtensions.RestoreTransactions(OnTransactionsRestored);
    }
}
