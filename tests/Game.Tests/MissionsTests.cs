/*
 * Exercises missions through the example's scenes. Each test writes a prefs file of saved ints and
 * a daily-reward timestamp, boots from it, and then either drives rounds with Host commands or
 * calls the game and mission managers directly. Marking earlier missions as claimed or skipped in
 * those prefs makes a later mission the active one, so a test can feed events to that mission
 * alone. Rows of the missions popup are read by field name to check their text, colours, buttons
 * and scale. xUnit creates one instance per test, so each test gets its own temp file, and Dispose
 * deletes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Missions, through the example's scenes.</summary>
	public class MissionsTests : StandInTest, IDisposable
	{
		/// <summary>
		/// GetTempFileName creates an empty file with a unique name, which Boot overwrites.
		/// </summary>
		readonly string prefs = Path.GetTempFileName();

		public void Dispose() { File.Delete(prefs); }


		/// <summary>Boots a returning player past the tutorial, daily and VIP popups, with the saved ints given ("key=value").</summary>
		void Boot(params string[] saved)
		{
			// The defaults come first and the given pairs follow. Each pair becomes "i", key and
			// value separated by tabs, so "CurrencyKey=170" becomes i, CurrencyKey, 170.
			var lines = new[] { "IsNewUser=1", "TutorialShown=1", "ClaimedDay=1", "IsVIPPopupShown=0" }.Concat(saved)
				.Select(s => "i\t" + s.Replace('=', '\t')).ToList();
			// A string entry holding the current UTC file time under DailyRewardTimestamp.
			lines.Add("s\tDailyRewardTimestamp\t" + DateTime.UtcNow.ToFileTimeUtc());
			File.WriteAllLines(prefs, lines);
			Host.Boot(prefs);
		}

		static BaseMission M(int i) { return Data.Missions[i]; }

		static List<MissionButton> Rows()
		{
			return Make.Get<List<MissionButton>>(UnityEngine.Object.FindObjectOfType<MissionsPopup>(), "buttons");
		}

		static string Text(MissionButton row, string field) { return Make.Get<TextMeshProUGUI>(row, field).text; }

		static bool Shown(MissionButton row, string button) { return Make.Get<Button>(row, button).gameObject.activeSelf; }

		static bool Notified()
		{
			// Single throws unless exactly one menu item is named MissionsButton.
			return UnityEngine.Object.FindObjectsOfType<MenuButtonItem>().Single(b => b.name == "MissionsButton").transform.Find("Notification").gameObject.activeSelf;
		}

		[Fact]
		public void ListShowsEveryMissionAndARoundCompletesTheActiveOneForTheNotificationAndClaim()
		{
			Boot();
			Host.Run("click MissionsButton");
			var rows = Rows();
			Assert.Equal(8, rows.Count);
			// A row's number, description, progress and reward texts, joined with '|'.
			Assert.Equal("1|Pass 10 turns|0/10|50", string.Join("|", new[] { "numberText", "descriptionText", "progressText", "rewardText" }.Select(f => Text(rows[0], f))));
			Assert.Equal("8|Score exactly 7|0/7|200", string.Join("|", new[] { "numberText", "descriptionText", "progressText", "rewardText" }.Select(f => Text(rows[7], f))));
			Assert.Equal(Data.Settings.ActiveColor, rows[0].GetComponent<Image>().color);
			Assert.Equal(Data.Settings.InactiveColor, rows[1].GetComponent<Image>().color);
			Assert.True(Shown(rows[0], "skipButton"));
			Assert.False(Shown(rows[1], "skipButton"));
			// Seven rows pop in from zero around the active one; the eighth stays as it is.
			Assert.All(rows.Take(7), r => Assert.Equal(Vector3.zero, r.transform.localScale));
			Assert.Equal(Vector3.one, rows[7].transform.localScale);
			// 60 frames finish the pop-in.
			Host.Run("frames 60");
			Assert.All(rows, r => Assert.Equal(Vector3.one, r.transform.localScale));
			Host.Run("click CloseButton");

			// touch, lift and 60 frames start a round, then up to 40 enters drive until the score
			// reaches 10.
			Host.Run("touch");
			Host.Run("lift");
			Host.Run("frames 60");
			for (int i = 0; i < 40 && GameManager.Instance.Score < 10; i++) Host.Run("enter");
			Assert.True(M(0).CurrentValue >= 10);
			// Progress reaches the target during the round, but completion is set only after the
			// crash into the wall and 400 frames.
			Assert.False(M(0).IsCompleted);
			Host.Run("wall");
			Host.Run("frames 400");
			Assert.True(M(0).IsCompleted);

			Host.Run("touch");
			Host.Run("lift");
			Host.Run("frames 10");
			// The notification shows while a completed mission waits to be claimed.
			Assert.True(Notified());
			int currency = CarUserDataManager.Instance.Currency;
			Host.Run("click MissionsButton");
			Host.Run("click ClaimButton");
			Host.Run("frames 60");
			// Claiming adds the row's reward of 50 to both the saved and the displayed currency,
			// and mission 1 becomes active.
			Assert.Equal(currency + 50, CarUserDataManager.Instance.Currency);
			Assert.Equal(currency + 50, GameManager.Instance.CurrencyPanel.VisibleCurrency);
			Assert.Equal(1, MissionsManager.Instance.ActiveMission);
			Assert.Equal(Data.Settings.ActiveColor, Rows()[1].GetComponent<Image>().color);
			Host.Run("click CloseButton");
			// With nothing left to claim, the notification is off again.
			Assert.False(Notified());
			NoErrors();
		}

		[Fact]
		public void RoundEventsReachOnlyTheActiveMissionAddingKeepingTheMaxOrMatchingExactly()
		{
			// Additive and persistent: perfects count up and are kept over a restart; a crash is not a perfect.
			Boot("MissionScore10Claimed=1");
			GameManager.Instance.PerfectSuccess();
			GameManager.Instance.PerfectSuccess();
			Host.Car.KillCar();
			Assert.Equal(2, M(1).CurrentValue);
			Assert.Equal(0, M(2).CurrentValue);
			Restart();
			Assert.Equal(2, M(1).CurrentValue);

			// The longest streak, not the sum; not persistent: each round starts at zero.
			Boot("MissionScore10Skipped=1", "MissionTotalPerfects5Skipped=1", "MissionCrashes3Skipped=1");
			GameManager.Instance.PerfectSuccess();
			GameManager.Instance.PerfectSuccess();
			GameManager.Instance.PerfectFail();
			GameManager.Instance.PerfectSuccess();
			Assert.Equal(2, M(3).CurrentValue);
			Restart();
			Assert.Equal(0, M(3).CurrentValue);

			// The third perfect in a row enters fever.
			Boot("MissionScore10Claimed=1", "MissionTotalPerfects5Claimed=1", "MissionCrashes3Claimed=1", "MissionMaxConsecPerfectCount3Claimed=1");
			// Three PerfectSuccess calls from zero enter fever once.
			for (int i = 0; i < 3; i++) GameManager.Instance.PerfectSuccess();
			Assert.Equal(1, M(4).CurrentValue);

			// Perfects from the round's start count until one fails.
			Boot("MissionScore10Claimed=1", "MissionTotalPerfects5Claimed=1", "MissionCrashes3Claimed=1", "MissionMaxConsecPerfectCount3Claimed=1", "MissionTimesEnteredFever1Claimed=1");
			GameManager.Instance.PerfectSuccess();
			GameManager.Instance.PerfectSuccess();
			GameManager.Instance.PerfectFail();
			GameManager.Instance.PerfectSuccess();
			// The two perfects before the first fail count; the perfect after it does not.
			Assert.Equal(2, M(5).CurrentValue);

			// The score reached before the first perfect; the end of the round does not count it again.
			Boot("MissionScore10Claimed=1", "MissionTotalPerfects5Claimed=1", "MissionCrashes3Claimed=1", "MissionMaxConsecPerfectCount3Claimed=1", "MissionTimesEnteredFever1Claimed=1", "MissionConsecInitialPerfects3Claimed=1");
			// Raising the score to 20 before EndGame does not replace the 9, and the mission stays
			// incomplete.
			GameManager.Instance.Score = 9;
			GameManager.Instance.PerfectSuccess();
			GameManager.Instance.Score = 20;
			GameManager.Instance.EndGame();
			Assert.Equal(9, M(6).CurrentValue);
			Assert.False(M(6).IsCompleted);
			NoErrors();
		}

		[Fact]
		public void ExactMissionCompletesAtTheRoundsEndOnlyOnTheExactValue()
		{
			// Keys for missions 0 to 6, built as "Mission" + Type + Target + "Claimed", make
			// mission 7 active.
			Boot(Enumerable.Range(0, 7).Select(i => "Mission" + M(i).Type + M(i).Target + "Claimed=1").ToArray());
			// Eight reports make 8, not exactly 7, so EndGame does not complete the mission; after
			// Restart, seven reports match but complete it only at EndGame.
			for (int i = 0; i < 8; i++) MissionsManager.Instance.EventReport(MissionsType.Score, 1);
			GameManager.Instance.EndGame();
			Assert.False(M(7).IsCompleted);

			Restart();
			for (int i = 0; i < 7; i++) MissionsManager.Instance.EventReport(MissionsType.Score, 1);
			Assert.False(M(7).IsCompleted);
			GameManager.Instance.EndGame();
			Assert.True(M(7).IsCompleted);
			NoErrors();
		}

		[Fact]
		public void SkipCostsTheRisingPriceUnlessThePlayerIsShort()
		{
			// Seeds 170 rubies with mission 0 claimed, so row 1 is active and can be skipped for
			// 100.
			Boot("CurrencyKey=170", "MissionScore10Claimed=1");
			Host.Run("click MissionsButton");
			var rows = Rows();
			Assert.False(Shown(rows[0], "claimButton"));
			Assert.Equal("100", Text(rows[1], "skipPriceText"));
			Assert.True(Shown(rows[1], "skipButton"));

			Host.Run("click SkipButton");
			// 170 − 100 = 70. The next skip price rises to 150, more than 70, so the second skip
			// changes nothing.
			Assert.Equal(70, CarUserDataManager.Instance.Currency);
			Assert.True(M(1).IsSkipped);
			Assert.Equal(2, MissionsManager.Instance.ActiveMission);
			Assert.Equal(Data.Settings.SkippedColor, rows[1].GetComponent<Image>().color);
			Assert.Equal("150", Text(rows[2], "skipPriceText"));

			Host.Run("click SkipButton");
			Assert.Equal(70, CarUserDataManager.Instance.Currency);
			Assert.False(M(2).IsSkipped);
			Assert.Equal(2, MissionsManager.Instance.ActiveMission);

			Host.Run("click CloseButton");
			Assert.False(Notified());
			Host.Run("quit");
			// After quit the prefs file holds the currency in the same tab-separated int form that
			// Boot writes.
			Assert.Contains("i\tCurrencyKey\t70", File.ReadAllText(prefs));
			NoErrors();
		}
	}
}
