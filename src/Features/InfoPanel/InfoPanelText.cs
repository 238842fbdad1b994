using PeakSuite.Core;
using UnityEngine;
using static PeakSuite.Core.GameLanguage;

namespace PeakSuite.Features.InfoPanel;

/// <summary>
/// The wording the card shows, as Chinese and English pairs that switch with the game's
/// language.
/// </summary>
internal static class InfoPanelText
{
    /// <summary>
    /// These are properties, not cached fields, so each read picks the current language and the
    /// card follows a language change mid-run.
    /// </summary>
    public static string Map => Pick("地圖", "Map");
    public static string Height => Pick("高度", "Height");
    public static string Time => Pick("時間", "Time");
    public static string Campfire => Pick("營火", "Campfire");
    public static string FogName => Pick("濃霧", "Fog");

    /// <summary>
    /// The Chinese wording places the number between 第 and 天.
    /// </summary>
    public static string Day(int day) => Pick($"第 {day} 天", $"Day {day}");
    public static string Daytime => Pick("白天", "Day");
    public static string Nighttime => Pick("夜晚", "Night");

    /// <summary>Distance still to climb.</summary>
    public static string ToGo(string meters) => Pick(
        "還差 " + meters,
        meters + " to go");

    /// <summary>How long until night falls.</summary>
    public static string Nightfall(string countdown) => Pick(
        countdown + " 後入夜",
        "night in " + countdown);

    /// <summary>How long until dawn.</summary>
    public static string Dawn(string countdown) => Pick(
        countdown + " 後天亮",
        "dawn in " + countdown);

    public static string ColdNight => Pick("夜晚寒冷", "cold night");

    /// <summary>The hazard's name on the card.</summary>
    public static string HazardName(LavaRising.RisingFieldType kind)
    {
        // Every kind other than Gloom and LostSouls, including any unlisted one, is shown as lava.
        return kind switch
        {
            LavaRising.RisingFieldType.Gloom => Pick("愁霧", "Gloom"),
            LavaRising.RisingFieldType.LostSouls => Pick("亡魂", "Lost souls"),
            _ => Pick("岩漿", "Lava"),
        };
    }

    /// <summary>
    /// Where the fog row's countdown stands: the team that has not all moved on yet, the
    /// wait, how long until the fog reaches you, in the fog, or covering the section.
    /// </summary>
    public static string FogStatus(FogState fog)
    {
        // The last arm catches every remaining phase and reports the fog as covering the section.
        return fog.Phase switch
        {
            FogPhase.WaitingForTeam => Pick("等全隊往上爬才開始", "starts once everyone moves on"),
            FogPhase.Waiting => Pick(
                $"{HudFormat.Countdown(fog.Seconds)} 後開始上升",
                $"rises in {HudFormat.Countdown(fog.Seconds)}")
                + (fog.IsPaused ? Pick("（休息中暫停）", " (paused while resting)") : string.Empty),
            FogPhase.Approaching => Pick(
                $"{HudFormat.Countdown(fog.Seconds)} 後到你這裡",
                $"reaches you in {HudFormat.Countdown(fog.Seconds)}"),
            FogPhase.Engulfed => Pick("你在霧中", "you are in the fog"),
            _ => Pick("已籠罩這一段", "covers this section"),
        };
    }

    /// <summary>
    /// Where the hazard row's countdown stands: not triggered, waiting, rising (and how long),
    /// above you, or fully risen.
    /// </summary>
    public static string RisingStatus(RisingState rising)
    {
        // Every phase not listed above falls through to "fully risen".
        return rising.Phase switch
        {
            RisingPhase.Dormant => Pick("還沒觸發", "not triggered yet"),
            RisingPhase.Waiting => Pick(
                $"{HudFormat.Countdown(rising.Seconds)} 後上升",
                $"rises in {HudFormat.Countdown(rising.Seconds)}"),
            RisingPhase.Rising => Pick(
                $"{HudFormat.Countdown(rising.Seconds)} 後到你腳下",
                $"reaches you in {HudFormat.Countdown(rising.Seconds)}"),
            RisingPhase.AboveYou => Pick("已高過你", "above you"),
            _ => Pick("已升到頂", "fully risen"),
        };
    }
}
