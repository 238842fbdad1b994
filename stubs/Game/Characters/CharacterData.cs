// Stand-in for the game's CharacterData (a scout's state), written for PeakSuite's callers.
using UnityEngine;

/// <summary>A scout's state: stamina, whether it is down or dead, what it holds and does.</summary>
public class CharacterData : MonoBehaviour
{
    /// <summary>0..1, the green part of the stamina bar.</summary>
    public float currentStamina = 1f;

    /// <summary>0..1, bonus stamina shown beside the bar.</summary>
    public float extraStamina;

    /// <summary>0..100.</summary>
    public float petrifyAmount;

    public bool dead;
    public bool passedOut;
    public bool fullyPassedOut;
    public bool zombified;
    public bool isSkeleton;
    public bool isInvincible;

    public bool isCarried;
    public Character carrier;
    public Character carriedPlayer;

    public Item currentItem;
    public StickyItemComponent currentStickyItem;

    public bool isSprinting;
    public bool isJumping;
    public bool isClimbingAnything;
    public bool isCrouching;
    public bool isReaching;
    public bool isKicking;

    public bool usingBackpackWheel;

    /// <summary>Look angles in degrees: x turns about up (yaw), y looks up (pitch).</summary>
    public Vector2 lookValues;

    /// <summary>The look direction flattened onto the ground.</summary>
    public Vector3 lookDirection_Flat => Quaternion.Euler(0f, lookValues.x, 0f) * Vector3.forward;
}
