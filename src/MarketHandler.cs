/*
 * Builds the car market list with one MarketCarItem per entry in CarUserDataManager's car details,
 * and keeps the item buttons and the random-unlock button refreshed. InitializeUI must run first,
 * because UpdateUI and the scroll methods rely on marketButtons. Scrolling runs as a coroutine: it
 * selects an item, waits for the end of the frame, then maps the item's list index to a horizontal
 * normalized position, either directly or through an iTween tween that calls OnScrollUpdate. A
 * random unlock picks an eligible item at random, spends the currency and unlocks it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MarketHandler : MonoBehaviour
{
    [SerializeField]
    private Transform contentTransform;
    
    public UnityAction<int> OnSelectionChange;

    /// <summary>
    /// Stays null until InitializeUI runs, so an UpdateUI call before that refreshes only the
    /// afford state.
    /// </summary>
    private List<MarketCarItem> marketButtons;

    [SerializeField]
    private MarketCarItem marketButtonTemplate;
    [SerializeField]
    private RubyBonusButton rubyBonusButton;
    [SerializeField]
    private UnlockRandomButton unlockRandomButton;
    [SerializeField]
    private TextMeshProUGUI randomUnlockPriceText;
    [SerializeField]
    private TextMeshProUGUI randomText;
    private ScrollRect scrollRect;

    private void Start()
    {
        scrollRect = GetComponent<ScrollRect>();
    }
    
    private void OnEnable()
    {
        UpdateUI();
    }
    
    public void InitializeUI()
    {
        randomUnlockPriceText.text = $"{GameManager.Instance.GameSettings.RandomUnlockPrice}";

        marketButtons = new List<MarketCarItem>();
        var list = CarUserDataManager.Instance.carDetails.List;
        var id = 0;
        var posX = 0f;
        // Each item gets a position offset 0.1 larger than the one before it: 0, 0.1, 0.2 and so
        // on.
        var incrementByX = 0.1f;
        foreach (var carSetup in list)
        {
            var marketCarItem = Instantiate(marketButtonTemplate);
            marketCarItem.transform.SetParent(contentTransform);
            marketCarItem.transform.localScale = Vector3.one;
            // Index matches the item's position in marketButtons, counting from 0 in list order.
            marketCarItem.Index = id++;
            marketCarItem.Handler = this;
            marketCarItem.RubyBonus = rubyBonusButton;
            marketButtons.Add(marketCarItem);
            marketCarItem.Setup(carSetup, posX);
            posX += incrementByX;
        }

        // The random-unlock button is hidden when no item is eligible, and nothing here shows it
        // again.
        if (marketButtons.Count(o => o.IsEligibleForRandom) == 0)
        {
            unlockRandomButton.gameObject.SetActive(false);
        }

        if (CarUserDataManager.Instance.WillShowVIPMarket)
        {
            // The flag is cleared before scrolling, so each request jumps to VIP only once.
            CarUserDataManager.Instance.WillShowVIPMarket = false;
            ScrollToVIP(false);
        }
        else
        {
            StartCoroutine(HandleScroll(false));
        }
    }

    public void ScrollToSelected()
    {
        StartCoroutine(HandleScroll());
    }

    public void ScrollToVIP(bool withAnim = true)
    {
        // First throws if no item has the VIP unlock type.
        var item = marketButtons.First(p => p.itemDetail.UnlockType == CarUnlockType.VIP);
        // Passes the VIP item's list position plus one, which HandleScroll then matches against
        // item Ids.
        var index = marketButtons.IndexOf(item) + 1;
        StartCoroutine(HandleScroll(withAnim, index));
    }
    
    private IEnumerator HandleScroll(bool withAnim = true, int scrollTo = -1)
    {
        // A negative scrollTo means scroll to the currently selected car's Id.
        var scrollIndex = scrollTo < 0 ? CarUserDataManager.Instance.SelectedCarId : scrollTo;
        // An item with this Id must exist, because selected is used on the next lines without a
        // check.
        var selected = marketButtons.Where(p => p.itemDetail.Id == scrollIndex).FirstOrDefault();
        int i = marketButtons.IndexOf(selected);
        selected.GetComponent<Selectable>().Select();
        yield return new WaitForEndOfFrame();
        var first = 1.5f;
        var begin = first;
        // With 10 buttons, begin is 1.5 and last is 7.5, so index 4 maps to (4 - 1.5) / 6 ≈ 0.42.
        // InverseLerp clamps, so indices 0–1 map to 0 and indices 8–9 map to 1.
        var last = marketButtons.Count - first - 1;
        if (withAnim)
        {
            // Tweens from the current position; iTween sends each step's value to OnScrollUpdate
            // by name.
            iTween.ValueTo(gameObject, iTween.Hash("from", scrollRect.horizontalNormalizedPosition,
                "to", Mathf.InverseLerp(begin, last, i),
                "time", .5f, "easetype", iTween.EaseType.easeOutSine, "onupdate", "OnScrollUpdate"));
        }
        else
        {
            scrollRect.horizontalNormalizedPosition = Mathf.InverseLerp(begin, last, i);
        }
        scrollRect.Rebuild(CanvasUpdate.LatePreRender);
    }

    private void OnScrollUpdate(float val)
    {
        scrollRect.horizontalNormalizedPosition = val;
    }

    public void UpdateUI()
    {
        // Affordability is updated before the early return, so it refreshes even when the list is
        // inactive or not built.
        var canAfford = GameManager.Instance.CanAfford(GameManager.Instance.GameSettings.RandomUnlockPrice);
        if (unlockRandomButton != null)
        {
            unlockRandomButton.SetAffordState(canAfford);
        }

        if (marketButtons == null || gameObject == null || !gameObject.activeInHierarchy)
        {
            return;
        }

        if (marketButtons.Count(o => o.IsEligibleForRandom) == 0)
        {
            unlockRandomButton.gameObject.SetActive(false);
        }

        foreach (MarketCarItem marketButton in marketButtons)
        {
            if (marketButton != null)
            {
                marketButton.UpdateButton();
            }
        }
    }

    public void UnlockRandomPressed()
    {
        // When the player can't afford it, the ruby bonus button shakes and an error sound plays,
        // and no currency is spent.
        if (!unlockRandomButton.CanAfford())
        {
            rubyBonusButton.Shake();
            SoundManager.PlaySound(AudioTypes.Error);
            return;
        }
            
        // The unlock sound plays before the pick and the spend, so it plays even if neither
        // succeeds.
        SoundManager.PlaySound(AudioTypes.UnlockCar);
        var car = marketButtons.Where(o => o.IsEligibleForRandom).ToList().GetRandom();
        if (car != null)
        {
            // The car unlocks only if one was picked and SpendCurrency succeeds.
            if (GameManager.Instance.SpendCurrency(GameManager.Instance.GameSettings.RandomUnlockPrice))
            {
                car.UnlockItem();
            }            
        }
        
        UpdateUI();
        // Refreshes the buttons and then scrolls to the selected car.
        ScrollToSelected();
    }
}
