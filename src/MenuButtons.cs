/*
 * Drives the main menu. Two lists of MenuButtonItem slide in with a staggered delay on Start and
 * slide out on Close. Notification icons and disabled states depend on MissionsManager, currency
 * and PurchaseManager. Purchase state is checked in Start, again when PurchaseManager reports
 * initialization, and after each completed purchase. Buttons are addressed by fixed list
 * positions: left 0 gets the currency notification, left 2 is the ads button, right 0 is the
 * missions button and right 2 is the VIP button, so the order set in the inspector matters. Tap
 * handlers create popups from templates and show them through PopupManager.
 */
using System.Collections.Generic;
using System.Linq;
using GarnoNo;
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MenuButtons : RGMonoBehaviour
{
    [SerializeField]
    private List<MenuButtonItem> leftButtons;
    [SerializeField]
    private List<MenuButtonItem> rightButtons;
    [SerializeField]
    private MissionsPopup missionsPopupTemplate;
    [SerializeField]
    private PopupVIP vipPopupTemplate;
    [SerializeField]
    private PopupMarket popupMarketTemplate;
    [SerializeField]
    private Currency currency;

    private void Start()
    {
        // Both lists need at least three entries, and rightButtons[2] needs a child named
        // "TextMeshPro Text" with a TextMeshProUGUI, whose text is cleared here.
        rightButtons[0].GetComponent<Image>().color = Color.white;
        rightButtons[2].transform.Find("TextMeshPro Text").gameObject.GetComponent<TMPro.TextMeshProUGUI>().SetText("");

        for (var i = 0; i < leftButtons.Count; i++)
        {
            // Left delays are 0, 0.1, 0.2 and so on; right delays are the same plus 0.05, so the
            // two sides alternate.
            leftButtons.ElementAt(i).Show(i * .1f);
        }
        
        for (var i = 0; i < rightButtons.Count; i++)
        {
            rightButtons.ElementAt(i).Show(i * .1f + .05f);
        }

        if (MonoSingleton<MissionsManager>.Instance.GetUnclaimedMissionCount() > 0)
        {
            rightButtons.ElementAt(0).ShowNotification();
        }
        
        if (!MonoSingleton<PurchaseManager>.Instance.HasAds)
        {
            DisableAdsButton();
        }

        if (MonoSingleton<PurchaseManager>.Instance.IsSubActive)
        {
            ActivateVIP();
        }

        // Uses the same rule as the currency callback below, so the icon is correct before any
        // currency update arrives.
        if (CarUserDataManager.Instance.Currency >= 1000 || CarUserDataManager.Instance.WillShowVIPMarket)
        {
            leftButtons.ElementAt(0).ShowNotification();
        }
        
        currency.OnCurrencyUpdate += () =>
        {
            // Re-evaluated on every currency update, so dropping below the threshold hides the
            // icon again.
            if (CarUserDataManager.Instance.Currency >= 1000 || CarUserDataManager.Instance.WillShowVIPMarket)
            {
                leftButtons.ElementAt(0).ShowNotification();
            }
            else
            {
                leftButtons.ElementAt(0).HideNotification();
            }
        };

        // These handlers are removed again in OnDisable.
        MonoSingleton<PurchaseManager>.Instance.OnPurchaseCompleted += OnPurchaseCompleted;
        MonoSingleton<PurchaseManager>.Instance.OnPurchaseInitialized += OnPurchaseInit;
    }

    private void OnPurchaseInit()
    {
        Debug.Log("Kai OnPurchaseInit " + MonoSingleton<PurchaseManager>.Instance.IsSubActive);
        
        // Repeats the VIP and ads checks from Start once PurchaseManager reports initialization.
        if (MonoSingleton<PurchaseManager>.Instance.IsSubActive)
        {
            ActivateVIP();
        }
        
        if (!MonoSingleton<PurchaseManager>.Instance.HasAds)
        {
            DisableAdsButton();
        }
    }

    void DisableAdsButton()
    {
        leftButtons.ElementAt(2).DisableButton();
    }

    public void ActivateVIP()
    {
        rightButtons.ElementAt(2).DisableButton();
    }
    
    public void OnInstagramButtonTap()
    {
        Application.OpenURL("market://details?id=com.example.carracing");

        // Takes the first LikeSocial car except the one keyed "CarInstagramRuby" and unlocks it as
        // soon as the store page opens.
        var car = CarUserDataManager.Instance.carDetails.List.FirstOrDefault(
            o => o.UnlockType == CarUnlockType.LikeSocial && o.Key != "CarInstagramRuby");
        if (car != null)
        {
            car.IsUnlocked = true;
        }
        else
        {
            Debug.LogWarning("Instagram car could not be found in carDetails!");
        }
    }
    
    public void OnVipButtonTap()
    {
        // Taps are ignored until PurchaseManager is initialized.
        if (!MonoSingleton<PurchaseManager>.Instance.IsInitialized())
        {
            return;
        }
        
        var popup = Instantiate(vipPopupTemplate);
        popup.OnClose += (arg0) =>
        {
            // An active subscription at close sets WillShowVIPMarket, which
            // MarketHandler.InitializeUI reads and clears to scroll to the VIP car.
            if (MonoSingleton<PurchaseManager>.Instance.IsSubActive)
            {
                CarUserDataManager.Instance.WillShowVIPMarket = true;
            }
        };
        MonoSingleton<PopupManager>.Instance.Show(popup, 0f);
        popup.Init();
    }

    public void OnLeaderboardButtonTap()
    {
        MonoSingleton<GameCenterManager>.Instance.ShowLeaderboard();
    }

    public void OnCarMarketButtonTap()
    {
        var carMarketPopup = Instantiate(popupMarketTemplate);
        MonoSingleton<PopupManager>.Instance.Show(carMarketPopup, 0f);
        carMarketPopup.Init();
    }

    public void OnMissonsButtonTap()
    {
        var missionsPopup = Instantiate(missionsPopupTemplate);
        missionsPopup.OnClose += (arg0) =>
        {
            // The missions notification is hidden only when no unclaimed missions remain.
            if (MonoSingleton<MissionsManager>.Instance.GetUnclaimedMissionCount() <= 0)
            {
                rightButtons.ElementAt(0).HideNotification();
            }
        };
        MonoSingleton<PopupManager>.Instance.Show(missionsPopup, 0f);
        missionsPopup.Init(.1f);
    }

    public void OnNoAdsButtonTap()
    {
        if (!MonoSingleton<PurchaseManager>.Instance.IsInitialized())
        {
            return;
        }
        
        MonoSingleton<PurchaseManager>.Instance.RemoveAds();
    }
    
    private void OnPurchaseCompleted(string id)
    {
        // Once ads are removed, the banner is destroyed and the ads button is disabled.
        if (!MonoSingleton<PurchaseManager>.Instance.HasAds)
        {
            MonoSingleton<AdsManager>.Instance.DestroyBanner();
            DisableAdsButton();
        }

        if (MonoSingleton<PurchaseManager>.Instance.IsSubActive)
        {
            ActivateVIP();
        }
    }

    public void OnDisable()
    {
        // Unsubscribes only when a PurchaseManager instance exists.
        if (MonoSingleton<PurchaseManager>.Instance != null)
        {
            MonoSingleton<PurchaseManager>.Instance.OnPurchaseCompleted -= OnPurchaseCompleted;
            MonoSingleton<PurchaseManager>.Instance.OnPurchaseInitialized -= OnPurchaseInit;
        }
    }

    public void Close()
    {
        for (var i = 0; i < leftButtons.Count; i++)
        {
            // Left buttons slide to x -140 and right buttons to 140, using the same stagger as
            // Start.
            leftButtons.ElementAt(i).Hide(i * .1f, -140);
        }

        for (var i = 0; i < rightButtons.Count; i++)
        {
            rightButtons.ElementAt(i).Hide(i * .1f + .05f, 140);
        }
    }
}
