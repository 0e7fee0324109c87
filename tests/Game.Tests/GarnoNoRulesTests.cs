/*
 * Checks the plain rules of the GarnoNo helpers: economy formulas and per-level tables, upgrade
 * levels kept in PlayerPrefs, angle and vector maths, weighted random picks, ulong interpolation,
 * and the number, ordinal, colour and line extensions. Detail builds an EconomyDetail asset from
 * three parts: a multiplier for index 0, a multiplier for every other index, and the base value of
 * each index. The economy and upgrade tests put two such assets into an EconomyHelper before they
 * ask for prices and powers.
 */
using System.Linq;
using Example;
using GarnoNo;
using GarnoNo.Economy;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GarnoNoRulesTests : StandInTest
	{
		/// <summary>
		/// Only index 0 uses first and every later index uses other, so a test can tell the two
		/// multipliers apart by the index it asks for.
		/// </summary>
		static EconomyDetail Detail(float first, float other, params double[] values)
		{
			var d = ScriptableObject.CreateInstance<EconomyDetail>();
			d.FirstBaseValue = first;
			d.BaseValue = other;
			d.EconomyValues = values.ToList();
			return d;
		}

		[Fact]
		public void FormulaHelperTruncatesAndScalesLinearly()
		{
			// 10 × 1.5² is 22.5: the ulong form truncates it to 22, while the precise form keeps
			// 22.5 to five places.
			Assert.Equal(22UL, FormulaHelper.CalculateValue(10, 1.5f, 2));
			Assert.Equal(22.5, FormulaHelper.CalculateValuePrecise(10, 1.5f, 2), 5);
			// The linear value is the product of the three arguments, 5 × 3 × 2 = 30, so a zero
			// factor gives 0.
			Assert.Equal(30.0, FormulaHelper.CalculateLinearValue(5, 3, 2));
			Assert.Equal(0.0, FormulaHelper.CalculateLinearValue(5, 0, 2));
		}

		[Fact]
		public void EconomyHelperPricesAndPowersPerLevelWithTheLevelFloor()
		{
			var helper = new GameObject("Economy").AddComponent<EconomyHelper>();
			Make.Set(helper, "powerDetails", Detail(2f, 3f, 10, 1));
			Make.Set(helper, "priceDetails", Detail(1.5f, 2f, 10, 100));

			// Index 0 grows by FirstBaseValue, the others by BaseValue; level -1 is table level 0.
			Assert.Equal(10UL, helper.GetPowerForLevel(0, -1));
			// The exponent is the level plus one. Level 1 gives 10 × 2² = 40 for power and 10 ×
			// 1.5² = 22.5, cut to 22, for price. At index 1 the price is 100 × 2² = 400.
			Assert.Equal(40UL, helper.GetPowerForLevel(0, 1));
			Assert.Equal(22UL, helper.GetPriceForLevel(0, 1));
			Assert.Equal(400UL, helper.GetPriceForLevel(1, 1));
			// A formula value below the level is raised to the level.
			Assert.Equal(5UL, helper.GetValue(1, Detail(1f, 1f, 0, 2), 5));
		}

		[Fact]
		public void UpgradeableItemLoadsIncreasesAndCompletes()
		{
			var helper = new GameObject("Economy").AddComponent<EconomyHelper>();
			Make.Set(helper, "powerDetails", Detail(2f, 2f, 10));
			Make.Set(helper, "priceDetails", Detail(2f, 2f, 100));
			var setup = ScriptableObject.CreateInstance<UpgradeableItemSetup>();
			setup.SaveKey = "engine";
			setup.MaxLevel = 2;
			// Init reads back this stored 0 under the save key as the current level.
			PlayerPrefs.SetInt("engine", 0);

			var item = new UpgradeableItem<UpgradeableItemSetup> { Setup = setup };
			item.Init();
			Assert.Equal(0, item.CurrentLevel);
			// Level 0 means exponent 1, so the price is 100 × 2 = 200 and the power is 10 × 2 =
			// 20.
			Assert.Equal(200UL, item.GetCurrentPrice(0));
			Assert.Equal(20.0, item.GetCurrentPower(0));

			item.IncreaseLevel();
			// IncreaseLevel writes the new level straight back under the save key.
			Assert.Equal(1, PlayerPrefs.GetInt("engine"));
			Assert.Equal(400UL, item.GetCurrentPrice(0));
			Assert.False(item.IsCompleted());
			item.IncreaseLevel();
			// With MaxLevel 2, the item counts as completed once the level reaches 2, and not
			// before.
			Assert.True(item.IsCompleted());

			var fresh = new UpgradeableItem<UpgradeableItemSetup> { Setup = ScriptableObject.CreateInstance<UpgradeableItemSetup>() };
			fresh.Setup.SaveKey = "other";
			// Without Init the level stays at -1, and such an item is not completed.
			Assert.Equal(-1, fresh.CurrentLevel);
			Assert.False(fresh.IsCompleted());
		}

		[Fact]
		public void HelperAnglesAndDirections()
		{
			// Degrees run from 0 to 360, so straight down reads 270 rather than -90, while
			// AngleBetweenVector2 gives the signed -90.
			Assert.Equal(270f, Helper.DirectionToDegree(new Vector2(0, -1)), 3);
			Assert.Equal(180f, Helper.DirectionToDegree(new Vector2(-1, 0)), 3);
			Assert.Equal(45f, Helper.DirectionToDegree(new Vector2(1, 1).normalized), 3);
			var dir = Helper.DegreeToDirection(90);
			Assert.Equal(0f, dir.x, 4);
			Assert.Equal(1f, dir.y, 4);
			Assert.Equal(-90f, Helper.AngleBetweenVector2(Vector2.zero, new Vector2(0, -1)), 3);
			Assert.Equal(90f, Helper.AngleBetweenVector3(Vector3.zero, Vector3.up), 3);
			Assert.Equal(90f, new Vector2(1, 0).AngleTo(new Vector2(0, 1)), 3);
		}

		[Fact]
		public void HelperWeightedRandomIndex()
		{
			// No weights, null weights or all-zero weights give -1 instead of an index.
			Assert.Equal(-1, Helper.GetPriorityRandomIndex());
			Assert.Equal(-1, Helper.GetPriorityRandomIndex(null));
			Assert.Equal(-1, Helper.GetPriorityRandomIndex(0, 0));
			var picks = Enumerable.Range(0, 2000).Select(_ => Helper.GetPriorityRandomIndex(1, 3)).ToList();
			Assert.All(picks, p => Assert.InRange(p, 0, 1));
			// Weights 1 and 3 give index 1 in three draws out of four, about 1500 of 2000, and the
			// band allows 150 either way for chance.
			Assert.InRange(picks.Count(p => p == 1), 1350, 1650);
			// A zero weight is never picked, first or later.
			Assert.All(Enumerable.Range(0, 200), _ => Assert.Equal(1, Helper.GetPriorityRandomIndex(0, 1)));
			Assert.All(Enumerable.Range(0, 200), _ => Assert.NotEqual("b", Helper.GetPriorityRandom(new[] { "a", "b", "c" }, s => s == "b" ? 0 : 2)));
			Assert.Equal(0, Helper.Sum(null));
		}

		[Fact]
		public void HelperUlongLerpAndInverseLerp()
		{
			Assert.Equal(50UL, Helper.Lerp(0UL, 100UL, 0.5f));
			// t is clamped to 0..1, so t = 2 stops at the upper bound 100.
			Assert.Equal(100UL, Helper.Lerp(0UL, 100UL, 2f));
			Assert.Equal(0.5f, Helper.InverseLerp(10UL, 20UL, 15UL));
			// Equal endpoints give 1 whatever the value, and a value below the range clamps to 0.
			Assert.Equal(1f, Helper.InverseLerp(7UL, 7UL, 3UL));
			Assert.Equal(0f, Helper.InverseLerp(10UL, 20UL, 5UL));
			Assert.Equal(20UL, Helper.Clamp(10UL, 20UL, 25UL));
			Assert.InRange(Helper.Random(5UL, 10UL), 5UL, 10UL);
		}

		[Fact]
		public void ExtensionMethodsBetweenAbbreviationAndOrder()
		{
			// Between leaves out its bounds unless the third argument asks for them.
			Assert.False(5.Between(1, 5));
			Assert.True(5.Between(1, 5, true));
			Assert.True(2.5f.Between(1f, 5f));
			Assert.Equal("999", 999.AbbrivateNum());
			// Abbreviations keep three significant digits: 1500 is 1.50k, 12345 is 12.3k and
			// 123456 is 123k, while a number below 1000 stays plain.
			Assert.Equal("1.50k", 1500.AbbrivateNum());
			Assert.Equal("12.3k", 12345UL.AbbrivateNum());
			Assert.Equal("123k", 123456.0.AbbrivateNum());
			Assert.Equal("1st", 1.GetOrderText());
			// Eleven to thirteen take "th" even past a hundred, so 112 gives 112th but 121 gives
			// 121st.
			Assert.Equal("112th", 112.GetOrderText());
			Assert.Equal("121st", 121.GetOrderText());
			Assert.Equal("23rd", 23.GetOrderText());
		}

		[Fact]
		public void ExtensionMethodsDistributeColoursAndLines()
		{
			// Distribute is random, so the split is checked twenty times: two parts, each from 3
			// to 7, summing to 10.
			for (int i = 0; i < 20; i++)
			{
				var parts = 10.Distribute(2);
				Assert.Equal(2, parts.Length);
				Assert.InRange(parts[0], 3, 7);
				Assert.Equal(10, parts.Sum());
			}
			Assert.Equal(new[] { 7 }, 7.Distribute(1));
			Assert.Equal(3, 1.Distribute(3).Sum());

			var red = 0xFF0000FFu.ToColor();
			// The uint is read as RRGGBBAA, so 0xFF0000FF is opaque red.
			Assert.Equal(new Color(1, 0, 0, 1), red);
			Assert.Equal(0.5f, new Color(1, 1, 1, 1).ChangeAlpha(0.5f).a);

			var p = new Vector3(3, 4, 0).NearestPointOnLine(Vector3.zero, new Vector3(2, 0, 0));
			// The line runs on past its end points. (3,4,0) against the segment to (2,0,0) lands
			// at x = 3, and a point behind the ray's origin lands at x = -3.
			Assert.Equal(new Vector3(3, 0, 0), p);
			Assert.Equal(new Vector3(-3, 0, 0), new Vector3(-3, 1, 0).NearestPointOnLine(new Ray(Vector3.zero, Vector3.right)));
			Assert.Equal(2f, new Vector3(1, 0, 0).DistanceToLine(Vector3.zero, new Vector3(0, 2, 0)), 4);
		}
	}
}
