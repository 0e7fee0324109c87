/*
 * Plays rounds of the example by sending Host text commands, then checks the car, roads, pins,
 * camera, time and saved prefs. The helpers build on those commands. EnterTurn drives until a turn
 * is next and moves onto it, and Release holds and lets go at a given point. IntoTurn places the
 * car 45 degrees around the pivot. Perfect and Miss let go at the perfect point or at the turn's
 * own position. Begin boots without a prefs file, sets the tutorial flag and taps to start, so
 * every test opens with a round under way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using GarnoNo;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>The round: rope and drift, score and track, perfects and fever, level transitions, rubies, tutorial.</summary>
	public class RoundTests : StandInTest
	{
		static void Run(params string[] lines)
		{
			foreach (var line in lines) Host.Run(line);
		}

		static void At(Vector3 p)
		{
			// Invariant formatting keeps '.' as the decimal separator whatever the culture, so the
			// command text is the same everywhere.
			Host.Run(FormattableString.Invariant($"at {p.x} {p.y}"));
		}

		/// <summary>Boots the example and taps to start; a returning player has seen the tutorial.</summary>
		static void Begin(bool tutorialShown = true)
		{
			Host.Boot(null);
			// Set after boot and before the starting tap, so the round sees the chosen tutorial
			// state.
			CarUserDataManager.Instance.IsTutorialShown = tutorialShown;
			Run("touch", "lift", "frames 40");
		}

		/// <summary>Drives (enter) up to the next turn and onto it.</summary>
		static RoadTurn EnterTurn()
		{
			while (!(Host.NextRoad is RoadTurn)) Host.Run("enter");
			// One more enter moves onto the turn; the cast throws if the last entered road is not
			// a turn.
			Host.Run("enter");
			return (RoadTurn)RoadFactory.Instance.LastEnteredRoad;
		}

		/// <summary>Holds on the turn just entered and lets go at the point given.</summary>
		static void Release(Vector3 at)
		{
			Host.Run("touch");
			At(at);
			Run("lift", "frames 1");
		}

		/// <summary>The car is 45 degrees into the turn.</summary>
		static void IntoTurn(RoadTurn turn)
		{
			// Mirrored turns (negative x scale) bend the other way, so the rotation sign flips.
			float side = turn.transform.localScale.x < 0 ? 45 : -45;
			// Rotates the vector from the pivot to the turn's origin by 45 degrees about z and
			// adds it back to the pivot.
			At(turn.GetPivotPoint().position + Quaternion.Euler(0, 0, side) * (turn.transform.position - turn.GetPivotPoint().position));
		}

		static void Perfect() { var turn = EnterTurn(); Release(turn.GetPerfectPoint().position); }

		/// <summary>
		/// Letting go at the turn's own position, away from the perfect point, leaves the streak at
		/// zero.
		/// </summary>
		static void Miss() { var turn = EnterTurn(); Release(turn.transform.position); }

		static List<string> Haptics()
		{
			// Drops the "Haptic: Trigger " prefix, leaving the haptic type name, such as
			// ImpactLight.
			return Engine.Records.Where(r => r.StartsWith("Haptic:")).Select(r => r.Substring("Haptic: Trigger ".Length)).ToList();
		}

		static bool Near(Color a, Color b)
		{
			// Sum of absolute channel differences under 0.001, since exact equality would fail on
			// float rounding.
			return Mathf.Abs(a.r - b.r) + Mathf.Abs(a.g - b.g) + Mathf.Abs(a.b - b.b) + Mathf.Abs(a.a - b.a) < 0.001f;
		}

		static bool Lit(Pin pin)
		{
			// A lit pin is drawn exactly white.
			return pin.GetComponent<SpriteRenderer>().color == Color.white;
		}

		[Fact]
		public void HoldingRopesTheCarToTheLitPinAndReleasingLightsTheNext()
		{
			Begin();
			// No pin is active until a turn comes up; ten frames later the upcoming turn's pin is
			// active and lit.
			Assert.Null(RoadFactory.Instance.GetActivePin());
			while (!(Host.NextRoad is RoadTurn)) Host.Run("enter");
			var turn = (RoadTurn)Host.NextRoad;
			Host.Run("frames 10");
			Assert.Same(turn.Pin, RoadFactory.Instance.GetActivePin());
			Assert.True(Lit(turn.Pin));

			var car = Host.Car;
			var rope = car.GetComponentInChildren<LineRenderer>();
			var joint = turn.Pin.GetComponent<HingeJoint2D>();
			var screech = Make.Get<AudioSource>(SoundManager.Instance, "tireSource");
			Host.Run("enter");
			IntoTurn(turn);
			Host.Run("touch");
			Assert.True(rope.enabled);
			// Position 1 is the rope's far end, set at the pin. While held, the hinge joint takes
			// the car's body, two wheel trails exist and the tire sound plays.
			Assert.Equal(turn.Pin.transform.position, rope.GetPosition(1));
			Assert.Same(car.GetComponent<Rigidbody2D>(), joint.connectedBody);
			Assert.Equal(2, car.GetComponentsInChildren<WheelTrail>().Length);
			Assert.True(screech.isPlaying);

			// Held past the turn up to the road before the next one, then let go.
			Host.Run("enter");
			while (!(Host.NextRoad is RoadTurn)) Host.Run("enter");
			// Releasing frees the joint, drops the rope, and moves the active pin to the next
			// road's.
			Run("lift", "frames 1");
			Assert.False(rope.enabled);
			Assert.Null(joint.connectedBody);
			Assert.False(car.HasActiveRopeConnection);
			Assert.Same(Host.NextRoad.Pin, RoadFactory.Instance.GetActivePin());
			Run("frames 10");
			Assert.True(Lit(Host.NextRoad.Pin));
			Assert.False(Lit(turn.Pin));
			Assert.False(screech.isPlaying);
			NoErrors();
		}

		/// <summary>A whole run of turns, past the first level transition: each turn's pin hooks the car as soon as it holds on it.</summary>
		[Fact]
		public void EveryTurnOfARunHooksItsPin()
		{
			Begin();
			var body = Host.Car.GetComponent<Rigidbody2D>();
			// 40 turns held and released at the perfect point are enough to pass at least one
			// level transition.
			for (int k = 0; k < 40; k++)
			{
				var turn = EnterTurn();
				IntoTurn(turn);
				Run("touch", "frames 1");
				Assert.Same(body, turn.Pin.GetComponent<HingeJoint2D>().connectedBody);
				At(turn.GetPerfectPoint().position);
				Run("lift", "frames 1");
			}
			Assert.True(RoadFactory.Instance.currentRoadLevel >= 1);
			NoErrors();
		}

		[Fact]
		public void EnteringATurnSetsTheScoreToItsIndexAndTheTrackRecycles()
		{
			Begin();
			var roads = Host.Roads;
			int count = roads.Count, turns = 0, recycled = 0;
			for (int k = 0; k < 12; k++)
			{
				var first = roads[0];
				Host.Run("enter");
				var road = RoadFactory.Instance.LastEnteredRoad;
				if (road is RoadTurn)
				{
					// A turn's index text counts the turns entered so far, and the score is set to
					// it.
					Assert.Equal(++turns, road.GetComponentInChildren<PointIndexText>().Index);
					Assert.Equal(turns, GameManager.Instance.Score);
				}
				Assert.Equal(count, roads.Count);
				// When no road left the front during this step, nothing was recycled.
				if (first == roads[0]) continue;
				// The oldest went back to the pool, from which it may come straight back as the newest road.
				recycled++;
				Assert.True(first.transform.parent == ObjectPooler.Instance.transform || first == roads.Last());
				// The newest road starts exactly where the one before it ends.
				Assert.Equal(roads[count - 1].transform.position, roads[count - 2].GetEndPoint().position);
				// A road comes out of the pool with its walls down, even one the car drove before.
				Assert.All(Make.Get<List<GameObject>>(roads.Last(), "Walls"), w => Assert.False(w.activeSelf));
			}
			// 12 enters must meet at least 3 turns and recycle at least 5 roads.
			Assert.True(turns >= 3 && recycled >= 5);
			NoErrors();
		}

		[Fact]
		public void ThreePerfectsInARowStartFeverAndAMissEndsIt()
		{
			Begin();
			var game = GameManager.Instance;
			var car = Host.Car;
			var text = Object.FindObjectOfType<PerfectText>().GetComponent<TextMeshProUGUI>();
			var carTrail = Make.Get<TrailRenderer>(car, "carTrail");
			for (int streak = 1; streak <= 4; streak++)
			{
				Perfect();
				Assert.Equal(streak, game.PerfectStreak);
				Assert.Equal("perfect <size=80%>x<size=100%>" + streak, text.text);
				Assert.Equal(streak >= 3, game.IsFeverMode);
			}
			// One haptic per perfect: ImpactLight, ImpactMedium, then Success for the third, which
			// starts fever, and ImpactHeavy for the fourth.
			Assert.Equal(new[] { "ImpactLight", "ImpactMedium", "Success", "ImpactHeavy" }, Haptics());
			Host.Run("frames 40");
			Assert.Equal(Vector3.one, text.transform.localScale);
			var level = RoadFactory.Instance.GetCurrentLevelColor();
			// In fever the dial is full, the trail takes the level colour at its longest time, and
			// the car and the next road show their perfect sprites.
			Assert.Equal(1f, game.FeverDial);
			Assert.True(Near(level, car.CurrentTrailColor));
			Assert.True(Near(level, carTrail.startColor));
			Assert.Equal(game.GameSettings.CarTrailMax, carTrail.time);
			Assert.Same(Data.Cars[0].PerfectImage, car.GetComponent<SpriteRenderer>().sprite);
			var road = Host.NextRoad;
			Assert.True(road.transform.Find("Perfect").GetComponent<SpriteRenderer>().enabled);
			Assert.False(road.transform.Find("Normal").GetComponent<SpriteRenderer>().enabled);

			// A single miss resets the streak and the dial, and puts the sprites and the road back
			// to normal.
			Miss();
			Host.Run("frames 40");
			Assert.Equal(0, game.PerfectStreak);
			Assert.False(game.IsFeverMode);
			Assert.Equal(0f, game.FeverDial);
			Assert.Same(Data.Cars[0].Image, car.GetComponent<SpriteRenderer>().sprite);
			Assert.False(road.transform.Find("Perfect").GetComponent<SpriteRenderer>().enabled);
			Assert.True(road.transform.Find("Normal").GetComponent<SpriteRenderer>().enabled);
			NoErrors();
		}

		/// <summary>Perfect only when let go near the perfect point (PerfectEndPointDistance) with the pivot distance within PerfectDistanceThreshold of the radius.</summary>
		[Theory]
		[InlineData(0.9f, 0f, 1f, true)]
		[InlineData(0.9f, 0f, 0.5f, false)]
		[InlineData(0f, 10f, 1f, true)]
		[InlineData(0f, 20f, 1f, false)]
		public void PerfectZoneIsNearThePerfectPointWithinTheRadiusThreshold(float outward, float degreesBack, float threshold, bool perfect)
		{
			Begin();
			// Set before the turn is entered, so the release is judged against it.
			Data.Settings.PerfectDistanceThreshold = threshold;
			var turn = EnterTurn();
			var pivot = turn.GetPivotPoint().position;
			// degreesBack rotates the arm from the pivot to the perfect point, with the sign
			// flipped on mirrored turns, and outward pushes the release along that arm. With
			// threshold 1, 0.9 outward is still perfect but not with 0.5; 10 degrees back is
			// perfect, 20 is not.
			var arm = Quaternion.Euler(0, 0, turn.transform.localScale.x < 0 ? -degreesBack : degreesBack) * (turn.GetPerfectPoint().position - pivot);
			Release(pivot + arm + arm.normalized * outward);
			Assert.Equal(perfect ? 1 : 0, GameManager.Instance.PerfectStreak);
		}

		/// <summary>The score's rise past 6 up to 65 makes the round harder: the car drives up to 1.4 times faster.</summary>
		[Fact]
		public void DifficultyFollowsTheScoreAndSpeedsTheCarUp()
		{
			Begin();
			var game = GameManager.Instance;
			var body = Host.Car.GetComponent<Rigidbody2D>();
			EnterTurn();
			// 150 frames let the speed settle at the base 5 while the difficulty is 0.
			Run("frames 150");
			Assert.Equal(0f, game.GlobalDifficulty);
			Assert.Equal(5f, body.velocity.magnitude, 0.01f);

			while (!(Host.NextRoad is RoadTurn)) Host.Run("enter");
			// Index 36 makes the score 36 on entry: (36 − 6) / 59 = 30/59 ≈ 0.508, and the speed
			// becomes 5 × Lerp(1, 1.4, 0.508) ≈ 6.02.
			Host.NextRoad.SetPointIndex(36, Color.white);
			EnterTurn();
			Run("frames 150");
			Assert.Equal(30f / 59f, game.GlobalDifficulty, 0.001f);
			Assert.Equal(5f * Mathf.Lerp(1f, 1.4f, 30f / 59f), body.velocity.magnitude, 0.01f);
		}

		/// <summary>Drives until the road just entered answers the check.</summary>
		static RoadObject EnterUntil(Func<RoadObject, bool> check)
		{
			// Enters at least once before the check is first made.
			do Host.Run("enter"); while (!check(RoadFactory.Instance.LastEnteredRoad));
			return RoadFactory.Instance.LastEnteredRoad;
		}

		[Fact]
		public void PastTheNextLevelsPointsTheTrackChangesLevel()
		{
			Begin();
			var factory = RoadFactory.Instance;
			var camera = Camera.main;
			var speed = Object.FindObjectOfType<SpeedParticle>().GetComponent<ParticleSystem>();
			var comment = Make.Get<TextMeshProUGUI>(ThrowCommentHandler.Instance, "perfectText").gameObject;
			while (!(Host.NextRoad != null && Host.NextRoad.IsLevelChangerBegin)) Host.Run("enter");
			Assert.True(factory.PointCount > Data.Levels[1].PointToChange);
			var begin = Host.NextRoad;
			// Each of the eight roads from the changer's start pushes the car and carries three
			// rubies; Cast throws if any of them is not straight.
			var transition = Host.Roads.Skip(Host.Roads.IndexOf(begin)).Take(8).Cast<RoadStraight>().ToList();
			Assert.All(transition, road => Assert.True(road.HasForce && road.GetComponentsInChildren<RubyItem>().Length == 3));

			Host.Run("enter");
			// Entering the start plays the speed particles at its position, shows the comment and
			// plays the LevelUp sound; the camera then widens to 10.5.
			Assert.True(speed.isPlaying);
			Assert.Equal(begin.transform.position, speed.transform.position);
			Assert.True(comment.activeSelf);
			Assert.Equal("LevelUp", Make.Get<AudioSource>(SoundManager.Instance, "effectSource").clip.name);
			Run("frames 70");
			Assert.Equal(10.5f, camera.orthographicSize, 0.01f);

			EnterUntil(road => road.IsLevelChangerMid);
			// At the middle road the particles stop and the background fades to the next level's
			// colour; at the end the camera is back at 8.5 and the level is 1.
			Assert.False(speed.isPlaying);
			Run("frames 70");
			Assert.True(Near(new Color(0.035f, 0.082f, 0.035f), camera.backgroundColor));

			EnterUntil(road => road.IsLevelChangerEnd);
			Run("frames 70");
			Assert.Equal(8.5f, camera.orthographicSize, 0.01f);
			Assert.Equal(1, factory.currentRoadLevel);
			NoErrors();
		}

		[Fact]
		public void TheCarPicksUpRubiesIntoTheSavedCurrency()
		{
			Begin();
			while (!(Host.NextRoad != null && Host.NextRoad.GetComponentInChildren<RubyItem>() != null)) Host.Run("enter");
			var rubies = Host.NextRoad.GetComponentsInChildren<RubyItem>();
			Assert.Equal(3, rubies.Length);
			Assert.Equal(0, CarUserDataManager.Instance.Currency);

			// Driving over the three rubies adds 3 to currency, saves it under CurrencyKey, and
			// returns each ruby to the pool inactive.
			Host.Run("enter");
			Assert.Equal(3, CarUserDataManager.Instance.Currency);
			Assert.Equal(3, PlayerPrefs.GetInt("CurrencyKey", 0));
			Assert.All(rubies, ruby => Assert.False(ruby.gameObject.activeSelf));
			Assert.All(rubies, ruby => Assert.Same(ObjectPooler.Instance.transform, ruby.transform.parent));
			NoErrors();
		}

		/// <summary>Rubies left on a road (one behind the car) go back to the pool with it.</summary>
		[Fact]
		public void RubiesLeftOnARoadGoBackToThePoolWithIt()
		{
			Begin();
			var road = Host.Roads[1];
			road.ShowRubies(2);
			var rubies = road.GetComponentsInChildren<RubyItem>();
			while (Host.Roads.IndexOf(road) is 0 or 1) Host.Run("enter");
			// The car never drove over these rubies, so currency stays 0.
			Assert.Equal(0, CarUserDataManager.Instance.Currency);
			Assert.All(rubies, ruby => Assert.False(ruby.gameObject.activeSelf));
			Assert.All(rubies, ruby => Assert.Same(ObjectPooler.Instance.transform, ruby.transform.parent));
		}

		[Fact]
		public void NewPlayersFirstTurnTeachesTapHoldAndRelease()
		{
			Begin(tutorialShown: false);
			var tutorial = GameManager.Instance.Tutorial;
			var group = tutorial.GetComponent<CanvasGroup>();
			Func<string, bool> shown = step => Make.Get<GameObject>(tutorial, step).activeSelf;
			var turn = EnterTurn();
			// On a new player's first turn the fixed step drops from the usual 0.02 to 0.01, and
			// after 30 frames time stops with tapAndHold shown.
			Assert.Equal(0.01f, Time.fixedDeltaTime, 0.0001f);
			Run("frames 30");
			Assert.Equal(0f, Time.timeScale);
			Assert.True(shown("tapAndHold"));
			Assert.Equal(1f, group.alpha);

			// Touching resumes time and hides the panel; lifting early stops time again and shows
			// the hold step.
			Run("touch", "frames 20");
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(0f, group.alpha);
			Run("lift", "frames 20");
			Assert.Equal(0f, Time.timeScale);
			Assert.True(shown("hold"));
			Run("touch", "frames 20");
			Assert.Equal(1f, Time.timeScale);
			Assert.False(shown("hold"));

			// Reaching the turn's end point stops time and shows the release step. Only the final
			// lift marks and saves the tutorial as shown, restores time and the fixed step, and
			// counts as a perfect.
			At(turn.GetEndPoint().position);
			Run("frames 20");
			Assert.Equal(0f, Time.timeScale);
			Assert.True(shown("release"));
			Assert.False(CarUserDataManager.Instance.IsTutorialShown);
			Run("lift", "frames 40");
			Assert.True(CarUserDataManager.Instance.IsTutorialShown);
			Assert.Equal(1, PlayerPrefs.GetInt("TutorialShown", 0));
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(0.02f, Time.fixedDeltaTime, 0.0001f);
			Assert.Equal(0f, group.alpha);
			Assert.Equal(1, GameManager.Instance.PerfectStreak);
			NoErrors();
		}

		/// <summary>A crash while the hold step shows ends the tutorial: time runs again with the finger up.</summary>
		[Fact]
		public void ACrashDuringTheTutorialsHoldLetsTimeRunAgain()
		{
			Begin(tutorialShown: false);
			EnterTurn();
			// Touch, crash into a wall, then lift: time and step come back, the hold step is
			// hidden, and the tutorial is not marked as shown.
			Run("frames 30", "touch", "frames 20", "wall", "lift", "frames 20");
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(0.02f, Time.fixedDeltaTime, 0.0001f);
			Assert.False(Make.Get<GameObject>(GameManager.Instance.Tutorial, "hold").activeSelf);
			Assert.False(CarUserDataManager.Instance.IsTutorialShown);
		}

		/// <summary>Each turn met without a hold halves the fixed step again; it stops at the engine's smallest step.</summary>
		[Fact]
		public void ANewPlayersTurnsWithoutAHoldKeepTheFixedStepAboveTheEnginesSmallest()
		{
			Begin(tutorialShown: false);
			// Twelve turns are entered without any hold before the step is read.
			for (int k = 0; k < 12; k++) EnterTurn();
			Run("frames 1");
			Assert.Equal(0.0001f, Time.fixedDeltaTime, 0.00001f);
		}

		[Fact]
		public void PlayersWhoSawTheTutorialDriveTheTurnAtFullTime()
		{
			Begin();
			EnterTurn();
			Run("frames 30");
			Assert.Equal(1f, Time.timeScale);
			// With the tutorial seen, time and the fixed step stay normal and the tutorial panel
			// stays hidden.
			Assert.Equal(0.02f, Time.fixedDeltaTime, 0.0001f);
			Assert.Equal(0f, GameManager.Instance.Tutorial.GetComponent<CanvasGroup>().alpha);
		}

		/// <summary>Every kind of road chains end to start. From level 3 on, a scaler road and 0.75-sized roads follow.</summary>
		[Fact]
		public void EveryRoadChainsEndToStartAndLevelThreeScalesDown()
		{
			Begin();
			// A fixed seed makes the 200 roads repeat from run to run, so the set of road kinds
			// seen is stable.
			UnityEngine.Random.InitState(2);
			var seen = new HashSet<string>();
			bool scaled = false;
			RoadObject last = Host.Roads.Last();
			for (int k = 0; k < 200; k++)
			{
				Host.Run("enter");
				var roads = Host.Roads;
				// Checks only the roads added since the last one checked.
				for (int i = roads.IndexOf(last) + 1; i < roads.Count; i++)
				{
					var road = last = roads[i];
					float scale = road.transform.localScale.y;
					seen.Add((road is RoadScaler ? "Scaler" : road.GetRoadType().ToString()) + (scale < 1 ? " small" : ""));
					// Roads up to and including the scaler have scale 1, and every road after it
					// has 0.75.
					Assert.Equal(scaled ? 0.75f : 1f, scale);
					scaled |= road is RoadScaler;
					var before = roads[i - 1].GetEndPoint();
					// Each road starts within 0.01 of the previous road's end point and continues
					// at its angle.
					Assert.True((road.transform.position - before.position).magnitude < 0.01f);
					Assert.Equal(0, Mathf.DeltaAngle(road.transform.eulerAngles.z, before.eulerAngles.z), 0.1f);
				}
			}
			Assert.Subset(seen, new HashSet<string> { "LeftHalfTurn", "RightHalfTurn", "LeftFullTurn", "RightFullTurn", "BackTurn_right", "BackTurn_left small", "Scaler", "Straight small", "LeftHalfTurn small" });
			// 200 enters with this seed end in level 3.
			Assert.Equal(3, RoadFactory.Instance.currentRoadLevel);
			NoErrors();
		}
	}
}
