/*
 * Wraps in-app purchases: Init builds a fixed catalogue of three consumable coin packs and one
 * non-consumable remove_ads, and loads the owned-products model. Purchases and restores go through
 * Store callbacks. Owned non-consumables are recorded in OGBillingDb and saved, and results are
 * reported through the three delegates. Before Init every purchase fails and a restore reports
 * false.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class OGBilling : BasePlugin, IOGBilling {
    public OGBillingPurchaseSucceedDelegate OnPurchaseProductSucceedDelegate { get; set; }
    public OGBillingPurchaseFailedDelegate OnPurchaseProductFailedDelegate { get; set; }
    public OGBillingRestoreCompletedDelegate OnRestoreCompletedDelegate { get; set; }

    // The game's products; on iOS the ids carry the "<Sku>_" prefix.
    public List<OGBillingProductData> Products = new List<OGBillingProductData>();

    OGBillingDb m_db;
    string m_removeAdsId;
    bool m_isInit;
    bool m_isPurchasing;

    /// <summary>
    /// False before Init, when m_db is null; true once the platform's remove_ads id is in the owned
    /// list.
    /// </summary>
    public bool isOwnedRemoveAd {
        get { return m_db != null && m_db.ownedProducts.Contains(m_removeAdsId); }
    }

    public override void Init() {
        // Android ids are bare; elsewhere an Sku of "abc" turns remove_ads into "abc_remove_ads".
        string prefix = OGPlatform.IsAndroid ? string.Empty : OGKey.Sku + "_";

        Products.Clear();
        Products.Add(new OGBillingProductData { ID = prefix + "coin_pack_1", ProductType = ProductType.Consumable });
        Products.Add(new OGBillingProductData { ID = prefix + "coin_pack_2", ProductType = ProductType.Consumable });
        Products.Add(new OGBillingProductData { ID = prefix + "coin_pack_3", ProductType = ProductType.Consumable });
        Products.Add(new OGBillingProductData { ID = prefix + "remove_ads", ProductType = ProductType.NonConsumable });
        // Same string as the fourth product, used to look up ownership.
        m_removeAdsId = prefix + "remove_ads";

        m_db = TechMgr.Datastore.GetModel<OGBillingDb>();
        m_isInit = true;
    }

    OGBillingProductData FindProduct(string productId) {
        // Exact, case-sensitive match; null for an id not in the catalogue.
        return Products.Find(p => p.ID == productId);
    }

    // Reports success only when the store confirms the payment.
    public void PurchaseProduct(string productId) {
        if (!OGKey.EnableAllTech || !OGKey.EnableOGBilling || !m_isInit) {
            PurchaseFailed("Billing is not available.");
            return;
        }

        if (FindProduct(productId) == null) {
            PurchaseFailed("Unknown product: " + productId);
            return;
        }

        // One purchase at a time: a second call fails through the failed delegate and leaves the
        // first running.
        if (m_isPurchasing) {
            PurchaseFailed("Another purchase is in progress.");
            return;
        }

        m_isPurchasing = true;

        if (m_logEnabled)
            Debug.Log("[OGBilling] Purchasing [ " + productId + " ]");

        Store.Purchase(productId, (bool isPaid, string error) => {
            // Cleared first, so both a paid and a failed result let the next purchase start.
            m_isPurchasing = false;

            if (!isPaid) {
                PurchaseFailed(error);
                return;
            }

            if (m_logEnabled)
                Debug.Log("[OGBilling] Purchase succeeded [ " + productId + " ]");

            // Ownership is saved before listeners are told, so they already see isOwnedRemoveAd as
            // true.
            RecordOwnership(FindProduct(productId));

            if (OnPurchaseProductSucceedDelegate != null)
                OnPurchaseProductSucceedDelegate(productId);
        });
    }

    // Gives back the paid non-consumables (each reported as a purchase); succeeds when at least one is restored.
    public void RestorePurchases() {
        if (!OGKey.EnableAllTech || !OGKey.EnableOGBilling || !m_isInit) {
            if (OnRestoreCompletedDelegate != null)
                OnRestoreCompletedDelegate(false);
            return;
        }

        Store.Restore((bool isDone, List<string> productIds) => {
            bool isRestored = false;

            if (isDone && productIds != null) {
                foreach (string productId in productIds) {
                    OGBillingProductData product = FindProduct(productId);
                    // Unknown ids and consumables are skipped. If the store returns remove_ads and
                    // coin_pack_1, only remove_ads is recorded and reported, and the result is
                    // true.
                    if (product == null || product.ProductType == ProductType.Consumable)
                        continue;

                    isRestored = true;
                    RecordOwnership(product);
                    // Fires for each restored item, even one already owned.
                    if (OnPurchaseProductSucceedDelegate != null)
                        OnPurchaseProductSucceedDelegate(productId);
                }
            }

            if (m_logEnabled)
                Debug.Log("[OGBilling] Restore completed. restored=[ " + isRestored + " ]");

            if (OnRestoreCompletedDelegate != null)
                OnRestoreCompletedDelegate(isRestored);
        });
    }

    // Non-consumables stay owned (remove_ads).
    void RecordOwnership(OGBillingProductData product) {
        // Consumables are never stored, and an id already listed is not added again. Each id
        // therefore appears once, and the model is saved only when it grows.
        if (product.ProductType == ProductType.Consumable || m_db.ownedProducts.Contains(product.ID))
            return;

        m_db.ownedProducts.Add(product.ID);
        TechMgr.Datastore.SaveModelToDisk<OGBillingDb>();
    }

    void PurchaseFailed(string error) {
        if (m_logEnabled)
            Debug.LogWarning("[OGBilling] Purchase failed: " + error);

        if (OnPurchaseProductFailedDelegate != null)
            OnPurchaseProductFailedDelegate(error);
    }
}

public class OGBillingDb {
    public List<string> ownedProducts = new List<string>();
}
