/*
 * Waits for a screen touch, then closes the menu buttons and fades the CanvasGroup from 1 to 0
 * over half a second. When the fade completes, it deactivates itself and tells GameManager to
 * start the game. isAnimating makes Hide run once, whether it is called from a touch in Update or
 * from outside.
 */
using GarnoNo;
using UnityEngine;

public class StartMenu : RGMonoBehaviour {

    [SerializeField] private CanvasGroup  canvasGroup;
    [SerializeField] private MenuButtons  menuButton;

    private bool isAnimating;

    private void Start() {
        isAnimating = false;
    }

    public void Hide() {
        if (isAnimating) { return; }
        isAnimating = true;

        menuButton.Close();
        iTween.ValueTo(gameObject, iTween.Hash("from", 1f,
                                               "to", 0f,
                                               "time", 0.5f,
                                               "easetype", iTween.EaseType.linear,
                                               "onUpdate", nameof(OnAlphaUpdate),
                                               "oncomplete", nameof(OnCloseCompleted)));
    }

    public void Update() {
        if (isAnimating) { return; }
        if (InputManager.ScreenTouchDown) {
            Hide();
        }
    }

    private void OnAlphaUpdate(float value) {
        canvasGroup.alpha = value;
    }

    private void OnCloseCompleted() {
        gameObject.SetActive(false);
        GameManager.Instance.StartGame();
    }
}
