/*
 * Builds, in one call to Make, the data the scenes read: a GameSettings asset, the cars, the
 * missions, the road levels and the daily reward amounts and images. Make has to run before a
 * scene is built, because Scenes copies Settings, Cars, Missions, Levels and DailyCarImages out of
 * these fields. Car and Mission create ScriptableObject instances and fill their fields, and Blank
 * makes the named empty sprites they need. Each call to Make replaces every list with new objects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Example
{
	/// <summary>What the game's assets would hold, made in code once per run (assets outlive scene reloads).</summary>
	public static class Data
	{
		public static GameSettings Settings;
		public static List<CarSetup> Cars;
		public static List<BaseMission> Missions;
		public static List<RoadLevelDetails> Levels;
		public static List<Sprite> DailyCarImages;
		/// <summary>
		/// Five amounts, one for each day button in the daily popup; Scenes passes the manager a
		/// copy of this list, not the list itself.
		/// </summary>
		public static readonly List<int> DailyRewards = new List<int> { 25, 50, 75, 100, 250 };
		/// <summary>
		/// One day in seconds (24 × 3600), which Scenes sets as the daily rewards timer.
		/// </summary>
		public const ulong DailyRewardSeconds = 86400;

		/// <summary>
		/// The sprites hold no pixels, so the name is all that tells them apart.
		/// </summary>
		public static Sprite Blank(string name) { return new Sprite { name = name }; }

		public static void Make()
		{
			var s = Settings = ScriptableObject.CreateInstance<GameSettings>();
			s.name = "GameSettings";
			// The curve starts at 0, peaks at 1 at t = 0.5 and returns to 0 at t = 1.
			s.CarMarketAnimation = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
			s.MaxCarAnimationHeight = 20;
			s.TireTrailMin = new Color(1, 1, 1, 0.3f);
			s.InactiveColor = Color.gray;
			s.ActiveColor = Color.white;
			s.CompletedColor = Color.green;
			s.SkippedColor = Color.yellow;
			s.ActiveMissionTextColor = Color.black;
			s.ActiveMissionProgressColor = Color.green;
			s.NonActiveMissionProgressColor = Color.gray;
			s.ActiveMissionProgressBackground = Blank("ActiveProgress");
			s.NonActiveMissionProgressBackground = Blank("InactiveProgress");
			s.BaseSkipPrice = 100;
			s.IncrementalSkipPrice = 50;

			// Id 4 is the default car (the saved selection falls back to it); the market lists them in this order.
			Cars = new List<CarSetup>
			{
				Car(4, CarUnlockType.Default, 0),
				Car(1, CarUnlockType.WithRubies, 250),
				Car(2, CarUnlockType.WithRubies, 500),
				Car(3, CarUnlockType.WithRubies, 1000),
				Car(5, CarUnlockType.VideoWatch, 3),
				Car(6, CarUnlockType.LikeSocial, 0, CarTypes.DefaultCar, "CarInstagram"),
				Car(7, CarUnlockType.DailyReward, 1),
				Car(8, CarUnlockType.DailyReward, 2),
				Car(9, CarUnlockType.DailyReward, 3),
				Car(10, CarUnlockType.VIP, 0, CarTypes.LightningCar),
				Car(11, CarUnlockType.VIP, 0, CarTypes.PinkCar),
				Car(12, CarUnlockType.VIP, 0, CarTypes.RetroCar),
			};
			// Picked by list position: Cars[6], Cars[7] and Cars[8] are the DailyReward cars with
			// ids 7, 8 and 9, so reordering Cars changes these images.
			DailyCarImages = new List<Sprite> { Cars[6].Image, Cars[7].Image, Cars[8].Image };

			// The two bools are IsAdditive and IsPersistent, in that order.
			Missions = new List<BaseMission>
			{
				Mission<BaseMission>("Pass 10 turns", MissionsType.Score, 10, 50, true, true),
				Mission<BaseMission>("Make 5 perfects", MissionsType.TotalPerfects, 5, 75, true, true),
				Mission<BaseMission>("Crash 3 times", MissionsType.Crashes, 3, 50, true, true),
				Mission<MaxValueMission>("Make 3 perfects in a row", MissionsType.MaxConsecPerfectCount, 3, 100, false, false),
				Mission<BaseMission>("Enter fever mode", MissionsType.TimesEnteredFever, 1, 100, true, true),
				Mission<BaseMission>("Start a round with 3 perfects", MissionsType.ConsecInitialPerfects, 3, 150, true, false),
				Mission<MaxValueMission>("Reach 15 without a perfect", MissionsType.ReachScoreWOPerfects, 15, 150, false, false),
				Mission<ExactValueMission>("Score exactly 7", MissionsType.Score, 7, 200, true, false),
			};

			Levels = new List<RoadLevelDetails>();
			// All levels share the same colours; only the threshold differs.
			foreach (int points in new[] { 0, 10, 25, 45, 70 })
				Levels.Add(new RoadLevelDetails { BackgroundColor = Color.black, TextColor = Color.white, PointToChange = points });
		}

		/// <summary>
		/// The name defaults to "Car" + id, so id 4 gives "Car4", with images "Car4" and
		/// "Car4Perfect"; a given key such as "CarInstagram" replaces that name, and Key always
		/// equals the name.
		/// </summary>
		static CarSetup Car(int id, CarUnlockType unlock, int value, CarTypes type = CarTypes.DefaultCar, string key = null)
		{
			var c = ScriptableObject.CreateInstance<CarSetup>();
			c.name = key ?? "Car" + id;
			c.Id = id;
			c.Key = c.name;
			c.UnlockType = unlock;
			c.ValueToUnlock = value;
			c.Type = type;
			c.Image = Blank(c.name);
			c.PerfectImage = Blank(c.name + "Perfect");
			return c;
		}

		/// <summary>
		/// T chooses the mission class that is created, and the result is returned as a
		/// BaseMission; the text serves as the asset name, the Name and the Description.
		/// </summary>
		static BaseMission Mission<T>(string text, MissionsType type, int target, int reward, bool additive, bool persistent) where T : BaseMission
		{
			var m = ScriptableObject.CreateInstance<T>();
			m.name = m.Name = m.Description = text;
			m.Type = type;
			m.Target = target;
			m.Reward = reward;
			m.IsAdditive = additive;
			m.IsPersistent = persistent;
			// "Pass 10 turns" gives "MissionScore10". The two Score missions stay apart only
			// because their targets (10 and 7) differ.
			m.SaveKey = "Mission" + type + target;
			return m;
		}
	}
}
