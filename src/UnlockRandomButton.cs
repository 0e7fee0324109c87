/*
 * Shows whether a purchase is affordable. When it is, the button's scale pulses and the background
 * is made opaque. When it is not, the pulse stops, the scale resets to one and the background
 * alpha drops to 0.4.
 */
using GarnoNo;
using UnityEngine;
using UnityEngine.UI;

public class UnlockRandomButton : MonoBehaviour {

    private bool canAffordToBuy;
    private bool hasSetInitialState;

    [SerializeField] private Image buttonBackground;

    void Start () {
        hasSetInitialState = false;
        buttonBackground.color = new Color(.941f, .619f, 0f);
    }

    private void HighlightButton() {
        if(buttonBackground != null) {
            buttonBackground.color = buttonBackground.color.ChangeAlpha(1f);
        }

        iTween.Stop(gameObject);
        Vector3 startScale = transform.localScale;
        // Pulses between the current scale and 1.07 times it, 0.3 s each way, until stopped.
        iTween.ScaleTo(gameObject,
            iTween.Hash(
                "scale", startScale * 1.07f,
                "time", .3f,
                "looptype", "pingpong",
                "easetype", iTween.EaseType.easeInOutSine));
    }

    private void NotEnoughCurrencyState() {
        iTween.Stop(gameObject);
        transform.localScale = Vector3.one;

        if(buttonBackground != null) {
            buttonBackground.color = buttonBackground.color.ChangeAlpha(.4f);
        }
    }

    public void SetAffordState(bool canAfford) {
        // Repeated calls with the same value do nothing, but the first call always applies, even
        // for false, which is the field's default.
        if(canAffordToBuy == canAfford && hasSetInitialState) {
            return;
        }

        hasSetInitialState = true;
        canAffordToBuy = canAfford;

        if (canAffordToBuy) {
            HighlightButton();
        } else {
            NotEnoughCurrencyState();
        }
    }

    public bool CanAfford() {
        return canAffordToBuy;
    }

}
