using System.Collections;
using GarnoNo;
using TMPro;
using UnityEngine;

/// <summary>
/// The end-of-round panel. GameManager.CompleteEndGame activates it and runs ShowEndRoutine: first
/// the continue offer when there is one, then either the revived round or the score, best and
/// tap-to-restart.
/// </summary>
public class EndGameScript : RGMonoBehaviour
{
    [SerializeField]
    private ContinuePanel continuePanel;

    [SerializeField]
    private TapToRestart tapToRestart;

    [SerializeField]
    private GameObject scorePanel;

    [SerializeField]
    private TextMeshProUGUI scoreText;

    [SerializeField]
    private TextMeshProUGUI bestText;

    [SerializeField]
    private GameObject newBestMark;

    public IEnumerator ShowEndRoutine(int score, int highScore, bool isNewHighscore, bool canContinue)
    {
        scorePanel.SetActive(false);

        if (canContinue)
        {
            // Runs inside the caller's coroutine, so hiding this panel below does not stop it.
            yield return continuePanel.BeginCountdown(0.25f, 0.1f);
            yield return continuePanel.FadeOut();

            if (continuePanel.willContinue)
            {
                gameObject.SetActive(false);
                GameManager.Instance.ResumeGame();
                yield break;
            }
        }

        scoreText.text = score.ToString();
        bestText.text = highScore.ToString();
        newBestMark.SetActive(isNewHighscore);
        scorePanel.SetActive(true);

        GameManager.Instance.EndGame();
        tapToRestart.CommentThrow();

        // The frame that showed the panel does not count; the next touch-down restarts.
        do
        {
            yield return null;
        }
        while (!InputManager.ScreenTouchDown);

        GameManager.RestartGame();
    }
}
