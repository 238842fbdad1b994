/*
 * Defines the base for switchable features, each tied to a BepInEx config section named by its Id
 * and applied through Harmony. Bind creates the Enabled switch and then lets a subclass add its
 * own options, so Enabled stays unset until Bind runs. ApplyOnce calls the subclass's Apply at
 * most once per instance.
 */
using System.Collections.Generic;
using BepInEx.Configuration;
using HarmonyLib;

namespace PeakSuite.Core;

internal abstract class Feature
{
    public abstract string Id { get; }
    public abstract string ChineseName { get; }
    public string DisplayName => GameLanguage.Pick(ChineseName, SettingLabel.Words(Id));
    protected abstract string Description { get; }
    protected virtual bool EnabledByDefault => true;
    public ConfigEntry<bool> Enabled { get; private set; } = null!;
    public bool IsApplied { get; private set; }

    public void Bind(ConfigFile config)
    {
        Enabled = config.Bind(Id, "Enabled", EnabledByDefault,
            new ConfigDescription(Description, null, new SettingLabel("啟用")));
        BindOptions(config);
    }

    public void ApplyOnce(Harmony harmony)
    {
        if (IsApplied)
        {
            return;
        }

        Apply(harmony);
        // This is set only after Apply returns, so if Apply throws, a later ApplyOnce call tries
        // again.
        IsApplied = true;
    }

    protected abstract void Apply(Harmony harmony);

    /// <summary>
    /// Moves an entry that still holds <paramref name="oldDefault"/> to the
    /// entry's current default. Any other value is left as it is.
    /// </summary>
    protected static void FollowMovedDefault<T>(ConfigEntry<T> entry, T oldDefault)
    {
        // Example: the old default was 1.5 and the default is now 2. A stored 1.5 becomes 2, while
        // a stored 3 is left alone.
        var same = EqualityComparer<T>.Default;
        if (!same.Equals(entry.Value, oldDefault))
        {
            return;
        }
        // DefaultValue is typed as object, so a default that is not a T makes the method do
        // nothing.
        if (entry.DefaultValue is not T defaultValue)
        {
            return;
        }
        if (!same.Equals(entry.Value, defaultValue))
        {
            entry.Value = defaultValue;
        }
    }

    protected virtual void BindOptions(ConfigFile config)
    {
    }

    /// <summary>
    /// Binds an option in this feature's section, with its Chinese label.
    /// </summary>
    protected ConfigEntry<T> Bind<T>(ConfigFile config, string key, T defaultValue, string chinese, string description, AcceptableValueBase? range = null) =>
        config.Bind(Id, key, defaultValue, new ConfigDescription(description, range, new SettingLabel(chinese)));
}

internal static class GameLanguage
{
    /// <summary>
    /// Either Chinese variant, traditional or simplified, counts as Chinese.
    /// </summary>
    public static bool IsChinese => LocalizedText.CURRENT_LANGUAGE is LocalizedText.Language.TCN or LocalizedText.Language.SCN;
    public static string Pick(string chinese, string english) => IsChinese ? chinese : english;
}
