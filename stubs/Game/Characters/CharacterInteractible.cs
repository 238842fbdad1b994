// Stand-in for the game's CharacterInteractible (interacting with another scout), written for PeakSuite's callers.
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Another scout as an interaction target. The game's rules, kept plain: a passed-out scout with no
/// carrier can be picked up (Interact starts the carry), the local carrier interacts with the scout
/// it carries to put it down, and a dead body (cannibalizable) is a hold-to-interact target whose
/// finished cast feeds the interactor.
/// </summary>
public class CharacterInteractible : MonoBehaviour, IInteractibleConstant
{
    private const float BodyInteractSeconds = 3f;

    public Character character;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool CanBeCarried()
    {
        return !character.IsLocal && character.data.fullyPassedOut && character.data.carrier == null;
    }

    public bool CarriedByLocalCharacter()
    {
        return character.data.carrier != null && character.data.carrier.IsLocal;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsInteractible(Character interactor)
    {
        return interactor != character
               && (CarriedByLocalCharacter() || CanBeCarried() || character.refs.customization.isCannibalizable);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Interact(Character interactor)
    {
        if (CarriedByLocalCharacter())
        {
            interactor.refs.carriying.Drop(character);
        }
        else if (CanBeCarried())
        {
            interactor.refs.carriying.StartCarry(character);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsConstantlyInteractable(Character interactor)
    {
        return character.refs.customization.isCannibalizable;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public float GetInteractTime(Character interactor)
    {
        return BodyInteractSeconds;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Interact_CastFinished(Character interactor)
    {
        if (character.refs.customization.isCannibalizable)
        {
            interactor.refs.afflictions.SubtractStatus(CharacterAfflictions.STATUSTYPE.Hunger, 1f);
        }
    }
}
