/*
 * Pulses the text's alpha forever between its starting value and 0.3 with a ping-pong loop, two
 * seconds each way, keeping the starting RGB.
 */
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TapToStart : RGMonoBehaviour {
    
    [SerializeField] private TextMeshProUGUI text;

    void Start() {
        StartAnimation();
    }

    private void StartAnimation() {
        iTween.ValueTo(gameObject,iTween.Hash("from", text.color,
                                              "to", new Color(text.color.r, text.color.g, text.color.b, 0.3f),
                                              "time", 2f,
                                              "easetype", iTween.EaseType.easeInOutSine,
                                              "loopType", "pingPong",
                                              "onupdate", "OnColorUpdated")
                        );
    }

    /// <summary>
    /// Receives each interpolated colour from the tween started in StartAnimation and writes it
    /// straight to the text.
    /// </summary>
    void OnColorUpdated(Color color) {
        text.color = color;
    }

}
