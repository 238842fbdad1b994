using System;
using Peak.Afflictions;
using PeakSuite.Core;
using UnityEngine;

namespace PeakSuite.Features.ItemStats;

/// <summary>
/// What a fresh mushroom does THIS run, for the card, read from the game's mushroom manager.
/// </summary>
internal readonly struct MushroomEffect
{
    /// <summary>
    /// Stamina units from the manager are scaled by this step. For example, 3 units give 3 × 0.05 =
    /// 0.15 of the full bar.
    /// </summary>
    private const float ExtraStaminaPerStep = 0.05f;
    // The mushroom's effect lands three seconds after it is eaten.
    private const float EffectDelaySeconds = 3f;

    private const CharacterAfflictions.STATUSTYPE Hunger = CharacterAfflictions.STATUSTYPE.Hunger;
    private const CharacterAfflictions.STATUSTYPE Injury = CharacterAfflictions.STATUSTYPE.Injury;
    private const CharacterAfflictions.STATUSTYPE Poison = CharacterAfflictions.STATUSTYPE.Poison;
    private const CharacterAfflictions.STATUSTYPE Spores = CharacterAfflictions.STATUSTYPE.Spores;

    private MushroomEffect(int effect, float extraStamina)
    {
        Effect = effect;
        ExtraStamina = extraStamina;
    }

    /// <summary>The value `Action_RandomMushroomEffect` feeds its switch, 0 to 9.</summary>
    public int Effect { get; }

    /// <summary>Maximum stamina added alongside the effect, as a fraction of full.</summary>
    public float ExtraStamina { get; }

    /// <summary>The status bars the effect moves, value then unit (the unit is a fraction of
    /// the full bar). Only the remedy and the spores move a bar; every other effect moves none.</summary>
    public (CharacterAfflictions.STATUSTYPE, float)[] StatusChanges => Effect switch
    {
        4 => RemedyChanges,
        8 => SporeChanges,
        _ => NoChanges,
    };

    // The remedy takes 15% off hunger, injury and poison.
    private static readonly (CharacterAfflictions.STATUSTYPE, float)[] RemedyChanges =
    {
        (Hunger, -0.15f),
        (Injury, -0.15f),
        (Poison, -0.15f),
    };

    // The spores add 25% of the bar at once.
    private static readonly (CharacterAfflictions.STATUSTYPE, float)[] SporeChanges =
    {
        (Spores, 0.25f),
    };

    /// <summary>
    /// A shared empty array means StatusChanges never returns null. All three arrays are shared, so
    /// callers must not write into them.
    /// </summary>
    private static readonly (CharacterAfflictions.STATUSTYPE, float)[] NoChanges = Array.Empty<(CharacterAfflictions.STATUSTYPE, float)>();

    /// <summary>
    /// Returns false when the mushroom data is missing, so the caller can drop the row
    /// instead of inventing an effect.
    /// </summary>
    public static bool TryRead(Action_RandomMushroomEffect action, out MushroomEffect result)
    {
        // Every false return leaves result as default.
        result = default;

        // The debug effect ignores mushroomTypeIndex and adds no extra stamina.
        if (action.useDebugEffect)
        {
            // Debug override applies the whole time, independent of which mushroom is held.
            result = new MushroomEffect(action.debugEffect, 0f);
            return true;
        }

        MushroomManager? manager = MushroomManager.instance;
        if (manager == null || manager.mushroomEffects is null || manager.mushroomEffects.Length == 0)
        {
            return false;
        }

        // The modulo wraps the type index onto the table. For example, index 12 with 10 effects
        // gives 2. C# % keeps the sign of the dividend, so a negative index stays negative and is
        // rejected below.
        int index = action.mushroomTypeIndex % manager.mushroomEffects.Length;
        if (index < 0)
        {
            return false;
        }

        // A missing or shorter stamina array means no extra stamina, not a failed read.
        int staminaUnits = (manager.mushroomStamAmt is not null && index < manager.mushroomStamAmt.Length)
            ? manager.mushroomStamAmt[index]
            : 0;

        result = new MushroomEffect(manager.mushroomEffects[index], staminaUnits * ExtraStaminaPerStep);
        return true;
    }

    /// <summary>
    /// The whole verdict: whether this run's mushroom helps or hurts, and what the effect is
    /// when there is something to add. The sign follows the game's own good and bad lists.
    /// </summary>
    public string? Describe()
    {
        bool good = Array.IndexOf(Action_RandomMushroomEffect.GoodEffects, Effect) >= 0;
        bool bad = Array.IndexOf(Action_RandomMushroomEffect.BadEffects, Effect) >= 0;

        // An effect on neither list gets no row at all.
        if (!good && !bad)
        {
            return null;
        }

        // An effect found on both lists counts as good.
        string verdict = good
            ? Pick("這一局是好菇", "Good this run")
            : Pick("這一局是壞菇", "Bad this run");

        string? detail = Detail();
        if (detail is null)
        {
            return verdict;
        }

        // Chinese joins with a full-width colon. English joins with a dash glyph, falling back to
        // "-".
        return verdict + Pick("：", " " + HudStyle.Glyph('—', "-") + " ") + detail;
    }

    /// <summary>null when nothing can be said (a case not listed below).</summary>
    private string? Detail()
    {
        // Effect 8 has no case, so the spores show the verdict alone. Their bar change comes
        // through StatusChanges.
        switch (Effect)
        {
            case 0: // GoodMushroom_A_InfiniteStamina
                return Delayed(AfflictionText.Describe(new Affliction_InfiniteStamina(4f)));
            case 1: // GoodMushroom_B_Speed
                {
                    Affliction_FasterBoi boost = new()
                    {
                        moveSpeedMod = 0.5f,
                        climbSpeedMod = 1.5f,
                    };
                    boost.totalTime = 5f;
                    boost.climbDelay = 1f;
                    return Delayed(AfflictionText.Describe(boost));
                }
            case 2: // GoodMushroom_C_LowGravity
                return Delayed(AfflictionText.Describe(new Affliction_LowGravity(3, 15f)));
            case 3: // GoodMushroom_D_Invincibility
                {
                    Affliction invincibility = new Affliction_Invincibility();
                    invincibility.totalTime = 10f;
                    return AfflictionText.Describe(invincibility);
                }
            case 4: // GoodMushroom_E_Remedy
                return AfflictionText.StopsOngoingPoison;
            case 5: // BadMushroom_A_Explode
                return Delayed(Pick(
                    "孢子爆炸：自己被往上炸飛，附近的人被震開",
                    "a spore blast launches you upward and knocks back anyone nearby"));
            case 6: // BadMushroom_B_Blind
                {
                    Affliction blind = new Affliction_Blind();
                    blind.totalTime = 60f;
                    return Delayed(AfflictionText.Describe(blind));
                }
            case 7: // BadMushroom_C_Nauseous
                return Delayed(Pick(
                    "摔倒，" + AfflictionText.Seconds(8f) + " 秒後才爬得起來",
                    "you fall over and stay down for " + AfflictionText.Seconds(8f) + " s"));
            case 9: // BadMushroom_E_Numb
                {
                    Affliction numb = new Affliction_Numb();
                    numb.totalTime = 60f;
                    return Delayed(AfflictionText.Describe(numb));
                }
            default:
                return null;
        }
    }

    // Prefixes the text with the delay before the effect lands; no text stays no text.
    private static string? Delayed(string? text)
    {
        if (text is null)
        {
            return null;
        }

        // In English this reads "after <seconds> s: <text>", with the three-second delay formatted
        // by AfflictionText.
        string seconds = AfflictionText.Seconds(EffectDelaySeconds);
        return Pick(
            seconds + " 秒後" + text,
            "after " + seconds + " s: " + text);
    }

    private static string Pick(string chinese, string english) =>
        GameLanguage.Pick(chinese, english);
}
