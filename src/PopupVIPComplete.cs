/*
 * Completion popup shown once the subscription is active. Init starts a coroutine that plays the
 * activation sound and then waits for the given delay, and closing goes through PopupBase.
 */
using System.Collections;
using System.Collections.Generic;
using GarnoNo.Popup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class PopupVIPComplete : PopupBase
{
    [SerializeField] private Image vipTextAnimated;
    [SerializeField] private ParticleSystem fireworks;
    [SerializeField] private TextMeshProUGUI explanationText;
    [SerializeField] private Button closeButton;

    private void Start()
    {
    }

    private void Update()
    {
    }

    public override void OnPreInit()
    {
        base.OnPreInit();
        ShowBackground = false;
    }

    public void Init(float delay = 0)
    {
        StartCoroutine(ShowRoutine(delay));
    }

    private IEnumerator ShowRoutine(float delay)
    {
        SoundManager.PlaySound(AudioTypes.VIPActivate);
        // The sound plays before the wait, and nothing runs after it.
        yield return new WaitForSeconds(delay);
    }

    public void CloseButtonTapped()
    {
        Close();
    }
}
