/*
 * Drives the daily-rewards popup through the booted game host. Each test seeds or reuses a
 * player-prefs file, boots on it, and checks which popup appears, the button states, the currency,
 * and what gets saved. The prefs file is a temp file owned by the test instance. BootReturning
 * writes it and hands it to Host.Boot, and Dispose deletes it. Popup, States and Amount read the
 * live scene, so every assertion depends on the frames run by the Host commands before it.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Daily rewards, through the example's scenes.</summary>
	public class DailyRewardsTests : StandInTest, IDisposable
	{
		/// <summary>
		/// xUnit builds a new test-class instance for each test, so every test gets its own empty
		/// file and no saved state carries between tests.
		/// </summary>
		readonly string prefs = Path.GetTempFileName();

		/// <summary>
		/// Runs after each test and removes the file, which quitting the game also writes back to,
		/// as the last test reads.
		/// </summary>
		public void Dispose() { File.Delete(prefs); }


		/// <summary>
		/// Looked up anew on every read, so it gives null once the popup has been destroyed or was
		/// never shown.
		/// </summary>
		static DailyRewardsPopup Popup { get { return UnityEngine.Object.FindObjectOfType<DailyRewardsPopup>(); } }

		/// <summary>Boots a returning player whose saved daily state is the one given (last claim that many seconds ago).</summary>
		void BootReturning(int day, int cars, double secondsAgo)
		{
			// Each line is a type letter, key and value split by tabs; the letters match the
			// GetInt and GetString reads below. The timestamp is a UTC file time, so secondsAgo =
			// DailyRewardSeconds + 60 puts the last claim one minute past the wait.
			File.WriteAllText(prefs, string.Format("i\tIsNewUser\t1\ni\tClaimedDay\t{0}\ni\tClaimedCars\t{1}\ns\tDailyRewardTimestamp\t{2}\n",
				day, cars, DateTime.UtcNow.AddSeconds(-secondsAgo).ToFileTimeUtc()));
			Host.Boot(prefs);
		}

		static string States()
		{
			// Turns each button's Animator "State" integer into its DailyRewardState name, in
			// button order, e.g. "Claimed Claimed Ready Waiting Waiting".
			return string.Join(" ", Popup.GetButtons().Select(b => ((DailyRewardState)b.GetComponent<Animator>().GetInteger("State")).ToString()));
		}

		static string Amount(DailyRewardButton b) { return Make.Get<TMPro.TextMeshProUGUI>(b, "amountText").text; }

		[Fact]
		public void ReturningPlayerClaimsDayOneOverTheRoundAndItIsKeptOverARestart()
		{
			// The empty temp file makes this a new player's boot, with no popup. Quitting saves
			// the prefs into the file, so the next boot is a returning player's first load.
			Host.Boot(prefs);
			Assert.Null(Popup);
			Host.Run("quit");

			Host.Boot(prefs);
			Assert.Contains("popups DailyRewardsPopup", Host.Status());
			// A touch, a lift and 40 frames would start a round, but they must not start one while
			// the popup is up.
			Host.Run("touch");
			Host.Run("lift");
			Host.Run("frames 40");
			Assert.False(GameManager.Instance.IsStarted);

			Host.Run("click ClaimButton");
			// The 120 frames let the popup close and the currency panel's displayed count catch up
			// to the 25 paid for day one.
			Host.Run("frames 120");
			Assert.Null(Popup);
			Assert.Equal(25, CarUserDataManager.Instance.Currency);
			Assert.Equal(25, GameManager.Instance.CurrencyPanel.VisibleCurrency);
			Host.Run("quit");

			Host.Boot(prefs);
			Assert.Null(Popup);
			Assert.Equal(25, CarUserDataManager.Instance.Currency);
			// Persisted values: ClaimedDay is 1, and the saved claim time lies within five minutes
			// of now.
			Assert.Equal(1, PlayerPrefs.GetInt("ClaimedDay"));
			var saved = DateTime.FromFileTimeUtc(long.Parse(PlayerPrefs.GetString("DailyRewardTimestamp")));
			Assert.InRange((DateTime.UtcNow - saved).TotalMinutes, 0, 5);
			NoErrors();
		}

		[Fact]
		public void ShowsOnANewPlayersThirdRestartOrAReturningFirstLoadOnceTheTimerHasPassed()
		{
			// With no prefs file, the popup stays away on the first load and the first two
			// restarts, shows on the third, and is gone again on the fourth.
			Host.Boot(null);
			Assert.Null(Popup);
			Restart();
			Restart();
			Assert.Null(Popup);
			Restart();
			Assert.NotNull(Popup);
			Restart();
			Assert.Null(Popup);

			// Sixty seconds short of the wait there is no popup; sixty seconds past it the popup
			// shows. Once closed, a restart does not bring it back.
			BootReturning(2, 0, Data.DailyRewardSeconds - 60);
			Assert.Null(Popup);
			BootReturning(2, 0, Data.DailyRewardSeconds + 60);
			Assert.NotNull(Popup);
			Popup.Close();
			Restart();
			Assert.Null(Popup);
			NoErrors();
		}

		[Fact]
		public void ButtonsFollowTheClaimedDayAndTimerWithTheNextCarOnDayFiveAndDoubleAmountsWithVip()
		{
			// With day 2 and one car claimed, days 1 and 2 read Claimed and day 3 is Ready at +75.
			// Day five shows the car group with DailyCarImages[1] instead of an amount.
			BootReturning(2, 1, Data.DailyRewardSeconds + 60);
			Assert.Equal("Claimed Claimed Ready Waiting Waiting", States());
			var fifth = Popup.GetButtons()[4];
			Assert.True(Make.Get<GameObject>(fifth, "carGroup").activeSelf);
			Assert.False(Make.Get<GameObject>(fifth, "amountGroup").activeSelf);
			Assert.Same(Data.DailyCarImages[1], Make.Get<UnityEngine.UI.Image>(fifth, "carImage").sprite);
			Assert.Equal("+75", Amount(Popup.GetButtons()[2]));
			Popup.Close();

			// Shown before the timer has passed, the day to claim waits.
			BootReturning(4, 3, 60);
			// The popup is forced open before the timer passes. With three cars taken, day five
			// shows an amount instead of a car.
			DailyRewardsManager.Instance.ShowDailyRewards();
			Assert.Equal("Claimed Claimed Claimed Claimed Waiting", States());
			Assert.True(Make.Get<GameObject>(Popup.GetButtons()[4], "amountGroup").activeSelf);
			Assert.False(Make.Get<GameObject>(Popup.GetButtons()[4], "carGroup").activeSelf);
			Popup.Close();

			// The auto-shown popup is closed, VIP is bought through the store-listener interface,
			// and the popup is reopened. Day one's amount then doubles from 25 to 50, and claiming
			// adds exactly 50.
			BootReturning(0, 1, Data.DailyRewardSeconds + 60);
			Popup.Close();
			((Billing.IStoreListener)PurchaseManager.Instance).OnPurchased(PurchaseManager.VIPProductId);
			DailyRewardsManager.Instance.ShowDailyRewards();
			Assert.Equal("Ready Waiting Waiting Waiting Waiting", States());
			Assert.Equal("+50", Amount(Popup.GetButtons()[0]));
			Host.Run("click ClaimButton");
			Assert.Equal(50, CarUserDataManager.Instance.Currency);
			NoErrors();
		}

		[Fact]
		public void DayFiveUnlocksTheNextDailyCarThenAfterThreeCarsGivesRubiesAndTheDaysStartOver()
		{
			// Day 4 claimed with one car: after the two clicks, the unlock panel shows
			// DailyCarImages[1], ClaimedCars is 2, car 8 unlocks but car 9 does not, and no
			// currency is paid.
			BootReturning(4, 1, Data.DailyRewardSeconds + 60);
			var panel = Make.Get<GameObject>(Popup, "carUnlockedPanel");
			Host.Run("click ClaimButton");
			Host.Run("click ClaimButton");
			Assert.True(panel.activeSelf);
			Assert.Same(Data.DailyCarImages[1], Make.Get<UnityEngine.UI.Image>(Popup, "CarClaimImage").sprite);
			Assert.Equal(2, DailyRewardsManager.Instance.ClaimedCars);
			// The default of -1 makes a missing key fail the test instead of passing as 0.
			Assert.Equal(0, PlayerPrefs.GetInt("ClaimedDay", -1));
			Assert.True(Data.Cars.Single(c => c.Id == 8).IsUnlocked);
			Assert.False(Data.Cars.Single(c => c.Id == 9).IsUnlocked);
			Assert.Equal(0, CarUserDataManager.Instance.Currency);
			Host.Run("frames 200");
			Assert.Null(Popup);

			// With three cars already claimed, day five pays 250 and opens no unlock panel, and
			// the day still resets. Quitting writes the 250 into the prefs file.
			BootReturning(4, 3, Data.DailyRewardSeconds + 60);
			panel = Make.Get<GameObject>(Popup, "carUnlockedPanel");
			Host.Run("click ClaimButton");
			Assert.False(panel.activeSelf);
			Assert.Equal(3, DailyRewardsManager.Instance.ClaimedCars);
			Assert.Equal(0, PlayerPrefs.GetInt("ClaimedDay", -1));
			Assert.Equal(250, CarUserDataManager.Instance.Currency);
			Host.Run("quit");
			Assert.Contains("i\tCurrencyKey\t250", File.ReadAllText(prefs));
			NoErrors();
		}
	}
}
