// Stands in for the MoPub ads SDK: the MoPubManager static events and the MoPub calls AdsManager makes.
// No network: a rewarded video is available once requested, and showing it raises ReceivedReward then
// Closed (FailedToPlay when none was requested). Interstitial and banner calls are only recorded; the
// consent dialog is shown until the player has answered it once.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MoPubManager
{
    public static event Action<string, string> OnRewardedVideoFailedToPlayEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static event Action<string> OnRewardedVideoClosedEvent;

    static MoPubManager()
    {
        Engine.Resetting += () =>
        {
            OnRewardedVideoFailedToPlayEvent = null;
            OnRewardedVideoReceivedRewardEvent = null;
            OnRewardedVideoClosedEvent = null;
        };
    }

    internal static void RewardedVideoFailedToPlay(string adUnitId, string error)
    {
        OnRewardedVideoFailedToPlayEvent?.Invoke(adUnitId, error);
    }

    internal static void RewardedVideoWatched(string adUnitId)
    {
        OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, "reward", 1f);
        OnRewardedVideoClosedEvent?.Invoke(adUnitId);
    }
}

public static class MoPub
{
    private static readonly HashSet<string> loadedRewardedVideos = new HashSet<string>();

    static MoPub()
    {
        Engine.Resetting += () => loadedRewardedVideos.Clear();
    }

    public static void RequestRewardedVideo(string adUnitId)
    {
        loadedRewardedVideos.Add(adUnitId);
    }

    public static bool HasRewardedVideo(string adUnitId)
    {
        return loadedRewardedVideos.Contains(adUnitId);
    }

    public static void ShowRewardedVideo(string adUnitId)
    {
        if (!loadedRewardedVideos.Remove(adUnitId))
        {
            Engine.Record("MoPub: no rewarded video loaded for " + adUnitId);
            MoPubManager.RewardedVideoFailedToPlay(adUnitId, "no video loaded");
            return;
        }

        Engine.Record("MoPub: rewarded video shown " + adUnitId);
        MoPubManager.RewardedVideoWatched(adUnitId);
    }

    // Consent is needed until the player has answered the dialog once; the answer is kept in PlayerPrefs.
    private const string ConsentKey = "MoPubConsentAnswered";

    public static bool ShouldShowConsentDialog
    {
        get { return PlayerPrefs.GetInt(ConsentKey, 0) == 0; }
    }

    // The player answers yes.
    public static void ShowConsentDialog()
    {
        Engine.Record("MoPub: consent dialog shown");
        PlayerPrefs.SetInt(ConsentKey, 1);
    }

    public static void ShowInterstitialAd(string adUnitId)
    {
        Engine.Record("MoPub: interstitial shown " + adUnitId);
    }

    public static void CreateBanner(string adUnitId)
    {
        Engine.Record("MoPub: banner created " + adUnitId);
    }

    public static void DestroyBanner(string adUnitId)
    {
        Engine.Record("MoPub: banner destroyed " + adUnitId);
    }
}
