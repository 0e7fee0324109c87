/*
 * Shows the restart text and slides this object in with a 0.25 s move to local x -100 while
 * scaling y to 1. The move's completion message then starts a 2 s drift to x 8. Pressing T in
 * Update runs the same sequence.
 */
using GarnoNo;
using TMPro;
using UnityEngine;

public class TapToRestart : RGMonoBehaviour {
    [SerializeField]
    private TextMeshProUGUI restartText;

    [SerializeField]
    private iTween.EaseType appearEase;

    [SerializeField]
    private iTween.EaseType showEase;

    [SerializeField]
    private iTween.EaseType hideEase;

    private void Update() {
        if (Input.GetKeyDown(KeyCode.T)) {
            CommentThrow();
        }
    }

    public void CommentThrow() {
        restartText.gameObject.SetActive(true);
        CommentAnimation();
    }

    private void CommentAnimation() {
        // The oncomplete name is sent as a message to this object, so OnAppearComplete has to stay
        // on a component here.
        iTween.MoveTo(gameObject,
            iTween.Hash("name", "Appear",
                "time", .25f,
                "easeType", appearEase,
                "x", -100f,
                "islocal", true,
                "oncomplete", "OnAppearComplete"
            ));
        iTween.ScaleTo(gameObject,
            iTween.Hash("name", "AppearS",
                "time", .25f,
                "easeType", appearEase,
                "y", 1f,
                "islocal", true
            ));
    }

    private void OnAppearComplete() {
        iTween.MoveTo(gameObject,
            iTween.Hash("name", "Show",
                "time", 2f,
                "easeType", showEase,
                "x", 8f,
                "islocal", true)
        );
    }
}
