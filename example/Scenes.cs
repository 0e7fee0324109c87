/*
 * Builds both scenes as code that SceneManager runs when a scene of that name loads. Loading
 * creates the managers that last for the whole run. GameScene creates the camera, cars, lines,
 * road factory, UI and popup templates, then hands them all to GameManager. Serialized references
 * are wired with Make.Set. Make.Fill is called only after the references a caller wants are set,
 * because it fills only the fields that are still empty. Popup and item templates are made with
 * Asset, so, like prefabs, they get no messages until something instantiates them.
 */
using System.Collections.Generic;
using GarnoNo;
using GarnoNo.Popup;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Example.Make;

namespace Example
{
	/// <summary>The two scenes, built in code as the scene files would hold them.</summary>
	public static class Scenes
	{
		/// <summary>Where the car waits before the round: on the third straight (0 to 4.25), below the start line.</summary>
		public static readonly Vector3 CarStart = new Vector3(0, 1, 0);

		/// <summary>Scene 0, kept loaded: the managers that live for the whole run. Its loading manager loads GameScene.</summary>
		public static void Loading()
		{
			// This must match the name Host.Boot registers GameScene under.
			Child<CarLoadingManager>(null, "LoadingManager").InitialScene = "GameScene";
			// The manager holds the same CarSetup objects as Data.Cars, in the same order.
			Child<CarUserDataManager>(null, "UserDataManager").carDetails.List.AddRange(Data.Cars);
			Child<ObjectPooler>(null, "ObjectPooler").ItemsToPool.AddRange(Prefabs.Pool());
			// The EventSystem and the InputManager share one object.
			var input = Child(null, "InputManager");
			input.AddComponent<EventSystem>();
			input.AddComponent<InputManager>();
			Child<PurchaseManager>(null, "PurchaseManager");
			Child<AdsManager>(null, "AdsManager");
			Child<GameCenterManager>(null, "GameCenterManager");
			Child<TenjinSDKManager>(null, "TenjinSDKManager");
			var sound = Child<SoundManager>(null, "SoundManager");
			// One clip for each AudioTypes value, named after that value.
			foreach (AudioTypes type in System.Enum.GetValues(typeof(AudioTypes)))
				sound.Clips.Add(new SoundManager.SoundClip { Type = type, Clip = new AudioClip { name = type.ToString() } });
			sound.TireScreechClip = new AudioClip { name = "TireScreech" };
		}

		/// <summary>The game: camera, roads, cars, managers and the UI with its popup templates. Every restart reloads it.</summary>
		public static void GameScene()
		{
			// z of −10 keeps the camera in front of the 2D objects at z 0, centred on where the
			// car waits.
			var camera = Child(null, "Main Camera", new Vector3(CarStart.x, CarStart.y, -10));
			camera.tag = "MainCamera";
			var cam = camera.AddComponent<Camera>();
			// An orthographic size is half the visible height, so 17 world units are in view
			// vertically.
			cam.orthographicSize = 8.5f;
			// This single component is both GameManager's camera zoom and the factory's
			// levelUIHandler.
			var zoom = camera.AddComponent<LevelChangerUIHandler>();
			Set(zoom, "currentCamera", cam);
			// Shake rests its target at a fixed local position every frame, so it moves a child: the follow moves the camera.
			camera.AddComponent<Shake>().camTransform = Child(camera, "ShakeOffset").transform;
			var follow = camera.AddComponent<Camera2DFollow>();
			var background = camera.AddComponent<BackgroundHandler>();

			// All four cars start at CarStart; the first, the plain Car, is the one GameManager
			// starts with.
			var cars = new List<Car> { Car<Car>("Car"), Car<LightningCar>("LightningCar"), Car<PinkCar>("PinkCar"), Car<RetroCar>("RetroCar") };

			// At y 5.5 the line is above the waiting car at y 1; Host.Enter triggers it when the
			// car enters the road whose middle is nearest the line.
			var start = Child(null, "StartLine", new Vector3(0, 5.5f));
			start.AddComponent<BoxCollider2D>().isTrigger = true;
			Set(Fill(start.AddComponent<StartLine>()), "cameraFollow", follow);
			var best = Child<HighScoreLine>(null, "HighScoreLine");
			best.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
			Set(best, "highscoreAnimator", best.gameObject.AddComponent<Animator>());
			// The high score line starts inactive.
			best.gameObject.SetActive(false);
			var speed = Child(null, "SpeedParticle");
			speed.AddComponent<ParticleSystem>();

			var factory = Child<RoadFactory>(null, "RoadFactory");
			var levels = new ReorderableListLevel();
			levels.List.AddRange(Data.Levels);
			Set(factory, "levelUIHandler", zoom);
			Set(factory, "speedParticle", speed.AddComponent<SpeedParticle>());
			Set(factory, "camBackground", background);
			Set(factory, "roadLevels", levels);
			Set(factory, "roadsParent", Child(null, "Roads").transform);
			Set(factory, "poolCount", 15);
			Set(factory, "highScoreLine", best);

			var canvas = Child(null, "Canvas");
			canvas.AddComponent<Canvas>();
			// A portrait reference resolution of 1080 by 1920.
			canvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 1920);

			// The currency panel is a canvas of its own, as the ruby flow reads its Canvas and CanvasScaler.
			var panel = Child(canvas, "CurrencyPanel");
			panel.AddComponent<Canvas>();
			panel.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 1920);
			var currency = panel.AddComponent<Currency>();
			Set(currency, "uiCamera", cam);
			Set(currency, "rubyFlow", panel.AddComponent<RubyFlowHandler>());
			// Filled last, so the uiCamera and rubyFlow set above stay as they are.
			Fill(currency);

			// The completion popup is built first because VipPopup needs it as its template.
			var vipComplete = Asset("PopupVIPComplete");
			var vipCompletePopup = vipComplete.AddComponent<PopupVIPComplete>();
			Set(vipCompletePopup, "closeButton", Button(vipComplete, "CloseButton", vipCompletePopup.CloseButtonTapped));
			Fill(vipCompletePopup);
			// The same VIP template goes to both MenuButtons and GameManager.
			var vip = VipPopup(vipCompletePopup);

			var menu = Child(canvas, "StartMenu");
			menu.AddComponent<CanvasGroup>();
			var startMenu = menu.AddComponent<StartMenu>();
			Set(startMenu, "canvasGroup", menu.GetComponent<CanvasGroup>());
			Set(startMenu, "menuButton", MenuButtons(menu, currency, vip));
			var tapToStart = Child(menu, "TapToStart").AddComponent<TapToStart>();
			Set(tapToStart, "text", tapToStart.gameObject.AddComponent<TextMeshProUGUI>());
			var logo = Child(menu, "Logo").AddComponent<Logo>();
			logo.sprite = logo.gameObject.AddComponent<Image>();

			var perfect = Child<TextMeshProUGUI>(canvas, "PerfectText").gameObject.AddComponent<PerfectText>();
			// A zero scale keeps the text invisible until something scales it up.
			perfect.transform.localScale = Vector3.zero;
			var countdown = Child<TextMeshProUGUI>(canvas, "ResumeCountdown");
			countdown.enabled = false;
			var tutorial = Child(canvas, "Tutorial");
			tutorial.AddComponent<CanvasGroup>().alpha = 0;
			var tutorialScript = Fill(tutorial.AddComponent<Tutorial>());
			// Fill creates these step objects active, so each one is switched off afterwards; Get
			// throws if the field name is missing.
			foreach (var step in new[] { "tapAndHold", "hold", "release" }) Get<GameObject>(tutorialScript, step).SetActive(false);
			var comments = Fill(Child<ThrowCommentHandler>(canvas, "ThrowCommentHandler"));
			// The same applies here: the comment texts Fill created are hidden.
			foreach (var text in new[] { "perfectText", "greatText", "goodText" }) Get<TextMeshProUGUI>(comments, text).gameObject.SetActive(false);
			var endPanel = EndPanel(canvas);

			var popups = Child(canvas, "Popups");
			var dark = Child<Image>(canvas, "DarkBackground");
			dark.gameObject.SetActive(false);
			var blur = Child<RawImage>(canvas, "Blur");
			blur.gameObject.SetActive(false);
			var popupManager = Child<PopupManager>(null, "PopupManager");
			Set(popupManager, "parent", popups.transform);
			Set(popupManager, "darkBackground", dark);
			Set(popupManager, "blurImage", blur);
			// Dark and blur images both start inactive; this setting selects the dark one.
			popupManager.bgType = PopupBackgroundType.WithDarkBG;

			var daily = Child<DailyRewardsManager>(null, "DailyRewardsManager");
			Set(daily, "DailyRewards", new List<int>(Data.DailyRewards));
			Set(daily, "DailyRewardsTimerSeconds", Data.DailyRewardSeconds);
			Set(daily, "popupTemplate", DailyPopup());
			daily.DailyCarImages.AddRange(Data.DailyCarImages);
			// The manager gets the same mission objects as Data.Missions, so their state is
			// shared.
			Child<MissionsManager>(null, "MissionsManager").Missions.List.AddRange(Data.Missions);

			var game = Child<GameManager>(null, "GameManager");
			game.GameSettings = Data.Settings;
			game.CurrencyPanel = currency;
			// The first car of the list is set as the current car.
			Set(game, "car", cars[0]);
			Set(game, "cars", cars);
			Set(game, "cameraZoom", zoom);
			Set(game, "shake", camera.GetComponent<Shake>());
			Set(game, "endGamePanel", endPanel);
			Set(game, "tutorial", tutorialScript);
			Set(game, "perfectText", perfect);
			// Taken from the end panel, so both hold the same ContinuePanel.
			Set(game, "continuePanel", Get<ContinuePanel>(endPanel, "continuePanel"));
			Set(game, "resumeCountdownText", countdown);
			Set(game, "startMenu", startMenu);
			Set(game, "camera2DFollow", follow);
			Set(game, "vipPopupTemplate", vip);
		}

		/// <summary>One car of the list, tagged Car, with its rope, wheels, shadow, particles and trail.</summary>
		static T Car<T>(string name) where T : Car
		{
			var go = Child(null, name, CarStart);
			go.tag = "Car";
			go.AddComponent<SpriteRenderer>().sortingLayerName = "Car";
			go.AddComponent<Rigidbody2D>();
			// This collider is not a trigger; Host passes it as the car's body to road, ruby and
			// line triggers.
			go.AddComponent<BoxCollider2D>();
			var car = go.AddComponent<T>();
			// Fill creates only engine types, so the Rope child is added here first.
			Set(car, "rope", Child<Rope>(go, "Rope"));
			Fill(car);
			// Fill has just created these wheel transforms; they sit 0.2 to each side and 0.3
			// below the car's centre.
			Get<Transform>(car, "leftWheelPosition").localPosition = new Vector3(-0.2f, -0.3f);
			Get<Transform>(car, "rightWeelPosition").localPosition = new Vector3(0.2f, -0.3f);
			return car;
		}

		static MenuButtons MenuButtons(GameObject menu, Currency currency, PopupVIP vip)
		{
			var go = Child(menu, "MenuButtons");
			var buttons = go.AddComponent<MenuButtons>();
			// Only Market and Missions (notifies true) get a hidden notification icon.
			var left = new List<MenuButtonItem>
			{
				MenuItem(go, "MarketButton", buttons.OnCarMarketButtonTap, true),
				MenuItem(go, "SocialButton", buttons.OnInstagramButtonTap, false),
				MenuItem(go, "NoAdsButton", buttons.OnNoAdsButtonTap, false),
			};
			var right = new List<MenuButtonItem>
			{
				MenuItem(go, "MissionsButton", buttons.OnMissonsButtonTap, true),
				MenuItem(go, "LeaderboardButton", buttons.OnLeaderboardButtonTap, false),
				MenuItem(go, "VIPButton", buttons.OnVipButtonTap, false),
			};
			// right[2] is the VIPButton; its label is a child text object.
			Child<TextMeshProUGUI>(right[2].gameObject, "TextMeshPro Text").text = "VIP";
			Set(buttons, "leftButtons", left);
			Set(buttons, "rightButtons", right);
			Set(buttons, "currency", currency);
			Set(buttons, "vipPopupTemplate", vip);
			Set(buttons, "missionsPopupTemplate", MissionsPopup());
			Set(buttons, "popupMarketTemplate", MarketPopup());
			return buttons;
		}

		static MenuButtonItem MenuItem(GameObject parent, string name, UnityEngine.Events.UnityAction onTap, bool notifies)
		{
			// The MenuButtonItem sits on the button's own object.
			var item = Button(parent, name, onTap).gameObject.AddComponent<MenuButtonItem>();
			if (notifies)
			{
				var icon = Child(item.gameObject, "Notification");
				icon.SetActive(false);
				Set(item, "notificationIcon", icon);
			}
			return item;
		}

		static EndGameScript EndPanel(GameObject canvas)
		{
			var go = Child(canvas, "EndPanel");
			var end = go.AddComponent<EndGameScript>();
			var panel = Child(go, "ContinuePanel");
			var group = panel.AddComponent<CanvasGroup>();
			// The continue panel starts invisible and takes no clicks until it is shown.
			group.alpha = 0;
			group.blocksRaycasts = group.interactable = false;
			var continuePanel = panel.AddComponent<ContinuePanel>();
			Set(end, "continuePanel", continuePanel);
			Button(panel, "ContinueButton", continuePanel.ContinueButtonPressed);
			// As the prefab holds it: not clickable until the countdown reveals it.
			var noThanks = Button(panel, "NoThanksButton", continuePanel.NoThanksButtonPressed);
			noThanks.interactable = false;
			Set(continuePanel, "noThanksButton", noThanks);
			Fill(continuePanel);
			var tapToRestart = Fill(Child<TapToRestart>(go, "TapToRestart"));
			Set(end, "tapToRestart", tapToRestart);
			// Fill made the restart text active, so it is hidden after Fill.
			Get<TextMeshProUGUI>(tapToRestart, "restartText").gameObject.SetActive(false);
			// Filled after continuePanel and tapToRestart are set, so those references stay.
			Fill(end);
			// The new-best mark and then the whole panel start hidden.
			Get<GameObject>(end, "newBestMark").SetActive(false);
			go.SetActive(false);
			return end;
		}

		static PopupVIP VipPopup(PopupVIPComplete complete)
		{
			var go = Asset("PopupVIP");
			go.AddComponent<Image>();
			var popup = go.AddComponent<PopupVIP>();
			// These buttons are reached only through their onClick listeners; no field holds them.
			Button(go, "PurchaseButton", popup.OnPurchaseButtonTap);
			Button(go, "CloseButton", popup.CloseButtonPressed);
			Set(popup, "popupVIPCompleteTemplate", complete);
			return Fill(popup);
		}

		static MissionsPopup MissionsPopup()
		{
			var go = Asset("MissionsPopup");
			var popup = go.AddComponent<MissionsPopup>();
			var scroll = Child<ScrollRect>(go, "Scroll");
			// The scroll content and the popup's missionsList are the same RectTransform.
			scroll.content = Child<RectTransform>(scroll.gameObject, "MissionsList");
			Set(popup, "scroll", scroll);
			Set(popup, "missionsList", scroll.content);
			Button(go, "CloseButton", popup.CloseButtonPressed);
			return popup;
		}

		static PopupMarket MarketPopup()
		{
			var go = Asset("PopupMarket");
			go.AddComponent<Image>();
			var popup = go.AddComponent<PopupMarket>();
			var handlerGo = Child(go, "MarketHandler");
			handlerGo.AddComponent<ScrollRect>();
			var handler = handlerGo.AddComponent<MarketHandler>();
			// The listener is added after the fact because ButtonPressed belongs to the
			// RubyBonusButton, which exists only once the button does.
			var bonus = Button(go, "RubyBonusButton", null).gameObject.AddComponent<RubyBonusButton>();
			bonus.GetComponent<Button>().onClick.AddListener(bonus.ButtonPressed);
			var random = Button(go, "UnlockRandomButton", handler.UnlockRandomPressed).gameObject.AddComponent<UnlockRandomButton>();
			Set(random, "buttonBackground", random.GetComponent<Image>());
			// Each car row in the market is made from this template.
			Set(handler, "marketButtonTemplate", MarketCarItem());
			Set(handler, "rubyBonusButton", bonus);
			Set(handler, "unlockRandomButton", random);
			Fill(handler);
			Set(popup, "marketHandler", handler);
			Set(popup, "rubyBonusButton", bonus);
			Button(go, "CloseButton", popup.CloseButtonPressed);
			return popup;
		}

		static MarketCarItem MarketCarItem()
		{
			var go = Asset("MarketCarItem");
			var item = go.AddComponent<MarketCarItem>();
			// The root Button sends a tap on the whole item to OnTap.
			go.AddComponent<Button>().onClick.AddListener(item.OnTap);
			Set(item, "selectButton", Button(go, "SelectButton", item.SelectButtonPressed).gameObject);
			// Both select buttons call the same handler.
			Set(item, "vipSelectButton", Button(go, "VIPSelectButton", item.SelectButtonPressed).gameObject);
			Set(item, "videoButton", Button(go, "VideoButton", item.VideoButtonPressed).gameObject);
			Set(item, "instagramButton", Button(go, "InstagramButton", item.InstagramButtonPressed).gameObject);
			Set(item, "vipButton", Button(go, "VIPCarButton", item.VIPButtonPressed).gameObject);
			Set(item, "dailyButton", Button(go, "DailyButton", null).gameObject);
			var buy = Button(go, "BuyButton", item.BuyButtonPressed).gameObject.AddComponent<MarketBuyButton>();
			Set(buy, "buttonBackground", buy.GetComponent<Image>());
			Set(item, "buyButton", buy);
			Set(item, "selectedIcon", Child<Animator>(go, "SelectedIcon").gameObject);
			return Fill(item);
		}

		static DailyRewardsPopup DailyPopup()
		{
			var go = Asset("DailyRewardsPopup");
			var popup = go.AddComponent<DailyRewardsPopup>();
			var days = new List<DailyRewardButton>();
			// Days 1 to 5 match the five amounts in Data.DailyRewards.
			for (int day = 1; day <= 5; day++)
			{
				var button = Child(go, "Day" + day);
				button.AddComponent<Animator>();
				var reward = button.AddComponent<DailyRewardButton>();
				Set(reward, "rewardDay", day);
				// Only the fifth day has a car group (it may show a car instead of rubies); Fill must not make one for the others.
				if (day < 5) Set(reward, "carGroup", button);
				Fill(reward);
				// During Fill, carGroup pointed at the button itself, so Fill left it alone;
				// resetting it to null means only day 5 keeps the carGroup child that Fill
				// created.
				if (day < 5) Set(reward, "carGroup", null);
				days.Add(reward);
			}
			Set(popup, "buttons", days);
			// Set before Fill, so Fill does not replace it with a blank placeholder.
			var rewardPanel = Child(go, "rewardPanel");
			Set(popup, "rewardPanel", rewardPanel);
			Set(popup, "claimButton", Button(rewardPanel, "ClaimButton", popup.OKButtonPressed));
			Fill(popup);
			// The car-unlocked panel that Fill created starts hidden.
			Get<GameObject>(popup, "carUnlockedPanel").SetActive(false);
			return popup;
		}
	}
}
