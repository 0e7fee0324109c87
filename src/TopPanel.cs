/*
 * Runs a level progress bar. The current score fills the bar between a start point and a
 * destination point, a marker and label follow the bar's end, and the high score from
 * RGUserDataManager is shown as text and, through UpdateHighscoreUI, as a second marker. Setting
 * CurrentPoint re-runs UpdateCurrentPointUI, which tweens the bar width; LevelUp moves the range
 * and recolours the bar.
 */
using GarnoNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TopPanel : RGMonoBehaviour {

    [SerializeField]
    private Image barImage;

    [SerializeField]
    private RectTransform barRect;

    [SerializeField]
    private RectTransform currentPointBg;

    [SerializeField]
    private Image currentPointBgImage;
    
    [SerializeField]
    private TextMeshProUGUI currentPointText;

    [SerializeField]
    private RectTransform highscoreBg;

    [SerializeField]
    private TextMeshProUGUI highscoreText;

    [SerializeField]
    private TextMeshProUGUI totalCurrency;

    [SerializeField]
    private TextMeshProUGUI destinationText;

    [SerializeField]
    private TextMeshProUGUI startPointText;

    [SerializeField]
    private float barWidth;

    private int startPoint;

    private int destinationPoint;

    private int currentPoint;
    
    public int CurrentPoint
    {
        get
        {
            return currentPoint;
        }
        set
        {
            currentPoint = value;
            UpdateCurrentPointUI();
        }
    }

    void Start()
    {
        // Until LevelUp is called the range is 0 to 11, because startPoint keeps its default of 0.
        destinationPoint = 11;
        destinationText.text =destinationPoint.ToString();
        CurrentPoint = 0;
        startPointText.text = startPoint.ToString();
        UpdateTotalCurrency();
    }

    public void UpdateTotalCurrency() {
        totalCurrency.text = RGUserDataManager.Instance.Currency.ToString();
    }

    public void UpdateCurrentPointUI(float duration = .3f) {
        // The fill fraction is the distance past startPoint divided by the range length, capped at
        // 1; for example start 0, destination 11 and current 5 give 5/11 ≈ 0.45, so a 400-wide bar
        // tweens to about 182.
        float multi = Mathf.Min((currentPoint - startPoint)*1f / (destinationPoint - startPoint), 1f);

        float newWidth = barWidth * multi;
        AnimateBar(new Vector2(newWidth, barRect.sizeDelta.y), duration);
        currentPointText.text = string.Format("{0}", CurrentPoint);

        int highscore = (int)RGUserDataManager.Instance.HighScore;

        // The label shows whichever is larger, so a run beating the stored high score shows the
        // current score here.
        if (currentPoint > highscore) {
            highscoreText.text = currentPoint.ToString();
        } else {
            highscoreText.text = highscore.ToString();

        }
    }

    public void AnimateBar(Vector2 newSize, float duration) {
        // Stop clears every tween on this object, so a new width tween replaces one that is still
        // running instead of competing with it.
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", barRect.sizeDelta,   
                                               "to", newSize,
                                               "time", duration,
                                               "easetype", iTween.EaseType.easeInOutSine,
                                               "onUpdate", nameof(OnSizeUpdate)
                                               ));
    }

    void OnSizeUpdate(Vector2 value) {
        barRect.sizeDelta = value;
        // The marker's x is the width minus half the full bar width, so it runs from -barWidth/2
        // when empty to +barWidth/2 when full; the label copies that x.
        currentPointBg.anchoredPosition = new Vector2(barRect.sizeDelta.x - barWidth * .5f, currentPointBg.anchoredPosition.y);
        currentPointText.rectTransform.anchoredPosition = new Vector2(currentPointBg.anchoredPosition.x, currentPointText.rectTransform.anchoredPosition.y);
    }
    
    public void LevelUp(Color newColor, int startPoint, int destinationPoint) {
        // A destination of 0 is treated as 10000.
        if (destinationPoint == 0) {
            destinationPoint = 10000;
        }

        // Both ends are stored one higher; for example LevelUp(c, 10, 20) gives a range of 11 to
        // 21, and a current score of 11 fills nothing.
        this.startPoint = startPoint + 1;
        this.destinationPoint = destinationPoint + 1;

        UpdateCurrentPointUI(1.2f);
        ChangeColorOfBar(newColor);

        startPointText.text = this.startPoint.ToString();
        destinationText.text = this.destinationPoint.ToString();

    }

    public void ChangeColorOfBar(Color newColor) {
        iTween.Stop(barImage.gameObject);
        // The tween runs on the bar image's object, but its updates go to OnColorUpdate here,
        // which colours the bar and the current-point background together.
        iTween.ValueTo(barImage.gameObject, iTween.Hash("from", barImage.color,
                                                        "to", newColor,
                                                        "time", 1.2f,
                                                        "easetype", iTween.EaseType.linear,
                                                        "onUpdate", "OnColorUpdate",
                                                        "onupdatetarget", gameObject));
    }

    public void OnColorUpdate(Color newColor) {
        barImage.color = newColor;
        currentPointBgImage.color = newColor;
    }

    public void UpdateHighscoreUI() {
        int highscore = (int)RGUserDataManager.Instance.HighScore;
        float multi = Mathf.Min((highscore - startPoint)*1f / (destinationPoint - startPoint), 1f);
        float x = barWidth * multi;
        highscoreBg.anchoredPosition = new Vector2(x - barWidth * .5f, highscoreBg.anchoredPosition.y);
        highscoreText.rectTransform.anchoredPosition = new Vector2(x - barWidth * .5f + 15, highscoreText.rectTransform.anchoredPosition.y);
        highscoreText.text = string.Format("{0}", highscore);

        // Below a tenth of the range, the high-score marker and label are hidden; for example a
        // range of 0 to 11 with a high score of 1 gives 0.09. Nothing in this method shows them
        // again.
        if (multi < .1f) {
            highscoreBg.gameObject.SetActive(false);
            highscoreText.gameObject.SetActive(false);
        }
    }
}
