/*
 * Wraps a pooled trail renderer for a wheel. Init clears old trail points and enables it. Fadeout
 * waits three seconds, then tweens both trail alphas to 0 over half a second and calls Deactivate.
 * CleanUp disables the trail, stops tweens and restores the starting alphas.
 */
using UnityEngine;
using GarnoNo;
using System.Collections;

public class WheelTrail : PoolableObject {

    [SerializeField]
    private TrailRenderer trail;

    private float initStartAlpha;
    private float initEndAlpha;

    public override void CleanUp() {
        trail.enabled = false;
        iTween.Stop(gameObject);
        StopCoroutine(FadeOutRoutine());
        // Passing the current start colour keeps its RGB while resetting both alphas to the values
        // captured in Awake after a fade.
        ChangeTrailColor(trail.startColor);
    }

    public void ChangeTrailColor(Color newColor) {
        // Keeps the new colour's RGB but applies the alphas captured in Awake, so recolouring
        // keeps the trail's original transparency.
        trail.startColor = newColor.ChangeAlpha(initStartAlpha);
        trail.endColor = newColor.ChangeAlpha(initEndAlpha);
    }

    private void Awake() {
        initStartAlpha = trail.startColor.a;
        initEndAlpha = trail.endColor.a;
    }

    public override void Init() {
        trail.Clear();
        trail.enabled = true;
    }
    
    public void Fadeout() {
        // A coroutine cannot start on an inactive object, so an inactive trail is skipped.
        if(gameObject.activeInHierarchy == false) {
            return;
        }
        StartCoroutine(FadeOutRoutine());
    }

    IEnumerator FadeOutRoutine() {
        yield return new WaitForSeconds(3f);
        iTween.Stop(gameObject);
        // Both fades take 0.5 s, so only the start-alpha tween carries the completion callback
        // that deactivates the trail.
        iTween.ValueTo(gameObject, iTween.Hash("from", trail.startColor.a,
                                                "to", 0f,
                                                "time", .5f,
                                                "easetype", iTween.EaseType.easeOutSine,
                                                "onupdate", nameof(OnStartOpacityChange),
                                                "oncomplete", nameof(OnOpacityCompleted)));
        iTween.ValueTo(gameObject, iTween.Hash("from", trail.endColor.a,
                                                "to", 0f,
                                                "time", .5f,
                                                "easetype", iTween.EaseType.easeOutSine,
                                                "onupdate", nameof(OnEndOpacityChange)));
        yield return null;
    }

    private void OnStartOpacityChange(float value) {
        trail.startColor = new Color(trail.startColor.r, trail.startColor.g, trail.startColor.b, value);
    }

    private void OnEndOpacityChange(float value) {
        trail.endColor = new Color(trail.endColor.r, trail.endColor.g, trail.endColor.b, value);
    }

    private void OnOpacityCompleted() {
        Deactivate();
    }

    public void ChangeSortingLayer(string sortingLayer) {
        trailRenderer.GetComponent<Renderer>().sortingLayerName = sortingLayer;
    }
    
}
