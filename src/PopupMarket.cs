/*
 * Market popup that sets up the market UI and manages a ruby bonus button limited to ten
 * collections per reset window. The window start and the collection count persist in PlayerPrefs
 * and are read lazily on first use. Init restarts the window once the configured seconds have
 * passed and then shows or hides the button. Each collection bumps the count and refreshes the
 * market UI.
 */
using System;
using UnityEngine;
using GarnoNo;
using GarnoNo.Popup;


public class PopupMarket : PopupBase
{
    [SerializeField] private MarketHandler marketHandler;
    [SerializeField] private RubyBonusButton rubyBonusButton;
    private static readonly string TimestampKey = "Timestamp";
    private bool isTimestampLoaded = false;
    private DateTime _timestamp;

    private DateTime timestamp
    {
        get
        {
            if (!isTimestampLoaded)
            {
                // With no saved value, the current UTC time is the default, so a first read starts
                // a fresh window. The value is stored as a file-time string.
                long fileTime = Convert.ToInt64(PlayerPrefs.GetString(TimestampKey, DateTime.UtcNow.ToFileTimeUtc().ToString()));
                isTimestampLoaded = true;
                _timestamp = DateTime.FromFileTimeUtc(fileTime);
            }

            return _timestamp;
        }
        set
        {
            // Every assignment writes straight through to PlayerPrefs.
            PlayerPrefs.SetString(TimestampKey, value.ToFileTimeUtc().ToString());
            _timestamp = value;
        }
    }

    private static readonly string TimesAwardedKey = "TimesAwarded";
    private bool isTimesAwardedLoaded = false;
    private int _timesAwarded;

    private int timesAwarded
    {
        get
        {
            if (!isTimesAwardedLoaded)
            {
                isTimesAwardedLoaded = true;
                _timesAwarded = PlayerPrefs.GetInt(TimesAwardedKey, 0);
            }

            return _timesAwarded;
        }
        set
        {
            _timesAwarded = value;
            PlayerPrefs.SetInt(TimesAwardedKey, value);
        }
    }

    public override void OnPreInit()
    {
        base.OnPreInit();
        ShowBackground = false;
        // A fixed dark colour stands in for the shared background that is switched off above.
        GetComponent<UnityEngine.UI.Image>().color = new Color(0.039f, 0.043f, 0.07f);
    }

    public void Init()
    {
        SoundManager.PlaySound(AudioTypes.Popup);
        marketHandler.InitializeUI();
        // The reset runs before the visibility check, so an expired window shows the button again.
        HandleTimesAwarded();
        HandleRubyBonusButton();
        // OnRubyCollected subscribes first, so it runs before UpdateUI on each collection.
        rubyBonusButton.OnRewardCollected += OnRubyCollected;
        rubyBonusButton.OnRewardCollected += marketHandler.UpdateUI;
    }

    private void HandleRubyBonusButton()
    {
        if (timesAwarded < 10)
        {
            rubyBonusButton.gameObject.SetActive(true);
        }
        else
        {
            rubyBonusButton.gameObject.SetActive(false);
        }
    }

    private void HandleTimesAwarded()
    {
        // Example: with a reset of 3600 s and a timestamp two hours old, elapsed 7200 ≥ 3600, so
        // the window restarts and the count returns to 0. The cast drops fractional seconds.
        if ((long)DateTime.UtcNow.Subtract(timestamp).TotalSeconds >= MonoSingleton<GameManager>.Instance.GameSettings.MarketRewardButtonResetSeconds)
        {
            timestamp = DateTime.UtcNow;
            timesAwarded = 0;
        }
    }

    private void OnRubyCollected()
    {
        // The first collection in a window starts its clock, so the reset period counts from that
        // collection.
        if (timesAwarded == 0)
        {
            timestamp = DateTime.UtcNow;
        }

        timesAwarded++;
        // The tenth collection hides the button.
        HandleRubyBonusButton();
    }

    public void CloseButtonPressed()
    {
        Close();
    }
}
