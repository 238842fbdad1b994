using BepInEx.Configuration;
using HarmonyLib;
using PeakSuite.Core;
using UnityEngine;
using UnityEngine.InputSystem;

namespace PeakSuite.Features.OwnBackpack
{
    /// <summary>
    /// Hold a key to open YOUR backpack's inventory without taking it off.
    /// The game's own backpack wheel is reused; while it is open for the worn
    /// pack, the hold key stands in for the interact key.
    /// </summary>
    internal sealed class OwnBackpackFeature : Feature
    {
        /// <summary>
        /// True while the open wheel is ours, so the wheel reads our hold key
        /// as its interact key. Cleared when the wheel closes.
        /// </summary>
        internal static bool IsOwnWheelOpen { get; set; }

        public static ConfigEntry<Key> HoldKey { get; private set; }

        public override string Id => "OwnBackpack";

        public override string ChineseName => "開自己的背包";

        protected override string Description => "Hold a key to open the backpack on your back without taking it off.";

        protected override void BindOptions(ConfigFile config)
        {
            // Defaults to B.
            HoldKey = Bind(
                config,
                "Key",
                Key.B,
                "按鍵（按住）",
                "Hold to open your worn backpack; release over a slot to choose.");
        }

        protected override void Apply(Harmony harmony)
        {
            // These patches apply only when the feature does.
            harmony.PatchAll(typeof(Patches));
            HudRoot.Created += (root, _) => root.gameObject.AddComponent<OwnBackpackInput>().Initialize(this);
        }

        internal static bool IsKeyHeld()
        {
            // No keyboard reads as released.
            return Keyboard.current != null && Keyboard.current[HoldKey.Value].isPressed;
        }

        [HarmonyPatch]
        private static class Patches
        {
            /// <summary>
            /// Before the wheel reads the player's interact state, sets it to
            /// whether our hold key is down, so releasing the key chooses.
            /// </summary>
            [HarmonyPatch(typeof(BackpackWheel), "Update")]
            [HarmonyPrefix]
            private static void UseOwnKeyAsHold()
            {
                // Only our wheel is changed; wheels the game opens keep its own interact state.
                if (IsOwnWheelOpen && Character.localCharacter != null)
                {
                    // A prefix, so this frame's Update already sees the hold key; releasing it
                    // reads as letting go of interact.
                    Character.localCharacter.input.interactIsPressed = IsKeyHeld();
                }
            }

            [HarmonyPatch(typeof(GUIManager), nameof(GUIManager.CloseBackpackWheel))]
            [HarmonyPostfix]
            private static void ResetFlag()
            {
                // Cleared on every close, including wheels the game opened, so the flag can't
                // outlive our wheel.
                IsOwnWheelOpen = false;
            }
        }
    }

    /// <summary>
    /// Polls our own hold key every frame rather than reading it in a patch, so
    /// the game's own handling of its interact key is left as it was.
    /// </summary>
    internal sealed class OwnBackpackInput : MonoBehaviour
    {
        private OwnBackpackFeature feature;

        public void Initialize(OwnBackpackFeature owner)
        {
            feature = owner;
        }

        private void Update()
        {
            // With the feature off, the key does nothing.
            if (!feature.Enabled.Value || Keyboard.current == null)
            {
                return;
            }

            // `wasPressedThisFrame`, not `isPressed`: a held key would
            // otherwise try to open the wheel every frame it is down.
            if (!Keyboard.current[OwnBackpackFeature.HoldKey.Value].wasPressedThisFrame)
            {
                return;
            }

            TryOpen();
        }

        private static void TryOpen()
        {
            Character local = Character.localCharacter;
            GUIManager gui = GUIManager.instance;
            // Never opens over another wheel or a window that blocks input.
            if (local == null || gui == null || gui.wheelActive || gui.windowBlockingInput)
            {
                return;
            }

            // No wheel when dead, passed out or with nothing in the backpack slot.
            if (local.data.dead || local.data.fullyPassedOut || local.player.backpackSlot.IsEmpty())
            {
                return;
            }

            BackpackOnBackVisuals visuals = local.refs.backpackHandler.activeBackpackVisuals;
            // A worn pack with no visuals, or of type None, has no slot count to give the wheel.
            if (visuals == null || visuals.backpackType == BackpackSlot.BackpackType.None)
            {
                return;
            }

            // Set before the call so the hold key drives the wheel from its first Update.
            OwnBackpackFeature.IsOwnWheelOpen = true;
            gui.OpenBackpackWheel(BackpackReference.GetFromEquippedBackpack(local), visuals.slotCount, visuals.backpackType);

            // The game did not open the wheel, so the flag is cleared again.
            if (!local.data.usingBackpackWheel)
            {
                OwnBackpackFeature.IsOwnWheelOpen = false;
                return;
            }

            // The first slice is not offered for the worn pack.
            gui.backpackWheel.slices[0].gameObject.SetActive(false);
        }
    }
}
