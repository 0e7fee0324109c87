/*
 * Drives the whole example through Host. It boots the game, runs commands such as touch, lift,
 * frames and quit, and then checks the loaded scenes, the user data singleton and the recorded
 * calls. Booted with a prefs path, the game brings back what an earlier boot with the same path
 * saved; booted with null, the player comes up as new.
 */
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	/// <summary>Launch (new and returning player) and tap to start, through the example's scenes.</summary>
	public class LaunchTests : StandInTest
	{
		[Fact]
		public void NewPlayerLaunchLoadsGameSceneWithTheDefaultCar()
		{
			Host.Boot(null);

			// Both scenes stay loaded after launch, Loading first and GameScene second.
			Assert.Equal(new[] { "Loading", "GameScene" }, Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
			var user = CarUserDataManager.Instance;
			Assert.True(user.IsNewUser);
			Assert.False(user.IsTutorialShown);
			// A new user starts with car id 4 selected and the tutorial not yet shown.
			Assert.Equal(4, user.SelectedCarId);
			Assert.True(Host.Car.gameObject.activeInHierarchy);
			Assert.Same(Host.Car, Assert.Single(Object.FindObjectsOfType<Car>()));
			Assert.Same(Host.Car.transform, Object.FindObjectOfType<GarnoNo.Camera2DFollow>().target);
			Assert.False(GameManager.Instance.IsStarted);
			Assert.DoesNotContain("DailyRewards", Host.Status());
			NoErrors();
		}

		[Fact]
		public void ReturningPlayerGetsTheSavedCurrencyAndBest()
		{
			// A temporary file holds the prefs across the two boots, and finally removes it even
			// when an assertion fails.
			var prefs = Path.GetTempFileName();
			try
			{
				Host.Boot(prefs);
				GameManager.Instance.IncreaseCurrency();
				GameManager.Instance.IncreaseCurrency();
				CarUserDataManager.Instance.AddNewScore(7);
				Host.Run("quit");

				// The second boot reads the same prefs file, so the two currency increases and the
				// score of 7 come back as 2 and 7.
				Host.Boot(prefs);
				var user = CarUserDataManager.Instance;
				Assert.False(user.IsNewUser);
				Assert.Equal(2, user.Currency);
				Assert.Equal(7f, user.HighScore);
				Assert.Contains("best 7 currency 2", Host.Status());
				NoErrors();
			}
			finally
			{
				File.Delete(prefs);
			}
		}

		[Fact]
		public void TapOnTheStartMenuFadesItOutThenStartsTheRound()
		{
			Host.Boot(null);
			var menu = Object.FindObjectOfType<StartMenu>();

			Host.Run("touch");
			Host.Run("lift");
			// A tap alone does not start the round: the menu is still shown and the game stays
			// unstarted until the fade has run for enough frames.
			Assert.True(menu.gameObject.activeSelf);
			Assert.False(GameManager.Instance.IsStarted);

			Host.Run("frames 40");
			Assert.False(menu.gameObject.activeSelf);
			Assert.True(GameManager.Instance.IsStarted);
			// Starting the round also records an analytics entry whose text contains Start.
			Assert.Contains(Engine.Records, r => r.StartsWith("GameAnalytics:") && r.Contains("Start"));
			NoErrors();
		}
	}
}
