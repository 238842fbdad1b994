using BepInEx.Configuration;
using HarmonyLib;
using PeakSuite.Core;
using UnityEngine;
using UnityEngine.InputSystem;

namespace PeakSuite.Features.OwnBackpack
{
    /// <summary>
    /// Patches the backpack wheel and adds an input component to every HUD root as it is created.
    /// </summary>
    internal sealed class OwnBackpackFeature : Feature
    {
        public static ConfigEntry<Key> HoldKey { get; private set; }

        // Set while the wheel is open for the worn backpack; cleared when
        // the wheel closes.
        internal static bool IsOwnWheelOpen { get; set; }

        public override string Id
        {
            get { return "OwnBackpack"; }
        }

        public override string ChineseName
        {
            get { return "開自己的背包"; }
        }

        protected override string Description
        {
            get { return "Hold a key to open the backpack on your back without taking it off."; }
        }

        protected override void BindOptions(ConfigFile config)
        {
            HoldKey = Bind(
                config,
                "Key",
                Key.B,
                "按鍵（按住）",
                "Hold to open your worn backpack; release over a slot to choose."
            );
        }

        protected override void Apply(Harmony harmony)
        {
            harmony.PatchAll(typeof(Patches));
            HudRoot.Created += (root, _) =>
                root.gameObject.AddComponent<OwnBackpackInput>().Initialize(this);
        }

        // Whether the hold key is down right now.
        internal static bool IsKeyHeld()
        {
            return Keyboard.current != null && Keyboard.current[HoldKey.Value].isPressed;
        }

        [HarmonyPatch]
        private static class Patches
        {
            // Runs before the wheel's own update: while the wheel is open
            // for the worn backpack, the hold key stands in for the interact
            // key, so releasing it chooses the slice. The wheel of a dropped
            // backpack is left alone.
            [HarmonyPatch(typeof(BackpackWheel), "Update")]
            [HarmonyPrefix]
            private static void UseOwnKeyAsHold()
            {
                // The flag limits this to wheels opened by TryOpen. Wheels of dropped backpacks
                // keep the normal interact key.
                if (IsOwnWheelOpen && Character.localCharacter != null)
                {
                    Character.localCharacter.input.interactIsPressed = IsKeyHeld();
                }
            }

            [HarmonyPatch(typeof(GUIManager), "CloseBackpackWheel")]
            [HarmonyPostfix]
            private static void ResetFlag()
            {
                // Clears the flag after every close, including wheels that were opened some other
                // way.
                IsOwnWheelOpen = false;
            }
        }
    }

    internal sealed class OwnBackpackInput : MonoBehaviour
    {
        private OwnBackpackFeature feature;

        public void Initialize(OwnBackpackFeature owner)
        {
            feature = owner;
        }

        private void Update()
        {
            if (!feature.Enabled.Value || Keyboard.current == null)
            {
                return;
            }

            // Only the press opens the wheel; holding and releasing are
            // read by the wheel itself.
            if (!Keyboard.current[OwnBackpackFeature.HoldKey.Value].wasPressedThisFrame)
            {
                return;
            }
            TryOpen();
        }

        private static void TryOpen()
        {
            Character character = Character.localCharacter;
            GUIManager gui = GUIManager.instance;
            // No wheel opens over another wheel or while a window takes input.
            if (character == null || gui == null
                || gui.wheelActive || gui.windowBlockingInput)
            {
                return;
            }

            if (character.data.dead || character.data.fullyPassedOut
                || character.player.backpackSlot.IsEmpty())
            {
                return;
            }

            // No wheel without backpack visuals on the back, nor for this
            // backpack type.
            BackpackOnBackVisuals visuals = character.refs.backpackHandler.activeBackpackVisuals;
            if (visuals == null || visuals.backpackType == BackpackSlot.BackpackType.FlareScout)
            {
                return;
            }

            // The flag is set before the call so it is already in place when the wheel opens.
            OwnBackpackFeature.IsOwnWheelOpen = true;
            gui.OpenBackpackWheel(
                BackpackReference.GetFromEquippedBackpack(character),
                visuals.slotCount,
                visuals.backpackType
            );

            // A false usingBackpackWheel means the wheel did not open. The flag is cleared so the
            // prefix does not go on overriding the interact key.
            if (!character.data.usingBackpackWheel)
            {
                OwnBackpackFeature.IsOwnWheelOpen = false;
                return;
            }

            // Slice 0 would take the backpack off, so it is hidden for this
            // wheel.
            gui.backpackWheel.slices[0].gameObject.SetActive(false);
        }
    }
}
