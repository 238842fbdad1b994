// Stand-in for the game's CharacterRefs (a scout's parts), written for PeakSuite's callers.
using Photon.Pun;

/// <summary>The parts of a scout, filled by Character.Awake.</summary>
public class CharacterRefs
{
    public PhotonView view;
    public CharacterAfflictions afflictions;
    public CharacterItems items;
    public CharacterCarrying carriying;
    public CharacterBackpackHandler backpackHandler;
    public CharacterInteractible interactible;
    public CharacterCustomization customization;
    public CharacterMovement movement;
    public CharacterStats stats;
    public CharacterBalloons balloons;
    public CharacterRagdoll ragdoll;
}
