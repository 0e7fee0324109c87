/*
 * Bobs a car image up and down forever, using the curve, duration and height from GameManager's
 * settings, which are read once when the coroutine starts.
 */
using GarnoNo;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SubscriptionCar : MonoBehaviour {

    [SerializeField] private float phasing;
    [SerializeField] private Image carImage;

    void Start() {
        StartCoroutine(HandleAnimation(phasing));
    }

    private IEnumerator HandleAnimation(float phasing = 0f) {
        // Phasing is wrapped into [0,1) and turned into a starting offset so several cars move out
        // of step; for example phasing 1.25 with a 2 s animation becomes 0.25 and a starting timer
        // of 0.5 s. Vector2.Lerp clamps the curve value, so the car stays between its start
        // position and the raised point.
        phasing = Mathf.Repeat(phasing, 1);
        float animTime = GameManager.Instance.GameSettings.CarMarketAnimationTime;
        float timer = Mathf.Lerp(0f, animTime, phasing);
        AnimationCurve animCurve = GameManager.Instance.GameSettings.CarMarketAnimation;
        RectTransform carRect = carImage.GetComponent<RectTransform>();
        Vector2 upPoint = carRect.anchoredPosition + Vector2.up * GameManager.Instance.GameSettings.MaxCarAnimationHeight;
        Vector2 downPoint = carRect.anchoredPosition;

        while (true) {
            timer += TimeManager.DeltaTime;
            timer = Mathf.Repeat(timer, animTime);
            float phase = timer / animTime;
            float val = animCurve.Evaluate(phase);
            carRect.anchoredPosition = Vector2.Lerp(downPoint, upPoint, val);
            yield return null;
        }
    }

}
