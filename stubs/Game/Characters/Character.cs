// Stand-in for the game's Character (a scout or a bot), written for PeakSuite's callers.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Photon.Pun;
using UnityEngine;

/// <summary>
/// A scout (or a bot). Its Awake creates its parts on the same GameObject (data, input, player,
/// afflictions, items, carrying, backpack handler, interactible, customization ... and a PhotonView)
/// and two bodyparts, Hip and Chest, at its position; it is listed in AllCharacters (or
/// AllBotCharacters once isBot is set) until destroyed. A host sets one up with
/// <c>new GameObject("Scout").AddComponent&lt;Character&gt;()</c>, then its fields and position, and marks
/// the local one in <see cref="localCharacter"/>. The local scout samples its input every frame,
/// sprints while the sprint key is held and it moves (spending stamina through UseStamina as the
/// game does), jumps on the jump key; any scout whose statuses fill the bar passes out.
/// </summary>
public class Character : MonoBehaviourPun
{
    /// <summary>Stamina a second of sprinting costs.</summary>
    private const float SprintStaminaPerSecond = 0.1f;

    /// <summary>The scout this client controls (set by the host); IsLocal is true for it only.</summary>
    public static Character localCharacter;

    /// <summary>The scout the camera follows (the local one, or one being spectated); set by the host.</summary>
    public static Character observedCharacter;

    public static List<Character> AllCharacters = new List<Character>();

    public static List<Character> AllBotCharacters = new List<Character>();

    public CharacterData data;
    public CharacterRefs refs;
    public CharacterInput input;
    public Player player;

    public string characterName;
    public bool isZombie;

    /// <summary>The last Center this scout had while alive.</summary>
    public Vector3 LastLivingPosition;

    private bool bot;

    /// <summary>A bot is listed in AllBotCharacters instead of AllCharacters.</summary>
    public bool isBot
    {
        get => bot;
        set
        {
            bot = value;
            AllCharacters.Remove(this);
            AllBotCharacters.Remove(this);
            (bot ? AllBotCharacters : AllCharacters).Add(this);
        }
    }

    public bool IsLocal => localCharacter != null && localCharacter == this;

    public bool IsPlayerControlled => !isBot && !isZombie;

    public Vector3 Center => transform.position;

    public Vector3 VirtualCenter => Center;

    public Vector3 HipPos()
    {
        Bodypart hip = GetBodypart(BodypartType.Hip);
        return hip != null ? hip.transform.position : transform.position;
    }

    public Bodypart GetBodypart(BodypartType partType)
    {
        foreach (Bodypart part in GetComponentsInChildren<Bodypart>(true))
        {
            if (part.partType == partType) return part;
        }
        return null;
    }

    /// <summary>Fills the stamina bar's room left by the statuses.</summary>
    public float GetMaxStamina() => Mathf.Max(0f, 1f - refs.afflictions.statusSum);

    /// <summary>Spends stamina; false when there was not enough (what was left is spent).</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool UseStamina(float usage)
    {
        bool could = data.currentStamina >= usage;
        data.currentStamina = Mathf.Max(0f, data.currentStamina - usage);
        return could;
    }

    /// <summary>Bonus stamina on top of the bar, up to a full bar.</summary>
    public void AddExtraStamina(float add)
    {
        data.extraStamina = Mathf.Clamp01(data.extraStamina + add);
    }

    /// <summary>The scout collapses; GlobalEvents hears of it.</summary>
    public void PassOut()
    {
        if (data.dead || data.passedOut) return;
        data.passedOut = true;
        data.fullyPassedOut = true;
        GlobalEvents.TriggerCharacterPassedOut(this);
    }

    /// <summary>The scout dies; GlobalEvents hears of it.</summary>
    public void Die()
    {
        if (data.dead) return;
        data.dead = true;
        data.isSprinting = false;
        GlobalEvents.TriggerCharacterDied(this);
    }

    private void Awake()
    {
        characterName = name;
        if (GetComponent<PhotonView>() == null) gameObject.AddComponent<PhotonView>();

        data = Part<CharacterData>();
        input = Part<CharacterInput>();
        player = Part<Player>();
        player.character = this;

        refs = new CharacterRefs
        {
            view = photonView,
            afflictions = Part<CharacterAfflictions>(),
            items = Part<CharacterItems>(),
            carriying = Part<CharacterCarrying>(),
            backpackHandler = Part<CharacterBackpackHandler>(),
            interactible = Part<CharacterInteractible>(),
            customization = Part<CharacterCustomization>(),
            movement = Part<CharacterMovement>(),
            stats = Part<CharacterStats>(),
            balloons = Part<CharacterBalloons>(),
            ragdoll = Part<CharacterRagdoll>(),
        };
        refs.afflictions.character = this;
        refs.items.character = this;
        refs.carriying.character = this;
        refs.backpackHandler.character = this;
        refs.interactible.character = this;
        refs.stats.character = this;

        AddBodypart("Hip", BodypartType.Hip);
        AddBodypart("Chest", BodypartType.Chest);

        LastLivingPosition = Center;
        AllCharacters.Add(this);
    }

    private T Part<T>() where T : Component
    {
        T part = GetComponent<T>();
        return part != null ? part : gameObject.AddComponent<T>();
    }

    private void AddBodypart(string partName, BodypartType partType)
    {
        if (GetBodypart(partType) != null) return;
        var part = new GameObject(partName);
        part.transform.SetParent(transform, false);
        part.AddComponent<Bodypart>().partType = partType;
    }

    private void Update()
    {
        if (IsLocal)
        {
            input.Sample();
            Move();
        }

        if (!data.dead)
        {
            LastLivingPosition = Center;
            // A bar full of statuses knocks the scout out.
            if (!data.passedOut && refs.afflictions.statusSum >= 1f) PassOut();
        }
    }

    /// <summary>The local scout's own moves, from its sampled input.</summary>
    private void Move()
    {
        bool able = !data.dead && !data.fullyPassedOut;
        data.isJumping = able && input.jumpWasPressed;

        bool moving = input.movementInput.x != 0f || input.movementInput.y != 0f;
        data.isSprinting = able && input.sprintIsPressed && moving && data.currentStamina > 0f;
        if (data.isSprinting && !UseStamina(SprintStaminaPerSecond * Time.deltaTime))
        {
            data.isSprinting = false;
        }
    }

    private void OnDestroy()
    {
        AllCharacters.Remove(this);
        AllBotCharacters.Remove(this);
        if (ReferenceEquals(localCharacter, this)) localCharacter = null;
        if (ReferenceEquals(observedCharacter, this)) observedCharacter = null;
    }
}
