/*
 * Fires the animator's NewBest trigger when a collider tagged Car enters this object's 2D trigger.
 */
using UnityEngine;

public class HighScoreLine : MonoBehaviour
{
	[SerializeField] private Animator highscoreAnimator;
	private void OnTriggerEnter2D(Collider2D other)
	{
		if (other.gameObject.CompareTag("Car"))
		{
			StartAnimation();
		}
	}

	void StartAnimation()
	{
		highscoreAnimator.SetTrigger("NewBest");
	}
}
