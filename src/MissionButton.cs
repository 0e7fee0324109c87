/*
 * Fills one mission row from the BaseMission and MissionsPopup set on it, colouring it by skipped,
 * completed, active or inactive state, and passes claim and skip presses to the mission. After
 * either press succeeds, Refresh asks MissionsManager to check completion and then scrolls the
 * popup to the new mission. As a pooled object, Init restores full scale and CleanUp stops tweens
 * and drops both references, so a reused row holds no earlier mission.
 */
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the MissionsPopup. The claim button shows on a completed, unclaimed mission; the skip
/// button on the active mission until it is completed.
/// </summary>
public class MissionButton : PoolableObject
{
    [SerializeField] private TextMeshProUGUI numberText;
    [SerializeField] private TextMeshProUGUI descriptionText;
    [SerializeField] private TextMeshProUGUI progressText;
    [SerializeField] private TextMeshProUGUI rewardText;
    [SerializeField] private TextMeshProUGUI skipPriceText;
    [SerializeField] private Image background;
    [SerializeField] private Image progressBackground;
    [SerializeField] private Button claimButton;
    [SerializeField] private Button skipButton;

    /// <summary>
    /// Must be set before Initialize or either press handler, since they read it without a null
    /// check.
    /// </summary>
    public BaseMission MissionInfo { get; set; }
    public MissionsPopup Popup { get; set; }

    private bool isActive;

    public override void Init()
    {
        transform.localScale = Vector3.one;
    }

    public override void CleanUp()
    {
        iTween.Stop(gameObject);
        MissionInfo = null;
        Popup = null;
    }

    public void Initialize(int number, bool isActive)
    {
        this.isActive = isActive;
        var settings = MonoSingleton<GameManager>.Instance.GameSettings;

        numberText.text = number.ToString();
        descriptionText.text = MissionInfo.Description;
        // Progress is capped at the target, so a mission at 12 of 10 shows 10/10.
        progressText.text = string.Format("{0}/{1}", Mathf.Min(MissionInfo.CurrentValue, MissionInfo.Target), MissionInfo.Target);
        rewardText.text = MissionInfo.Reward.ToString();
        skipPriceText.text = MissionInfo.SkipPrice.ToString();

        // The order matters: a skipped mission keeps the skipped colour even if also completed,
        // and the active colour goes only to a mission neither skipped nor completed.
        if (MissionInfo.IsSkipped)
        {
            background.color = settings.SkippedColor;
        }
        else if (MissionInfo.IsCompleted)
        {
            background.color = settings.CompletedColor;
        }
        else if (isActive)
        {
            background.color = settings.ActiveColor;
        }
        else
        {
            background.color = settings.InactiveColor;
        }

        // Only the active row takes the settings' text colours; every other row uses white.
        numberText.color = descriptionText.color = isActive ? settings.ActiveMissionTextColor : Color.white;
        progressText.color = isActive ? settings.ActiveMissionProgressColor : settings.NonActiveMissionProgressColor;
        progressBackground.sprite = isActive ? settings.ActiveMissionProgressBackground : settings.NonActiveMissionProgressBackground;

        // Visibility comes from the current flags on each call, so a row initialised again after a
        // claim hides its claim button.
        claimButton.gameObject.SetActive(CanClaim);
        skipButton.gameObject.SetActive(CanSkip);
    }

    private bool CanClaim
    {
        // A skipped mission is never claimable, even when completed.
        get { return MissionInfo.IsCompleted && !MissionInfo.IsClaimed && !MissionInfo.IsSkipped; }
    }

    private bool CanSkip
    {
        get { return isActive && !MissionInfo.IsCompleted && !MissionInfo.IsSkipped; }
    }

    public void PopIn(float delay)
    {
        iTween.Stop(gameObject);
        // Starting from zero scale makes the tween grow the row in; the delay postpones that start
        // by the given seconds.
        transform.localScale = Vector3.zero;
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", 0.25f, "delay", delay, "easetype", iTween.EaseType.easeOutBack));
    }

    public void ClaimButtonPressed()
    {
        MissionInfo.ClaimReward();
        SoundManager.PlaySound(AudioTypes.HappySuccess);
        // The currency animation starts at the claim button, for the mission's Reward amount.
        MonoSingleton<GameManager>.Instance.CurrencyPanel.AddValueWithAnimation(claimButton.transform, MissionInfo.Reward);
        Refresh();
    }

    public void SkipButtonPressed()
    {
        MissionInfo.SkipMission();
        if (!MissionInfo.IsSkipped)
        {
            // Not enough rubies: SkipMission spent nothing.
            SoundManager.PlaySound(AudioTypes.Error);
            return;
        }

        Refresh();
    }

    private void Refresh()
    {
        // The next mission becomes active; the check completes it if it is already done and
        // updates every row through OnMissionsUpdate.
        MonoSingleton<MissionsManager>.Instance.CheckMissionCompleted();
        Popup.ScrollToNewMission();
    }
}
