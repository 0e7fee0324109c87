/*
 * Drives the continue panel shown after a run. BeginCountdown is a coroutine that fades in the
 * glow, scales in the countdown image, drains the ring, plays alternating tick and tock sounds and
 * fades in the no-thanks button, until ContinueTime passes or isCountdownEnded is raised.
 * NoThanksButtonPressed, AdFinished, or a rewarded-video close after a reward raise that flag;
 * afterwards willContinue tells the caller whether to continue. The timer pauses while a rewarded
 * ad started by ContinueButtonPressed is showing. Ad events are hooked in OnEnable and unhooked in
 * OnDisable, and FadeOut hides the panel and then calls ResetImages.
 */
using System.Collections;
using System.Collections.Generic;
using GarnoNo;
using UnityEngine;
using UnityEngine.UI;

public class ContinuePanel : RGMonoBehaviour
{
    [SerializeField]
    private Button noThanksButton;

    [SerializeField]
    private Image countdownRing;

    [SerializeField]
    private Transform countdownImage;

    [SerializeField]
    private bool isCountdownEnded;

    [SerializeField]
    private Image glowImage;
    
    private bool isAdInProgress;
    
    public bool willContinue { get; private set; }
    
    private CanvasGroup _cg;
    private CanvasGroup cg
    {
        get
        {
            // Looks the CanvasGroup up once and caches it.
            return _cg ?? (_cg = GetComponent<CanvasGroup>());
        }
    }
    
    public IEnumerator BeginCountdown(float delay, float delayStep)
    {
        OnGlowFadeUpdate(0);
        countdownImage.localScale = Vector3.zero;
        scaleInEase = iTween.EaseType.easeOutBack;

        countdownRing.fillAmount = 1;
        OnNoThanksFadeUpdate(0);
        noThanksButton.transform.localScale = Vector3.one;

        float localDelay = delay;

        iTween.ScaleTo(countdownImage.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f, "delay", localDelay, "easetype", iTween.EaseType.easeOutBack));

        localDelay += delayStep;
        iTween.ValueTo(this.gameObject, iTween.Hash(
            "from", 0f,
            "to", 1f,
            "time", 1f,
            "onupdate", "OnGlowFadeUpdate",
            "easetype", iTween.EaseType.linear));

        cg.blocksRaycasts = cg.interactable = true;
        cg.alpha = 1;

        float time = 0;
        bool isNoThanksBegan = false;
        
        // Both flags are cleared before the loop, so a previous run's result or stop request
        // cannot end this one.
        willContinue = false;
        isCountdownEnded = false;

        float tockCounter = 0.5f;
        float tockTime = 0;
        float tockInterval = 0.5f;
        bool isTockTick = false;
        
        while(time < MonoSingleton<GameManager>.Instance.GameSettings.ContinueTime)
        {
            // While an ad is showing, neither the countdown nor the sound timer advances.
            if (!isAdInProgress)
            {
                time += TimeManager.DeltaTime;
                tockTime += TimeManager.DeltaTime;
            }
            
            // Subtracting the interval keeps the remainder, e.g. 0.52 becomes 0.02. isTockTick
            // starts false, so the first sound is a tock.
            if (tockTime >= tockInterval)
            {
                tockTime -= tockInterval;

                if (isTockTick)
                {
                    SoundManager.PlaySound(AudioTypes.Tick);
                }
                else
                {
                    SoundManager.PlaySound(AudioTypes.Tock);
                }

                isTockTick = !isTockTick;
            }

            // Example: with ContinueTime 5 and time 2, the ring shows 1 - 2/5 = 0.6.
            countdownRing.fillAmount = 1 - time / (MonoSingleton<GameManager>.Instance.GameSettings.ContinueTime);
            
            // The fade starts tockCounter (0.5 s) before NoThanksRevealTime so that it ends at
            // that time. With a reveal time of 3 it starts at 2.5, and OnNoThanksFadeComplete
            // makes the button clickable at 3.
            if(!isNoThanksBegan && time >= MonoSingleton<GameManager>.Instance.GameSettings.NoThanksRevealTime - tockCounter)
            {
                isNoThanksBegan = true;

                iTween.ValueTo(noThanksButton.gameObject, iTween.Hash(
                    "from", 0f,
                    "to", 1f,
                    "time", tockCounter,
                    "easetype", iTween.EaseType.linear,
                    "onupdate", "OnNoThanksFadeUpdate",
                    "onupdatetarget", this.gameObject,
                    "oncomplete", "OnNoThanksFadeComplete",
                    "oncompletetarget", this.gameObject));
            }

            if (isCountdownEnded)
            {
                break;
            }

            yield return null;
        }

        // Cleared again for the next run, and the no-thanks button stops taking clicks once the
        // countdown is over.
        isCountdownEnded = false;

        noThanksButton.interactable = false;
        scaleOutEase = iTween.EaseType.easeInBack;
    }

    void OnGlowFadeUpdate(float val)
    {
        glowImage.color = glowImage.color.ChangeAlpha(val);
    }

    void OnNoThanksFadeUpdate(float val)
    {
        noThanksButton.targetGraphic.color = noThanksButton.targetGraphic.color.ChangeAlpha(val);
    }

    void OnNoThanksFadeComplete()
    {
        noThanksButton.interactable = true;
    }

    void Start()
    {

    }

    void RemoveEvents()
    {
        MoPubManager.OnRewardedVideoFailedToPlayEvent -= this.OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent -= this.OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosedEvent;
    }

    public IEnumerator FadeOut()
    {
        float time = 0;

        // Input is blocked at once. On the last step, time can pass duration and alpha dips below
        // 0; ResetImages then sets it to 0.
        cg.blocksRaycasts = cg.interactable = false;

        float duration = 0.25f;
        while (time < duration)
        {
            time += TimeManager.DeltaTime;

            cg.alpha = 1 - (time / duration);

            yield return null;
        }
        
        ResetImages();
    }

    public void ResetImages()
    {
        iTween.Stop(countdownImage.gameObject);

        countdownImage.transform.localScale = Vector3.one;
        // The no-thanks button stays hidden by scale until BeginCountdown sets it back to one.
        noThanksButton.transform.localScale = Vector3.zero;

        cg.blocksRaycasts = cg.interactable = false;
        cg.alpha = 0;
    }

    public void OnEnable()
    {
        MoPubManager.OnRewardedVideoFailedToPlayEvent += this.OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += this.OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosedEvent;
    }

    private void OnRewardedVideoFailedToPlayEvent(string adUnitId, string error)
    {
        isAdInProgress = false;
    }

    private void OnRewardedVideoReceivedRewardEvent(string adUnitId, string label, float amount)
    {
        // A reward only marks the result; the countdown ends when the close event arrives.
        willContinue = true;
    }

    private void OnRewardedVideoClosedEvent(string adUnitId)
    {
        Debug.Log("unity-script: I got RewardedVideoAdClosedEvent");

        isAdInProgress = false;

        // If the ad closes without a reward, the timer resumes and the countdown carries on.
        if (willContinue)
        {
            isCountdownEnded = true;
        }
    }

    public void ContinueButtonPressed()
    {
        // Pauses the countdown until the ad closes or fails to play.
        isAdInProgress = true;

        MonoSingleton<AdsManager>.Instance.ShowRewarded();           
    }
    
    public void NoThanksButtonPressed()
    {
        // Ignored once a reward has been earned, so it cannot cancel a continue.
        if (!willContinue)
        {
            isCountdownEnded = true;
        }
    }

    public void AdFinished()
    {
        SoundManager.PlaySound(AudioTypes.HappySuccess);

        willContinue = true;
        isCountdownEnded = true;
    }

    private void OnDisable()
    {
        RemoveEvents();
    }
}
