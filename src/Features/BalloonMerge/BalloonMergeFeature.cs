/*
 * Merges three single balloons in the first three hand slots into one balloon bunch when a
 * configured key is pressed. Apply hooks HUD creation so each new HUD root gets a
 * BalloonMergeInput linked to the feature. Every frame, that component checks the Enabled switch,
 * any blocking window or open wheel, and the key, and only then calls TryMerge. TryMerge checks
 * all three slots before emptying any, so a failed check leaves the inventory unchanged.
 */
using BepInEx.Configuration;
using PeakSuite.Core;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace PeakSuite.Features.BalloonMerge;

/// <summary>
/// Combine three single balloons in the 1/2/3 slots into one bunch.
/// </summary>
internal sealed class BalloonMergeFeature : Feature
{
    private const string SingleBalloonPrefab = "Balloon";
    private const string BalloonBunchPrefab = "BalloonBunch";
    private const int HandSlotCount = 3;

    public override string Id => "BalloonMerge";
    public override string ChineseName => "合成氣球";
    protected override string Description => "Merge three single balloons in your hand slots into one balloon bunch.";

    public static ConfigEntry<Key> MergeKey { get; private set; }

    protected override void BindOptions(BepInEx.Configuration.ConfigFile config)
    {
        // Key is an enum, and BepInEx writes it by name.
        MergeKey = Bind(config, "Key", Key.J, "按鍵", "Press with a balloon in each of the 3 hand slots.");
    }

    protected override void Apply(HarmonyLib.Harmony harmony)
    {
        // Apply runs at most once, so one handler is added, and each HUD root created afterwards
        // gets its own input component.
        HudRoot.Created += (hudRoot, _) =>
        {
            BalloonMergeInput input = hudRoot.gameObject.AddComponent<BalloonMergeInput>();
            input.Initialize(this);
        };
    }

    internal static bool TryMerge()
    {
        Character local = Character.localCharacter;
        if (local == null || local.data.dead || local.data.fullyPassedOut)
        {
            return false;
        }

        Player player = local.player;
        // Every slot is checked here before anything is removed, so two balloons and one other
        // item never leave the player with emptied slots.
        for (byte slotIndex = 0; slotIndex < HandSlotCount; slotIndex++)
        {
            ItemSlot slot = player.GetItemSlot(slotIndex);
            // Every hand slot must hold a single balloon.
            if (slot == null || slot.IsEmpty() || slot.prefab == null || slot.prefab.name != SingleBalloonPrefab)
            {
                return false;
            }
        }

        CharacterItems items = local.refs.items;
        // The selection is read before emptying. It is restored only when it pointed at one of the
        // three emptied slots. For example, slot 1 selected means EquipSlot(1) runs before the
        // bunch spawns.
        Zorro.Core.Optionable<byte> selectedSlot = items.currentSelectedSlot;
        for (byte slotIndex = 0; slotIndex < HandSlotCount; slotIndex++)
        {
            player.EmptySlot(Zorro.Core.Optionable<byte>.Some(slotIndex), true);
        }
        if (selectedSlot.IsSome && selectedSlot.Value < HandSlotCount)
        {
            items.EquipSlot(selectedSlot);
        }

        items.SpawnItemInHand(BalloonBunchPrefab);
        Plugin.Log.LogInfo("[BalloonMerge] merged 3 balloons into a bunch.");

        return true;
    }
}

/// <summary>
/// Reads the configured key from the keyboard each frame.
/// </summary>
internal sealed class BalloonMergeInput : MonoBehaviour
{
    private BalloonMergeFeature feature;

    public void Initialize(BalloonMergeFeature owner)
    {
        feature = owner;
    }

    private void Update()
    {
        // Enabled is read each frame, so switching it off takes effect at once without removing
        // the component. Keyboard.current is null when no keyboard is present.
        if (!feature.Enabled.Value || Keyboard.current == null)
        {
            return;
        }
        // Nothing while a window blocks input or the wheel is open.
        if (GUIManager.instance != null && (GUIManager.instance.windowBlockingInput || GUIManager.instance.wheelActive))
        {
            return;
        }

        // The key is read from config each frame, so a rebind applies right away.
        // wasPressedThisFrame fires once per press, so holding the key does not repeat the merge.
        if (Keyboard.current[BalloonMergeFeature.MergeKey.Value].wasPressedThisFrame)
        {
            BalloonMergeFeature.TryMerge();
        }
    }
}
