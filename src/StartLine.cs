/*
 * When a collider tagged Car enters the trigger, the camera follow starts and the start line's
 * visuals are tweened away: the text and flag colours follow a value running from 1 to 0, the line
 * shrinks to zero width, and the text box grows fivefold. All three tweens ignore time scale. The
 * longest one, the 1.2-second text growth, ends the sequence by deactivating the whole object,
 * which also stops any further trigger checks.
 */
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StartLine : RGMonoBehaviour {
    [SerializeField] private SpriteRenderer line;
    [SerializeField] private Camera2DFollow cameraFollow;
    [SerializeField] private TextMeshPro    text;
    [SerializeField] private SpriteRenderer flag;

    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("Car")) {
            cameraFollow.StartFollowing();
            HideElements();
        }
    }

    private void HideElements() {
        // Drives one value from 1 to 0 over a second; ColorUpdate receives it on this object and
        // hands it to ChangeAlpha for both the text and the flag colour.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1f,
                                               "to", 0f,
                                               "time", 1f,
                                               "easetype", iTween.EaseType.easeOutSine,
                                               "onUpdate", nameof(ColorUpdate),
                                               "onupdatetarget", gameObject,
                                               "ignoretimescale", true));
        iTween.ScaleTo(line.gameObject, iTween.Hash("x", 0,
                                                    "y", 1f,
                                                    "time", .5f,
                                                    "easetype", iTween.EaseType.easeOutSine,
                                                    "ignoretimescale", true));

        // The 1.2 s text tween outlasts the 1 s fade and the 0.5 s line shrink, so its completion
        // callback deactivates the object only after the others have finished. Example: a 200x50
        // box grows to 1000x250.
        iTween.ValueTo(text.gameObject, iTween.Hash("from", text.rectTransform.sizeDelta,
                                                    "to", text.rectTransform.sizeDelta * 5f,
                                                    "time", 1.2f,
                                                    "easetype", iTween.EaseType.easeOutSine,
                                                    "physics", true,
                                                    "onupdate", nameof(OnTextSizeUpdate),
                                                    "onupdatetarget", gameObject,
                                                    "oncomplete", nameof(OnAnimationComplete),
                                                    "oncompletetarget", gameObject,
                                                    "ignoretimescale", true));
    }

    private void OnTextSizeUpdate(Vector2 newSize) {
        text.rectTransform.sizeDelta = newSize;
    }

    private void OnAnimationComplete() {
        gameObject.SetActive(false);
    }

    private void ColorUpdate(float value) {
        text.color =  text.color.ChangeAlpha(value);
        flag.color = flag.color.ChangeAlpha(value);
    }

}
