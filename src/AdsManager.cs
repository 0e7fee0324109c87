using GarnoNo;
using UnityEngine;

/// <summary>
/// Ads over the MoPub SDK: a banner while the player has ads, an interstitial at the end of a round
/// once enough play time has gathered since the last one, and rewarded videos on request.
/// </summary>
public class AdsManager : MonoSingleton<AdsManager>
{
    private const string RewardedAdUnitId = "rewarded";
    private const string InterstitialAdUnitId = "interstitial";
    private const string BannerAdUnitId = "banner";

    /// <summary>
    /// Play time, summed over rounds, before the next interstitial.
    /// </summary>
    [SerializeField]
    private float interstitialPlaySeconds = 60f;

    private float gameplayStartTime;
    private float playTimeSinceInterstitial;
    private bool isBannerShown;

    private void OnEnable()
    {
        MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosedEvent;
    }

    private void Start()
    {
        MoPub.RequestRewardedVideo(RewardedAdUnitId);
    }

    private void Update()
    {
        var hasAds = MonoSingleton<PurchaseManager>.Instance.HasAds;
        if (hasAds && !isBannerShown)
        {
            MoPub.CreateBanner(BannerAdUnitId);
            isBannerShown = true;
        }
        else if (!hasAds && isBannerShown)
        {
            DestroyBanner();
        }
    }

    /// <summary>
    /// Shows the ads SDK's consent dialog while it is needed; true when it shows, so the caller's other prompts wait.
    /// </summary>
    public bool CheckShowConsentDialog()
    {
        if (!MoPub.ShouldShowConsentDialog)
        {
            return false;
        }
        MoPub.ShowConsentDialog();
        return true;
    }

    public void StartNewGameplayTimer()
    {
        gameplayStartTime = Time.time;
    }

    public void HandleEndGameplay()
    {
        // Counted from the round start or the last end, so a continued round is not counted twice.
        playTimeSinceInterstitial += Time.time - gameplayStartTime;
        gameplayStartTime = Time.time;

        if (playTimeSinceInterstitial >= interstitialPlaySeconds && MonoSingleton<PurchaseManager>.Instance.HasAds)
        {
            playTimeSinceInterstitial = 0f;
            MoPub.ShowInterstitialAd(InterstitialAdUnitId);
        }
    }

    public bool CanShowRewarded()
    {
        return MoPub.HasRewardedVideo(RewardedAdUnitId);
    }

    /// <summary>
    /// The result arrives through the MoPubManager rewarded video events.
    /// </summary>
    public void ShowRewarded()
    {
        MoPub.ShowRewardedVideo(RewardedAdUnitId);
    }

    public void DestroyBanner()
    {
        if (isBannerShown)
        {
            MoPub.DestroyBanner(BannerAdUnitId);
            isBannerShown = false;
        }
    }

    private void OnRewardedVideoFailedToPlayEvent(string adUnitId, string error)
    {
        MoPub.RequestRewardedVideo(adUnitId);
    }

    private void OnRewardedVideoClosedEvent(string adUnitId)
    {
        MoPub.RequestRewardedVideo(adUnitId);
    }

    private void OnDisable()
    {
        MoPubManager.OnRewardedVideoFailedToPlayEvent -= OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosedEvent;
    }
}
