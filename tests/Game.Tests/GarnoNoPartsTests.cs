/*
 * Builds each GarnoNo component in a bare scene through Make and tests it alone: the popup manager
 * and offline-earnings popups, ruby flows and the object pooler, input and the on-screen joystick,
 * camera shake, scene loading, time multipliers and HSV colours. The helpers at the top build the
 * shared setups. Popups makes a manager with both backgrounds off, PopupTemplate wires an offline
 * popup's two buttons, Offline makes a handler whose timestamp lies secondsAgo in the past, and
 * Pool registers prefabs with the pooler. Engine.Step advances frames, while the host setters on
 * Input, Screen and EventSystem feed fake touches, screen size and UI hits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using GarnoNo;
using GarnoNo.Popup;
using GarnoNo.RubyFlow;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>The GarnoNo parts, each in a small scene built as a caller would build it.</summary>
	public class GarnoNoPartsTests : StandInTest
	{
		static PopupManager Popups(PopupBackgroundType bg)
		{
			var manager = Make.Fill(Make.Child<PopupManager>(null, "PopupManager"));
			manager.bgType = bg;
			// Both backgrounds start off, so a test can see the manager switch on the right one.
			Make.Get<Image>(manager, "darkBackground").gameObject.SetActive(false);
			Make.Get<RawImage>(manager, "blurImage").gameObject.SetActive(false);
			return manager;
		}

		static T PopupTemplate<T>() where T : PopupOfflineEarnings
		{
			var popup = Make.Fill(Make.Asset("OfflinePopup").AddComponent<T>());
			// The button listeners are wired here as a scene would wire them; the tests then click
			// through OnPointerClick.
			Make.Get<Button>(popup, "collectButton").onClick.AddListener(popup.OnCollectButtonTap);
			Make.Get<Button>(popup, "collectDoubleButton").onClick.AddListener(popup.OnCollectDoubleButtonTap);
			return popup;
		}

		/// <summary>
		/// Each handler counts up over 0.5 s, caps an absence at one hour and needs 30 seconds
		/// before showing a popup. The Timestamp is set directly instead of being read from prefs.
		/// </summary>
		static OfflineEarningsHandler Offline(int secondsAgo, ulong perSecond, PopupOfflineEarnings template = null)
		{
			var handler = Make.Child<OfflineEarningsHandler>(null, "Offline");
			Make.Set(handler, "offlineEarningsPopUpTemplate", template);
			Make.Set(handler, "AnimTime", 0.5f);
			handler.Timestamp = DateTime.UtcNow.AddSeconds(-secondsAgo);
			return handler.SetMaximumSecondsAllowed(3600).SetRubiesPerSecond(perSecond).SetMinimumSecondsToShowPanel(30);
		}

		static ObjectPooler Pool(params (PoolableObject prefab, int amount, bool expand)[] items)
		{
			var pooler = Make.Child<ObjectPooler>(null, "ObjectPooler");
			foreach (var (prefab, amount, expand) in items)
				pooler.ItemsToPool.Add(new ObjectPoolItem { ObjectToPool = prefab, AmountToPool = amount, ShouldExpand = expand });
			return pooler;
		}

		/// <summary>
		/// The gem gets a ParticleSystem, whose renderer's sorting order the flow test checks.
		/// </summary>
		static Ruby RubyPrefab()
		{
			var go = Make.Asset("FlowRuby");
			go.AddComponent<ParticleSystem>();
			return go.AddComponent<Ruby>();
		}

		[Fact]
		public void OfflineEarningsPopupCountsUpAndItsButtonsReachTheCallbacks()
		{
			Popups(PopupBackgroundType.WithDarkBG);
			var handler = Make.Child<OfflineEarningsHandler>(null, "Offline");
			Make.Set(handler, "offlineEarningsPopUpTemplate", PopupTemplate<PopupOfflineEarnings>());
			Make.Set(handler, "AnimTime", 0.5f);
			var saved = DateTime.UtcNow.AddSeconds(-100);
			// The handler reads the saved time from this prefs key, 100 seconds ago. After Quit
			// the key holds a fresh time.
			PlayerPrefs.SetString("Timestamp", saved.ToFileTimeUtc().ToString());
			ulong finished = 0, collected = 0, shortTerm = 0;
			PopupBase doubled = null;
			DateTime seen = default;
			// 100 s capped at 50, plus 10 extra, doubled by the calculation hook, at 3 a second.
			handler.SetMaximumSecondsAllowed(50).SetRubiesPerSecond(3).SetMinimumSecondsToShowPanel(30)
				.AddExtraSecondsOverride(t => { seen = t; return 10; })
				.AddCalculationModify(s => s * 2)
				.AddOnCalculationFinish(v => finished = v)
				.AddOnCollectButtonPress(v => collected = v)
				.AddOnCollectDoubleButtonPress(p => doubled = p)
				.AddOnShortTermEarnings(v => shortTerm = v);
			handler.ShowOfflineEarnings();
			// The calculation-finish callback gets the doubled total. The extra-seconds hook
			// receives the saved timestamp to within a second.
			Assert.Equal(360UL, finished);
			Assert.InRange((seen - saved).TotalSeconds, -1, 1);

			var popup = Object.FindObjectOfType<PopupOfflineEarnings>();
			var amount = Make.Get<TextMeshProUGUI>(popup, "amountText");
			var collect = Make.Get<Button>(popup, "collectButton");
			// After 15 frames the text is mid-count, and a collect press then reports nothing.
			// After 30 more frames the full 360 shows, and the double button hands back the popup
			// itself.
			Engine.Step(15);
			Assert.InRange(int.Parse(amount.text), 1, 359);
			collect.OnPointerClick(null);
			Assert.Equal(0UL, collected);
			Engine.Step(30);
			Assert.Equal("360", amount.text);
			Make.Get<Button>(popup, "collectDoubleButton").OnPointerClick(null);
			Assert.Same(popup, doubled);
			// Collecting now reports 360, makes a light haptic, destroys the popup and turns the
			// dark background off, without touching the short-term callback.
			collect.OnPointerClick(null);
			Assert.Equal(360UL, collected);
			Assert.Equal(0UL, shortTerm);
			Assert.Contains("Haptic: Trigger ImpactLight", Engine.Records);
			Assert.True(popup == null);
			Assert.False(Make.Get<Image>(PopupManager.Instance, "darkBackground").gameObject.activeSelf);

			Engine.Quit();
			var stamp = DateTime.FromFileTimeUtc(long.Parse(PlayerPrefs.GetString("Timestamp")));
			Assert.InRange((DateTime.UtcNow - stamp).TotalSeconds, 0, 5);
			NoErrors();
		}

		[Fact]
		public void ShortOrOverriddenAbsencesGoToTheShortTermCallbackWithoutPopup()
		{
			ulong got = 0;
			// 20 s is under the 30 s minimum, so 20 × 2 = 40 goes to the short-term callback. With
			// the override forced true, 100 × 2 = 200 goes there too. A rate of 0 leaves got at 7,
			// so no callback fires, and none of the three makes a popup.
			Offline(20, 2).AddOnShortTermEarnings(v => got = v).ShowOfflineEarnings();
			Assert.Equal(40UL, got);
			Offline(100, 2).AddShortTermOverride(() => true).AddOnShortTermEarnings(v => got = v).ShowOfflineEarnings();
			Assert.Equal(200UL, got);
			got = 7;
			Offline(100, 0).AddOnShortTermEarnings(v => got = v).ShowOfflineEarnings();
			Assert.Equal(7UL, got);
			Assert.Null(Object.FindObjectOfType<PopupBase>());
		}

		[Fact]
		public void IdlePopupCountsUlongAmountsPastTheIntRange()
		{
			Popups(PopupBackgroundType.None);
			var template = PopupTemplate<PopupIdleOfflineEarnings>();
			// 100 s × 100,000,000 a second gives 10,000,000,000, beyond int range. The mid-count
			// text is therefore parsed as a ulong.
			Offline(100, 100000000UL, template).ShowOfflineEarnings();
			var popup = Object.FindObjectOfType<PopupIdleOfflineEarnings>();
			var amount = Make.Get<TextMeshProUGUI>(popup, "amountText");
			Assert.Equal(10000000000UL, popup.rubyGained);
			Engine.Step(15);
			Assert.InRange(ulong.Parse(amount.text), 1UL, 9999999999UL);
			Engine.Step(30);
			Assert.Equal("10000000000", amount.text);
			Assert.True(Make.Get<Button>(popup, "collectButton").interactable);

			// With WillAbbrivate set on the template, the same amount ends as "10.0b".
			template.WillAbbrivate = true;
			Offline(100, 100000000UL, template).ShowOfflineEarnings();
			var second = Object.FindObjectsOfType<PopupIdleOfflineEarnings>().Last();
			Engine.Step(45);
			Assert.Equal("10.0b", Make.Get<TextMeshProUGUI>(second, "amountText").text);
			NoErrors();
		}

		[Fact]
		public void RubyFlowsSplitTheValueReachTheTargetAndReturnTheGems()
		{
			var pooler = Pool((RubyPrefab(), 12, false));
			var canvas = Make.Child<Canvas>(null, "Canvas");
			canvas.sortingOrder = 3;
			var flow = canvas.gameObject.AddComponent<RubyFlowHandler>();
			var values = new List<ulong>();
			flow.AddOnRubyReach(values.Add);
			// One frame lets the pooler create its objects before any flow asks for gems.
			Engine.Step();

			// 1003 over 10 gems is 100 each with 3 left over, and the first three gems get one
			// extra each. Each gem's particle renderer takes the canvas's sorting order 3.
			flow.SpawnRubyFlowDistorted(1003, 10u, Vector2.zero, new Vector2(300, 400));
			var gems = flow.GetComponentsInChildren<Ruby>();
			Assert.Equal(new ulong[] { 101, 101, 101, 100, 100, 100, 100, 100, 100, 100 }, gems.Select(g => g.RubyValue));
			Assert.Equal(3, gems[0].GetComponent<ParticleSystemRenderer>().sortingOrder);
			// 240 frames let every gem land within 3 units of the target, reporting each share
			// once.
			Engine.Step(240);
			Assert.Equal(1003UL, values.Aggregate(0UL, (a, b) => a + b));
			Assert.Equal(10, values.Count);
			Assert.All(gems, g => Assert.InRange((g.transform.position - new Vector3(300, 400)).magnitude, 0, 3));

			// 250 at 100 per gem makes two gems (at most 5).
			values.Clear();
			flow.SpawnRubyFlowTwoStep(250, 100UL, 5u, Vector2.zero, new Vector2(-200, 100));
			gems = flow.GetComponentsInChildren<Ruby>();
			Assert.Equal(2, gems.Length);
			// After landing, every pooled gem is inactive, parented back under the pooler and at
			// unit scale.
			Engine.Step(180);
			Assert.Equal(new ulong[] { 125, 125 }, values);
			Assert.All(gems, g => Assert.True(g.transform.position == new Vector3(-200, 100)));
			Assert.All(pooler.PooledObjects, g => Assert.False(g.gameObject.activeSelf));
			Assert.All(pooler.PooledObjects, g => Assert.Same(pooler.transform, g.transform.parent));
			Assert.All(pooler.PooledObjects, g => Assert.Equal(Vector3.one, g.transform.localScale));
			NoErrors();

			// Short of free gems (10 of 12 in flight), the skipped gems' shares are reported at once.
			values.Clear();
			flow.SpawnRubyFlowDistorted(1003, 10u, Vector2.zero, new Vector2(300, 400));
			flow.SpawnRubyFlowTwoStep(30, 3u, Vector2.zero, new Vector2(-200, 100));
			flow.SpawnRubyFlowDistorted(7, 2u, Vector2.zero, new Vector2(300, 400));
			Engine.Step(240);
			// All three flows are reported in full: 1003 + 30 + 7 = 1040.
			Assert.Equal(1040UL, values.Aggregate(0UL, (a, b) => a + b));

			// Gems are placed by the canvas's size: on a taller screen than the reference, the top edge is higher.
			canvas.gameObject.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 1920);
			Screen.height = 2340;
			Engine.Step();
			// x is 0.25 of the 1080 reference width (270), and y is half the 2340 screen height
			// (1170).
			Assert.Equal(new Vector2(270, 1170), flow.RateToPosition(new Vector2(0.25f, 0.5f)));
		}

		[Fact]
		public void StackedPopupsKeepTheBackgroundUntilTheLastOneCloses()
		{
			var pooler = Pool();
			var manager = Popups(PopupBackgroundType.WithDarkBG);
			var dark = Make.Get<Image>(manager, "darkBackground");
			var first = Make.Child<PopupBase>(null, "First");
			var second = Make.Child<PopupBase>(null, "Second");
			var gem = Make.Child<Ruby>(second.gameObject, "Gem");
			manager.Show(first);
			// The second popup is shown with a 0.5 s delay: it is not parented after 20 frames,
			// and it is after 30 more. The first is parented at once, at full scale, and the dark
			// background reaches alpha 0.8.
			manager.Show(second, 0.5f);
			Engine.Step(20);
			Assert.True(dark.gameObject.activeSelf);
			Assert.Equal(0.8f, dark.color.a, 4);
			Assert.Equal(Vector3.one, first.transform.localScale);
			Assert.Same(Make.Get<Transform>(manager, "parent"), first.transform.parent);
			Assert.Null(second.transform.parent);
			Engine.Step(30);
			Assert.NotNull(second.transform.parent);

			// Closing the first popup destroys it at once, but the dark background stays while the
			// second is open.
			first.Close();
			Assert.True(first == null);
			Assert.True(dark.gameObject.activeSelf);
			// The delayed close leaves the popup alive after 15 frames and gone after 20 more. The
			// background then goes off, and the Ruby inside it is returned to the pooler instead
			// of being destroyed.
			second.Close(0.5f);
			Engine.Step(15);
			Assert.True(second != null);
			Engine.Step(20);
			Assert.True(second == null);
			Assert.False(dark.gameObject.activeSelf);
			Assert.False(gem.gameObject.activeSelf);
			Assert.Same(pooler.transform, gem.transform.parent);

			// In blur mode the blur image takes a 0.7 grey tint and turns off when the popup
			// closes.
			manager.bgType = PopupBackgroundType.WithBlur;
			var blurred = Make.Child<PopupBase>(null, "Blurred");
			manager.Show(blurred);
			var blur = Make.Get<RawImage>(manager, "blurImage");
			Engine.Step(20);
			Assert.True(blur.color == new Color(0.7f, 0.7f, 0.7f, 1f));
			blurred.Close();
			Assert.False(blur.gameObject.activeSelf);
			NoErrors();
		}

		[Fact]
		public void InputManagerSplitsTouchesBySideAndReadsTheFirstTouch()
		{
			Make.Child<EventSystem>(null, "EventSystem");
			var input = Make.Child<InputManager>(null, "InputManager");
			Engine.Step();
			// x = 900 lies on the right side of the screen, and the first frame of the touch also
			// raises ScreenTouchDown.
			Input.HostTouchDown(new Vector2(900, 100));
			Engine.Step();
			Assert.True(InputManager.RightSideTouchDown && InputManager.RightSideTouching && InputManager.ScreenTouchDown);
			Assert.False(InputManager.LeftSideTouching);
			Assert.Equal(new Vector2(900, 100), InputManager.TouchPos);

			// Moved to the middle, which counts as left; no touch-down after Began.
			Input.HostTouchDown(new Vector2(540, 150));
			Engine.Step();
			Assert.True(InputManager.LeftSideTouching);
			Assert.False(InputManager.RightSideTouching || InputManager.ScreenTouchDown);
			// The drag delta is the move from (900, 100) to (540, 150), which is (-360, 50). 540
			// is half the width, so the rate is 0.5.
			Assert.Equal(new Vector2(-360, 50), InputManager.DragDelta);
			Assert.Equal(0.5f, InputManager.TouchPosRate.x, 4);

			// A touch over UI is ignored and zeroes TouchPos. A TouchOverride that returns true
			// for the touch point also blocks it; clearing the override restores touching.
			EventSystem.HostPointerOverUI = true;
			Engine.Step();
			Assert.False(InputManager.ScreenTouching);
			Assert.Equal(Vector2.zero, InputManager.TouchPos);
			EventSystem.HostPointerOverUI = false;
			input.TouchOverride = p => p.x < 600;
			Engine.Step();
			Assert.False(InputManager.ScreenTouching);
			input.TouchOverride = null;
			Engine.Step();
			Assert.True(InputManager.ScreenTouching);

			Input.HostTouchUp();
			Engine.Step(2);
			Assert.False(InputManager.ScreenTouching);
			NoErrors();
		}

		[Fact]
		public void OnScreenJoystickReadsTheDragAndSmoothsBackToRest()
		{
			var stick = Make.Child<Image>(null, "Joystick").gameObject.AddComponent<OnScreenJoystick>();
			stick.JoystickHead = Make.Child<Image>(stick.gameObject, "Head");
			stick.SmoothingSpeed = 10;
			Make.Child<EventSystem>(null, "EventSystem");
			var input = Make.Child<InputManager>(null, "InputManager");
			input.IsScreenJoystickActive = true;
			input.OnScreenJoystick = stick;
			Engine.Step();
			Input.HostTouchDown(new Vector2(500, 500));
			Engine.Step();
			Assert.True(stick.IsJoystickActive && stick.JoystickHead.enabled);
			Assert.Equal(new Vector2(500, 500), stick.StartPosition);

			// Moving (30, 40) from the start reads 0.6 and 0.8, a range of 50, as the head's
			// clamped x of 50 confirms below.
			Input.HostTouchDown(new Vector2(530, 540));
			Engine.Step();
			Assert.Equal(0.6f, InputManager.Horizontal, 4);
			Assert.Equal(0.8f, InputManager.VerticalRaw, 4);

			// Past the range times the follow rate (75) the joystick follows the finger by the excess.
			Input.HostTouchDown(new Vector2(600, 500));
			// The offset of 100 exceeds 75 by 25, so the start moves from 500 to 525.
			Engine.Step();
			Assert.Equal(1f, InputManager.Horizontal, 4);
			Assert.Equal(new Vector2(525, 500), stick.StartPosition);
			Assert.True(stick.JoystickHead.transform.localPosition == new Vector3(50, 0));

			// On release the raw value drops to 0 at once, while the smoothed value eases down and
			// reaches 0 within 60 frames.
			Input.HostTouchUp();
			Engine.Step();
			Assert.False(stick.IsJoystickActive || stick.JoystickHead.enabled);
			Assert.Equal(0f, InputManager.HorizontalRaw);
			Assert.InRange(InputManager.Horizontal, 0.5f, 0.99f);
			Engine.Step(60);
			Assert.False(stick.IsSmoothing);
			Assert.Equal(0f, InputManager.Horizontal);
			NoErrors();
		}

		[Fact]
		public void ShakeJittersThenRestsAtItsStartInUnscaledTime()
		{
			var cam = Make.Child(null, "Camera", new Vector3(1, 2, 0));
			var shake = cam.AddComponent<Shake>();
			shake.shakeAmount = 0.5f;
			var start = cam.transform.localPosition;
			shake.StartShake(0.5f);
			Engine.Step();
			// The first frame moves the camera by more than 0 but no more than shakeAmount.
			Assert.InRange((cam.transform.localPosition - start).magnitude, 1e-6f, 0.5f);
			// With the time scale at 0 the shake still ends and restores the start position, so it
			// runs on unscaled time.
			Time.timeScale = 0;
			Engine.Step(30);
			Assert.Equal(start, cam.transform.localPosition);

			// Damped, the amplitude falls with the time left: a quarter left, a quarter of the amount.
			shake.WillShakeDampen = true;
			shake.StartShake(1f);
			Engine.Step(45);
			// The 0.14 bound leaves room above the 0.125 that a quarter of 0.5 gives.
			Assert.InRange((cam.transform.localPosition - start).magnitude, 0, 0.14f);
			Engine.Step(20);
			Assert.Equal(start, cam.transform.localPosition);
			NoErrors();
		}

		[Fact]
		public void ObjectPoolerExpandsOnlyItemsThatMayAndReusesReturnedObjects()
		{
			var drift = Make.Fill(Make.Asset("Drift").AddComponent<DriftingPoint>());
			var pooler = Pool((RubyPrefab(), 1, false), (drift, 1, true));
			Engine.Step();
			// After one frame there is one pooled object per item, all inactive.
			Assert.Equal(2, pooler.PooledObjects.Count);
			Assert.All(pooler.PooledObjects, o => Assert.False(o.gameObject.activeSelf));

			var gem = pooler.GetPooledObject<Ruby>();
			Assert.True(gem.gameObject.activeSelf);
			// The Ruby item may not expand, so its only gem being out gives null. The
			// DriftingPoint item expands, adding a third pooled object.
			Assert.Null(pooler.GetPooledObject<Ruby>());
			var a = pooler.GetPooledObject<DriftingPoint>();
			var b = pooler.GetPooledObject<DriftingPoint>();
			Assert.NotSame(a, b);
			Assert.Equal(3, pooler.PooledObjects.Count);
			// A deactivated gem is free again, and the same instance is handed out next.
			gem.Deactivate();
			Assert.Same(gem, pooler.GetPooledObject<Ruby>());
		}

		[Fact]
		public void LoadingManagerSwitchesContentScenesAndKeepsThePermanentOnes()
		{
			var prefab = RubyPrefab();
			// Each registered scene is a builder run on load. Loading creates the manager, names
			// Menu as the first scene, keeps Hud as permanent and fills a pool.
			SceneManager.Register("Loading", () =>
			{
				var loading = Make.Child<LoadingManager>(null, "LoadingManager");
				loading.InitialScene = "Menu";
				loading.PermanentScenes.Add("Hud");
				Pool((prefab, 1, false));
			});
			// A foreach variable is fresh on each pass, so each lambda builds its own scene's
			// root.
			foreach (var name in new[] { "Menu", "Hud", "Game" })
				SceneManager.Register(name, () => Make.Child(null, name + "Root"));
			Func<string> loaded = () => string.Join(",", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
			SceneManager.LoadScene("Loading");
			// Two frames let Loading bring in Menu and Hud, set 60 fps and stop the screen from
			// sleeping.
			Engine.Step(2);
			Assert.Equal("Loading,Menu,Hud", loaded());
			Assert.Equal(60, Application.targetFrameRate);
			Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);

			// A pooled object lent to the outgoing scene is recalled before that scene goes.
			var gem = ObjectPooler.Instance.GetPooledObject<Ruby>();
			gem.transform.SetParent(GameObject.Find("MenuRoot").transform);
			// Game replaces Menu while Hud stays. The gem parented under Menu survives Menu's
			// unload, inactive and back under the pooler.
			LoadingManager.Instance.LoadScene("Game");
			Engine.Step();
			Assert.Equal("Loading,Hud,Game", loaded());
			Assert.Equal("Game", LoadingManager.Instance.PreviousScene);
			Assert.Null(GameObject.Find("MenuRoot"));
			Assert.True(gem != null && !gem.gameObject.activeSelf);
			Assert.Same(ObjectPooler.Instance.transform, gem.transform.parent);
			NoErrors();
		}

		[Fact]
		public void TimeManagerMultipliersCompoundOnScaledTime()
		{
			Engine.Step();
			try
			{
				// Player and enemy multipliers apply on top of the general one: 2 × 0.5 = 1 and 3
				// × 0.5 = 1.5. A time scale of 0 zeroes the result.
				TimeManager.GeneralTimeMultiplier = 0.5f;
				TimeManager.PlayerTimeMultiplier = 2f;
				TimeManager.EnemyTimeMultiplier = 3f;
				Assert.Equal(Time.deltaTime * 0.5f, TimeManager.DeltaTime, 6);
				Assert.Equal(Time.deltaTime, TimeManager.PlayerDeltaTime, 6);
				Assert.Equal(Time.deltaTime * 1.5f, TimeManager.EnemyDeltaTime, 6);
				Time.timeScale = 0;
				Engine.Step();
				Assert.Equal(0f, TimeManager.PlayerDeltaTime);
			}
			finally
			{
				// These are statics, so they are reset even if an assert fails, or later tests
				// would run with these values.
				TimeManager.GeneralTimeMultiplier = TimeManager.PlayerTimeMultiplier = TimeManager.EnemyTimeMultiplier = 1f;
			}
		}

		[Fact]
		public void ColorHSVConvertsBothWaysAndLerpsTheShortWayRound()
		{
			var red = new ColorHSV(Color.red);
			// Red becomes hue 0 with full saturation, value and alpha. Hue 1/3 converts back to
			// green, keeping alpha.
			Assert.Equal((0f, 1f, 1f, 1f), (red.h, red.s, red.v, red.a));
			Assert.True((Color)new ColorHSV(1f / 3, 1, 1, 0.5f) == new Color(0, 1, 0, 0.5f));
			// This constructor takes byte-range inputs: saturation 128 becomes 128/255.
			var bytes = new ColorHSV(300, 128, 255);
			Assert.Equal(1f, bytes.h);
			Assert.Equal(128 / 255f, bytes.s, 5);
			// Hues 0.9 and 0.1 meet at 0 by going through 1 instead of through 0.5. Likewise red
			// and blue meet at magenta, (1, 0, 1, 1).
			var wrapped = ColorHSV.Lerp(new ColorHSV(0.9f, 1, 1, 0.2f), new ColorHSV(0.1f, 0, 1), 0.5f);
			Assert.Equal((0f, 0.5f, 1f), (wrapped.h, wrapped.s, wrapped.a));
			Assert.True((Color)ColorHSV.Lerp(Color.red, Color.blue, 0.5f) == new Color(1, 0, 1, 1));
		}
	}
}
