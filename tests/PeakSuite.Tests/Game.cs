using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx.Bootstrap;
using BepInEx.Logging;
using HarmonyLib;
using PeakSuite;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace PeakSuite.Tests;

/// <summary>
/// The plug-in loaded once per test run, as BepInEx loads it, with the game's HUD and a local scout:
/// Harmony patches are process-wide, so every test shares this one load.
/// </summary>
public sealed class Game
{
    public static readonly string ConfigDirectory = Path.Combine(Path.GetTempPath(), "PeakSuite.Tests", Guid.NewGuid().ToString("N"));

    public static readonly List<string> Log = new();

    public Game()
    {
        ManualLogSource.LineWritten += line => { lock (Log) Log.Add(line); };
        // One feature starts disabled in the file, to be switched on from the settings window below.
        Directory.CreateDirectory(ConfigDirectory);
        File.WriteAllText(ConfigPath, "[ThrowPreview]\nEnabled = false\n");
        Plugin = Chainloader.LoadPlugin<Plugin>(ConfigDirectory);
        // The scout samples its input before the HUD reads it, as in the game.
        Scout = NewScout("Scout");
        Gui = new GameObject("GUIManager").AddComponent<GUIManager>();
        Character.localCharacter = Scout;
        Character.observedCharacter = Scout;
        Frame();

        ThrowPreviewPatchedAtLoad = Harmony.GetPatchInfo(AccessTools.Method(typeof(Item), "RPC_SetThrownData")) != null;
        Tap(Key.F4);
        Click("Throw preview");
        Click("On", "Off");
        Click("General");
        Tap(Key.F4);
        Run(0.3f);
    }

    /// <summary>Whether the feature disabled in the file had patches before the window switched it on.</summary>
    public bool ThrowPreviewPatchedAtLoad { get; }

    public Plugin Plugin { get; }
    public GUIManager Gui { get; }
    public Character Scout { get; }

    public string ConfigPath => Path.Combine(ConfigDirectory, Plugin.Id + ".cfg");

    public static Character NewScout(string name) => new GameObject(name).AddComponent<Character>();

    public static void Frame(float seconds = 1f / 60f) => EngineLoop.Frame(seconds);

    /// <summary>Runs frames for the given seconds of game time.</summary>
    public static void Run(float seconds)
    {
        for (float t = 0f; t < seconds; t += 1f / 60f) Frame();
    }

    /// <summary>Clicks the first settings-window button labelled with one of these texts.</summary>
    private static void Click(params string[] labels) =>
        UnityEngine.Object.FindObjectsByType<Button>(FindObjectsSortMode.None)
            .First(button => labels.Contains(button.GetComponentsInChildren<TextMeshProUGUI>().Last().text))
            .onClick.Invoke();

    /// <summary>Presses a key for one frame, then releases it on the next.</summary>
    public static void Tap(Key key)
    {
        Keyboard.current.SetKey(key, true);
        Frame();
        Keyboard.current.SetKey(key, false);
        Frame();
    }
}

[CollectionDefinition("Game")]
public sealed class GameCollection : ICollectionFixture<Game>
{
}
