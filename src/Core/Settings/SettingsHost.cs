/*
 * Owns the settings window for the session. A persistent object polls the keyboard each frame,
 * toggles the window on the configured key, and closes it on Esc or on a scene change. A Harmony
 * prefix on the game's pause update clears the pause press whenever that Esc belonged to the
 * window, using the static instance and the frame recorded when Esc closed it.
 */
using HarmonyLib;
using PeakSuite.Core;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace PeakSuite.Core.Settings;

internal sealed class SettingsHost : MonoBehaviour
{
    /// <summary>
    /// Static so the static Harmony patch can reach the live host.
    /// </summary>
    private static SettingsHost? instance;

    private BepInEx.Configuration.ConfigFile config = null!;
    private SettingsWindow? window;
    /// <summary>
    /// Frame in which Esc closed the window; the pause patch swallows that same press.
    /// </summary>
    private int closedByEscapeFrame = -1;

    public static void Create(BepInEx.Configuration.ConfigFile config, Harmony harmony)
    {
        var host = new GameObject("PeakSuite_Settings");
        DontDestroyOnLoad(host);
        instance = host.AddComponent<SettingsHost>();
        instance.config = config;

        harmony.PatchAll(typeof(Patches));
        SceneManager.activeSceneChanged += (_, _) => instance.CloseWindow();
    }

    private bool IsOpen => window != null && window.isOpen;

    private void Update()
    {
        HudRoot.RebuildIfDue();

        var keyboard = Keyboard.current;
        // During a key capture, and in the frame one ends, keys belong to the capture, so binding
        // the settings key itself does not toggle the window.
        if (keyboard == null || (window != null && window.IsCapturingKey))
        {
            return;
        }

        Key chosen = Plugin.SettingsKey.Value;
        if (chosen != Key.None && keyboard[chosen].wasPressedThisFrame)
        {
            Toggle();
        }
        else if (IsOpen && keyboard.escapeKey.wasPressedThisFrame)
        {
            CloseWindow();
            closedByEscapeFrame = Time.frameCount;
        }
    }

    private void Toggle()
    {
        if (IsOpen)
        {
            CloseWindow();
            return;
        }

        if (GUIManager.instance == null)
        {
            return;
        }

        // Built on first open and reused afterwards.
        window ??= SettingsWindow.Create(transform, config);
        window.Open();
    }

    private void CloseWindow()
    {
        if (window != null && window.isOpen)
        {
            window.Close();
        }
    }

    [HarmonyPatch]
    private static class Patches
    {
        [HarmonyPatch(typeof(GUIManager), "UpdatePaused")]
        [HarmonyPrefix]
        private static void SwallowEscape()
        {
            // Runs before the game handles pause. Esc is swallowed when it closes the open window,
            // while a capture uses it, or when Update already closed the window with it this
            // frame; otherwise the game pauses normally.
            var character = Character.localCharacter;
            if (instance == null || character == null || !character.input.pauseWasPressed)
            {
                return;
            }

            SettingsWindow? open = instance.window;
            bool capturing = open != null && open.IsCapturingKey;

            if (instance.IsOpen)
            {
                if (!capturing)
                {
                    instance.CloseWindow();
                }
            }
            else if (instance.closedByEscapeFrame != Time.frameCount && !capturing)
            {
                return;
            }

            character.input.pauseWasPressed = false;
        }
    }
}
