using System.Globalization;
using UnityEngine;

namespace PeakSuite.Core;

/// <summary>One number format for every HUD, so nothing disagrees about rounding.</summary>
internal static class HudFormat
{
    /// <summary>
    /// Game points one stamina bar covers.
    /// </summary>
    public const float PointsPerBar = 100f;

    /// <summary>The smallest value the bar reading reports: 0.5 of a point.</summary>
    private const float MinimumBarValue = 0.005f;

    /// <summary>
    /// Always ticks at least once where it is still greater than zero, so a countdown never
    /// sits on 0 while it is still running.
    /// </summary>
    public static string Countdown(float seconds)
    {
        // Rounds up, so 0.2 s shows "0:01" and 59.2 s shows "1:00". Negative input shows "0:00".
        return Clock(Mathf.Max(0, Mathf.CeilToInt(seconds)), alwaysHours: false);
    }

    public static string Elapsed(float seconds)
    {
        // Rounds down, so a second shows only once it has fully passed.
        return Clock(Mathf.Max(0, Mathf.FloorToInt(seconds)), alwaysHours: true);
    }

    /// <summary>One decimal, but whole numbers are not given a trailing ".0".</summary>
    public static string Points(float points)
    {
        // The value is rounded to tenths before the whole-number test, so 2.96 gives "3" rather
        // than "3.0", and 2.94 gives "2.9". Invariant culture keeps "." as the separator in every
        // locale.
        float rounded = Mathf.Round(points * 10f) / 10f;
        string pattern = Mathf.Approximately(rounded, Mathf.Round(rounded)) ? "F0" : "F1";
        return rounded.ToString(pattern, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A bar fraction as points with the given number of decimals (0 to 2); empty below the
    /// smallest reported value.
    /// </summary>
    public static string BarValue(float fraction, int decimals)
    {
        // Example: 0.004 gives an empty string, and 0.256 with one decimal gives "25.6". A
        // decimals value of 5 is treated as 2.
        if (fraction < MinimumBarValue)
        {
            return string.Empty;
        }

        float points = fraction * PointsPerBar;
        string pattern = "F" + Mathf.Clamp(decimals, 0, 2).ToString(CultureInfo.InvariantCulture);
        return points.ToString(pattern, CultureInfo.InvariantCulture);
    }

    /// <summary>"+" or "-" followed by the magnitude, for breakdown deltas.</summary>
    public static string SignedPoints(float points)
    {
        // Zero counts as positive and reads "+0".
        return (points >= 0f ? "+" : "-") + Points(Mathf.Abs(points));
    }

    /// <summary>
    /// The game's own scene-to-metre factor, read off CharacterStats rather than lifted as a
    /// number.
    /// </summary>
    public static float WorldToMeters(float units)
    {
        return units * CharacterStats.unitsToMeters;
    }

    public static string Meters(float meters)
    {
        return Mathf.RoundToInt(meters).ToString(CultureInfo.InvariantCulture) + " m";
    }

    /// <summary>
    /// Keeps numbers together by wrapping in a nobr tag every number that carries a space or
    /// starts with a sign, so a line break cannot separate a figure from its label or sign.
    /// Tags already in the text are left untouched.
    /// </summary>
    public static string KeepNumbersTogether(string text)
    {
        return string.IsNullOrEmpty(text) ? text : NumberOrTag.Replace(text, KeepTogether);
    }

    private static string KeepTogether(System.Text.RegularExpressions.Match match)
    {
        // A match is never empty: a tag holds at least its angle brackets and a number at least
        // one digit, so value[0] always exists. A label match ends in a space, so "HP +12.5/s" is
        // wrapped whole while a bare "12" is left as it is.
        string value = match.Value;

        // A tag passes through untouched, and a number with no break opportunity anywhere in it
        // is already whole.
        bool changesSomething = value.IndexOf(' ') >= 0 || value[0] switch
        {
            '+' or '-' or '×' or '−' => true,
            _ => false,
        };

        return match.Groups["tag"].Success || !changesSomething ? value : "<nobr>" + value + "</nobr>";
    }

    private static string Clock(int totalSeconds, bool alwaysHours)
    {
        // Hours are not wrapped at 24. Example: 3725 s gives "01:02:05" when hours are forced and
        // "1:02:05" otherwise, and 125 s gives "2:05".
        int hours = totalSeconds / 3600;
        int minutes = (totalSeconds % 3600) / 60;
        int seconds = totalSeconds % 60;

        if (alwaysHours)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
        }

        return hours > 0
            ? string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}", hours, minutes, seconds)
            : string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}", minutes, seconds);
    }

    /// <summary>
    /// Either a tag, passed through untouched, or a number that is not to be broken across a line:
    /// an optional one- or two-character label followed by a space, an optional sign, the number
    /// itself, and an optional trailing unit such as "/s" or "m", optionally after a space. Tags
    /// come first so that a closing tag is never read as a label followed by a slash.
    /// </summary>
    private static readonly System.Text.RegularExpressions.Regex NumberOrTag = new(
        @"(?<tag><[^>]*>)|(?:[^\s<>]{1,2} )?[-+−×]?\d+(?:\.\d+)?(?: ?(?:/s|m|s|%|秒))?",
        System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.CultureInvariant
    );
}
