using System.Collections.Generic;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;

namespace PeakSuite.Core {
/// <summary>A user facing toggle persisted under its Id in config.</summary>
internal abstract class Feature {
	public abstract string Id { get; }
	public abstract string ChineseName { get; }
	/// <summary>
	/// The English label falls back to the Id split into words.
	/// </summary>
	public string DisplayName => GameLanguage.Pick(ChineseName, SettingLabel.Words(Id));
	protected abstract string Description { get; }
	protected virtual bool EnabledByDefault => true;
	public ConfigEntry<bool> Enabled { get; private set; }
	public bool IsApplied { get; private set; }

	public void Bind(ConfigFile config) {
		Enabled = config.Bind(Id, "Enabled", EnabledByDefault,
			new ConfigDescription(Description, null, new SettingLabel("啟用")));
		BindOptions(config);
	}

	/// <summary>
	/// Patches are installed at most once. Turning Enabled off does not unpatch, so each patch has
	/// to check Enabled itself.
	/// </summary>
	public void ApplyOnce(Harmony harmony) {
		if (IsApplied)
			return;
		Apply(harmony);
		IsApplied = true;
	}

	protected virtual void BindOptions(ConfigFile config) { }

	/// <summary>Quietly switch an entry saved for an earlier default to the current one.</summary>
	protected static void FollowMovedDefault<T>(ConfigEntry<T> entry, T oldDefault) {
		var comparer = EqualityComparer<T>.Default;
		// This only rewrites a value that still equals the old default and differs from the new
		// one. With old J and new K, a saved J becomes K and a saved L stays.
		if (comparer.Equals(entry.Value, oldDefault) && entry.DefaultValue is T current && !comparer.Equals(entry.Value, current))
			entry.Value = current;
	}

	protected ConfigEntry<T> Bind<T>(ConfigFile config, string key, T defaultValue, string chinese, string description, AcceptableValueBase range = null) {
		return config.Bind(Id, key, defaultValue, new ConfigDescription(description, range, new SettingLabel(chinese)));
	}

	protected abstract void Apply(Harmony harmony);
}

internal static class GameLanguage {
	/// <summary>
	/// Both Traditional and Chinese count as Chinese.
	/// </summary>
	public static bool IsChinese => LocalizedText.CURRENT_LANGUAGE is LocalizedText.Language.Traditional or LocalizedText.Language.Chinese;
	public static string Pick(string chinese, string english) => IsChinese ? chinese : english;
}
}
