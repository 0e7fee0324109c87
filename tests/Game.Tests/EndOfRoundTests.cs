using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Crash, end panel, continue with an ad, restart, prompts at scene start, leaderboard, gameplay time.</summary>
	public class EndOfRoundTests : StandInTest
	{
		/// <summary>
		/// Both are fetched on every use because a restart replaces the GameManager and the end
		/// panel; a reference kept across TapToRestart would point at the destroyed ones.
		/// </summary>
		static GameManager Game { get { return GameManager.Instance; } }
		static EndGameScript EndPanel { get { return Object.FindObjectOfType<EndGameScript>(); } }


		/// <summary>Boots a player who has seen the tutorial (it would stop time on the first turn) and starts the round.</summary>
		static void BootAndStart(string prefs = null)
		{
			Host.Boot(prefs);
			CarUserDataManager.Instance.IsTutorialShown = true;
			StartRound();
		}

		static void StartRound()
		{
			Host.Run("touch");
			Host.Run("lift");
			Host.Run("frames 40");
		}

		/// <summary>
		/// Stops as soon as Game.Score reaches or passes the target, so Crash(3) crashes at a score
		/// of at least 3.
		/// </summary>
		static void DriveTo(int score)
		{
			while (Game.Score < score) Host.Run("enter");
		}

		static void Crash(int score)
		{
			DriveTo(score);
			Host.Run("wall");
		}

		/// <summary>Taps to restart; the extra frame lets the lifted touch end (the input stand-in drops a touch-down in that frame).</summary>
		static void TapToRestart()
		{
			Host.Run("touch");
			Host.Run("lift");
			Host.Run("frames 1");
		}

		static string Sound()
		{
			return SoundManager.Instance.GetComponent<AudioSource>().clip.name;
		}

		/// <summary>
		/// Gives the position of the first record that starts with the prefix, or -1 if there is
		/// none. Comparing two results checks that one call came after another.
		/// </summary>
		static int Index(string record)
		{
			return Engine.Records.FindIndex(r => r.StartsWith(record));
		}

		[Fact]
		public void CrashBurnsTheCarSavesTheBestPostsTheScoreAndShowsTheEndPanel()
		{
			BootAndStart();
			var car = Host.Car;

			Crash(3);

			Assert.Equal("Explosion", Sound());
			Assert.True(Get<ParticleSystem>(car, "burningParticle").isPlaying);
			Assert.True(Get<ParticleSystem>(car, "burningSmokeParticle").isPlaying);
			Assert.Equal(Color.black, car.GetComponent<SpriteRenderer>().color);
			// The best score is read back as a float, matching how the game saves it.
			Assert.Equal(3f, PlayerPrefs.GetFloat("HighScore"));
			Assert.True(Index("PlayGames: Authenticate") >= 0);
			// The score is posted only after sign-in: the ReportScore record must come later in
			// the log than the Authenticate record.
			Assert.True(Index("PlayGames: ReportScore 3 ") > Index("PlayGames: Authenticate"));
			Assert.Contains("GameAnalytics: NewProgressionEvent Complete game score 3", Engine.Records);
			Assert.Contains("Haptic: Trigger Failure", Engine.Records);
			var end = EndPanel;
			Assert.True(Get<GameObject>(end, "scorePanel").activeSelf);
			Assert.Equal("3", Get<TMPro.TextMeshProUGUI>(end, "scoreText").text);
			Assert.Equal("3", Get<TMPro.TextMeshProUGUI>(end, "bestText").text);
			Assert.True(Get<GameObject>(end, "newBestMark").activeSelf);
			// Right after the crash, the continue panel is still invisible and its button rejects
			// the click, so no rewarded video is shown.
			Assert.Equal(0f, Get<ContinuePanel>(end, "continuePanel").GetComponent<CanvasGroup>().alpha);
			Assert.Contains("not interactable", Host.Run("click Continue"));
			Assert.DoesNotContain(Engine.Records, r => r.StartsWith("MoPub: rewarded video shown"));
			Assert.True(Game.IsGameOver);
			NoErrors();
		}

		[Fact]
		public void BestIsSavedOnlyWhenReachedAndAnEqualScoreCountsAsNew()
		{
			BootAndStart();
			// The best is preset to 3. A score of 2 leaves it with no new-best mark, while a tie
			// at 3 shows the mark.
			CarUserDataManager.Instance.AddNewScore(3);

			Crash(2);
			Assert.False(Get<GameObject>(EndPanel, "newBestMark").activeSelf);
			Assert.Equal("3", Get<TMPro.TextMeshProUGUI>(EndPanel, "bestText").text);
			Assert.Equal(3f, PlayerPrefs.GetFloat("HighScore"));

			TapToRestart();
			StartRound();
			Crash(3);
			Assert.True(Get<GameObject>(EndPanel, "newBestMark").activeSelf);
			Assert.Equal("3", Get<TMPro.TextMeshProUGUI>(EndPanel, "bestText").text);
			NoErrors();
		}

		[Fact]
		public void NoScoreIsPostedWithoutSignIn()
		{
			BootAndStart();
			// The sign-in flag is cleared after boot. The end panel still appears, but no
			// ReportScore record may be logged.
			GameCenterManager.Instance.IsLoginSuccessful = false;

			Crash(2);

			Assert.True(Get<GameObject>(EndPanel, "scorePanel").activeSelf);
			Assert.DoesNotContain(Engine.Records, r => r.Contains("ReportScore"));
		}

		[Fact]
		public void ContinueRunsTheCountdownThenTheAdRevivesTheCarOnTheNextStraight()
		{
			BootAndStart();
			Crash(10);
			var panel = Get<ContinuePanel>(EndPanel, "continuePanel");
			var ring = Get<Image>(panel, "countdownRing");
			var noThanks = Get<Button>(panel, "noThanksButton");
			var sounds = new HashSet<string>();
			float fill = 1;
			// Over 80 frames the countdown ring must shrink on every single frame, and both the
			// Tick and Tock clips must be heard.
			for (int i = 0; i < 80; i++)
			{
				Host.Run("frames 1");
				sounds.Add(Sound());
				Assert.True(ring.fillAmount < fill);
				fill = ring.fillAmount;
			}
			Assert.Equal(1f, panel.GetComponent<CanvasGroup>().alpha);
			Assert.False(Get<GameObject>(EndPanel, "scorePanel").activeSelf);
			Assert.Contains("Tick", sounds);
			Assert.Contains("Tock", sounds);
			Assert.Equal(0f, noThanks.targetGraphic.color.a);
			// No thanks is still fully transparent at this click, so the click does not end the
			// round and the score panel stays hidden. Fifty frames later the button is opaque and
			// clickable.
			Host.Run("click NoThanksButton");
			Host.Run("frames 50");
			Assert.False(Get<GameObject>(EndPanel, "scorePanel").activeSelf);
			Assert.Equal(1f, noThanks.targetGraphic.color.a);
			Assert.True(noThanks.interactable);

			// The next straight road is captured before continuing; after the ad, the car must sit
			// exactly at its position, white and no longer burning.
			var straight = RoadFactory.Instance.GetNextStraightRoad();
			Assert.Equal(RoadTypes.Straight, straight.GetRoadType());
			Host.Run("click ContinueButton");
			Assert.Contains("MoPub: rewarded video shown rewarded", Engine.Records);
			var end = EndPanel;
			Host.Run("frames 20");
			Assert.False(end.gameObject.activeSelf);
			var car = Host.Car;
			Assert.Equal(straight.transform.position, car.transform.position);
			Assert.Equal(Color.white, car.GetComponent<SpriteRenderer>().color);
			Assert.False(Get<ParticleSystem>(car, "burningParticle").isPlaying);

			var countdown = Get<TMPro.TextMeshProUGUI>(Game, "resumeCountdownText");
			var seen = new List<string>();
			// The loop is capped at 200 frames. While the resume text shows, the game stays
			// finished, and each distinct text is kept once in the order seen. The continue also
			// leaves GameCount at 0.
			for (int i = 0; i < 200 && countdown.enabled; i++)
			{
				Assert.True(Game.IsFinished);
				if (!seen.Contains(countdown.text)) seen.Add(countdown.text);
				Host.Run("frames 1");
			}
			Assert.Equal(new[] { "3", "2", "1" }, seen);
			Assert.False(Game.IsFinished);
			Assert.Equal(0, Game.GameCount);
			NoErrors();

			// Offered again (the once-a-round flag cleared here), the panel shows no thanks at full size.
			Game.IsContinueUsed = false;
			// Crashes one point further. After 80 frames the no thanks button is back at unit
			// scale.
			Crash(Game.Score + 1);
			Host.Run("frames 80");
			Assert.Equal(Vector3.one, noThanks.transform.localScale);
		}

		[Theory]
		[InlineData("no thanks")]
		[InlineData("countdown ends")]
		[InlineData("second crash")]
		[InlineData("no ad")]
		public void EachOtherWayEndsTheRoundAndTheNextTapRestarts(string way)
		{
			BootAndStart();
			// Captured so the test can check that the restart lays the roads out from the same
			// first position.
			var firstRoad = Host.Roads[0].transform.position;
			// No rewarded video loaded: the one loaded is watched while the ads manager, which would request the next, is off.
			if (way == "no ad")
			{
				AdsManager.Instance.enabled = false;
				AdsManager.Instance.ShowRewarded();
				Assert.Contains("MoPub: rewarded video shown rewarded", Engine.Records);
			}
			Crash(10);
			if (way == "no thanks")
			{
				Host.Run("frames 130");
				Host.Run("click NoThanksButton");
			}
			else if (way == "countdown ends")
			{
				// 330 frames lets the continue countdown run out with no choice made.
				Host.Run("frames 330");
			}
			else if (way == "second crash")
			{
				// Continues, lets the resume finish within 220 frames, then crashes again; this
				// second crash ends the round.
				Host.Run("click ContinueButton");
				Host.Run("frames 220");
				Host.Run("wall");
			}
			// Twenty frames let the end panel settle, whichever of the four ways ended the round.
			Host.Run("frames 20");

			var end = EndPanel;
			Assert.True(Get<GameObject>(end, "scorePanel").activeSelf);
			Assert.Equal("10", Get<TMPro.TextMeshProUGUI>(end, "scoreText").text);
			Assert.True(Game.IsGameOver);
			Assert.Equal(1, Game.GameCount);
			// Every way of ending counts as one finished game and completes the first mission.
			Assert.True(Data.Missions[0].IsCompleted);
			var oldGame = Game;
			var oldRoads = Host.Roads.ToList();

			TapToRestart();

			// A UnityEngine.Object converts to false once destroyed, so the old GameManager must
			// be gone. The old roads must all still exist and be reused, starting from the first
			// road's position.
			Assert.False(oldGame);
			Assert.NotSame(oldGame, Game);
			Assert.All(oldRoads, r => Assert.True(r));
			Assert.Equal(firstRoad, Host.Roads[0].transform.position);
			Assert.Equal(0, Game.Score);
			Assert.False(Game.IsStarted || Game.IsFinished || Game.IsGameOver || Game.IsContinueUsed);
			Assert.Null(EndPanel);
			NoErrors();
		}

		/// <summary>
		/// Reads the popup list from the host's status text.
		/// </summary>
		static bool VipShown()
		{
			return Host.Status().Contains("PopupVIP");
		}

		/// <summary>A new player's first start shows the consent dialog (and so no VIP popup); a returning player who answered it is not asked again.</summary>
		[Theory]
		[InlineData(null, 7)]
		[InlineData("i\tMoPubConsentAnswered\t1\ni\tIsNewUser\t1\n", 2)]
		[InlineData("i\tMoPubConsentAnswered\t1\ni\tIsNewUser\t1\ni\tIsVIPPopupShown\t0\n", 6)]
		public void VipPopupShowsAtItsCheckAndItsFlagsThenStop(string prefs, int check)
		{
			// GetTempFileName creates the file even when prefs is null, so finally deletes it in
			// every case, failed asserts included. With null prefs, the boot sees no file at all:
			// a new player who gets the consent dialog.
			var path = Path.GetTempFileName();
			try
			{
				if (prefs != null) File.WriteAllText(path, prefs);
				Host.Boot(prefs == null ? null : path);
				// Restarts check - 1 times with no VIP popup, then expects it along with both of
				// its flags cleared. Six more restarts must not show it again.
				for (int i = 1; i < check; i++)
				{
					Assert.False(VipShown());
					Restart();
				}
				Assert.True(VipShown());
				Assert.False(CarUserDataManager.Instance.WillShowVIPPopup);
				Assert.False(CarUserDataManager.Instance.WillShowRoutineVIPPopup);
				for (int i = 0; i < 6; i++)
				{
					Restart();
					Assert.False(VipShown());
				}
				// The consent dialog is logged exactly once for the new player and never for the
				// players who had already answered it.
				Assert.Equal(prefs == null ? 1 : 0, Engine.Records.Count(r => r == "MoPub: consent dialog shown"));
				NoErrors();
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void ReviewPromptOnceTheGameCountPassesItsSettingUnlessTheVipPopupShows()
		{
			Host.Boot(null);
			// A GameCount equal to the setting is not yet past it: no prompt, and the count is
			// kept. One past it, the count resets to 0.
			Game.GameCount = Data.Settings.PlayCountToShowReview;
			Restart();
			Assert.Equal(Data.Settings.PlayCountToShowReview, Game.GameCount);

			Game.GameCount += 1;
			Restart();
			Assert.Equal(0, Game.GameCount);

			// When the VIP counter and GameCount are both 5, the VIP popup shows instead and
			// GameCount stays at 5.
			CarUserDataManager.Instance.ShowVIPPopupGameCounter = 5;
			Game.GameCount = 5;
			Restart();
			Assert.True(VipShown());
			Assert.Equal(5, Game.GameCount);
			NoErrors();
		}

		[Fact]
		public void LeaderboardButtonShowsTheBoardWithThePostedScores()
		{
			BootAndStart();
			Crash(2);
			TapToRestart();
			StartRound();
			Crash(3);
			TapToRestart();

			Host.Run("click LeaderboardButton");

			// The board record ends with both posted scores in posting order, 2 then 3.
			Assert.Contains(Engine.Records, r => r.StartsWith("PlayGames: ShowLeaderboardUI") && r.EndsWith(": 2, 3"));
			NoErrors();
		}

		[Fact]
		public void GameplayTimeSumsOverRoundsUntilTheTargetIsReached()
		{
			BootAndStart();
			Data.Settings.PlayerTargetSeconds = 3;
			var user = CarUserDataManager.Instance;

			// Gameplay time counts whole seconds. 150 frames and a crash record 2, another 90
			// frames reach the 3-second target, and a third round adds nothing past it.
			Host.Run("frames 150");
			Host.Run("wall");
			Assert.Equal(2, user.GameplayTime);

			TapToRestart();
			StartRound();
			Host.Run("frames 90");
			Host.Run("wall");
			Assert.Equal(3, user.GameplayTime);

			TapToRestart();
			StartRound();
			Host.Run("frames 150");
			Host.Run("wall");
			Assert.Equal(3, user.GameplayTime);
			NoErrors();
		}

		/// <summary>
		/// Shorthand for reading a non-public field by name through Make.
		/// </summary>
		static T Get<T>(object target, string field)
		{
			return Make.Get<T>(target, field);
		}
	}
}
