// Does the host's part for PeakSuite: loads the plug-in as BepInEx does, sets up the game's HUD and the
// local scout on the stand-ins in stubs/, runs the game loop pressing the keys named on the command line
// (one key per frame), and prints the texts shown.
using System;
using BepInEx.Bootstrap;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

Chainloader.LoadPlugin<PeakSuite.Plugin>("BepInEx/config");

// The scout samples its input before the HUD reads it, as in the game.
Character scout = new GameObject("Scout").AddComponent<Character>();
new GameObject("GUIManager").AddComponent<GUIManager>();
Character.localCharacter = scout;
Character.observedCharacter = scout;

// Made-up values: a tired, hurt scout in a run on map 7, a teammate ahead and a camera behind.
scout.data.currentStamina = 0.5f;
scout.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Injury, 0.256f);
Character alice = new GameObject("Alice").AddComponent<Character>();
alice.transform.position = new Vector3(0f, 0f, 10f);
alice.data.currentStamina = 0.62f;
alice.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Hunger, 0.2f);
Camera.main = new GameObject("Camera").AddComponent<Camera>();
Camera.main.transform.position = new Vector3(0f, 1.6f, -3f);
UnityEngine.SceneManagement.SceneManager.SetActiveSceneName("Level_7");
var run = new GameObject("Run");
run.AddComponent<RunManager>().TimeSinceRunStarted = 3725.7f;
run.AddComponent<MapHandler>();
var peak = new GameObject("Peak");
peak.transform.position = new Vector3(0f, 200f, 0f);
run.AddComponent<MountainProgressHandler>().progressPoints =
[
    new MountainProgressHandler.ProgressPoint { transform = run.transform, localizedTitle = "Shore" },
    new MountainProgressHandler.ProgressPoint { transform = peak.transform, localizedTitle = "Peak" },
];
EngineLoop.Frame();

foreach (string name in args)
{
    Key key = Enum.Parse<Key>(name, ignoreCase: true);
    Keyboard.current.SetKey(key, true);
    EngineLoop.Frame();
    Keyboard.current.SetKey(key, false);
    EngineLoop.Frame();
}

// A pending HUD rebuild lands a quarter second after the last change.
for (int i = 0; i < 30; i++) EngineLoop.Frame();

// Each active label under the PeakSuite HUD root, the stamina bar or the settings window, with its object's name.
foreach (TextMeshProUGUI label in UnityEngine.Object.FindObjectsByType<TextMeshProUGUI>(FindObjectsSortMode.None))
{
    Transform owner = label.transform;
    while (owner != null && owner.name != "PeakSuiteHud" && owner.name != "PeakSuite_Settings" && owner.name != "BarGroup")
        owner = owner.parent;
    if (owner != null && label.gameObject.activeInHierarchy && !string.IsNullOrEmpty(label.text))
        Console.WriteLine($"[{owner.name}] {label.name}: {label.text}");
}
