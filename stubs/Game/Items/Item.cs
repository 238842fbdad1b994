// Stand-in for the game's Item component, written for PeakSuite's callers.
using System.Runtime.CompilerServices;
using Photon.Pun;
using UnityEngine;
using Zorro.Core;

/// <summary>
/// An item in the world or in a hand. Its actions and parts may sit on child objects.
/// Hovered on the ground it can be picked up (IInteractible). The game's use (UseOn / Consume) and throw (Throw, then a ballistic flight in Update) are here, kept plain.
/// </summary>
public class Item : MonoBehaviour, IInteractible
{
    private const float MinRadius = 0.02f;
    private const float MaxRadius = 0.3f;
    private const float ForceToVelocity = 0.5f;
    private const float BackpackLift = 0.25f;
    private const float ThrowerIgnoredSeconds = 0.5f;

    public ItemUIData UIData = new ItemUIData();
    public ItemInstanceData data;
    public int totalUses;
    public int CarryWeight;
    public float throwForceMultiplier = 1f;
    public bool canUseOnFriend;
    public ItemTags itemTags;
    public ItemState itemState = ItemState.Ground;
    public Character holderCharacter;
    public Character lastThrownCharacter;

    public ItemCooking cooking => GetComponent<ItemCooking>();
    public Rigidbody rig => GetComponent<Rigidbody>();
    public Collider[] colliders => GetComponentsInChildren<Collider>();

    private readonly RaycastHit[] flightHits = new RaycastHit[32];
    private bool inFlight;
    private Vector3 flightVelocity;
    private float flightTime;
    private float flightClock;

    /// <summary>The item's name, from its UI data (the object's name when it has none).</summary>
    public string GetName() => UIData != null && UIData.itemName != null ? UIData.itemName : name;

    /// <summary>The name with the cooked wording of the level stored in data (e.g. "Cooked #").</summary>
    public string GetItemName(ItemInstanceData data)
    {
        int cooked = data != null && data.TryGetDataEntry(DataEntryKey.CookedAmount, out IntItemData entry) ? entry.Value : 0;
        string key = cooked switch
        {
            1 => "COOKED_COOKED",
            2 => "COOKED_WELLDONE",
            3 => "COOKED_BURNT",
            > 3 => "COOKED_INCINERATED",
            _ => null,
        };
        return key == null ? GetName() : LocalizedText.GetText(key, false).Replace("#", GetName());
    }

    /// <summary>The item whose collider this is (on the item itself or one of its children).</summary>
    public static bool TryGetItemFromCollider(Collider collider, out Item item)
    {
        item = collider != null ? collider.GetComponentInParent<Item>() : null;
        return item != null;
    }

    // ------------------------------------------------------------------
    // Picking up.
    // ------------------------------------------------------------------

    /// <summary>An item lying on the ground can be picked up by a scout with an empty hand slot.</summary>
    public bool IsInteractible(Character interactor) =>
        itemState == ItemState.Ground && interactor != null && interactor.player != null && EmptyHandSlot(interactor.player) != null;

    /// <summary>
    /// The game's pick-up: the item goes into the first empty hand slot (as its prefab, by name, and its
    /// data) and leaves the world; an empty-handed scout then holds it.
    /// </summary>
    public void Interact(Character interactor)
    {
        if (!IsInteractible(interactor)) return;

        ItemSlot slot = EmptyHandSlot(interactor.player);
        slot.prefab = ItemDatabase.GetOrCreate(name.Replace("(Clone)", string.Empty).Trim());
        slot.data = data ?? new ItemInstanceData();
        Destroy(gameObject);

        if (interactor.data.currentItem == null)
            interactor.refs.items.EquipSlot(Optionable<byte>.Some(slot.itemSlotID));
    }

    private static ItemSlot EmptyHandSlot(Player player)
    {
        foreach (ItemSlot slot in player.itemSlots)
            if (slot != null && slot.IsEmpty()) return slot;
        return null;
    }

    // ------------------------------------------------------------------
    // Use and consumption.
    // ------------------------------------------------------------------

    /// <summary>
    /// The game's primary use, finished: every action that fires on press, hold or cast runs once,
    /// acting on <paramref name="eater"/> (the holder, or a friend being fed).
    /// </summary>
    public void UseOn(Character eater)
    {
        foreach (ItemAction action in GetComponentsInChildren<ItemAction>())
        {
            if (this == null) return;
            if (action.OnPressed || action.OnHeld || action.OnCastFinished)
                action.RunAction(this, eater);
        }
    }

    /// <summary>
    /// Eats the item: its OnConsumed actions run on the eater, GlobalEvents hears of it, and the
    /// item leaves its holder's hand and is destroyed.
    /// </summary>
    public void Consume(Character eater)
    {
        foreach (ItemAction action in GetComponentsInChildren<ItemAction>())
            if (action.OnConsumed)
                action.RunAction(this, eater);

        GlobalEvents.TriggerItemConsumed(this, eater);

        // Eaten from the hand: the selected slot is emptied along with the hand.
        Character holder = holderCharacter;
        if (holder != null && holder.data.currentItem == this)
        {
            if (holder.player != null) holder.player.EmptySlot(holder.refs.items.currentSelectedSlot, true);
            holder.data.currentItem = null;
        }
        Destroy(gameObject);
    }

    // ------------------------------------------------------------------
    // Throwing.
    // ------------------------------------------------------------------

    /// <summary>
    /// The game's throw on releasing a charge: force from the thrower's min/max throw force at this
    /// charge, along the look direction, then a ballistic flight until the item touches a collider.
    /// </summary>
    public void Throw(Character thrower, float charge)
    {
        CharacterItems items = thrower.refs.items;
        float force = charge > 0f ? items.minThrowForce + (items.maxThrowForce - items.minThrowForce) * charge : 0f;

        Vector3 velocity = rig != null ? rig.linearVelocity : Vector3.zero;
        if (this is Backpack)
        {
            transform.position += BackpackLift * Vector3.up;
            velocity = Vector3.zero;
        }
        Vector3 look = HelperFunctions.LookToDirection(thrower.data.lookValues, Vector3.forward).normalized;
        velocity += look * (force * ForceToVelocity * throwForceMultiplier);

        if (thrower.data.currentItem == this)
            thrower.data.currentItem = null;
        holderCharacter = null;
        itemState = ItemState.Ground;

        RPC_SetThrownData(thrower, charge);

        flightVelocity = velocity;
        if (rig != null) rig.linearVelocity = velocity;
        flightTime = 0f;
        flightClock = 0f;
        inFlight = true;
    }

    /// <summary>Tells every client who threw this item and how hard.</summary>
    [PunRPC]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_SetThrownData(Character thrower, float throwCharge)
    {
        lastThrownCharacter = thrower;
    }

    private void Update()
    {
        if (!inFlight) return;

        float dt = Time.fixedDeltaTime;
        if (dt <= 0f) return;

        // Physics runs in fixed steps: as many as the frame's time covers.
        flightClock += Time.deltaTime;
        while (inFlight && flightClock >= dt)
        {
            flightClock -= dt;
            FlyStep(dt);
        }
    }

    private void FlyStep(float dt)
    {
        float damping = rig != null ? Mathf.Max(0f, 1f - rig.linearDamping * dt) : 1f;
        flightVelocity = (flightVelocity + Physics.gravity * dt) * damping;

        Vector3 from = transform.position;
        Vector3 delta = flightVelocity * dt;
        float distance = delta.magnitude;
        flightTime += dt;

        if (distance > 0f && TryFindContact(from, delta / distance, distance, out RaycastHit hit))
        {
            transform.position = from + delta / distance * hit.distance;
            inFlight = false;
            if (rig != null) rig.linearVelocity = Vector3.zero;

            // The contact goes to the item's parts that react to collisions, as physics would send it.
            var collision = new Collision(hit.collider, flightVelocity,
                new ContactPoint(hit.point, hit.normal, colliders.Length > 0 ? colliders[0] : null, hit.collider));
            ItemImpactSFX sfx = GetComponentInChildren<ItemImpactSFX>();
            if (sfx != null)
                sfx.OnCollisionEnter(collision);
            MagicBean bean = GetComponent<MagicBean>();
            if (bean != null)
                bean.OnCollisionEnter(collision);
            return;
        }

        transform.position = from + delta;
        if (rig != null) rig.linearVelocity = flightVelocity;
    }

    private bool TryFindContact(Vector3 from, Vector3 direction, float distance, out RaycastHit found)
    {
        found = default;
        int count = Physics.SphereCastNonAlloc(from, Radius(), direction, flightHits, distance,
            CollisionMask(), QueryTriggerInteraction.Ignore);

        bool any = false;
        for (int i = 0; i < count; i++)
        {
            RaycastHit hit = flightHits[i];
            // A sphere that starts inside something reports distance 0 and no point: not a contact
            // of this step's motion.
            bool startedInside = hit.distance <= 0f && hit.point == Vector3.zero;
            if (hit.collider == null || startedInside || IsOwnOrThrower(hit.collider)) continue;
            if (!any || hit.distance < found.distance)
            {
                found = hit;
                any = true;
            }
        }
        return any;
    }

    private bool IsOwnOrThrower(Collider collider)
    {
        if (collider.transform.IsChildOf(transform)) return true;
        // The thrower is passed through for the first half second: the item starts inside them.
        return flightTime <= ThrowerIgnoredSeconds && lastThrownCharacter != null
            && CharacterRagdoll.TryGetCharacterFromCollider(collider, out Character character)
            && character == lastThrownCharacter;
    }

    /// <summary>The layers this item's layer collides with, by the physics settings.</summary>
    private int CollisionMask()
    {
        int mask = 0;
        for (int layer = 0; layer < 32; layer++)
            if (!Physics.GetIgnoreLayerCollision(gameObject.layer, layer))
                mask |= 1 << layer;
        return mask;
    }

    /// <summary>A sphere as big as the smallest half extent of the item's solid colliders.</summary>
    private float Radius()
    {
        bool found = false;
        Bounds bounds = default;
        foreach (Collider collider in colliders)
        {
            if (collider == null || !collider.enabled || collider.isTrigger) continue;
            if (found) bounds.Encapsulate(collider.bounds);
            else { bounds = collider.bounds; found = true; }
        }
        if (!found) return MinRadius;
        Vector3 half = bounds.extents;
        return Mathf.Clamp(Mathf.Min(half.x, Mathf.Min(half.y, half.z)), MinRadius, MaxRadius);
    }
}
