using System.Globalization;
using UnityEngine;

namespace PeakSuite.Core {
static class HudFormat {
	public const float PointsPerBar = 100f;

	/// <summary>
	/// Countdown rounds up, so 0.2 s shows 0:01 until it reaches zero. Elapsed rounds down.
	/// Negative input shows zero.
	/// </summary>
	public static string Countdown(float seconds) => Clock(Mathf.Max(0, Mathf.CeilToInt(seconds)), false);
	public static string Elapsed(float seconds) => Clock(Mathf.Max(0, Mathf.FloorToInt(seconds)), true);
	public static string Points(float points) {
		float value = Mathf.Round(points * 10f) / 10f;
		// A decimal appears only when needed: 12.04 gives "12" and 12.36 gives "12.4".
		return value.ToString(Mathf.Approximately(value, Mathf.Round(value)) ? "F0" : "F1", CultureInfo.InvariantCulture);
	}
	/// <summary>
	/// The sign is chosen before rounding, so -0.04 prints "-0".
	/// </summary>
	public static string SignedPoints(float points) => (points >= 0f ? "+" : "-") + Points(Mathf.Abs(points));
	public static float WorldToMeters(float units) => units * CharacterStats.unitsToMeters;
	public static string Meters(float meters) => Mathf.RoundToInt(meters).ToString(CultureInfo.InvariantCulture) + " m";

	private static string Clock(int totalSeconds, bool alwaysHours) {
		int hours = totalSeconds / 3600, minutes = totalSeconds % 3600 / 60, seconds = totalSeconds % 60;
		if (alwaysHours) return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
		// 3725 s gives "1:02:05" and 65 s gives "1:05". Elapsed always shows hours, as in
		// "00:01:05".
		return hours > 0 ? string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}", hours, minutes, seconds) : string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}", minutes, seconds);
	}
}
}
