/*
 * Shows one of three throw ratings and runs this object through a fixed slide: appear, show, hide,
 * reset. CommentThrow picks which text is visible. Each animation stage names the next stage's
 * method as its oncomplete message, so the chain carries on by itself. In Update, the keys L, K
 * and J trigger Perfect, Great and Good.
 */
using GarnoNo;
using TMPro;
using UnityEngine;

public class ThrowCommentHandler : MonoSingleton<ThrowCommentHandler> {
    
    [SerializeField] TextMeshProUGUI perfectText;
    [SerializeField] TextMeshProUGUI greatText;
    [SerializeField] TextMeshProUGUI goodText;

    [SerializeField] iTween.EaseType appearEase;
    [SerializeField] iTween.EaseType showEase;
    [SerializeField] iTween.EaseType hideEase;

    private void Awake() { }

    void Update() {
        if (Input.GetKeyDown(KeyCode.L)) {
            CommentThrow(ThrowComment.Perfect);
        }
        if (Input.GetKeyDown(KeyCode.K)) {
            CommentThrow(ThrowComment.Great);
        }
        if (Input.GetKeyDown(KeyCode.J)) {
            CommentThrow(ThrowComment.Good);
        }
    }

    /// <summary>
    /// All three texts are hidden first so only the chosen rating shows. The optional text replaces
    /// the label only for Good, and only when it is not empty; Great and Perfect keep their
    /// existing text.
    /// </summary>
    public void CommentThrow(ThrowComment comment, string text = "") {
        goodText.gameObject.SetActive(false);
        greatText.gameObject.SetActive(false);
        perfectText.gameObject.SetActive(false);
        switch (comment) {
            case ThrowComment.Good:
                goodText.gameObject.SetActive(true);
                CommentAnimation();
                if(text != string.Empty) {
                    goodText.text = text;
                }
                break;
            case ThrowComment.Great:
                greatText.gameObject.SetActive(true);
                CommentAnimation();
                break;
            case ThrowComment.Perfect:
                perfectText.gameObject.SetActive(true);
                CommentAnimation();
                break;
        }
    }

    private void CommentAnimation() {
        iTween.MoveTo(gameObject,
            iTween.Hash(
                "name", "Appear",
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
        // Drifts from x -100 to 100 over two seconds while the rating stays readable.
        iTween.MoveTo(gameObject,
            iTween.Hash("name", "Show",
                "time", 2f,
                "easeType", showEase,
                "x", 100f,
                "islocal", true,
                "oncomplete", "OnShowComplete")
        );
    }

    private void OnShowComplete() {
        // Slides out to x 640 while collapsing y scale to 0 over 0.25 s; the next appear stage
        // scales y back to 1.
        iTween.MoveTo(gameObject,
            iTween.Hash("name", "Hide",
                "time", .25f,
                "easeType", hideEase,
                "x", 640f,
                "islocal", true,
                "oncomplete", "OnHideComplete"
            ));
        iTween.ScaleTo(gameObject,
            iTween.Hash("name", "HideS",
                "time", .25f,
                "easeType", hideEase,
                "y", 0f,
                "islocal", true
            ));
    }

    private void OnHideComplete() {
        goodText.gameObject.SetActive(false);
        greatText.gameObject.SetActive(false);
        perfectText.gameObject.SetActive(false);
        // Parks the object at x -640 so the next appear slides in from the left toward -100.
        Vector3 pos = transform.localPosition;
        pos.x = -640f;
        transform.localPosition = pos;
    }
}
