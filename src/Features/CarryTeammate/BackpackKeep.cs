using System.Collections.Generic;
using HarmonyLib;
using Photon.Pun;
using Zorro.Core;
using Zorro.Core.Serizalization;
using UnityEngine;
using UnityEngine.Rendering;

namespace PeakSuite.Features.CarryTeammate
{
    /// <summary>
    /// Lets the carrier keep wearing their backpack. Around the start-carry RPC the worn backpack is
    /// swapped for an empty slot (and synced), so it is not dropped, and the same swap is done
    /// around the weight update while carrying, so it weighs nothing. While carrying, the backpack
    /// slot is kept selected empty-handed; once the carry ends that selection is undone.
    /// </summary>
    internal static class BackpackKeep
    {
        /// <summary>
        /// The same id is used for the empty placeholder slot and for selecting the backpack slot.
        /// </summary>
        private const byte BackpackSlotId = 3;
        // Minimum time between two re-selects of the backpack slot.
        private const float ReselectInterval = 0.25f;
        /// <summary>
        /// Negative infinity, so the first re-select of a carry is never throttled.
        /// </summary>
        private static float lastSelectTime = float.NegativeInfinity;
        /// <summary>
        /// Set only by this code, so the slot is unselected at the end only if this carry selected
        /// it.
        /// </summary>
        private static bool hasSelectedForCarry;

        private static bool IsOn => CarryTeammateFeature.IsActive && CarryTeammateFeature.KeepBackpack.Value;

        private static bool IsBackpackSlotSelected(Character character)
            => character.refs.items.currentSelectedSlot.IsSome
               && character.refs.items.currentSelectedSlot.Value == BackpackSlotId;

        // Selects the backpack slot locally and tells everyone to equip it with nothing in hand.
        private static void SelectBackpackSlotEmptyHanded(Character character)
        {
            // Set locally first, so IsBackpackSlotSelected already reads true before the RPC
            // arrives.
            character.refs.items.currentSelectedSlot = Optionable<byte>.Some(BackpackSlotId);
            character.photonView.RPC("EquipSlotRpc", RpcTarget.All, (int)BackpackSlotId, -1);
            lastSelectTime = Time.unscaledTime;
            hasSelectedForCarry = true;
        }

        // Runs on the local carrier every CharacterCarrying update.
        private static void KeepHidden(Character character)
        {
            var data = character.data;

            if (data.carriedPlayer != null)
            {
                // Re-selects only when no slot is selected at all, so a slot the player picks on
                // purpose is left alone.
                bool emptyHanded = data.currentItem == null && character.refs.items.currentSelectedSlot.IsNone;
                // The interval keeps this from sending an RPC every frame until the selection
                // shows up.
                if (!data.dead && emptyHanded && !character.player.backpackSlot.IsEmpty()
                    && Time.unscaledTime - lastSelectTime > ReselectInterval)
                    SelectBackpackSlotEmptyHanded(character);
                return;
            }

            // The carry just ended: unselect the backpack slot again, unless something is in hand.
            if (!hasSelectedForCarry) return;
            hasSelectedForCarry = false;
            // Only when the slot is still selected and the hand is empty, so an item taken out
            // meanwhile stays in hand.
            if (!data.dead && data.currentItem == null && IsBackpackSlotSelected(character))
                character.refs.items.EquipSlot(Optionable<byte>.None);
        }

        [HarmonyPatch]
        internal static class Patches
        {
            private static void Sync(Player player)
            {
                // Sends the whole inventory, backpack slot included, to every client, this one
                // too.
                var bytes = IBinarySerializable.ToManagedArray(
                    new InventorySyncData(player.itemSlots, player.backpackSlot, player.tempFullSlot));
                player.photonView.RPC("SyncInventoryRPC", RpcTarget.All, bytes, true);
            }

            // The backpack is swapped out only for the duration of the start-carry RPC.
            [HarmonyPatch(typeof(CharacterCarrying), "StartCarry")]
            [HarmonyPrefix]
            private static bool StartCarryKeepingBackpack(Character ___character, Character target)
            {
                if (!IsOn) return true;  // stock path

                // Put away whatever is in hand before carrying.
                ___character.refs.items.EquipSlot(Optionable<byte>.None);

                Player player = ___character.player;
                var backpackSlot = player.backpackSlot;
                // An empty backpack slot needs no swap, since nothing would be dropped.
                bool hidden = !backpackSlot.IsEmpty();
                if (hidden)
                {
                    // The placeholder is synced before the start RPC, so clients run the start
                    // with no backpack to drop.
                    player.backpackSlot = new BackpackSlot(BackpackSlotId);
                    Sync(player);
                }

                ___character.photonView.RPC("RPCA_StartCarry", RpcTarget.All, target.photonView);

                if (hidden)
                {
                    // The real backpack is put back and resynced, so everyone sees it worn again.
                    player.backpackSlot = backpackSlot;
                    Sync(player);
                    // UpdateWeight runs through HideBackpackFromWeight, which decides whether the
                    // backpack counts now.
                    ___character.refs.afflictions.UpdateWeight();  // recompute with the backpack back in place
                }

                // While the option is on, stock StartCarry never runs.
                return false;
            }

            [HarmonyPatch(typeof(CharacterCarrying), "Update")]
            [HarmonyPostfix]
            private static void KeepBackpackHidden(Character ___character)
            {
                // Only the local carrier manages their own slot selection.
                if (IsOn && ___character.IsLocal) KeepHidden(___character);
            }

            // Shows a copy of a carrier's backpack on their chest while they carry.
            [HarmonyPatch(typeof(CharacterBackpackHandler), "LateUpdate")]
            [HarmonyPostfix]
            private static void ShowOnChest(CharacterBackpackHandler __instance, Character ___character)
                => ChestBackpack.Update(__instance, ___character, IsOn && IsBackpackSlotSelected(___character));

            [HarmonyPatch(typeof(CharacterAfflictions), "UpdateWeight")]
            [HarmonyPrefix]
            private static void HideBackpackFromWeight(Character ___character, out BackpackSlot __state)
            {
                __state = null;
                // Non-local characters and anyone not carrying get the stock weight.
                if (!IsOn || !___character.IsLocal || ___character.data.carriedPlayer == null) return;       // only while carrying
                var slot = ___character.player.backpackSlot;
                if (slot.IsEmpty()) return;
                __state = slot;
                // __state keeps the real slot for the finalizer.
                ___character.player.backpackSlot = new BackpackSlot(BackpackSlotId);
            }

            [HarmonyPatch(typeof(CharacterAfflictions), "UpdateWeight")]
            [HarmonyFinalizer]
            private static void PutBackpackBack(Character ___character, BackpackSlot __state)
            {
                // A finalizer runs even if UpdateWeight throws, so the real backpack is restored.
                if (__state != null) ___character.player.backpackSlot = __state;
            }
        }
    }
}
