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
            var d = character.data;

            if (d.carriedPlayer != null)
            {
                // Re-selects only when no slot is selected at all, so a slot the player picks on
                // purpose is left alone.
                bool emptyHanded = d.currentItem == null && character.refs.items.currentSelectedSlot.IsNone;
                // The interval keeps this from sending an RPC every frame until the selection
                // shows up.
                if (!d.dead && emptyHanded && !character.player.backpackSlot.IsEmpty()
                    && Time.unscaledTime - lastSelectTime > ReselectInterval)
                    SelectBackpackSlotEmptyHanded(character);
                return;
            }

            // The carry just ended: unselect the backpack slot again, unless something is in hand.
            if (!hasSelectedForCarry) return;
            hasSelectedForCarry = false;
            // Only when the slot is still selected and the hand is empty, so an item taken out
            // meanwhile stays in hand.
            if (!d.dead && d.currentItem == null && IsBackpackSlotSelected(character))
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

    /// <summary>
    /// A copy of a remote carrier's backpack visual, mirrored to the front of their body while they
    /// carry someone empty-handed. The copy is stripped of its scripts, colliders and rigidbodies, so
    /// it is only a visual, and it is destroyed as soon as the carry ends.
    /// </summary>
    internal static class ChestBackpack
    {
        // One copy per backpack handler; entries whose handler or copy is gone are pruned once there
        // are more than this many.
        private const int PruneAbove = 16;

        private static readonly Dictionary<CharacterBackpackHandler, Transform> Copies
            = new Dictionary<CharacterBackpackHandler, Transform>();
        private static readonly List<CharacterBackpackHandler> Gone = new List<CharacterBackpackHandler>();

        internal static void Update(CharacterBackpackHandler handler, Character character, bool isHiddenForCarry)
        {
            // The copy appears only for remote carriers who have a backpack and an empty hand; the
            // local player never sees one.
            bool wanted = isHiddenForCarry && !character.IsLocal && character.data.carriedPlayer != null
                          && character.data.currentItem == null && character.player.backpackSlot.backpackType != BackpackType.None;
            Copies.TryGetValue(handler, out var copy);

            var source = wanted && handler.activeBackpackVisuals != null ? handler.activeBackpackVisuals.view : null;

            // Removing the entry here also clears it when the handler's visuals are gone.
            if (source == null)  // not held, stopped holding or died: forget this backpack
            {
                if (copy != null) Object.Destroy(copy.gameObject);
                Copies.Remove(handler);
                return;
            }

            if (copy == null)
            {
                // Pruning runs only when a copy is added, so stale entries stay until the count
                // passes the limit.
                Prune();
                copy = CreateCopy(source);
                Copies[handler] = copy;
            }

            Place(copy, source.transform, character);
        }

        private static Transform CreateCopy(GameObject source)
        {
            var holder = new GameObject("PeakSuite_ChestBackpackHolder");
            holder.SetActive(false);  // inactive, so the copy's scripts do not wake before they are stripped

            // Instantiated under the inactive holder, so the copy starts inactive.
            var copy = Object.Instantiate(source, holder.transform, false);
            Strip(copy);
            copy.name = "PeakSuite_ChestBackpack";
            // Moved next to the source before the holder is destroyed, so the copy survives it.
            copy.transform.SetParent(source.transform.parent, false);
            copy.SetActive(true);
            Object.Destroy(holder);
            return copy.transform;
        }

        // Several passes, since a script another one depends on can only go after it.
        private static void Strip(GameObject copy)
        {
            // At most four passes; scripts still left after the last pass stay on the copy.
            for (int pass = 0; pass < 4; pass++)
            {
                var scripts = copy.GetComponentsInChildren<MonoBehaviour>(true);
                if (scripts.Length == 0) break;
                // Reverse order, so children's scripts go before those of their parents.
                for (int i = scripts.Length - 1; i >= 0; i--) Object.DestroyImmediate(scripts[i]);
            }

            foreach (var col in copy.GetComponentsInChildren<Collider>(true)) Object.DestroyImmediate(col);
            foreach (var rb in copy.GetComponentsInChildren<Rigidbody>(true)) Object.DestroyImmediate(rb);
        }

        private static void Place(Transform copy, Transform source, Character character)
        {
            var chest = character.GetBodypart(BodypartType.Torso);
            if (chest == null) return;

            Vector3 toward = character.data.lookDirection_Flat;
            // Falls back to the torso's flat forward when the look direction is shorter than 0.1.
            toward = toward.sqrMagnitude > 0.01f
                ? toward.normalized
                : Vector3.ProjectOnPlane(chest.transform.forward, Vector3.up).normalized;

            // Depth is the backpack's offset along the facing direction: about -0.3 when it hangs
            // 0.3 behind the torso.
            float depth = Vector3.Dot(source.position - chest.transform.position, toward);
            // Subtracting twice the depth mirrors it to the front: with depth -0.3 it moves 0.6
            // forward, and the 180° turn makes it face out.
            copy.SetPositionAndRotation(source.position - 2f * depth * toward,
                Quaternion.AngleAxis(180f, Vector3.up) * source.rotation);
        }

        private static void Prune()
        {
            if (Copies.Count <= PruneAbove) return;

            Gone.Clear();
            foreach (var entry in Copies)
                if (entry.Key == null || entry.Value == null) Gone.Add(entry.Key);
            foreach (var k in Gone) Copies.Remove(k);
        }
    }
}
