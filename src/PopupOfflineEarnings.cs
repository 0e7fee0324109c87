/*
 * Popup that counts the earned amount up from zero and then lets the player collect it. Init
 * stores the amount, disables the collect button and starts the count. Taps are forwarded through
 * OnButtonTap and OnDoubleButtonTap, and collecting may throw pooled ruby pieces before closing.
 * Resuming the app while the popup is open reports it through OnKillPopup and closes it.
 */
using System;
using System.Collections;
using GarnoNo;
using GarnoNo.Haptic;
using GarnoNo.Popup;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;
using UnityEngine.UI;

public class PopupOfflineEarnings : PopupBase
{
    [SerializeField] protected GameObject content;
    [SerializeField] protected TextMeshProUGUI amountText;
    [SerializeField] protected Button collectButton;
    [SerializeField] protected Button collectDoubleButton;
    public UnityAction OnButtonTap;
    public UnityAction OnKillPopup;
    public UnityAction<PopupBase> OnDoubleButtonTap;

    public bool WillSpawnRubies = false;
    public bool WillAbbrivate = false;
    public ulong rubyGained { get; protected set; }
    public float AnimTime = 1f;

    public virtual void Init(ulong rubyAmount)
    {
        rubyGained = rubyAmount;
        collectButton.interactable = false;
        StartCoroutine(ShowRoutine());
    }

    private IEnumerator ShowRoutine()
    {
        float t = AnimTime;
        int count = 0;
        int maxCount = Convert.ToInt32(rubyGained);
        float timer = 0f;
        float counter;
        while (timer <= t)
        {
            // Example: with AnimTime 1 and 500 gained, the text shows 250 halfway through.
            counter = timer / t;
            var counterText = Mathf.RoundToInt(Mathf.Lerp(count,maxCount, counter));

            if (WillAbbrivate)
            {
                amountText.text = counterText.AbbrivateNum();
            }
            else
            {
                amountText.text = counterText.ToString();
            }

            timer += TimeManager.DeltaTime;

            yield return null;
        }

        // Written again after the loop because the last frame's value may stop short of the full
        // amount.
        if(WillAbbrivate)
        {
            amountText.text = maxCount.AbbrivateNum();
        }
        else
        {
            amountText.text = maxCount.ToString();
        }
        collectButton.interactable = true;
        ShowRoutineFinished();


    }
    public void OnCollectButtonTap()
    {
        iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);
        if (OnButtonTap != null)
        {
            OnButtonTap();
        }

        // Hiding the content leaves the thrown pieces visible, and the one-second delayed close
        // gives them time to fall.
        if (WillSpawnRubies)
        {
            content.SetActive(false);
            SpawnRubies();
        }
        
        Close(WillSpawnRubies ? 1f : 0f);
    }

    public void OnCollectDoubleButtonTap()
    {
        if (OnDoubleButtonTap != null)
        {
            OnDoubleButtonTap(this);
        }
    }

    public void SpawnRubies()
    {
        // The integer upper bound is exclusive, so this spawns 40 to 49 pieces.
        int iterateTo = UnityEngine.Random.Range(40, 50);
        for (int i = 0; i < iterateTo; i++)
        {
            UIRubyPiece rubyPiece = MonoSingleton<ObjectPooler>.Instance.GetPooledObject<UIRubyPiece>();
            // Parented beside the popup rather than under it, so the pieces are not destroyed with
            // it when it closes.
            rubyPiece.transform.SetParent(transform.parent);
            rubyPiece.StartAnimation();
        }
    }

    protected virtual void ShowRoutineFinished()
    {
    }

    /// <summary>
    /// Runs only for a call with pause false, as on resume, and only with OnKillPopup set. The
    /// callback runs first, so the amount is reported before the popup goes.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (!pause && OnKillPopup != null)
        {
            OnKillPopup();
            Close();
        }
    }
}
