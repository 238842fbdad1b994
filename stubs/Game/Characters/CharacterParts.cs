// Stand-in for the game's smaller scout parts (CharacterCustomization, CharacterMovement, CharacterStats, CharacterBalloons, CharacterRagdoll), written for PeakSuite's callers.
using UnityEngine;

/// <summary>A scout's look: its colour, and the player a zombie was turned from; a dead body can be eaten.</summary>
public class CharacterCustomization : MonoBehaviour
{
    public Color PlayerColor { get; set; } = Color.white;

    public Photon.Realtime.Player overridePhotonPlayer;

    public bool isCannibalizable;
}

/// <summary>A scout's movement settings and rocket state.</summary>
public class CharacterMovement : MonoBehaviour
{
    /// <summary>The steepest slope, in degrees, a scout can stand on.</summary>
    public float maxAngle = 50f;

    public bool rocketLit;
    public bool rocketActive;
}

/// <summary>A scout's height in meters: its hips' height in world units times unitsToMeters.</summary>
public class CharacterStats : MonoBehaviour
{
    public static float unitsToMeters = 1f;

    public Character character;

    public float heightInMeters => character.HipPos().y * unitsToMeters;
}

/// <summary>How much each balloon (low-gravity stack) lightens a scout's fall and lifts its jump.</summary>
public class CharacterBalloons : MonoBehaviour
{
    public float lowGravFloatAmount = 0.1f;
    public float lowGravJumpAmount = 0.1f;
}

/// <summary>A scout's body as colliders.</summary>
public class CharacterRagdoll : MonoBehaviour
{
    /// <summary>The scout a collider belongs to (on the scout's object or under it).</summary>
    public static bool TryGetCharacterFromCollider(Collider collider, out Character character)
    {
        character = collider != null ? collider.GetComponentInParent<Character>() : null;
        return character != null;
    }
}
