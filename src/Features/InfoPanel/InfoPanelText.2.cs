using UnityEngine;
using PeakSuite.Core;

namespace PeakSuite.Features.InfoPanel {
    /// <summary>The card's labels.</summary>
    internal static class InfoPanelText {
        public static string Map => GameLanguage.Pick("地圖", "Map");
        public static string Height => GameLanguage.Pick("高度", "Height");
        public static string Time => GameLanguage.Pick("時間", "Time");
        public static string Campfire => GameLanguage.Pick("營火", "Campfire");
        public static string FogName => GameLanguage.Pick("濃霧", "Fog");

        /// <summary>
        /// The day number goes in unchanged; whichever number RunInfo reports is shown as is.
        /// </summary>
        public static string Day(int day) => GameLanguage.Pick($"第 {day} 天", $"Day {day}");
        public static string Daytime => GameLanguage.Pick("白天", "Day");
        public static string Nighttime => GameLanguage.Pick("夜晚", "Night");
        /// <summary>
        /// The order differs by language, so the already formatted metres string is passed in whole
        /// rather than being joined outside.
        /// </summary>
        public static string ToGo(string meters) => GameLanguage.Pick("還差 " + meters, meters + " to go");
        public static string Nightfall(string countdown) =>
            GameLanguage.Pick(countdown + " 後入夜", "night in " + countdown);
        public static string Dawn(string countdown) =>
            GameLanguage.Pick(countdown + " 後天亮", "dawn in " + countdown);
        public static string ColdNight => GameLanguage.Pick("夜晚寒冷", "cold night");

        /// <summary>What the rising hazard is called: lava, Gloom or Lost Souls.</summary>
        public static string HazardName(LavaRising.RisingFieldType kind) => kind switch {
            LavaRising.RisingFieldType.Gloom => GameLanguage.Pick("愁霧", "Gloom"),
            LavaRising.RisingFieldType.LostSouls => GameLanguage.Pick("亡魂", "Lost souls"),
            _ => GameLanguage.Pick("岩漿", "Lava")
        };

        /// <summary>What the fog is doing, and how long until it does the next thing.</summary>
        public static string FogStatus(FogState fog) => fog.Phase switch {
            FogPhase.WaitingForTeam => GameLanguage.Pick("等全隊往上爬才開始", "starts once everyone moves on"),
            FogPhase.Waiting => GameLanguage.Pick(HudFormat.Countdown(fog.Seconds) + " 後開始上升",
                "rises in " + HudFormat.Countdown(fog.Seconds)) + (fog.IsPaused ? GameLanguage.Pick("（休息中暫停）", " (paused while resting)") : string.Empty),
            FogPhase.Approaching => GameLanguage.Pick(HudFormat.Countdown(fog.Seconds) + " 後到你這裡",
                "reaches you in " + HudFormat.Countdown(fog.Seconds)),
            FogPhase.Engulfed => GameLanguage.Pick("你在霧中", "you are in the fog"),
            _ => GameLanguage.Pick("已籠罩這一段", "covers this section")
        };

        /// <summary>What the lava, Gloom or Lost Souls field is doing, and how long until it reaches you.</summary>
        public static string RisingStatus(RisingState rising) => rising.Phase switch {
            RisingPhase.Dormant => GameLanguage.Pick("還沒觸發", "not triggered yet"),
            RisingPhase.Waiting => GameLanguage.Pick(HudFormat.Countdown(rising.Seconds) + " 後上升",
                "rises in " + HudFormat.Countdown(rising.Seconds)),
            RisingPhase.Rising => GameLanguage.Pick(HudFormat.Countdown(rising.Seconds) + " 後到你腳下",
                "reaches you in " + HudFormat.Countdown(rising.Seconds)),
            RisingPhase.AboveYou => GameLanguage.Pick("已高過你", "above you"),
            _ => GameLanguage.Pick("已升到頂", "fully risen")
        };
    }
}
