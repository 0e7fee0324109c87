/*
 * A press subscribes to the ad events before showing the rewarded video, so the handlers are in
 * place for its callbacks. The reward event adds rubies with an animation starting at this button
 * and raises OnRewardCollected; a closed or failed video, or disabling the button, unsubscribes.
 */
using GarnoNo;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Market button that grants GameSettings.BonusRubyButtonIncrease rubies for a watched rewarded
/// video. It listens to the ad events only while its own video is showing.
/// </summary>
public class RubyBonusButton : MonoBehaviour
{
    public event UnityAction OnRewardCollected;

    /// <summary>
    /// Guards both directions, so each handler is added at most once and removing without adding
    /// does nothing.
    /// </summary>
    private bool isEventsAdded = false;

    public void ButtonPressed()
    {
        AddEventsHandler();
        MonoSingleton<AdsManager>.Instance.ShowRewarded();
    }

    public void Shake()
    {
        iTween.Stop(gameObject);
        transform.localScale = Vector3.one;
        // ScaleFrom starts at 1.2 times size and settles elastically back to the unit scale set
        // just above.
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.one * 1.2f, "time", 0.5f, "easetype", iTween.EaseType.easeOutElastic));
    }

    private void AddEventsHandler()
    {
        if (isEventsAdded) { return; }

        isEventsAdded = true;
        MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosedEvent;
    }

    private void RemoveEvents()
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
        var gameManager = MonoSingleton<GameManager>.Instance;
        // The callback's label and amount are not used; the grant always comes from GameSettings.
        gameManager.CurrencyPanel.AddValueWithAnimation(transform, gameManager.GameSettings.BonusRubyButtonIncrease);

        if (OnRewardCollected != null)
        {
            OnRewardCollected();
        }
    }

    private void OnRewardedVideoClosedEvent(string adUnitId)
    {
        RemoveEvents();
    }

    private void OnDisable()
    {
        RemoveEvents();
    }
}
