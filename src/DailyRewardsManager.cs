/*
 * Runs a five-slot daily reward cycle kept in PlayerPrefs. ClaimedDay is the index of the next
 * slot, ClaimedCars counts car rewards, and Timestamp records the last claim. ShowDailyRewards
 * opens the popup, collects its buttons and marks each slot Claimed, Ready or Waiting by comparing
 * elapsedSeconds with DailyRewardsTimerSeconds. DailyRewardButtonPressed grants the current slot,
 * advances ClaimedDay, restarts the timer and animates any cash into the currency panel. Slots one
 * to four pay cash, and the fifth grants a car or cash and wraps the cycle back to slot one.
 */
using System;
using System.Collections.Generic;
using GarnoNo;
using GarnoNo.Popup;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class DailyRewardsManager : MonoSingleton<DailyRewardsManager>
{
    private static readonly string TimestampKey = "DailyRewardTimestamp";
    private static readonly string ClaimedDayKey = "ClaimedDay";
    private static readonly string ClaimedCarsKey = "ClaimedCars";

    #region Properties
    // Monday's timestamp is the beginning counter,
    // Tuesday is Monday's timestamp + 24 hours,
    // Wednesday is: Monday's timestamp + 48 hours...
    // After Friday, cars will appear
    private bool isTimestampLoaded;
    private DateTime timestamp;
    public DateTime Timestamp
    {
        get
        {
            if (!isTimestampLoaded)
            {
                // The time is stored as a file-time string. With none saved it defaults to now,
                // which is not written back, so the elapsed time starts near zero.
                string timestampString = PlayerPrefs.GetString(DailyRewardsManager.TimestampKey, DateTime.UtcNow.ToFileTimeUtc().ToString());

                long fileTime = Convert.ToInt64(timestampString);

                isTimestampLoaded = true;
                timestamp = DateTime.FromFileTimeUtc(fileTime);
            }

            return timestamp;
        }
        set
        {
            PlayerPrefs.SetString(DailyRewardsManager.TimestampKey, value.ToFileTimeUtc().ToString());
            timestamp = value;
        }
    }

    private bool isClaimedDayLoaded;
    private int claimedDay;
    /// <summary>
    /// 0 means slot one is next and 4 means slot five is next; the claim handler wraps 5 back to 0,
    /// so the value stays within 0..4.
    /// </summary>
    private int ClaimedDay
    {
        get
        {
            if (!isClaimedDayLoaded)
            {
                claimedDay = PlayerPrefs.GetInt(DailyRewardsManager.ClaimedDayKey, 0);
            }

            return claimedDay;
        }
        set
        {
            claimedDay = value;

            PlayerPrefs.SetInt(DailyRewardsManager.ClaimedDayKey, value);
        }
    }

    private bool isClaimedCarsLoaded;
    private int claimedCars;
    /// <summary>
    /// CarSetup unlocks a DailyReward car when this count reaches its ValueToUnlock; the claim
    /// handler never raises it past 3.
    /// </summary>
    public int ClaimedCars
    {
        get
        {
            if (!isClaimedCarsLoaded)
            {
                claimedCars = PlayerPrefs.GetInt(DailyRewardsManager.ClaimedCarsKey, 0);
            }

            return claimedCars;
        }
        set
        {
            claimedCars = value;

            PlayerPrefs.SetInt(DailyRewardsManager.ClaimedCarsKey, value);
        }
    }
    #endregion

    [SerializeField]
    private List<int> DailyRewards;

    /// <summary>
    /// Seconds that must pass after a claim before the next slot turns Ready; IsTesting sets it to
    /// 0 in Start.
    /// </summary>
    [SerializeField]
    private ulong DailyRewardsTimerSeconds;

    public List<Sprite> DailyCarImages;

    [SerializeField]
    private DailyRewardsPopup popupTemplate;

    private List<DailyRewardButton> buttons;

    public bool IsTesting;

    public bool IsDailyRewardOverride;

    void Awake()
    {
    }

    void Start()
    {
        // Rewards are considered only on the initial load or when InitialGameCount equals 3.
        if (CarUserDataManager.Instance.InitialGameCount == 3 || CarLoadingManager.Instance.IsInitialLoad)
        {
            if (IsTesting)
            {
                DailyRewardsTimerSeconds = 0;
            }

            // New users get the popup only when InitialGameCount is 3.
            if (!CarUserDataManager.Instance.IsNewUser || CarUserDataManager.Instance.InitialGameCount == 3)
            {
                // If nothing has ever been claimed, the popup opens regardless of the timer;
                // otherwise the wait must be over.
                if ((ClaimedDay == 0 && ClaimedCars == 0) || elapsedSeconds >= DailyRewardsTimerSeconds)
                {
                    ShowDailyRewards();
                }
            }

            // Cleared so the initial-load branch does not fire again on a later Start.
            CarLoadingManager.Instance.IsInitialLoad = false;
        }
    }

    void Update()
    {

    }

    public void DailyRewardButtonPressed()
    {
        // Example: ClaimedDay 2 gives claimingDay 3, pays DailyRewards[2] and stores 3. rubyPos
        // comes from buttons[ClaimedDay] before the update, which is the slot being claimed. Only
        // ShowDailyRewards sets buttons, so the popup must have been shown first.
        int claimingDay = ClaimedDay + 1;
        int claimingCash = 0;
        Transform rubyPos = buttons[ClaimedDay].RubyPos;

        switch (claimingDay)
        {
            case 1:
                claimingCash = DailyRewards[0];
                ClaimedDay = 1;
                break;
            case 2:
                claimingCash = DailyRewards[1];
                ClaimedDay = 2;
                break;
            case 3:
                claimingCash = DailyRewards[2];
                ClaimedDay = 3;
                break;
            case 4:
                claimingCash = DailyRewards[3];
                ClaimedDay = 4;
                break;
            case 5:
                // The first three completed cycles each add a car and pay no cash; after that,
                // slot five pays DailyRewards[4].
                if (ClaimedCars < 3)
                {
                    ClaimedCars++;
                }
                else
                {
                    claimingCash = DailyRewards[4];
                }

                ClaimedDay = 0;
                break;
        }

        // Restarts the wait for the next slot from now.
        SetTimestamp();


        // Active subscribers get double, e.g. 50 becomes 100; a car claim stays at 0.
        claimingCash *= (MonoSingleton<PurchaseManager>.Instance.IsSubActive == true) ? 2 : 1;

        // Claims money
        if (claimingCash > 0 && GameManager.Instance.CurrencyPanel != null)
        {
            // The balance grows only inside AddValueWithAnimation, so a claim made without a
            // currency panel pays no cash.
            GameManager.Instance.CurrencyPanel.AddValueWithAnimation(rubyPos, claimingCash, false);
        }
    }

    public void SetTimestamp()
    {
        // Save to file
        Timestamp = DateTime.UtcNow;
    }

    /// <summary>
    /// The popup is shown and initialized before its buttons are fetched, and HandleButtons then
    /// indexes five of them.
    /// </summary>
    public void ShowDailyRewards()
    {
        // Instantiate a popup from its template
        DailyRewardsPopup popup = GameObject.Instantiate(popupTemplate);

        PopupManager.Instance.Show(popup, 0);

        // Call popup's initialize to set everything
        popup.Initialize(ClaimedDay);

        buttons = popup.GetButtons();

        HandleButtons();
    }

    private void HandleButtons()
    {
        switch (ClaimedDay)
        {
            case 0:
                HandleDay1();
                break;
            case 1:
                HandleDay2();
                break;
            case 2:
                HandleDay3();
                break;
            case 3:
                HandleDay4();
                break;
            case 4:
                HandleDay5();
                break;
        }
    }

    /// <summary>
    /// Seconds since the last claim, clamped to 0 if the clock reads earlier than the timestamp;
    /// e.g. a claim at 10:00 read at 10:30 gives 1800.
    /// </summary>
    private ulong elapsedSeconds
    {
        get
        {
            DateTime start = Timestamp;
            DateTime end = DateTime.UtcNow;

            TimeSpan distance = end.Subtract(start);

            double seconds = distance.TotalSeconds;

            ulong result = seconds > 0 ? (ulong)seconds : 0;

            return result;
        }
    }

    private void HandleDay1()
    {
        DailyRewardButton firstButton = buttons[0];
        DailyRewardButton secondButton = buttons[1];
        DailyRewardButton thirdButton = buttons[2];
        DailyRewardButton fourthButton = buttons[3];
        DailyRewardButton lastButton = buttons[4];


        // Until the first car is won, slot one is Ready at once; in later cycles it waits for the
        // timer like the others.
        if (ClaimedCars == 0)
        {
            firstButton.Initialize(DailyRewards[0], DailyRewardState.Ready, 3);
        }
        else if (elapsedSeconds >= DailyRewardsTimerSeconds)
        {
            firstButton.Initialize(DailyRewards[0], DailyRewardState.Ready, 3);
        }
        else
        {
            firstButton.Initialize(DailyRewards[0], DailyRewardState.Waiting, 3);
        }

        secondButton.Initialize(DailyRewards[1], DailyRewardState.Waiting, 3);
        thirdButton.Initialize(DailyRewards[2], DailyRewardState.Waiting, 3);
        fourthButton.Initialize(DailyRewards[3], DailyRewardState.Waiting, 3);
        // The fifth button gets ClaimedCars as its last argument, where the others get 3.
        lastButton.Initialize(DailyRewards[4], DailyRewardState.Waiting, ClaimedCars);
    }

    private void HandleDay2()
    {
        DailyRewardButton firstButton = buttons[0];
        DailyRewardButton secondButton = buttons[1];
        DailyRewardButton thirdButton = buttons[2];
        DailyRewardButton fourthButton = buttons[3];
        DailyRewardButton lastButton = buttons[4];

        // Slots before the current one are Claimed, the current one is Ready only once the timer
        // has run out, and later ones are Waiting; HandleDay3 to HandleDay5 follow the same
        // pattern.
        firstButton.Initialize(DailyRewards[0], DailyRewardState.Claimed, 3);

        if (elapsedSeconds >= DailyRewardsTimerSeconds)
        {
            secondButton.Initialize(DailyRewards[1], DailyRewardState.Ready, 3);
        }
        else
        {
            secondButton.Initialize(DailyRewards[1], DailyRewardState.Waiting, 3);
        }
        thirdButton.Initialize(DailyRewards[2], DailyRewardState.Waiting, 3);
        fourthButton.Initialize(DailyRewards[3], DailyRewardState.Waiting, 3);
        lastButton.Initialize(DailyRewards[4], DailyRewardState.Waiting, ClaimedCars);
    }

    private void HandleDay3()
    {
        DailyRewardButton firstButton = buttons[0];
        DailyRewardButton secondButton = buttons[1];
        DailyRewardButton thirdButton = buttons[2];
        DailyRewardButton fourthButton = buttons[3];
        DailyRewardButton lastButton = buttons[4];

        firstButton.Initialize(DailyRewards[0], DailyRewardState.Claimed, 3);
        secondButton.Initialize(DailyRewards[1], DailyRewardState.Claimed, 3);

        if (elapsedSeconds >= DailyRewardsTimerSeconds)
        {
            thirdButton.Initialize(DailyRewards[2], DailyRewardState.Ready, 3);
        }
        else
        {
            thirdButton.Initialize(DailyRewards[2], DailyRewardState.Waiting, 3);
        }

        fourthButton.Initialize(DailyRewards[3], DailyRewardState.Waiting, 3);
        lastButton.Initialize(DailyRewards[4], DailyRewardState.Waiting, ClaimedCars);
    }

    private void HandleDay4()
    {
        DailyRewardButton firstButton = buttons[0];
        DailyRewardButton secondButton = buttons[1];
        DailyRewardButton thirdButton = buttons[2];
        DailyRewardButton fourthButton = buttons[3];
        DailyRewardButton lastButton = buttons[4];

        firstButton.Initialize(DailyRewards[0], DailyRewardState.Claimed, 3);
        secondButton.Initialize(DailyRewards[1], DailyRewardState.Claimed, 3);
        thirdButton.Initialize(DailyRewards[2], DailyRewardState.Claimed, 3);

        if (elapsedSeconds >= DailyRewardsTimerSeconds)
        {
            fourthButton.Initialize(DailyRewards[3], DailyRewardState.Ready, 3);
        }
        else
        {
            fourthButton.Initialize(DailyRewards[3], DailyRewardState.Waiting, 3);
        }

        lastButton.Initialize(DailyRewards[4], DailyRewardState.Waiting, ClaimedCars);
    }

    private void HandleDay5()
    {
        DailyRewardButton firstButton = buttons[0];
        DailyRewardButton secondButton = buttons[1];
        DailyRewardButton thirdButton = buttons[2];
        DailyRewardButton fourthButton = buttons[3];
        DailyRewardButton lastButton = buttons[4];

        firstButton.Initialize(DailyRewards[0], DailyRewardState.Claimed, 3);
        secondButton.Initialize(DailyRewards[1], DailyRewardState.Claimed, 3);
        thirdButton.Initialize(DailyRewards[2], DailyRewardState.Claimed, 3);
        fourthButton.Initialize(DailyRewards[3], DailyRewardState.Claimed, 3);

        // Slot five follows the same timer rule and again receives ClaimedCars.
        if (elapsedSeconds >= DailyRewardsTimerSeconds)
        {
            lastButton.Initialize(DailyRewards[4], DailyRewardState.Ready, ClaimedCars);
        }
        else
        {
            lastButton.Initialize(DailyRewards[4], DailyRewardState.Waiting, ClaimedCars);
        }
    }
}
