/*
 * Builds one settings row per config entry: a fixed-width label, then a control chosen by the
 * entry's value type. Add picks the control with a pattern match. Each helper wires its control so
 * an edit writes the entry, refreshes any text the row shows, and then calls
 * SettingsWindow.Changed so the change takes effect at once. Bool entries become on/off buttons,
 * ranged float and int entries become sliders, and Key entries become buttons that hand off to
 * SettingsWindow.BeginCapture. Vector2 entries become two 0–1 sliders, enum entries become buttons
 * that cycle values, and any other type shows its current value as read-only text.
 */
using System;
using System.Globalization;
using BepInEx.Configuration;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace PeakSuite.Core.Settings;

internal static class SettingRows
{
    private const float LabelWidth = 300f;
    private const float RowHeight = 46f;
    private const float WideControl = 0f;
    private const float ValueWidth = 80f;
    /// <summary>
    /// Derived from WideControl so the two axis sliders of a point row follow it; with WideControl
    /// at 0 this is also 0.
    /// </summary>
    private const float HalfSlider = WideControl / 2f;

    public static void Add(Transform list, ConfigEntryBase entry, SettingsWindow window)
    {
        RectTransform row = HudCard.Row("Row_" + entry.Definition.Key, list, 14f);
        row.gameObject.AddComponent<LayoutElement>().minHeight = RowHeight;

        TextMeshProUGUI label = SettingControls.Text(row, SettingLabel.For(entry), SettingControls.FontSize,
            TextAlignmentOptions.Left, HudStyle.PrimaryText);
        HudCard.FixSize(label, LabelWidth, RowHeight);

        switch (entry)
        {
            case ConfigEntry<bool> onOff:
                AddToggle(row, onOff, window);
                break;
            // A float or int entry gets a slider only when its description carries a range;
            // without one it falls to the default branch and, not being an enum, shows as plain
            // text.
            case ConfigEntry<float> number when number.Description.AcceptableValues is AcceptableValueRange<float> range:
                AddSlider(row, range.MinValue, range.MaxValue, false, number.Value,
                    value => number.Value = value, () => number.Value, number, window);
                break;
            case ConfigEntry<int> number when number.Description.AcceptableValues is AcceptableValueRange<int> range:
                AddSlider(row, range.MinValue, range.MaxValue, true, number.Value,
                    value => number.Value = Mathf.RoundToInt(value), () => number.Value, number, window);
                break;
            case ConfigEntry<Key> key:
                AddKey(row, key, window);
                break;
            case ConfigEntry<Vector2> point:
                AddPoint(row, point, window);
                break;
            default:
                if (entry.SettingType.IsEnum)
                {
                    AddEnum(row, entry, window);
                }
                else
                {
                    // Formatted with the invariant culture, so 0.5 reads "0.5" whatever the system
                    // locale; a null result becomes empty text.
                    SettingControls.Text(row, Convert.ToString(entry.BoxedValue, CultureInfo.InvariantCulture) ?? string.Empty,
                        SettingControls.FontSize, TextAlignmentOptions.Left, HudStyle.MutedText);
                }

                break;
        }
    }

    private static void AddToggle(Transform row, ConfigEntry<bool> entry, SettingsWindow window)
    {
        // Both locals are filled by the Button call below; Repaint closes over the variables, so
        // it sees them once that call returns.
        TextMeshProUGUI label = null!;
        Button button = null!;

        void Repaint()
        {
            label.text = entry.Value ? GameLanguage.Pick("開", "On") : GameLanguage.Pick("關", "Off");
            SettingControls.Tint(button, entry.Value ? SettingControls.OnColor : SettingControls.Idle);
        }

        button = SettingControls.Button(row, string.Empty, 110f, SettingControls.ControlHeight, () =>
        {
            entry.Value = !entry.Value;
            Repaint();
            window.Changed(entry);
        }, out label);
        // Needed once up front because the button is created with empty text and no tint.
        Repaint();
    }

    private static void AddSlider(Transform row, float min, float max, bool isWhole, float value, Action<float> write,
        Func<float> read, ConfigEntryBase entry, SettingsWindow window)
    {
        // Assigned after the slider is built; the callback captures the variable, so it reads the
        // value text created below.
        TextMeshProUGUI shown = null!;

        SettingControls.Slider(row, WideControl, min, max, isWhole, value, changed =>
        {
            write(changed);
            // Reads the entry back instead of echoing the slider, so the text shows what was
            // actually stored, such as the rounded int.
            shown.text = SettingControls.Number(read());
            window.Changed(entry);
        });

        shown = SettingControls.Text(row, SettingControls.Number(value), SettingControls.FontSize,
            TextAlignmentOptions.Right, HudStyle.HighlightText);
        HudCard.FixSize(shown, ValueWidth, RowHeight);
    }

    private static void AddKey(Transform row, ConfigEntry<Key> entry, SettingsWindow window)
    {
        TextMeshProUGUI label = null!;

        // The same label is handed to the window so the capture can show its prompt there and
        // later the bound key's name.
        SettingControls.Button(row, SettingControls.KeyName(entry.Value), WideControl, SettingControls.ControlHeight,
            () => window.BeginCapture(entry, label), out label);
    }

    private static void AddEnum(Transform row, ConfigEntryBase entry, SettingsWindow window)
    {
        TextMeshProUGUI label = null!;

        SettingControls.Button(row, SettingLabel.For((Enum)entry.BoxedValue), 220f, SettingControls.ControlHeight, () =>
        {
            Array values = Enum.GetValues(entry.SettingType);
            // Steps to the next declared value and wraps: with three values, index 2 gives (2 + 1)
            // % 3 = 0. A value not found gives -1 + 1 = 0, the first value.
            int index = (Array.IndexOf(values, entry.BoxedValue) + 1) % values.Length;
            entry.BoxedValue = values.GetValue(index);
            label.text = SettingLabel.For((Enum)entry.BoxedValue);
            window.Changed(entry);
        }, out label);
    }

    private static void AddPoint(Transform row, ConfigEntry<Vector2> entry, SettingsWindow window)
    {
        AddAxis(row, GameLanguage.Pick("左右", "x"), entry.Value.x,
            value => entry.Value = new Vector2(value, entry.Value.y), entry, window);
        AddAxis(row, GameLanguage.Pick("上下", "y"), entry.Value.y,
            value => entry.Value = new Vector2(entry.Value.x, value), entry, window);
    }

    private static void AddAxis(Transform row, string axis, float value, Action<float> write, ConfigEntryBase entry,
        SettingsWindow window)
    {
        TextMeshProUGUI label = SettingControls.Text(row, axis, SettingControls.SmallFontSize, TextAlignmentOptions.Right,
            HudStyle.MutedText);
        HudCard.FixSize(label, 36f, RowHeight);

        SettingControls.Slider(row, HalfSlider, 0f, 1f, false, value, changed =>
        {
            // Keeps three decimals: 0.12345 becomes 123.45, rounds to 123, and is stored as 0.123.
            write(Mathf.Round(changed * 1000f) / 1000f);
            window.Changed(entry);
        });
    }
}
