/*
 * Drives one car tile in the market. Setup stores the car data, refreshes the buttons, starts an
 * endless bobbing coroutine and turns on the aura for the car type. UpdateButton hides every
 * action control, then shows the one that matches the unlock state. The buy, video and social
 * unlock paths end in UnlockItem, which marks the car unlocked and selects it. Rewarded-video
 * handlers are subscribed once per request and removed on failure, on close or when the tile is
 * disabled.
 */
using System.Collections;
using GarnoNo.Haptic;
using GarnoNo;
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class MarketCarItem : RGMonoBehaviour
{
    #region Variables
    [SerializeField] private Sprite belvotecInstagram;
    [SerializeField] private Sprite rubyInstagram;
    [SerializeField] private Image carImage;
    [SerializeField] private Image carShadow;
    [SerializeField] private Image instagramButtonBg;
    [SerializeField] private Image selectButtonImage;
    [SerializeField] private TextMeshProUGUI priceText;
    [SerializeField] private TextMeshProUGUI videoText;
    [SerializeField] private GameObject instagramButton;
    [SerializeField] private GameObject videoButton;
    [SerializeField] private GameObject dailyButton;
    [SerializeField] private GameObject selectButton;
    [SerializeField] private GameObject selectedIcon;
    [SerializeField] private GameObject vipButton;
    [SerializeField] private GameObject vipSelectButton;
    [SerializeField] private MarketBuyButton buyButton;
    /// <summary>
    /// May stay null, in which case a failed purchase plays no error sound and nothing shakes.
    /// </summary>
    [HideInInspector] public RubyBonusButton RubyBonus;
    public int Index;
    /// <summary>
    /// OnTap passes Index to this event, which tells listeners which tile was tapped.
    /// </summary>
    public UnityAction<int> OnTapEvent;
    
    [HideInInspector] public CarSetup itemDetail;
    [HideInInspector] public MarketHandler Handler;
    [SerializeField] private ParticleSystem lightningAura;
    [SerializeField] private ParticleSystem pinkAura;
    [SerializeField] private ParticleSystem retroAura;
    
    /// <summary>
    /// Stops the rewarded-video handlers from being subscribed twice, which would count a single
    /// reward twice.
    /// </summary>
    private bool isEventsAdded = false;
    
    #endregion Variables

    #region Methods

    public void Setup(CarSetup setup, float phasing)
    {
        itemDetail = setup;
        UpdateButton();
        // Different phasing values start tiles at different points of the bob cycle.
        StartCoroutine(HandleAnimation(phasing));
        
        // All three auras are switched off first, so a reused tile does not keep a previous car's
        // aura; any other car type shows none.
        lightningAura.gameObject.SetActive(false);
        pinkAura.gameObject.SetActive(false);
        retroAura.gameObject.SetActive(false);
        switch (itemDetail.Type)
        {
            case CarTypes.LightningCar:
                lightningAura.gameObject.SetActive(true);
                break;
            
            case CarTypes.PinkCar:
                pinkAura.gameObject.SetActive(true);
                break;
            
            case CarTypes.RetroCar:
                retroAura.gameObject.SetActive(true);
                break;
        }
    }

    public bool IsEligibleForRandom
    {
        get
        {
            // True only for locked cars that are bought with rubies.
            return itemDetail.UnlockType == CarUnlockType.WithRubies && !itemDetail.IsUnlocked;
        }
    }
    
    public void UpdateButton()
    {
        carImage.sprite = itemDetail.Image;
        carShadow.sprite = itemDetail.Image;

        // Every control is hidden first; each branch below then enables at most one.
        instagramButton.SetActive(false);
        videoButton.SetActive(false);
        dailyButton.SetActive(false);
        buyButton.gameObject.SetActive(false);
        selectButton.SetActive(false);
        selectedIcon.SetActive(false);
        vipButton.SetActive(false);
        vipSelectButton.SetActive(false);
        
        if (itemDetail.IsUnlocked)//Is unlocked
        {
            carImage.color = Color.white;
            
            // The selected icon wins over the VIP select button for the current car.
            if(CarUserDataManager.Instance.SelectedCarId == itemDetail.Id)//current selected car
            {
                selectedIcon.SetActive(true);
                return;
            }

            if (itemDetail.UnlockType == CarUnlockType.VIP) //Select Vip
            {
                vipSelectButton.SetActive(true);
                return;
            }
            selectButton.SetActive(true);   //Select button
            return;
        }
        
        // Locked cars are drawn as black silhouettes by default; the daily and VIP cases override
        // this.
        carImage.color = Color.black;
        
        switch (itemDetail.UnlockType)
        {
            case CarUnlockType.VideoWatch:
                videoButton.SetActive(true);
                // Shows the videos still needed: ValueToUnlock 3 with 1 watched gives "x 2".
                videoText.text = $"x {itemDetail.ValueToUnlock - itemDetail.AccumulatedValue}";
                break;
            
            case CarUnlockType.WithRubies:
                buyButton.gameObject.SetActive(true);
                // Affordability is read only when the tile refreshes; BuyButtonPressed checks it
                // again before spending.
                var canAfford = GameManager.Instance.CanAfford(itemDetail.ValueToUnlock);
                buyButton.SetAffordState(canAfford);
                priceText.text = $"x {itemDetail.ValueToUnlock}";
                break;
            
            case CarUnlockType.DailyReward:
                // For example, ValueToUnlock 5 with 3 cars claimed leaves 2, so the car stays
                // black; with 4 claimed it leaves 1 and is shown in white.
                if (itemDetail.ValueToUnlock - DailyRewardsManager.Instance.ClaimedCars > 1)
                {
                    carImage.color = Color.black;
                }else
                {
                    carImage.color = Color.white;
                }
                
                dailyButton.SetActive(true);
                break;
            
            case CarUnlockType.LikeSocial:
                if (itemDetail.Key == "CarInstagramRuby")
                {
                    instagramButtonBg.sprite = rubyInstagram;
                }else
                {
                    instagramButtonBg.sprite = belvotecInstagram;
                }
                instagramButton.SetActive(true);
                break;
            
            case CarUnlockType.VIP:
                carImage.color = Color.white;
                vipButton.SetActive(true);
                break;
        }
    }

    public void OnTap()
    {
        iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);
        OnTapEvent?.Invoke(Index);
    }

    public void ChangeState(MarketItemState state)
    {
        
    }

    #endregion Methods

    public IEnumerator HandleAnimation(float phasing = 0f)
    {
        // Wraps phasing into 0–1, so 1.3 becomes 0.3; with an animation time of 2 the timer starts
        // at 0.6.
        phasing = Mathf.Repeat(phasing, 1);
        
        var animationTime = GameManager.Instance.GameSettings.CarMarketAnimationTime;
        var timer = Mathf.Lerp(0f, animationTime, phasing);
        var curve = GameManager.Instance.GameSettings.CarMarketAnimation;
        var rt = carImage.GetComponent<RectTransform>();
        
        // The bob range is fixed from the position at coroutine start and rises by
        // MaxCarAnimationHeight.
        Vector2 maxAnimPos = rt.anchoredPosition + Vector2.up * GameManager.Instance.GameSettings.MaxCarAnimationHeight;
        Vector2 minAnimPos = rt.anchoredPosition;
        
        while (true)
        {
            timer += TimeManager.DeltaTime;
            timer = Mathf.Repeat(timer, animationTime);

            // Locked non-VIP cars stay still, as do daily cars more than one claim away; the timer
            // has already advanced, so they resume at the current phase.
            if (itemDetail.UnlockType != CarUnlockType.VIP && 
                (itemDetail.UnlockType != CarUnlockType.DailyReward && itemDetail.IsUnlocked == false || itemDetail.UnlockType == CarUnlockType.DailyReward && (itemDetail.ValueToUnlock - DailyRewardsManager.Instance.ClaimedCars > 1)))
            {
                yield return null;
                continue;
            }

            var nTimer = timer / animationTime;
            var result = curve.Evaluate(nTimer);
            // Vector2.Lerp clamps its factor, so curve values outside 0–1 hold the car at the low
            // or high end.
            rt.anchoredPosition = Vector2.Lerp(minAnimPos, maxAnimPos, result);
            
            yield return null;
        }
    }
    
    public void SelectButtonPressed()
    {
        // The id is set first so that UpdateUI and ScrollToSelected see the new selection.
        CarUserDataManager.Instance.SelectedCarId = itemDetail.Id;
        Handler.UpdateUI();
        Handler.ScrollToSelected();
        GameManager.Instance.UpdateSelectedCar();
        
        // Requires an Animator with a "Selected" trigger on the icon.
        selectedIcon.GetComponent<Animator>().SetTrigger("Selected");
    }

    public void InstagramButtonPressed()
    {
        if (itemDetail.Key == "CarInstagramRuby")
        {
            Application.OpenURL("market://details?id=com.minigame.carracing");
        }else
        {
            Application.OpenURL("market://details?id=com.minigame.carracing");
        }
        
        // The unlock is granted 0.2 seconds after the store page opens, whatever the user does
        // there.
        Invoke(nameof (UnlockItem), 0.2f);
    }

    public void VideoButtonPressed()
    {
        // Handlers are subscribed before the ad is shown, so a reward that arrives straight away
        // is still counted.
        AddEventsHandler();
        AdsManager.Instance.ShowRewarded();
    }
    
    public void AddEventsHandler()
    {
        if (isEventsAdded) { return; }

        isEventsAdded = true;
        MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosedEvent;
    }

    public void RemoveEvents()
    {
        if (isEventsAdded == false) { return; }
        
        isEventsAdded = false;
        
        MoPubManager.OnRewardedVideoFailedToPlayEvent -= OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosedEvent;
    }
    
    private void OnRewardedVideoFailedToPlayEvent(string adUnitId, string error)
    {
        RemoveEvents();
    }

    private void OnRewardedVideoReceivedRewardEvent(string adUnitId, string label, float amount)
    {
        // Each reward adds one; the handlers stay subscribed until the ad closes or fails, so
        // several rewards can accumulate.
        itemDetail.AccumulatedValue++;
        if (itemDetail.AccumulatedValue >= itemDetail.ValueToUnlock)
        {
            UnlockItem();
        }else
        {
            UpdateButton();
        }
    }

    private void OnRewardedVideoClosedEvent(string adUnitId)
    {
        RemoveEvents();
    }

    public void BuyButtonPressed()
    {
        // The && means SpendCurrency runs only when the car is affordable, and its own false
        // result also counts as a failed purchase.
        if (GameManager.Instance.CanAfford(itemDetail.ValueToUnlock) && GameManager.Instance.SpendCurrency(itemDetail.ValueToUnlock))
        {
            UnlockItem();
            
           Handler.ScrollToSelected();
        }else
        {
            if (RubyBonus != null)
            {
                SoundManager.PlaySound(AudioTypes.Error);
                RubyBonus.Shake();
            }
        }
    }

    public void VIPButtonPressed()
    {
        // The callback ignores its argument and checks only whether the subscription is now
        // active.
        GameManager.Instance.OpenVIPPurchaseMenu((o) =>
        {
            if (PurchaseManager.Instance.IsSubActive)
            {
                SoundManager.PlaySound(AudioTypes.UnlockCar);
                Handler.UpdateUI();
            }
        } );
    }
    
    public void UnlockItem()
    {
        itemDetail.IsUnlocked = true;
        SoundManager.PlaySound(AudioTypes.UnlockCar);
        
        // Chaining into selection makes a newly unlocked car the current car and refreshes the
        // market.
        SelectButtonPressed();
    }

    public void OnDisable()
    {
        // Unsubscribes so that a hidden tile stops counting rewards.
        RemoveEvents();
    }
}
