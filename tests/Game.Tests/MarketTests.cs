/*
 * Drives the example's market, VIP and remove-ads screens with Host commands, then checks the
 * game's managers, saved prefs, sounds and recorded engine calls after each step. The static
 * helpers open the market and find the item for a car id. They read an item's visible state from
 * its button fields, press a named child button and advance one engine step. They fake a completed
 * store purchase by calling the purchase listener directly. Tests that need state across two boots
 * write prefs to a unique temp file and delete it in a finally block; the other tests pass null to
 * Host.Boot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Billing;
using Example;
using GarnoNo;
using GarnoNo.Popup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>The car market, VIP subscription and remove ads, through the example's scenes.</summary>
	public class MarketTests : StandInTest
	{
		/// <summary>
		/// Field names of a market item that hold its state buttons and its selected icon; State
		/// reports which of them are active, in this order.
		/// </summary>
		static readonly string[] StateFields = { "selectedIcon", "selectButton", "vipSelectButton", "buyButton", "videoButton", "dailyButton", "instagramButton", "vipButton" };

		static MarketHandler OpenMarket()
		{
			Host.Run("click MarketButton");
			// Found by type after the click, so the test relies on a single MarketHandler being in
			// the scene.
			return Object.FindObjectOfType<MarketHandler>();
		}

		/// <summary>
		/// Read by name from the handler's marketButtons field; its order matches Data.Cars, as the
		/// first test asserts.
		/// </summary>
		static List<MarketCarItem> Items(MarketHandler market) { return Make.Get<List<MarketCarItem>>(market, "marketButtons"); }

		/// <summary>
		/// First throws if no item carries the car id.
		/// </summary>
		static MarketCarItem Item(MarketHandler market, int carId) { return Items(market).First(i => i.itemDetail.Id == carId); }

		/// <summary>The names of the item's state buttons that are showing.</summary>
		static string State(MarketCarItem item)
		{
			// Each field is tried as a Component first and, when that cast gives null, read again
			// as a GameObject. Active names are joined with '+', so an item showing one button
			// yields just that name, for example "selectedIcon".
			return string.Join("+", StateFields.Where(f => (Make.Get<object>(item, f) as Component)?.gameObject.activeSelf ?? Make.Get<GameObject>(item, f).activeSelf));
		}

		static void Press(MarketCarItem item, string button)
		{
			// Invokes the onClick listeners directly, without raycasts or the button's
			// interactable check, then steps once so their effects show.
			item.transform.Find(button).GetComponent<Button>().onClick.Invoke();
			Engine.Step();
		}

		static CarSetup Car(int id) { return Data.Cars.First(c => c.Id == id); }

		/// <summary>
		/// Name of the clip currently on SoundManager's effectSource, used to tell the Error sound
		/// apart.
		/// </summary>
		static string Sound { get { return Make.Get<AudioSource>(SoundManager.Instance, "effectSource").clip.name; } }

		/// <summary>
		/// Reports productId as purchased through the IStoreListener interface, with no store
		/// dialog, then steps once.
		/// </summary>
		static void Paid(string productId) { ((IStoreListener)PurchaseManager.Instance).OnPurchased(productId); Engine.Step(); }

		/// <summary>
		/// Strips Unity's "(Clone)" suffix so instantiated popups compare by prefab name.
		/// </summary>
		static string[] Popups() { return Object.FindObjectsOfType<PopupBase>().Select(p => p.name.Replace("(Clone)", "")).ToArray(); }

		static bool Interactable(string menuButton) { return GameObject.Find(menuButton).GetComponent<Button>().interactable; }


		/// <summary>
		/// A new path on each call, where the GUID's N format gives 32 hex digits with no dashes.
		/// The file is not created here, and File.Delete does not throw if it never was.
		/// </summary>
		static string TempPrefs() { return Path.Combine(Path.GetTempPath(), "market-" + Guid.NewGuid().ToString("N") + ".prefs"); }

		[Fact]
		public void MarketListsEveryCarWithItsStateAndScrollsToTheSelectedCar()
		{
			Host.Boot(null);
			// 300 rubies, one claimed daily car and car 7 selected produce the state row asserted
			// below.
			GameManager.Instance.IncreaseCurrency(300);
			DailyRewardsManager.Instance.ClaimedCars = 1;
			CarUserDataManager.Instance.SelectedCarId = 7;

			var market = OpenMarket();
			Engine.Step();

			Assert.Equal(Data.Cars.Select(c => c.Id), Items(market).Select(i => i.itemDetail.Id));
			// One state per car in Data.Cars order, with car 7 showing selectedIcon.
			Assert.Equal(new[] { "selectButton", "buyButton", "buyButton", "buyButton", "videoButton", "instagramButton",
				"selectedIcon", "dailyButton", "dailyButton", "vipButton", "vipButton", "vipButton" }, Items(market).Select(State));
			// Price and affordability (300 rubies: car 1 at 250 yes, car 2 at 500 no), videos left.
			Assert.Equal("x 250", Make.Get<TextMeshProUGUI>(Item(market, 1), "priceText").text);
			// Affordable buy buttons keep full alpha; unaffordable ones are dimmed to 0.4.
			Assert.Equal(1f, Item(market, 1).transform.Find("BuyButton").GetComponent<Image>().color.a);
			Assert.Equal(0.4f, Item(market, 2).transform.Find("BuyButton").GetComponent<Image>().color.a, 3);
			Assert.Equal("x 3", Make.Get<TextMeshProUGUI>(Item(market, 5), "videoText").text);
			// The next daily car (one claim away) shows in white, the later one dark.
			Assert.Equal(Color.white, Make.Get<Image>(Item(market, 8), "carImage").color);
			Assert.Equal(Color.black, Make.Get<Image>(Item(market, 9), "carImage").color);
			// Selected car 7 is the 7th item: InverseLerp(1.5, 9.5, 6).
			Assert.Equal(0.5625f, market.GetComponent<ScrollRect>().horizontalNormalizedPosition, 3);
			NoErrors();
		}

		[Fact]
		public void BuyUnlocksSpendsAndSelectsButShortOfRubiesOnlyShakesAndErrs()
		{
			Host.Boot(null);
			GameManager.Instance.IncreaseCurrency(300);
			var market = OpenMarket();

			// 300 − 250 leaves 50 rubies, and the bought car becomes the selected one.
			Host.Run("click BuyButton");
			Assert.True(Car(1).IsUnlocked);
			Assert.Equal(1, PlayerPrefs.GetInt("Car1Loaded"));
			Assert.Equal(50, CarUserDataManager.Instance.Currency);
			Assert.Equal(1, CarUserDataManager.Instance.SelectedCarId);
			Assert.Equal("selectedIcon", State(Item(market, 1)));
			// No iTween on the ruby bonus button means it does not shake after a successful buy;
			// the failing buy below adds one.
			Assert.Null(Object.FindObjectOfType<RubyBonusButton>().GetComponent<iTween>());

			// With 50 rubies the 500-ruby car 2 cannot be bought, so currency and selection stay
			// as they were.
			Host.Run("click BuyButton");
			Assert.False(Car(2).IsUnlocked);
			Assert.Equal(50, CarUserDataManager.Instance.Currency);
			Assert.Equal(1, CarUserDataManager.Instance.SelectedCarId);
			Assert.Equal("Error", Sound);
			Assert.NotNull(Object.FindObjectOfType<RubyBonusButton>().GetComponent<iTween>());
			NoErrors();
		}

		[Fact]
		public void UnlockRandomTakesItsPriceForALockedRubyCarAndHidesWhenNoneIsLeft()
		{
			Host.Boot(null);
			var market = OpenMarket();
			Host.Run("click UnlockRandomButton");
			Assert.Equal("Error", Sound);
			Assert.NotNull(Object.FindObjectOfType<RubyBonusButton>().GetComponent<iTween>());
			// With no rubies the random unlock only errs and unlocks no ruby car.
			Assert.Equal(0, Data.Cars.Count(c => c.UnlockType == CarUnlockType.WithRubies && c.IsUnlocked));

			int price = Data.Settings.RandomUnlockPrice;
			// Exactly enough for three random unlocks: after the n-th, (3 − n) × price + 7
			// remains, so 2 × price + 7 is left after the first.
			GameManager.Instance.IncreaseCurrency(3 * price + 7);
			// Currency changed outside the market, so the UI is refreshed before the click.
			market.UpdateUI();
			for (int n = 1; n <= 3; n++)
			{
				Host.Run("click UnlockRandomButton");
				Assert.Equal(n, Data.Cars.Count(c => c.UnlockType == CarUnlockType.WithRubies && c.IsUnlocked));
				Assert.Equal((3 - n) * price + 7, CarUserDataManager.Instance.Currency);
				// Each random unlock also selects the car it unlocked, and that car is a ruby car.
				Assert.True(Car(CarUserDataManager.Instance.SelectedCarId).UnlockType == CarUnlockType.WithRubies);
			}
			// After the third unlock the button is gone and only the 7 spare rubies remain.
			Assert.Null(Object.FindObjectOfType<UnlockRandomButton>());
			Assert.Equal(7, CarUserDataManager.Instance.Currency);
			NoErrors();
		}

		[Fact]
		public void SelectShowsTheCarOfItsTypeAndIsRememberedAcrossRuns()
		{
			var prefs = TempPrefs();
			try
			{
				Host.Boot(prefs);
				Car(1).IsUnlocked = true;
				var market = OpenMarket();
				// The VIP car's button offers the subscription; once paid the item turns selectable.
				Press(Item(market, 11), "VIPCarButton");
				Paid(PurchaseManager.VIPProductId);
				// Once the subscription is paid, vipSelectButton replaces the VIP offer on that
				// item.
				Assert.Equal("vipSelectButton", State(Item(market, 11)));

				Press(Item(market, 11), "VIPSelectButton");
				var game = GameManager.Instance;
				// Selecting puts the car's prefab in the scene as the only Car, with the car's
				// sprite, and points the camera follow at it.
				Assert.Equal("PinkCar", game.CurrentCar.name);
				Assert.Equal(new[] { "PinkCar" }, Object.FindObjectsOfType<Car>().Select(c => c.name));
				Assert.Same(Car(11).Image, game.CurrentCar.GetComponent<SpriteRenderer>().sprite);
				Assert.Same(game.CurrentCar.transform, Make.Get<Camera2DFollow>(game, "camera2DFollow").target);

				Press(Item(market, 1), "SelectButton");
				Assert.Equal("Car", game.CurrentCar.name);
				Assert.Same(Car(1).Image, game.CurrentCar.GetComponent<SpriteRenderer>().sprite);
				Assert.Equal("selectedIcon", State(Item(market, 1)));
				Assert.Equal("vipSelectButton", State(Item(market, 11)));
				// quit saves prefs to the temp file; the second boot reads them back, so the
				// selection of car 1 survives.
				Host.Run("quit");

				Host.Boot(prefs);
				Assert.Equal(1, CarUserDataManager.Instance.SelectedCarId);
				Assert.Same(Car(1).Image, Host.Car.GetComponent<SpriteRenderer>().sprite);
				NoErrors();
			}
			finally { File.Delete(prefs); }
		}

		[Fact]
		public void VideoCarUnlocksAtItsCountOfRewardedAds()
		{
			Host.Boot(null);
			var market = OpenMarket();
			var item = Item(market, 5);

			// A tap whose ad has not closed yet keeps its handlers; the next tap adds none, so each ad counts once.
			item.AddEventsHandler();
			Press(item, "VideoButton");
			Press(item, "VideoButton");
			Assert.Equal(2, Engine.Records.Count(r => r == "MoPub: rewarded video shown rewarded"));
			// Car 5 needs three ads: after two, "x 1" is left and 2 is stored under
			// Car5AccumulatedValue.
			Assert.Equal("x 1", Make.Get<TextMeshProUGUI>(item, "videoText").text);
			Assert.Equal(2, PlayerPrefs.GetInt("Car5AccumulatedValue"));
			Assert.False(Car(5).IsUnlocked);

			Press(item, "VideoButton");
			// The third ad unlocks the car and selects it.
			Assert.True(Car(5).IsUnlocked);
			Assert.Equal(5, CarUserDataManager.Instance.SelectedCarId);
			// Another car's ad no longer counts for this one.
			Host.Run("click RubyBonusButton");
			Assert.Equal(3, Car(5).AccumulatedValue);
			NoErrors();
		}

		[Fact]
		public void SocialUnlockOpensTheStorePageFromTheMarketAndFromTheStartMenu()
		{
			Host.Boot(null);
			var market = OpenMarket();
			Press(Item(market, 6), "InstagramButton");
			Assert.Contains(Engine.Records, r => r.StartsWith("OpenURL: market://"));
			Assert.False(Car(6).IsUnlocked);
			Host.Run("frames 15");
			Assert.True(Car(6).IsUnlocked);
			Assert.Equal(6, CarUserDataManager.Instance.SelectedCarId);

			// A second boot in the same test checks that the start menu's social button opens the
			// same kind of link.
			Host.Boot(null);
			Host.Run("click SocialButton");
			Assert.Contains(Engine.Records, r => r.StartsWith("OpenURL: market://"));
			Assert.True(Car(6).IsUnlocked);
			NoErrors();
		}

		[Fact]
		public void RubyBonusAddsRubiesTenTimesThenWaitsForTheReset()
		{
			Host.Boot(null);
			OpenMarket();
			int bonus = Data.Settings.BonusRubyButtonIncrease;
			Host.Run("click RubyBonusButton");
			// Each click adds BonusRubyButtonIncrease, and the button is removed after the tenth.
			Assert.Equal(bonus, CarUserDataManager.Instance.Currency);
			for (int n = 2; n <= 10; n++) Host.Run("click RubyBonusButton");
			Assert.Equal(10 * bonus, CarUserDataManager.Instance.Currency);
			Assert.Null(Object.FindObjectOfType<RubyBonusButton>());
			Host.Run("frames 60");
			// Within 60 frames the currency panel's shown count catches up with the saved total.
			Assert.Equal(10 * bonus, Object.FindObjectOfType<Currency>().VisibleCurrency);

			Host.Run("click CloseButton");
			OpenMarket();
			// Reopening the market before the reset time keeps the button hidden.
			Assert.Null(Object.FindObjectOfType<RubyBonusButton>());

			Host.Run("click CloseButton");
			// Timestamp holds a Windows file time as a decimal string. Moving it back by
			// MarketRewardButtonResetSeconds makes the reset due when the market next opens.
			var started = DateTime.FromFileTimeUtc(Convert.ToInt64(PlayerPrefs.GetString("Timestamp")));
			PlayerPrefs.SetString("Timestamp", started.AddSeconds(-Data.Settings.MarketRewardButtonResetSeconds).ToFileTimeUtc().ToString());
			OpenMarket();
			Assert.NotNull(Object.FindObjectOfType<RubyBonusButton>());
			NoErrors();
		}

		[Fact]
		public void VipPopupShowsTheStorePriceAndAnUnpaidPurchaseUnlocksNothing()
		{
			Host.Boot(null);
			Host.Run("click VIPButton");
			var popup = Object.FindObjectOfType<PopupVIP>();
			// The button text contains the store's price string for the VIP product.
			Assert.Contains(PurchaseManager.Instance.GetItemPriceText(PurchaseManager.VIPProductId), Make.Get<TextMeshProUGUI>(popup, "buttonPriceText").text);

			Host.Run("click PurchaseButton");
			// A click without Paid ends in a recorded cancellation, so no VIP car unlocks and the
			// menu button stays usable.
			Assert.Contains("Billing: purchase of " + PurchaseManager.VIPProductId + " cancelled", Engine.Records);
			Assert.False(Car(10).IsUnlocked);
			Host.Run("click CloseButton");
			Assert.Empty(Popups());
			Assert.False(CarUserDataManager.Instance.WillShowVIPMarket);
			Assert.True(Interactable("VIPButton"));
			NoErrors();
		}

		[Fact]
		public void PaidSubscriptionCompletesUnlocksVipCarsAndDropsAds()
		{
			Host.Boot(null);
			Host.Run("click VIPButton");
			Paid(PurchaseManager.VIPProductId);
			// After payment only the completion popup is left open.
			Assert.Equal(new[] { "PopupVIPComplete" }, Popups());
			Assert.True(Data.Cars.Where(c => c.UnlockType == CarUnlockType.VIP).All(c => c.IsUnlocked));
			// Paying for VIP also removes ads: the NoAds button is disabled and the banner
			// destroyed.
			Assert.False(Interactable("VIPButton"));
			Assert.False(Interactable("NoAdsButton"));
			Assert.Contains("MoPub: banner destroyed banner", Engine.Records);
			Host.Run("frames 5");
			Assert.Single(Engine.Records, r => r == "MoPub: banner created banner");

			// The market opens at the VIP cars once, then at the selected car again.
			Host.Run("click CloseButton");
			var market = OpenMarket();
			Engine.Step();
			// InverseLerp(1.5, 9.5, 9) = 7.5 / 8 = 0.9375, which is the 10th item, car 10, not the
			// selected car.
			Assert.Equal(0.9375f, market.GetComponent<ScrollRect>().horizontalNormalizedPosition, 3);
			Assert.Equal("vipSelectButton", State(Item(market, 10)));
			// The flag is cleared after that one opening.
			Assert.False(CarUserDataManager.Instance.WillShowVIPMarket);
			NoErrors();
		}

		[Fact]
		public void VipCarWithoutASubscriptionFallsBackToCarFour()
		{
			var prefs = TempPrefs();
			try
			{
				Host.Boot(prefs);
				// Paying before the market opens lets car 10 be selected and driven as
				// LightningCar.
				Paid(PurchaseManager.VIPProductId);
				Press(Item(OpenMarket(), 10), "VIPSelectButton");
				Assert.Equal("LightningCar", Host.Car.name);
				Host.Run("quit");

				Host.Boot(prefs);
				// After a reboot from the same prefs the VIP choice is not kept: car 4 is selected
				// and the plain Car prefab is driven.
				Assert.Equal(4, CarUserDataManager.Instance.SelectedCarId);
				Assert.Equal("Car", Host.Car.name);
				NoErrors();
			}
			finally { File.Delete(prefs); }
		}

		[Fact]
		public void NoAdsPurchaseKeepsAdsUnpaidAndWhenPaidDestroysTheBannerAndDisablesTheButton()
		{
			Host.Boot(null);
			Host.Run("click NoAdsButton");
			// A cancelled remove-ads purchase keeps the ads and the banner, and the button stays
			// enabled.
			Assert.Contains("Billing: purchase of " + PurchaseManager.RemoveAdsProductId + " cancelled", Engine.Records);
			Assert.True(PurchaseManager.Instance.HasAds);
			Assert.True(Interactable("NoAdsButton"));
			Assert.DoesNotContain("MoPub: banner destroyed banner", Engine.Records);

			Paid(PurchaseManager.RemoveAdsProductId);
			Assert.Contains("MoPub: banner destroyed banner", Engine.Records);
			Assert.False(Interactable("NoAdsButton"));
			// Removing ads leaves the VIP button enabled.
			Assert.True(Interactable("VIPButton"));
			Host.Run("frames 5");
			Assert.Single(Engine.Records, r => r == "MoPub: banner created banner");
			NoErrors();
		}
	}
}
