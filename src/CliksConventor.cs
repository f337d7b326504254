/*
 * Divides clicks by 1000 per suffix step, stopping at T, then rounds to two decimals: 1234567890
 * gives 1.23B and 2.5e15 gives 2500T.
 */
using System;
using System.Globalization;

public static class CliksConventor
{
	static readonly string[] suffixes = { "", "K", "M", "B", "T" };

	public static string ClicksToString (double clicks)
	{
		int step = 0;
		while (clicks >= 1000 && step < suffixes.Length - 1) {
			clicks /= 1000;
			step++;
		}
		return Math.Round (clicks, 2).ToString (CultureInfo.InvariantCulture) + suffixes [step];
	}
}
