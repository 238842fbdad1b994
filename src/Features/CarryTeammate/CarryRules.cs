using HarmonyLib;
using UnityEngine;

namespace PeakSuite.Features.CarryTeammate;

/// <summary>
/// Lets a living teammate be carried.
///
/// 1. <c>CharacterInteractible.CanBeCarried</c> also accepts an awake teammate
///    that passes <see cref="CanCarryAwake"/>.
/// 2. <c>CharacterInteractible.IsInteractible</c> limits the awake case to a
///    short reach between the two characters' centers.
/// 3. <c>CharacterInteractible.Interact</c> is turned into a hold, and the
///    pick-up happens when the hold's cast finishes.
/// 4. <c>CharacterCarrying.Update</c> is skipped while carrying an awake
///    teammate, so vanilla's distance check does not drop them.
/// 5. A carried, awake local player has their input blanked.
/// </summary>
internal static class CarryRules
{
    /// <summary>
    /// Things a character cannot be doing while being carried awake.
    /// </summary>
    public static bool IsDoingIllegalCarryAction(Character character) =>
        character.data.isSprinting || character.data.isJumping || character.data.isClimbingAnything
        || character.data.isCrouching || character.data.isReaching || character.data.isKicking
        || character.data.carriedPlayer != null;

    public static void DropFromCarrier(Character carried)
    {
        // Does nothing for a character who has no carrier.
        if (carried.data.carrier != null)
        {
            carried.data.carrier.refs.carriying.Drop(carried);
        }
    }

    /// <summary>
    /// Either of the movement component's two rocket flags counts.
    /// </summary>
    private static bool IsRocketing(Character character) =>
        character.refs.movement.rocketLit || character.refs.movement.rocketActive;

    /// <summary>
    /// Every gate except reach and distance, which live where their measurement
    /// is made: the former in the patch on IsInteractible, the latter in the
    /// CharacterCarrying.Update replacement.
    /// </summary>
    private static bool CanCarryAwake(Character target)
    {
        Character local = Character.localCharacter;
        // The target must be someone else, a non-bot, alive, and not already carried by anyone.
        if (local == null || target.isBot || target.IsLocal || target.data.dead || target.data.carrier != null)
        {
            return false;
        }
        // Rocketing on either side refuses the carry. So does the local player climbing.
        if (IsRocketing(target) || IsRocketing(local) || local.data.isClimbingAnything)
        {
            return false;
        }
        if (target.data.currentItem != null || IsDoingIllegalCarryAction(target))
        {
            return false;
        }
        // While the local player holds an item that can be used on a friend, an awake carry is
        // refused.
        if (local.data.currentItem != null && local.data.currentItem.canUseOnFriend)
        {
            return false;
        }
        // Dead bodies are refused here, which leaves their carry to vanilla.
        return !target.refs.customization.isCannibalizable;
    }

    [HarmonyPatch]
    internal static class Patches
    {
        /// <summary>
        /// Greatest distance between the interactor's and the teammate's centers
        /// at which an awake teammate can be picked up.
        /// </summary>
        private const float AwakeCarryReachMeters = 2f;

        /// <summary>
        /// Set when Interact was turned into a hold; the finished cast reads and
        /// clears it.
        /// </summary>
        private static bool isAttemptingAwakeCarry;

        [HarmonyPatch(typeof(CharacterInteractible), nameof(CharacterInteractible.CanBeCarried))]
        [HarmonyPostfix]
        private static void AllowAwake(ref bool __result, Character ___character)
        {
            // Only widens the answer. A vanilla true is never turned into false.
            if (!__result && CarryTeammateFeature.IsActive)
            {
                __result = CanCarryAwake(___character);
            }
        }

        [HarmonyPatch(typeof(CharacterInteractible), nameof(CharacterInteractible.IsInteractible))]
        [HarmonyPostfix]
        private static void LimitAwakeReach(ref bool __result, CharacterInteractible __instance, Character interactor)
        {
            if (!__result || !CarryTeammateFeature.IsActive)
            {
                return;
            }

            // A carried interactor gets false for every target, including ones vanilla allows.
            if (interactor.data.isCarried)
            {
                // A carried player interacts with no one.
                __result = false;
                return;
            }

            Character target = __instance.character;
            // Dead bodies, our own burden, targets that cannot be carried and
            // passed-out ones keep vanilla's answer.
            if (target.refs.customization.isCannibalizable
                || __instance.CarriedByLocalCharacter()
                || !__instance.CanBeCarried()
                || target.data.fullyPassedOut)
            {
                return;
            }

            // Centers 2.5 m apart give false even though vanilla said true. Vanilla's own reach
            // still applies first.
            __result = Vector3.Distance(interactor.Center, target.Center) <= AwakeCarryReachMeters;
        }

        /// <summary>
        /// Skips vanilla's carry update, and with it its distance drop, while the
        /// owner carries an awake teammate. Vanilla still runs when the target
        /// holds an item, is rocketing or is doing something illegal while
        /// carried, when the target is dead, and when the carrier is down.
        /// </summary>
        [HarmonyPatch(typeof(CharacterCarrying), "Update")]
        [HarmonyPrefix]
        private static bool KeepAwakeCarry(Character ___character)
        {
            Character target = ___character.data.carriedPlayer;
            // Returning true runs vanilla. Only the client that owns this CharacterCarrying skips
            // it.
            if (!CarryTeammateFeature.IsActive || !___character.refs.view.IsMine || target == null)
            {
                return true;
            }

            // These cases are left to vanilla.
            if (target.data.currentItem != null || IsRocketing(target) || IsDoingIllegalCarryAction(target))
            {
                return true;
            }

            // A dead or passed-out target, or a downed carrier, also stays with vanilla.
            return target.data.dead || target.data.fullyPassedOut || ___character.data.fullyPassedOut || ___character.data.dead;
        }

        /// <summary>
        /// When the carrier is gone, the carried character is no longer carried.
        /// </summary>
        [HarmonyPatch(typeof(CharacterCarrying), nameof(CharacterCarrying.CarrierGone))]
        [HarmonyPostfix]
        private static void ClearCarriedFlag(Character ___character)
        {
            ___character.data.isCarried = false;
        }

        /// <summary>
        /// Blanks the local player's sampled input while they are carried awake.
        /// </summary>
        [HarmonyPatch(typeof(CharacterInput), nameof(CharacterInput.Sample))]
        [HarmonyPostfix]
        private static void FreezeCarriedInput(CharacterInput __instance)
        {
            Character local = Character.localCharacter;
            if (!CarryTeammateFeature.IsActive
                || local == null
                || local.data.fullyPassedOut
                || !local.data.isCarried)
            {
                return;
            }
            __instance.movementInput = Vector2.zero;
            // Each chained assignment clears both the held and the just-pressed flag.
            __instance.interactWasPressed = __instance.interactIsPressed = false;
            __instance.emoteIsPressed = false;
            __instance.sprintWasPressed = __instance.sprintIsPressed = false;
            __instance.sprintToggleIsPressed = __instance.sprintToggleWasPressed = false;
            __instance.dropWasPressed = __instance.dropIsPressed = false;
            __instance.usePrimaryWasPressed = __instance.usePrimaryIsPressed = false;
            __instance.useSecondaryWasPressed = __instance.useSecondaryIsPressed = false;
            // Spectate, backpack, scroll and slot keys are blanked as well.
            __instance.spectateLeftWasPressed = __instance.spectateRightWasPressed = false;
            __instance.selectBackpackWasPressed = false;
            __instance.scrollBackwardWasPressed = __instance.scrollForwardWasPressed = false;
            __instance.scrollBackwardIsPressed = __instance.scrollForwardIsPressed = false;
            __instance.selectSlotForwardWasPressed = __instance.selectSlotBackwardWasPressed = false;
            __instance.unselectSlotWasPressed = false;
        }

        /// <summary>
        /// No hotbar slot can be selected while carried awake.
        /// </summary>
        [HarmonyPatch(typeof(CharacterInput), nameof(CharacterInput.SelectSlotWasPressed))]
        [HarmonyPostfix]
        private static void BlockSlotSelectWhileCarried(ref bool __result)
        {
            Character local = Character.localCharacter;
            if (CarryTeammateFeature.IsActive
                && local != null
                && !local.data.fullyPassedOut
                && local.data.isCarried)
            {
                __result = false;
            }
        }

        /// <summary>
        /// Interacting with a living teammate becomes a hold; vanilla's direct
        /// interaction is skipped unless the hold time is zero.
        /// </summary>
        [HarmonyPatch(typeof(CharacterInteractible), nameof(CharacterInteractible.Interact))]
        [HarmonyPrefix]
        private static bool DeferAwakePickup(CharacterInteractible __instance)
        {
            // Cleared on every call, so a flag left by an earlier interaction never reaches the
            // cast finish.
            isAttemptingAwakeCarry = false;
            if (!CarryTeammateFeature.IsActive
                || __instance.CarriedByLocalCharacter()
                || __instance.character.refs.customization.isCannibalizable
                || __instance.character.data.fullyPassedOut
                || CarryTeammateFeature.HoldSeconds.Value == 0f)
            {
                return true;
            }
            isAttemptingAwakeCarry = true;
            // Vanilla's Interact is skipped. The pick-up waits for Interact_CastFinished.
            return false;
        }

        /// <summary>
        /// A teammate that can be carried is a hold-to-interact target.
        /// </summary>
        [HarmonyPatch(typeof(CharacterInteractible), nameof(CharacterInteractible.IsConstantlyInteractable))]
        [HarmonyPostfix]
        private static void HoldableWhenCarriable(ref bool __result, CharacterInteractible __instance)
        {
            if (CarryTeammateFeature.IsActive)
            {
                // Only widens the answer, so vanilla's hold targets stay holds.
                __result = __result || __instance.CanBeCarried();
            }
        }

        /// <summary>
        /// The hold on a living teammate lasts the configured seconds; dead bodies
        /// keep vanilla's time.
        /// </summary>
        [HarmonyPatch(typeof(CharacterInteractible), nameof(CharacterInteractible.GetInteractTime))]
        [HarmonyPostfix]
        private static void UseHoldTime(ref float __result, CharacterInteractible __instance)
        {
            // Only dead bodies are excluded, so passed-out teammates also use the configured time.
            if (CarryTeammateFeature.IsActive && !__instance.character.refs.customization.isCannibalizable)
            {
                __result = CarryTeammateFeature.HoldSeconds.Value;
            }
        }

        /// <summary>
        /// Only the local interactor acts on a finished cast. A deferred pick-up
        /// starts the carry if the teammate can still be carried, and is swallowed
        /// either way.
        /// </summary>
        [HarmonyPatch(typeof(CharacterInteractible), nameof(CharacterInteractible.Interact_CastFinished))]
        [HarmonyPrefix]
        private static bool PickUpAfterHold(CharacterInteractible __instance, Character interactor)
        {
            if (!CarryTeammateFeature.IsActive)
            {
                return true;
            }
            if (!interactor.IsLocal)
            {
                // A finished cast from a remote interactor is dropped entirely, vanilla included.
                return false;
            }
            if (!isAttemptingAwakeCarry)
            {
                return true;
            }
            // Checked again because the teammate's state can change during the hold.
            if (__instance.CanBeCarried())
            {
                interactor.refs.carriying.StartCarry(__instance.character);
            }
            // Cleared whether or not the carry started.
            isAttemptingAwakeCarry = false;
            return false;
        }
    }
}
