using Billing;
using GarnoNo;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// In-app purchases over the store: the weekly VIP subscription and the remove-ads product.
/// The paid state comes from the store's callbacks alone.
/// </summary>
public class PurchaseManager : MonoSingleton<PurchaseManager>, IStoreListener
{
    public const string VIPProductId = "com.belvotec.slingdrift.vip";
    public const string RemoveAdsProductId = "removeads";

    public event UnityAction OnPurchaseInitialized;
    public event UnityAction<string> OnPurchaseCompleted;

    private bool isInitialized;

    /// <summary>
    /// Set by the store: an owned subscription at start, or a paid VIP purchase.
    /// </summary>
    public bool IsSubActive { get; private set; }

    /// <summary>
    /// Set by the store when it reports an owned subscription: a new purchase starts with the free
    /// trial, so it is not charged yet.
    /// </summary>
    public bool HasSubscriptionCharged { get; private set; }

    public bool IsAdsRemoved { get; private set; }

    public bool HasAds
    {
        get { return !IsAdsRemoved && !IsSubActive; }
    }

    void Start()
    {
        Store.Initialize(this, VIPProductId, RemoveAdsProductId);
    }

    public bool IsInitialized()
    {
        return isInitialized;
    }

    public void RemoveAds()
    {
        if (isInitialized)
        {
            Store.Purchase(RemoveAdsProductId);
        }
    }

    public void PurchaseVIP()
    {
        if (isInitialized)
        {
            Store.Purchase(VIPProductId);
        }
    }

    public string GetItemPriceText(string productId)
    {
        return Store.GetPriceText(productId);
    }

    void IStoreListener.OnInitialized()
    {
        isInitialized = true;

        // Owned products are restored; nothing is cleared here.
        if (Store.IsOwned(VIPProductId))
        {
            IsSubActive = true;
            HasSubscriptionCharged = true;
        }

        if (Store.IsOwned(RemoveAdsProductId))
        {
            IsAdsRemoved = true;
        }

        if (OnPurchaseInitialized != null)
        {
            OnPurchaseInitialized();
        }
    }

    void IStoreListener.OnPurchased(string productId)
    {
        if (productId == VIPProductId)
        {
            IsSubActive = true;
        }
        else if (productId == RemoveAdsProductId)
        {
            IsAdsRemoved = true;
        }

        if (OnPurchaseCompleted != null)
        {
            OnPurchaseCompleted(productId);
        }
    }

    void IStoreListener.OnPurchaseFailed(string productId, string reason)
    {
        Debug.Log("Purchase of " + productId + " failed: " + reason);
    }
}
