/*
 * Extracts the trailing number from underscore-separated tier names and evaluates comparisons
 * written as operator strings on IComparable values.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class OffersUtils
{
	private static Dictionary<string, int> tierNums;

	public static int GetTierNum(string usedTier)
	{
		int result = -1;
		try
		{
			string[] array = usedTier.Split('_');
			// Only the text after the last underscore is parsed, so "tier_3" gives 3; a
			// non-numeric tail makes TryParse set result to 0, not -1.
			int.TryParse(array[array.Length - 1], out result);
		}
		catch (Exception ex)
		{
			// Reached when the name is null, and the result then stays -1.
			RaldanoBridge.SendEvent(string.Format("GetTierNum{0}", ex.Message), 0L);
			Logger.LogErrorFormat("FAILURE: GetTierNum error: {0}", "OFFERS_PROVIDER", ex.Message);
		}
		return result;
	}

	public static bool Compare<T>(string op, T left, T right) where T : IComparable<T>
	{
		switch (op)
		{
		case "<":
			return left.CompareTo(right) < 0;
		case ">":
			return left.CompareTo(right) > 0;
		case "<=":
			return left.CompareTo(right) <= 0;
		case ">=":
			return left.CompareTo(right) >= 0;
		case "==":
		case "=":
			return left.Equals(right);
		case "!=":
			return !left.Equals(right);
		default:
			throw new ArgumentException(string.Format("Invalid comparison operator: {0}", op), "op");
		}
	}
}
