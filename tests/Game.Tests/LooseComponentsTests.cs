/*
 * Builds each loose component by hand with Make, steps frames with Engine, and then checks
 * positions, colours, visibility and recorded calls as frames pass. Each test sets up only what
 * its component reads, such as PlayerPrefs values, a tagged car, a pool, GameSettings or the
 * screen size, and most tests end with NoErrors. Text reads the string of the TMP text held in a
 * named field.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using GarnoNo;
using GarnoNo.Haptic;
using GarnoNo.iTweenSamples;
using GarnoNo.Popup;
using GarnoNo.UIGradient;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>The loose components, each used as a scene uses it.</summary>
	public class LooseComponentsTests : StandInTest
	{
		static string Text(Component c, string field)
		{
			return Make.Get<TMP_Text>(c, field).text;
		}

		[Fact]
		public void TopPanelBarFollowsTheLatestPointAndLevelColour()
		{
			// Both values are stored before the panel's first frame and show up below as 250 and
			// 7.
			PlayerPrefs.SetInt("CurrencyKey", 250);
			PlayerPrefs.SetFloat("HighScore", 7);
			Make.Child<RGUserDataManager>(null, "UserData");
			var panel = Make.Fill(Make.Child<TopPanel>(null, "TopPanel"));
			Make.Set(panel, "barWidth", 110f);
			var bar = Make.Get<RectTransform>(panel, "barRect");
			Engine.Step();
			// The starting range runs from 0 to 11, so the destination shows 11 and the start
			// shows 0.
			Assert.Equal(new[] { "250", "11", "0", "7" }, new[] { "totalCurrency", "destinationText", "startPointText", "highscoreText" }.Select(f => Text(panel, f)));

			panel.CurrentPoint = 8;
			Engine.Step(20);
			// The bar is 110 wide over the range 0 to 11, so point 8 fills 110 × 8 / 11 = 80. The
			// marker sits at 80 - 55 = 25 from the centre, and the best text shows 8 because 8
			// beats the stored 7.
			Assert.Equal(80f, bar.sizeDelta.x, 3);
			Assert.Equal(25f, Make.Get<RectTransform>(panel, "currentPointBg").anchoredPosition.x, 3);
			Assert.Equal("8", Text(panel, "highscoreText"));

			// The level's 1.2 s bar tween is stopped by the next point's, so the bar rests where the latest point puts it.
			panel.LevelUp(Color.red, 4, 14);
			panel.CurrentPoint = 10;
			Engine.Step(40);
			// LevelUp with 4 and 14 shows its labels as 5 and 15, and point 10 then sits at 110 ×
			// (10 - 5) / (15 - 5) = 55.
			Assert.Equal(55f, bar.sizeDelta.x, 3);
			Engine.Step(40);
			Assert.Equal(55f, bar.sizeDelta.x, 3);
			Assert.Equal(("5", "15"), (Text(panel, "startPointText"), Text(panel, "destinationText")));
			Assert.Equal(Color.red, Make.Get<Image>(panel, "barImage").color);
			Assert.Equal(Color.red, Make.Get<Image>(panel, "currentPointBgImage").color);

			panel.UpdateHighscoreUI();
			// A best of 7 in the range 5 to 15 gives 110 × 2 / 10 - 55 = -33.
			Assert.Equal(110f * (7 - 5) / (15 - 5) - 55f, Make.Get<RectTransform>(panel, "highscoreBg").anchoredPosition.x, 3);
			Assert.Equal("7", Text(panel, "highscoreText"));
			NoErrors();
		}

		[Fact]
		public void CommentsAppearShowAndHide()
		{
			var comments = Make.Fill(Make.Child<ThrowCommentHandler>(null, "ThrowCommentHandler"));
			var texts = new[] { "goodText", "greatText", "perfectText" }.Select(f => Make.Get<TextMeshProUGUI>(comments, f)).ToArray();
			foreach (var t in texts) t.gameObject.SetActive(false);
			comments.transform.localPosition = new Vector3(-640, 0);
			comments.transform.localScale = new Vector3(1, 0, 1);
			// Only the latest comment stays shown: Good takes the custom text, but Perfect hides
			// it again.
			comments.CommentThrow(ThrowComment.Good, "Nice!");
			comments.CommentThrow(ThrowComment.Perfect);
			Assert.Equal("Nice!", texts[0].text);
			Assert.True(!texts[0].gameObject.activeSelf && texts[2].gameObject.activeSelf && !texts[1].gameObject.activeSelf);
			Engine.Step(60);
			// After a second the holder has slid from -640 to near the centre and grown to full
			// height. 150 frames later it has hidden every text and put its position and scale
			// back.
			Assert.InRange(comments.transform.localPosition.x, -100f, 100f);
			Assert.Equal(1f, comments.transform.localScale.y);
			Engine.Step(150);
			Assert.All(texts, t => Assert.False(t.gameObject.activeSelf));
			Assert.Equal(-640f, comments.transform.localPosition.x);
			Assert.Equal(0f, comments.transform.localScale.y);

			var restart = Make.Fill(Make.Child<TapToRestart>(null, "TapToRestart"));
			var restartText = Make.Get<TextMeshProUGUI>(restart, "restartText");
			restartText.gameObject.SetActive(false);
			restart.transform.localScale = new Vector3(1, 0, 1);
			// Unlike the throw comments, the restart prompt stays: after 150 frames it rests at x
			// = 8 at full height.
			restart.CommentThrow();
			Assert.True(restartText.gameObject.activeSelf);
			Engine.Step(150);
			Assert.Equal(8f, restart.transform.localPosition.x);
			Assert.Equal(1f, restart.transform.localScale.y);
			NoErrors();
		}

		[Fact]
		public void LogoBobsAndHidesItsSprite()
		{
			var logo = Make.Child(null, "Logo", new Vector3(0, 5)).AddComponent<Logo>();
			logo.sprite = Make.Child<Image>(logo.gameObject, "Sprite");
			// The logo bobs 0.2 down over 180 frames and back up over the next 180.
			Engine.Step(180);
			Assert.Equal(4.8f, logo.transform.position.y, 2);
			Engine.Step(180);
			Assert.Equal(5f, logo.transform.position.y, 2);
			logo.HideText();
			// Thirteen frames after HideText, the sprite is fully transparent white.
			Engine.Step(13);
			Assert.Equal(new Color(1, 1, 1, 0), logo.sprite.color);
			NoErrors();
		}

		[Fact]
		public void LinesReactOnlyToTheCarAndTheStartLineStartsTheCameraFollow()
		{
			var car = Make.Child(null, "Car");
			car.tag = "Car";
			// Only this object carries the Car tag, and the untagged Wall collider shows that
			// other bodies are ignored.
			var body = car.AddComponent<BoxCollider2D>();
			var other = Make.Child<BoxCollider2D>(null, "Wall");
			var rig = Make.Child(null, "Rig");
			var cam = Make.Child(rig, "Camera", new Vector3(0, 0, -10));
			var follow = cam.AddComponent<Camera2DFollow>();
			follow.target = car.transform;
			follow.SetInitialPosition(car.transform.position);
			var start = Make.Fill(Make.Child<StartLine>(null, "StartLine"));
			Make.Set(start, "cameraFollow", follow);
			var best = Make.Child<HighScoreLine>(null, "HighScoreLine");
			var animator = Make.Child<Animator>(best.gameObject, "Animator");
			Make.Set(best, "highscoreAnimator", animator);
			Engine.Step();
			// One frame is enough for the follow camera to leave its Rig parent.
			Assert.Null(cam.transform.parent);

			car.transform.position = new Vector3(0, 10);
			start.SendMessage("OnTriggerEnter2D", other);
			best.SendMessage("OnTriggerEnter2D", other);
			Engine.Step(30);
			// Triggers from the untagged collider neither start the follow nor fire the best
			// animation.
			Assert.Equal(new Vector3(0, 0, -10), cam.transform.position);
			Assert.Empty(animator.Triggers);

			start.SendMessage("OnTriggerEnter2D", body);
			best.SendMessage("OnTriggerEnter2D", body);
			// The car's entry into the high score line fires NewBest once.
			Assert.Equal(new[] { "NewBest" }, animator.Triggers);
			// The start line's fade ignores the time scale; the follow runs in FixedUpdate, which waits for scaled time.
			Time.timeScale = 0;
			// Even at time scale 0, 80 frames let the start line fade out and disable itself,
			// while the camera has not moved.
			Engine.Step(80);
			Assert.False(start.gameObject.activeSelf);
			Assert.Equal(0f, Make.Get<TextMeshPro>(start, "text").color.a);
			Assert.Equal(0f, Make.Get<SpriteRenderer>(start, "flag").color.a);
			Assert.Equal(0f, Make.Get<SpriteRenderer>(start, "line").transform.localScale.x);
			Assert.Equal(new Vector3(0, 0, -10), cam.transform.position);
			Time.timeScale = 1;
			Engine.Step(300);
			// With time running again, 300 frames carry the camera to the car's y of 10 while z
			// stays at -10.
			Assert.InRange(cam.transform.position.y, 9.9f, 10.01f);
			Assert.Equal(-10f, cam.transform.position.z, 3);
			NoErrors();
		}

		[Fact]
		public void DriftingPointCountsFollowsThenFadesBackToThePool()
		{
			var prefab = Make.Fill(Make.Asset("Drift").AddComponent<DriftingPoint>());
			var pooler = Make.Child<ObjectPooler>(null, "ObjectPooler");
			pooler.ItemsToPool.Add(new ObjectPoolItem { ObjectToPool = prefab, AmountToPool = 1 });
			Engine.Step();
			// The pool holds a single DriftingPoint, so the same instance comes back once it has
			// been returned.
			var drift = pooler.GetPooledObject<DriftingPoint>();
			var text = Make.Get<TextMeshPro>(drift, "text");
			// Frames 2 to 11: the value grows on frames 5 and 10, a second's worth of 60 a second each time.
			for (int i = 0; i < 10; i++)
			{
				Engine.Step();
				drift.Step(new Vector3(i, 1));
			}
			Assert.Equal("2.0", text.text);
			// While drifting, Step moves the point to the position it is given, here the last one,
			// (9,1).
			Assert.Equal(new Vector3(9, 1), drift.transform.position);

			drift.EndDrifting();
			drift.Step(Vector3.zero);
			// After EndDrifting, Step no longer moves the point.
			Assert.Equal(new Vector3(9, 1), drift.transform.position);
			Engine.Step(15);
			Assert.InRange(text.color.a, 0.01f, 0.99f);
			Engine.Step(20);
			// The fade ends within 35 frames. The point then deactivates, and its text alpha is
			// back at 1 for the next use.
			Assert.False(drift.gameObject.activeSelf);
			Assert.Equal(1f, text.color.a);
			Assert.Same(drift, pooler.GetPooledObject<DriftingPoint>());
			NoErrors();
		}

		[Fact]
		public void SubscriptionCarBobsOnTheMarketCurveFromItsPhase()
		{
			var settings = ScriptableObject.CreateInstance<GameSettings>();
			settings.CarMarketAnimationTime = 1;
			settings.CarMarketAnimation = AnimationCurve.Linear(0, 0, 1, 1);
			settings.MaxCarAnimationHeight = 50;
			var game = Make.Child<GameManager>(null, "GameManager");
			// The GameManager is disabled and is there only to hold GameSettings for the car.
			game.enabled = false;
			game.GameSettings = settings;
			var car = Make.Fill(Make.Child<SubscriptionCar>(null, "SubscriptionCar"));
			// Phasing 1.25 starts the one-second curve a quarter of the way in. After 31 frames
			// the linear curve is therefore at 0.25 + 31/60 of the 50 height above the start y of
			// 10.
			Make.Set(car, "phasing", 1.25f);
			var rect = Make.Get<Image>(car, "carImage").rectTransform;
			rect.anchoredPosition = new Vector2(0, 10);
			Engine.Step(31);
			Assert.Equal(10 + 50 * (0.25f + 31 / 60f), rect.anchoredPosition.y, 2);
			// At 61 frames the phase passes 1 and wraps: 0.25 + 61/60 - 1 = 0.25 + 1/60.
			Engine.Step(30);
			Assert.Equal(10 + 50 * (0.25f + 1 / 60f), rect.anchoredPosition.y, 2);
			NoErrors();
		}

		[Fact]
		public void ImagesSpinLightAndDim()
		{
			var spinner = Make.Child<Image>(null, "Spinner").gameObject.AddComponent<LoadingIndicator>();
			var light = Make.Child<Image>(null, "Light");
			light.color = Color.gray;
			var handler = light.gameObject.AddComponent<PerfectLightHandler>();
			Engine.Step(6);
			// Six frames turn the spinner to -60° about z, 10° a frame.
			Assert.True(Quaternion.Angle(spinner.transform.rotation, Quaternion.Euler(0, 0, -60)) < 0.01f);
			handler.Light();
			Engine.Step(31);
			Assert.Equal(Color.yellow, light.color);
			handler.Dim();
			Engine.Step(31);
			// Dim returns the light to the gray it had before Light turned it yellow.
			Assert.Equal(Color.gray, light.color);
			NoErrors();
		}

		[Fact]
		public void HyperlinksOpenTheirPagesByLinkId()
		{
			var canvas = Make.Child<Canvas>(null, "Canvas");
			var links = Make.Child<OpenHyperlinks>(canvas.gameObject, "Links");
			links.GetComponent<TextMeshProUGUI>().text = "Read <link=\"id_1\">terms</link>, <link=\"id_2\">privacy</link> or <link=\"id_9\">more</link>.";
			Engine.Step();
			// Index -1 is a click on no link, and 0 to 2 pick the three links in order.
			foreach (var index in new[] { -1, 0, 1, 2 })
			{
				TMP_TextUtilities.HostLinkIndex = index;
				links.OnPointerClick(null);
			}
			// Only two of the four clicks open a page, and nothing else is recorded.
			Assert.Equal(2, Engine.Records.Count(r => r.StartsWith("InAppBrowser: OpenURL")));
			Assert.Equal(2, Engine.Records.Count);
		}

		[Fact]
		public void RatioFitterLetterboxesOrZoomsNarrowScreensOnly()
		{
			Camera Fit(RatioFitter.AdjustMethod method)
			{
				var cam = Make.Child<Camera>(null, "Camera");
				cam.gameObject.AddComponent<RatioFitter>().Method = method;
				return cam;
			}
			Screen.height = 2340;
			var rect = Fit(RatioFitter.AdjustMethod.Rect);
			var scale = Fit(RatioFitter.AdjustMethod.Scale);
			Engine.Step();
			// At 1080 by 2340 the screen is narrower than 9:16, and 1080/2340 ÷ 0.5625 ≈ 0.82.
			// Rect therefore shows a centred band 0.82 high with about 0.09 above and below, and
			// Scale grows the orthographic size from 5.12 to about 6.24.
			float narrow = 1080f / 2340 / (9f / 16);
			Assert.Equal(new Rect(0, (1 - narrow) / 2, 1, narrow), rect.rect);
			Assert.Equal(5.12f / narrow, scale.orthographicSize, 3);

			Screen.width = 1440;
			Screen.height = 1920;
			rect = Fit(RatioFitter.AdjustMethod.Rect);
			scale = Fit(RatioFitter.AdjustMethod.Scale);
			Engine.Step();
			// At 1440 by 1920 the ratio is 0.75, wider than 9:16, so neither method changes the
			// camera.
			Assert.Equal(new Rect(0, 0, 1, 1), rect.rect);
			Assert.Equal(5.12f, scale.orthographicSize);
		}

		[Fact]
		public void BlurOnceShowsOneBlurredShotAndPausesTheCamerasWhileShown()
		{
			var go = new GameObject("Blur");
			// The object starts inactive so its fields are filled before its enable logic runs.
			go.SetActive(false);
			var blur = Make.Fill(go.AddComponent<BlurOnce>());
			var cams = new[] { Make.Child<Camera>(null, "Front"), Make.Child<Camera>(null, "Back") };
			cams[0].depth = 1;
			Make.Get<List<Camera>>(blur, "cameraList").AddRange(cams);
			var image = Make.Get<RawImage>(blur, "image");
			go.SetActive(true);
			Engine.Step(5);
			// For the first five frames nothing is shown, and by frame seven the 540 by 960 shot
			// is on.
			Assert.False(image.enabled);
			Assert.Null(image.texture);
			Engine.Step(2);
			Assert.True(image.enabled);
			Assert.Equal((540, 960), (image.texture.width, image.texture.height));
			// While the shot is shown, every listed camera is disabled and has no target texture,
			// and hiding it enables them again.
			Assert.All(cams, c => Assert.False(c.enabled || c.targetTexture != null));
			go.SetActive(false);
			Assert.All(cams, c => Assert.True(c.enabled));
			// Shown again, the new shot replaces the old one, which is destroyed.
			var first = image.texture;
			go.SetActive(true);
			Engine.Step(7);
			Assert.NotSame(first, image.texture);
			// Unity's overloaded == reports the destroyed texture as null.
			Assert.True(first == null);
			NoErrors();
		}

		[Fact]
		public void UiHelpersDirtyTheirGraphicAndHideThePlaceholderWhileSelected()
		{
			var image = Make.Child<Image>(null, "Gradient");
			var dirty = image.gameObject.AddComponent<SetDirty>();
			dirty.SendMessage("Reset");
			// Reset finds the Graphic on its own object.
			Assert.Same(image, dirty.m_graphic);

			var field = Make.Child<RGInputField>(null, "Name");
			field.placeholder = Make.Child<Text>(field.gameObject, "Placeholder");
			var other = Make.Child<Button>(null, "Ok");
			field.Select();
			// Selecting the field hides its placeholder, and selecting another control shows it
			// again.
			Assert.False(field.placeholder.enabled);
			other.Select();
			Assert.True(field.placeholder.enabled);
			// A field without a placeholder can be selected and stepped without logging an error.
			Make.Child<RGInputField>(null, "NoPlaceholder").Select();
			Engine.Step();
			NoErrors();
		}

		[Fact]
		public void SamplesTestersAndExamplesRunOnTheirOwn()
		{
			var mover = Make.Child(null, "Mover", new Vector3(1, 0)).AddComponent<MoveSample>();
			var rotor = Make.Child(null, "Rotor").AddComponent<RotateSample>();
			var speaker = Make.Child<AudioSource>(null, "Speaker");
			speaker.gameObject.AddComponent<AudioTester>().RepeatRate = 0.5f;
			Make.Child<iOSHapticFeedbackExample>(null, "Haptics");
			Make.Child<SampleInfo>(null, "Info");
			Engine.Step(29);
			// With RepeatRate 0.5 the speaker is still silent at frame 29 and playing by frame 66.
			Assert.False(speaker.isPlaying);
			Engine.Step(37);
			Assert.True(speaker.isPlaying);
			// The mover goes from x = 1 to 3 and back to 1 by frame 144, and the rotor reaches 90°
			// about x by frame 84.
			Assert.Equal(3f, mover.transform.position.x, 2);
			Engine.Step(18);
			Assert.True(Quaternion.Angle(rotor.transform.rotation, Quaternion.Euler(90, 0, 0)) < 0.5f);
			Engine.Step(60);
			Assert.Equal(1f, mover.transform.position.x, 1);

			// Nothing is recorded until a GUI button is pressed. Each press then leaves one
			// record, for the haptic trigger and for the link being opened.
			Assert.Empty(Engine.Records);
			GUI.HostPressedLabel = "Trigger Success";
			Engine.Step();
			GUI.HostPressedLabel = "http://itween.pixelplacement.com";
			Engine.Step();
			Assert.Equal(new[] { "Haptic: Trigger Success", "OpenURL: http://itween.pixelplacement.com" }, Engine.Records);
		}
	}
}
