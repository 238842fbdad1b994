/*
 * Turns game afflictions into short bilingual sentences for the item stats display, using only
 * each affliction's own fields. Describe matches on the concrete affliction type and hands off to
 * a helper for each kind, and those helpers share the formatting functions at the bottom. Stored
 * values are fractions of a status bar, so the helpers multiply them by 100 to show points. Rates
 * that depend on the damage setting pass through ItemEffects.WithDamageSetting before they are
 * formatted. Types Describe does not match, and over-time effects with no rate or no duration,
 * give null.
 */
using System.Globalization;
using PeakSuite.Core;
using UnityEngine;

namespace PeakSuite.Features.ItemStats
{
    // Describes an affliction from its own values and never names an item,
    // so every item carrying it reads the same way.
    internal static class AfflictionText
    {
        /// <summary>
        /// Returns null for any affliction type without a case, so callers must handle null and
        /// skip the line.
        /// </summary>
        public static string Describe(Peak.Afflictions.Affliction affliction)
        {
            // Formatted once from totalTime and shared by most cases; cases built on another
            // duration, such as lowGravTime, format their own.
            string seconds = Seconds(affliction.totalTime);
            switch (affliction)
            {
                case Peak.Afflictions.Affliction_FasterBoi faster:
                    return FasterBoi(faster, seconds);
                case Peak.Afflictions.Affliction_InfiniteStamina infinite:
                    // The `as` cast gives null when the drowsy follow-up is missing or of another
                    // type, and InfiniteStamina then describes only the stamina part.
                    return InfiniteStamina(infinite.totalTime, infinite.climbDelay,
                        infinite.drowsyAffliction as Peak.Afflictions.Affliction_AdjustDrowsyOverTime);
                case Peak.Afflictions.Affliction_LowGravity lowGravity:
                    return LowGravity(lowGravity.lowGravAmount, seconds);
                case Peak.Afflictions.Affliction_Invincibility:
                    return Pick("無敵 " + seconds + " 秒：詛咒與石化以外的狀態都不會增加", "Invincible for " + seconds + " s: no status rises except curse and petrify");
                case Peak.Afflictions.Affliction_AdjustColdOverTime cold:
                    // OverTime can return null, so these two cases can give null even though the
                    // type matched.
                    return OverTime(CharacterAfflictions.STATUSTYPE.Cold, cold.statusPerSecond, cold.totalTime);
                case Peak.Afflictions.Affliction_AdjustDrowsyOverTime drowsy:
                    return OverTime(CharacterAfflictions.STATUSTYPE.Drowsy, drowsy.statusPerSecond, drowsy.totalTime);
                case Peak.Afflictions.Affliction_PoisonOverTime poison:
                    // The poison lasts only for the part of totalTime after the delay, so 10 s in
                    // total with a 2 s delay reads as 2 s of waiting and 8 s of poison.
                    return DelayedPoison(
                        poison.delayBeforeEffect,
                        poison.statusPerSecond,
                        poison.totalTime - poison.delayBeforeEffect
                    );
                case Peak.Afflictions.Affliction_HealAll healAll:
                    // Points turns the stored fraction into points, so a maxHealing of 0.5 reads
                    // as 50.
                    return Pick("治療最多 " + Points(healAll.maxHealing) + " 點，依序是受傷、孢子、中毒、寒冷、炎熱、睏倦", "Heals up to " + Points(healAll.maxHealing) + ": injury, spores, poison, cold, heat, drowsiness in that order");
                case Peak.Afflictions.Affliction_Chaos chaos:
                    return Pick("清除所有狀態（含詛咒），再隨機加上約 " + Points(chaos.statusAmountAverage) + " 點的各種狀態；額外體力變成隨機值，平均 " + Points(chaos.averageBonusStamina), "Clears every status (curse too), then adds about " + Points(chaos.statusAmountAverage) + " of random statuses; extra stamina becomes random, " + Points(chaos.averageBonusStamina) + " on average");
                case Peak.Afflictions.Affliction_Blind:
                    return Pick("失明 " + seconds + " 秒", "Blind for " + seconds + " s");
                case Peak.Afflictions.Affliction_Numb:
                    return Pick("麻木 " + seconds + " 秒：看不到自己的體力條", "Numb for " + seconds + " s: your stamina bar is hidden");
                case Peak.Afflictions.Affliction_NoHunger:
                    return Pick(seconds + " 秒內不會餓", "No hunger for " + seconds + " s");
                case Peak.Afflictions.Affliction_Sunscreen:
                    return Pick("防曬 " + seconds + " 秒：烈日不會讓你變熱，熔岩等其他熱源照常", "Sunscreen for " + seconds + " s: the sun no longer heats you; lava and other heat still do");
                case Peak.Afflictions.Affliction_RadiateInfiniteStam radiant:
                    return Pick(seconds + " 秒內，周圍 " + Meters(radiant.radius) + " 內的人（含自己）體力無限", "For " + seconds + " s everyone within " + Meters(radiant.radius) + " (you too) has infinite stamina");
                case Peak.Afflictions.Affliction_MassSuperJump superJump:
                    return Pick("周圍 " + Meters(superJump.radius) + " 內的人（含自己）被往上彈，接著低重力 " + Seconds(superJump.lowGravTime) + " 秒", "Launches everyone within " + Meters(superJump.radius) + " (you too) upward, then low gravity for " + Seconds(superJump.lowGravTime) + " s");
                case Peak.Afflictions.Affliction_DoubleJumpAmulet extraJump:
                    return Pick("在空中可以再跳 " + extraJump.stacks + " 次", extraJump.stacks + " extra jump(s) in mid-air");
                case Peak.Afflictions.Affliction_Exhaustion exhaustion:
                    return Pick(seconds + " 秒內消耗 " + Points(exhaustion.drainAmount) + " 體力", "Drains " + Points(exhaustion.drainAmount) + " stamina over " + seconds + " s");
                case Peak.Afflictions.Affliction_BingBongShield:
                    return Pick("拿在手上時無敵", "Invincible while held");
                default:
                    return null;
            }
        }

        // Without a drowsy follow-up only the stamina part is described.
        public static string InfiniteStamina(float totalTime, float climbDelay,
            Peak.Afflictions.Affliction_AdjustDrowsyOverTime drowsyAfter)
        {
            string text = Pick("體力無限 " + Seconds(totalTime) + " 秒", "Infinite stamina for " + Seconds(totalTime) + " s");
            // The follow-up is mentioned only when both its rate and its duration are positive.
            if (drowsyAfter != null && drowsyAfter.statusPerSecond > 0f && drowsyAfter.totalTime > 0f)
            {
                string rate = Points(ItemEffects.WithDamageSetting(CharacterAfflictions.STATUSTYPE.Drowsy, drowsyAfter.statusPerSecond));
                text += Pick("，結束後睏倦每秒 +" + rate + "，持續 " + Seconds(drowsyAfter.totalTime) + " 秒", ", then drowsiness +" + rate + "/s for " + Seconds(drowsyAfter.totalTime) + " s");
            }
            return text + ClimbDelay(climbDelay);
        }

        /// <summary>
        /// Standalone wording; AlsoStopsOngoingPoison below is the same fact worded as a suffix to
        /// append to another sentence.
        /// </summary>
        public static string StopsOngoingPoison
        {
            get { return Pick("停止正在發作的中毒與殭屍咬傷", "Stops poison and zombie bites still taking effect"); }
        }

        public static string AlsoStopsOngoingPoison
        {
            get { return Pick("，並停止正在發作的中毒與殭屍咬傷", ", and stops poison and zombie bites still taking effect"); }
        }

        // The rate and total describe the poison itself, after any delay.
        public static string DelayedPoison(float delay, float perSecond, float poisonSeconds)
        {
            // A negative poison duration, when the delay is longer than totalTime, is clamped to
            // zero here so the total cannot go negative. For example, 0.02 per second for 5 s
            // gives a raw 0.1, which Points shows as 10 before the setting adjustment.
            float total = ItemEffects.WithDamageSetting(CharacterAfflictions.STATUSTYPE.Poison, perSecond * Mathf.Max(0f, poisonSeconds));
            string per = Points(ItemEffects.WithDamageSetting(CharacterAfflictions.STATUSTYPE.Poison, perSecond));
            // Delays of 0.05 s or less are treated as no delay, so float noise does not produce a
            // "starts after 0 s" phrase.
            return delay > 0.05f
                ? Pick(Seconds(delay) + " 秒後開始中毒，每秒 +" + per + "，持續 " + Seconds(poisonSeconds) + " 秒，共 +" + Points(total), "Poison starts after " + Seconds(delay) + " s: +" + per + "/s for " + Seconds(poisonSeconds) + " s, +" + Points(total) + " in all")
                : Pick("中毒每秒 +" + per + "，持續 " + Seconds(poisonSeconds) + " 秒，共 +" + Points(total), "Poison +" + per + "/s for " + Seconds(poisonSeconds) + " s, +" + Points(total) + " in all");
        }

        private static string FasterBoi(Peak.Afflictions.Affliction_FasterBoi faster, string seconds)
        {
            string text = Pick("加速 " + seconds + " 秒：移動 +" + Percent(faster.moveSpeedMod) + "、攀爬 +" + Percent(faster.climbSpeedMod) + "，睏倦 −50 且期間不會睏", "Speed boost for " + seconds + " s: movement +" + Percent(faster.moveSpeedMod) + ", climbing +" + Percent(faster.climbSpeedMod) + ", drowsiness −50 and none while it lasts");
            // Drowsiness at the end is mentioned only above 0.0005, which is 0.05 points, since
            // anything smaller would round to nothing.
            if (faster.drowsyOnEnd > 0.0005f)
            {
                string drowsy = Points(ItemEffects.WithDamageSetting(CharacterAfflictions.STATUSTYPE.Drowsy, faster.drowsyOnEnd));
                text += Pick("；結束時睏倦 +" + drowsy, "; drowsiness +" + drowsy + " when it ends");
            }
            return text + ClimbDelay(faster.climbDelay);
        }

        private static string LowGravity(int amount, string seconds)
        {
            // The multipliers are read from the local character's balloons component; when there
            // is no local character, only the duration is shown.
            CharacterBalloons balloons = Character.localCharacter != null
                ? Character.localCharacter.refs.balloons
                : null;
            if (balloons == null)
            {
                return Pick("低重力 " + seconds + " 秒", "Low gravity for " + seconds + " s");
            }
            // The multipliers grow linearly with the stack amount: a lowGravFloatAmount of 0.25
            // with amount 2 gives 1 + 0.5 = 1.5.
            float fall = 1f + balloons.lowGravFloatAmount * amount;
            float jump = 1f + balloons.lowGravJumpAmount * amount;
            return Pick("低重力 " + seconds + " 秒：重力 ×" + Factor(fall) + "、跳躍 ×" + Factor(jump), "Low gravity for " + seconds + " s: gravity ×" + Factor(fall) + ", jump ×" + Factor(jump));
        }

        private static string OverTime(CharacterAfflictions.STATUSTYPE type, float perSecond, float seconds)
        {
            // A rate under 0.00005, which is 0.005 points, or a duration that isn't positive
            // describes nothing, so the caller gets null.
            if (Mathf.Abs(perSecond) < 0.00005f || seconds <= 0f)
            {
                return null;
            }
            float per = ItemEffects.WithDamageSetting(type, perSecond);
            string name = ItemStatsText.Status(type);
            // The total is the adjusted rate times the duration: +0.01 per second for 30 s shows
            // +1 per second and +30 in all.
            return Pick(name + "每秒 " + Signed(per) + "，持續 " + Seconds(seconds) + " 秒，共 " + Signed(per * seconds), name + " " + Signed(per) + "/s for " + Seconds(seconds) + " s, " + Signed(per * seconds) + " in all");
        }

        private static string ClimbDelay(float delay)
        {
            // Below 0.05 s the suffix is empty, so callers can always append the result.
            return delay > 0.05f
                ? Pick("（" + Seconds(delay) + " 秒後或開始攀岩時才開始計時）", " (the timer starts after " + Seconds(delay) + " s or once you climb)")
                : string.Empty;
        }

        private static string Pick(string chinese, string english)
        {
            // The Chinese text is always the first argument, and the English text the second.
            return GameLanguage.Pick(chinese, english);
        }

        private static string Points(float fraction)
        {
            // Afflictions store values as fractions of a full bar, which is 100 points.
            return HudFormat.Points(fraction * 100f);
        }

        private static string Signed(float fraction)
        {
            return HudFormat.SignedPoints(fraction * 100f);
        }

        private static string Percent(float modifier)
        {
            // The modifier is a fraction, so 0.25 becomes "25%" after rounding to the nearest
            // whole number.
            return Mathf.RoundToInt(modifier * 100f).ToString(CultureInfo.InvariantCulture) + "%";
        }

        // Rounded to two decimals so float noise does not show.
        private static string Factor(float value)
        {
            // For example, 1.499998 becomes 1.5 and shows as "1.5", and 2.0 shows as "2" because
            // "0.##" drops trailing zeros.
            return (Mathf.Round(value * 100f) / 100f).ToString("0.##", CultureInfo.InvariantCulture);
        }

        private static string Meters(float radius)
        {
            return HudFormat.Meters(HudFormat.WorldToMeters(radius));
        }

        public static string Seconds(float seconds)
        {
            // Negative durations show as 0. Whole values show without a decimal. Values under 10
            // that aren't whole keep one decimal, so 2.5 shows as "2.5". Values of 10 or more
            // round to a whole number, so 12.7 shows as "13".
            float rounded = Mathf.Max(0f, seconds);
            return rounded < 10f && !Mathf.Approximately(rounded, Mathf.Round(rounded))
                ? rounded.ToString("0.#", CultureInfo.InvariantCulture)
                : Mathf.RoundToInt(rounded).ToString(CultureInfo.InvariantCulture);
        }
    }
}
