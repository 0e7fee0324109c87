/*
 * Shows one of three tutorial panels at a time inside a CanvasGroup that fades in or out over 0.25
 * s, ignoring time scale. Each Show method deactivates all panels, activates one and fades in.
 * Hide fades out and then deactivates all panels.
 */
using GarnoNo;
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : RGMonoBehaviour {
    
    [SerializeField] private GameObject tapAndHold;

    [SerializeField] private GameObject hold;

    [SerializeField] private GameObject release;

    private CanvasGroup _cg;
    /// <summary>
    /// The CanvasGroup is looked up on first use and cached.
    /// </summary>
    private CanvasGroup cg { get { return _cg ?? (_cg = GetComponent<CanvasGroup>()); } }

    public void ShowTapAndHold() {
        ResetPanels();
        tapAndHold.SetActive(true);
        FadeIn();
    }

    public void ShowHold() {
        ResetPanels();
        hold.SetActive(true);
        FadeIn();
    }

    public void ShowRelease() {
        ResetPanels();
        release.SetActive(true);
        FadeIn();
    }

    public void Hide() {
        FadeOut();
    }

    private void ResetPanels() {
        hold.SetActive(false);
        release.SetActive(false);
        tapAndHold.SetActive(false);
    }

    private void FadeIn() {
        // Stopping first cancels a running fade-out together with its ResetPanels completion, so a
        // panel shown mid-fade is not switched off afterward. Starting from the current alpha
        // keeps the fade continuous.
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", cg.alpha,
                                               "to",   1f, 
                                               "time", .25f,
                                               "ignoretimescale", true,
                                               "onupdate", nameof(OnFadeUpdate)));
    }

    private void FadeOut() {
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", cg.alpha,
                                               "to", 0f,
                                               "time", .25f,
                                               "ignoretimescale", true,
                                               "onupdate", nameof(OnFadeUpdate),
                                               "oncomplete", nameof(ResetPanels)));
    }

    private void OnFadeUpdate(float val) {
        cg.alpha = val;
    }

}
