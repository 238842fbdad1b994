using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace PeakSuite.Core;

/// <summary>
/// The icon each status segment on the stamina bar uses. The icons are read off the game's own bar and
/// cached until that bar changes.
/// </summary>
internal static class StatusIcons
{
    private static readonly Dictionary<CharacterAfflictions.STATUSTYPE, Sprite> Icons = new();

    private static StaminaBar? source;
    private static Sprite? extraStamina;

    public static Sprite? For(CharacterAfflictions.STATUSTYPE type)
    {
        Refresh();
        // Unity's null check also drops sprites that were destroyed after caching.
        return Icons.TryGetValue(type, out Sprite icon) && icon != null ? icon : null;
    }

    public static Sprite? ExtraStamina
    {
        get
        {
            Refresh();
            // A destroyed sprite is turned into a real null here, so callers using ?. or "is null"
            // see no icon.
            return extraStamina != null ? extraStamina : null;
        }
    }

    /// <summary>
    /// Every segment the bar draws: the <see cref="BarAffliction"/> components under the bar's parent and the
    /// petrification segment, reached through <see cref="StaminaBar.petrifyAffliction"/>.
    /// </summary>
    public static List<BarAffliction> FindSegments(StaminaBar bar)
    {
        List<BarAffliction> segments = new();
        // The parent is searched so segments that sit beside the bar are found. A bar without a
        // parent searches only itself.
        Transform root = bar.transform.parent != null ? bar.transform.parent : bar.transform;
        foreach (BarAffliction segment in root.GetComponentsInChildren<BarAffliction>(true))
        {
            if (segment != null && !segments.Contains(segment))
            {
                segments.Add(segment);
            }
        }

        // Added separately in case the petrify segment does not sit under the searched root.
        if (bar.petrifyAffliction != null && !segments.Contains(bar.petrifyAffliction))
        {
            segments.Add(bar.petrifyAffliction);
        }

        return segments;
    }

    public static CharacterAfflictions.STATUSTYPE TypeOf(BarAffliction segment)
    {
        return segment.isPetrify ? CharacterAfflictions.STATUSTYPE.Petrify : segment.afflictionType;
    }

    private static void Refresh()
    {
        StaminaBar? vanilla = GUIManager.instance != null ? GUIManager.instance.bar : null;
        // The cache is keyed on the bar instance. A different bar clears it and reads the icons
        // again.
        if (vanilla == source)
        {
            return;
        }

        source = vanilla;
        Icons.Clear();
        extraStamina = null;

        if (vanilla == null)
        {
            return;
        }

        foreach (BarAffliction segment in FindSegments(vanilla))
        {
            if (segment.icon != null && segment.icon.sprite != null)
            {
                // If two segments share a type, the later one's sprite wins.
                Icons[TypeOf(segment)] = segment.icon.sprite;
            }
        }

        if (vanilla.extraStaminaIcon != null)
        {
            extraStamina = vanilla.extraStaminaIcon.sprite;
        }
    }
}
