/*
 * Turns numbers into display text: large counts get a K, M, B or T suffix, second counts become
 * clock strings, and booleans become 1 or 0.
 */
using System;

public static class FormatUtility
{
    public enum TimeFormat
    {
        MS,
        HMS,
    }

    private static readonly string[] metricPrefixes = { "", "K", "M", "B", "T" };

    /// <summary>
    /// 1234 stays "1234"; from 10000 on the value is cut to thousands, millions and so on: "12K",
    /// "3M".
    /// </summary>
    public static string FormatWithMetricPrefix(long value)
    {
        var prefix = 0;
        // Integer division truncates toward zero, so 12345 becomes 12 and prints "12K". The loop
        // stops at "T", so larger values keep extra digits.
        while (Math.Abs(value) >= 10000 && prefix < metricPrefixes.Length - 1)
        {
            value /= 1000;
            prefix++;
        }
        return value + metricPrefixes[prefix];
    }

    public static string FormatTime(long seconds, TimeFormat format)
    {
        // Negative seconds clamp to zero.
        var time = TimeSpan.FromSeconds(Math.Max(0, seconds));
        if (format == TimeFormat.HMS)
        {
            // Uses total hours, so 90000 seconds prints "25:00:00" instead of wrapping at a day.
            return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
        }
        // Uses total minutes, so 3725 seconds prints "62:05".
        return string.Format("{0:00}:{1:00}", (int)time.TotalMinutes, time.Seconds);
    }

    public static int ToInt(bool value)
    {
        return value ? 1 : 0;
    }
}
