/*
 * Growth formulas: exponential base × multiplier^level, returned as ulong or double, and linear
 * initial × level × multiplier.
 */
using UnityEngine;

namespace GarnoNo
{
	public static class FormulaHelper
	{
		public static ulong CalculateValue(double baseValue, float multiplier, int level)
		{
			// The cast truncates: base 10, multiplier 1.5 and level 2 give 22.5, which is returned
			// as 22.
			ulong val = (ulong)(baseValue * Mathf.Pow(multiplier, level));

			return val;
		}

		public static double CalculateValuePrecise(double baseValue, float multiplier, int level)
		{
			double val = baseValue * Mathf.Pow(multiplier, level);

			return val;
		}

		public static double CalculateLinearValue(double initialValue, int level, float multiplier = 1)
		{
			double	val = initialValue * level * multiplier;

			return val;
		}
	}
}
