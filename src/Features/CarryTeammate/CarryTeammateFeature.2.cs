using BepInEx.Configuration;
using HarmonyLib;
using PeakSuite.Core;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace PeakSuite.Features.CarryTeammate
{
    /// <summary>
    /// Let friends carry awake teammates (vanilla only carries passed-out ones). Optionally the
    /// carrier keeps wearing their backpack while carrying, and it weighs nothing, so the friend
    /// carries only the teammate.
    /// </summary>
    internal sealed class CarryTeammateFeature : Feature
    {
        public override string Id => "CarryTeammate";
        public override string ChineseName => "背隊友";
        protected override string Description =>
            "Carry teammates who are awake, not only passed-out ones.";

        internal static CarryTeammateFeature Instance { get; private set; }

        public static ConfigEntry<bool> AllowBeingCarried { get; private set; }
        public static ConfigEntry<float> HoldSeconds { get; private set; }
        public static ConfigEntry<bool> KeepBackpack { get; private set; }

        protected override void BindOptions(ConfigFile config)
        {
            AllowBeingCarried = Bind(config, "AllowBeingCarried", true,
                "允許被背",
                "If false, you jump off immediately whenever someone picks you up while you are awake.");
            HoldSeconds = Bind(config, "HoldSeconds", 1.5f,
                "長按秒數",
                "How long to hold interact on an awake teammate before you pick them up. 0 = instant.",
                new AcceptableValueRange<float>(0f, 5f));
            KeepBackpack = Bind(config, "KeepBackpack", true,
                "背人時照樣背著背包",
                "Vanilla drops your backpack on the ground when you start carrying. If true, you keep wearing it (everyone sees it) and it weighs nothing while you carry, so you carry only the teammate; they keep theirs.");
        }

        protected override void Apply(Harmony harmony)
        {
            Instance = this;
            harmony.PatchAll(typeof(CarryRules.Patches));
            harmony.PatchAll(typeof(BackpackKeep.Patches));

            // Watches the local player while they are carried and gets them down when needed.
            HudRoot.Created += delegate (RectTransform root, GUIManager _)
            {
                // The watcher lives on the HUD root, so a new one is added each time the HUD is
                // created.
                root.gameObject.AddComponent<CarriedSelfWatcher>();
            };
        }

        /// <summary>
        /// Patches stay installed once applied, so every patch checks this: Apply has run and the
        /// feature is enabled right now.
        /// </summary>
        internal static bool IsActive => Instance != null && Instance.Enabled.Value;
    }

    internal sealed class CarriedSelfWatcher : MonoBehaviour
    {
        private void Update()
        {
            var c = Character.localCharacter;
            // Only an awake local player who is being carried is watched; passed-out carries are
            // left to the game.
            if (!CarryTeammateFeature.IsActive || c == null || c.data.fullyPassedOut || !c.data.isCarried) return;
            // Being carried while busy, or with the option off, ends the carry by asking the
            // carrier to drop this player.
            if (!CarryTeammateFeature.AllowBeingCarried.Value || CarryRules.IsDoingIllegalCarryAction(c))
                CarryRules.DropFromCarrier(c);
        }
    }
}
