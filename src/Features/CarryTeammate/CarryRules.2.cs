using HarmonyLib;
using UnityEngine;

namespace PeakSuite.Features.CarryTeammate
{
    /// <summary>
    /// Vanilla only allows carrying a fully passed-out character. This widens
    /// <see cref="CharacterInteractible.CanBeCarried"/> to awake teammates, limits the reach for
    /// awake pickups, defers them until interact has been held, and freezes the input of an awake
    /// player while they are carried.
    ///
    /// Bots, the dead, characters already carried, cannibalizable ones, and anyone busy, holding an
    /// item or rocketing stay excluded.
    /// </summary>
    internal static class CarryRules
    {
        /// <summary>
        /// Carrying someone counts as an illegal action, so a carrier cannot be picked up, and a
        /// carried player who starts carrying is dropped.
        /// </summary>
        internal static bool IsDoingIllegalCarryAction(Character character)
        {
            var d = character.data;
            return d.isSprinting || d.isJumping || d.isClimbingAnything || d.isCrouching
                || d.isReaching || d.isKicking || d.carriedPlayer != null;
        }

        internal static void DropFromCarrier(Character carried)
        {
            // The drop runs on the carrier's CharacterCarrying; with no carrier nothing happens.
            if (carried.data.carrier != null) carried.data.carrier.refs.carriying.Drop(carried);
        }

        // a lit rocket or active rocket flight
        private static bool IsRocketing(Character character)
            => character.refs.movement.rocketLit || character.refs.movement.rocketActive;

        /// <summary>
        /// Reached only when vanilla already said no, so these rules apply to awake targets alone.
        /// </summary>
        private static bool CanCarryAwake(Character target)
        {
            var local = Character.localCharacter;
            if (local == null || target.isBot || target.IsLocal || target.data.dead) return false;
            if (target.data.carrier != null) return false;
            if (IsRocketing(target) || IsRocketing(local) || local.data.isClimbingAnything) return false;
            if (target.data.currentItem != null || IsDoingIllegalCarryAction(target)) return false;
            // An item in hand that can be used on a friend keeps the interact for that item
            // instead of a pickup.
            if (local.data.currentItem != null && local.data.currentItem.canUseOnFriend) return false;
            return !target.refs.customization.isCannibalizable;
        }

        [HarmonyPatch]
        internal static class Patches
        {
            /// <summary>
            /// Measured between the two characters' centers.
            /// </summary>
            private const float AwakeCarryReachMeters = 2f;

            /// <summary>
            /// A single flag, so only one deferred pickup by the local player can be pending at a
            /// time.
            /// </summary>
            private static bool isAttemptingAwakeCarry;

            [HarmonyPatch(typeof(CharacterInteractible), "CanBeCarried")]
            [HarmonyPostfix]
            private static void AllowAwake(ref bool __result, Character ___character)
            {
                // Only widens the vanilla result; a vanilla yes is never turned into no.
                if (!__result && CarryTeammateFeature.IsActive)
                    __result = CanCarryAwake(___character);
            }

            [HarmonyPatch(typeof(CharacterInteractible), "IsInteractible")]
            [HarmonyPostfix]
            private static void LimitAwakeReach(ref bool __result, CharacterInteractible __instance, Character interactor)
            {
                if (!__result || !CarryTeammateFeature.IsActive) return;

                // A carried player cannot interact with any character.
                if (interactor.data.isCarried)
                {
                    __result = false;
                    return;
                }

                // Awake teammates must be close, so the pickup cannot start from far away.
                var target = __instance.character;
                // Passed-out, cannibalizable or not carriable targets, and one we already carry,
                // keep the vanilla result; only awake pickups get the reach limit.
                if (target.refs.customization.isCannibalizable || __instance.CarriedByLocalCharacter()
                    || !__instance.CanBeCarried() || target.data.fullyPassedOut) return;
                __result = Vector3.Distance(interactor.Center, target.Center) <= AwakeCarryReachMeters;
            }

            // keep the carry going unless the carried player holds an item, rockets or acts, or someone dies or passes out
            [HarmonyPatch(typeof(CharacterCarrying), "Update")]
            [HarmonyPrefix]
            private static bool KeepAwakeCarry(Character ___character)
            {
                var carried = ___character.data.carriedPlayer;
                // Returning true runs vanilla Update; remote copies and carriers with nobody on
                // their back stay stock.
                if (!CarryTeammateFeature.IsActive || !___character.refs.view.IsMine || carried == null) return true;

                // In these cases vanilla Update runs, and that is what ends the carry.
                if (carried.data.currentItem != null || IsRocketing(carried) || IsDoingIllegalCarryAction(carried))
                    return true;

                // Otherwise vanilla is skipped while both are alive and the carrier is awake,
                // which keeps an awake teammate on the back.
                return carried.data.dead || ___character.data.fullyPassedOut || ___character.data.dead;
            }

            [HarmonyPatch(typeof(CharacterCarrying), "CarrierGone")]
            [HarmonyPostfix]
            private static void ClearCarriedFlag(Character ___character)
            {
                // Clearing the flag stops FreezeCarriedInput, slot blocking and the watcher once
                // the carrier is gone.
                ___character.data.isCarried = false;
            }

            // an awake carried player gets no movement, action or item input
            [HarmonyPatch(typeof(CharacterInput), "Sample")]
            [HarmonyPostfix]
            private static void FreezeCarriedInput(CharacterInput __instance)
            {
                var local = Character.localCharacter;

                // A passed-out carried player keeps the input the game sampled.
                if (!CarryTeammateFeature.IsActive || local == null || local.data.fullyPassedOut
                    || !local.data.isCarried) return;

                // This runs after Sample, so the sampled values are overwritten every frame.
                __instance.movementInput = Vector2.zero;
                __instance.interactWasPressed = __instance.interactIsPressed = false;
                __instance.emoteIsPressed = false;
                __instance.sprintWasPressed = __instance.sprintIsPressed = false;
                __instance.sprintToggleIsPressed = __instance.sprintToggleWasPressed = false;
                __instance.dropWasPressed = __instance.dropIsPressed = false;
                __instance.usePrimaryWasPressed = __instance.usePrimaryIsPressed = false;
                __instance.useSecondaryWasPressed = __instance.useSecondaryIsPressed = false;
                __instance.spectateLeftWasPressed = __instance.spectateRightWasPressed = false;
                __instance.selectBackpackWasPressed = false;
                __instance.scrollBackwardWasPressed = __instance.scrollForwardWasPressed = false;
                __instance.scrollBackwardIsPressed = __instance.scrollForwardIsPressed = false;
                __instance.selectSlotForwardWasPressed = __instance.selectSlotBackwardWasPressed = false;
                __instance.unselectSlotWasPressed = false;
            }

            [HarmonyPatch(typeof(CharacterInput), "SelectSlotWasPressed")]
            [HarmonyPostfix]
            private static void BlockSlotSelectWhileCarried(ref bool __result)
            {
                var local = Character.localCharacter;
                // Slot selection is read through this method, which the field resets in
                // FreezeCarriedInput do not reach.
                if (CarryTeammateFeature.IsActive && local != null && !local.data.fullyPassedOut
                    && local.data.isCarried) __result = false;
            }

            [HarmonyPatch(typeof(CharacterInteractible), "Interact")]
            [HarmonyPrefix]
            private static bool DeferAwakePickup(CharacterInteractible __instance)
            {
                // Cleared on every Interact, so a flag left by an abandoned hold cannot start a
                // carry later.
                isAttemptingAwakeCarry = false;

                // These go through stock Interact at once: a drop by the local carrier,
                // cannibalizable and passed-out targets, and a hold time of 0.
                if (!CarryTeammateFeature.IsActive || __instance.CarriedByLocalCharacter()
                    || __instance.character.refs.customization.isCannibalizable
                    || __instance.character.data.fullyPassedOut
                    || CarryTeammateFeature.HoldSeconds.Value == 0f) return true;

                // Skipping Interact defers the pickup until the hold finishes in
                // Interact_CastFinished.
                isAttemptingAwakeCarry = true;
                return false;
            }

            // carriable characters need interact to be held
            [HarmonyPatch(typeof(CharacterInteractible), "IsConstantlyInteractable")]
            [HarmonyPostfix]
            private static void HoldableWhenCarriable(ref bool __result, CharacterInteractible __instance)
            {
                if (!CarryTeammateFeature.IsActive) return;
                // A vanilla true stays true; carriable targets are added so that holding starts a
                // cast.
                __result = __result || __instance.CanBeCarried();
            }

            // the hold lasts HoldSeconds for anyone not cannibalizable
            [HarmonyPatch(typeof(CharacterInteractible), "GetInteractTime")]
            [HarmonyPostfix]
            private static void UseHoldTime(ref float __result, CharacterInteractible __instance)
            {
                // Also applies to targets that are not carriable; the vanilla time is replaced
                // whenever the feature is on.
                if (CarryTeammateFeature.IsActive && !__instance.character.refs.customization.isCannibalizable)
                    __result = CarryTeammateFeature.HoldSeconds.Value;
            }

            // the pickup was deferred in Interact, so start it after the hold
            [HarmonyPatch(typeof(CharacterInteractible), "Interact_CastFinished")]
            [HarmonyPrefix]
            private static bool PickUpAfterHold(CharacterInteractible __instance, Character interactor)
            {
                if (!CarryTeammateFeature.IsActive) return true;
                // A cast finished by a remote interactor is swallowed while the feature is on.
                if (!interactor.IsLocal) return false;
                // No deferred pickup is pending, so stock handling runs.
                if (!isAttemptingAwakeCarry) return true;

                // Checked again because the target may have changed state during the hold.
                if (__instance.CanBeCarried())
                    interactor.refs.carriying.StartCarry(__instance.character);

                isAttemptingAwakeCarry = false;
                return false;
            }
        }
    }
}
