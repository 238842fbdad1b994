using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace PeakSuite.Features.CarryTeammate;

/// <summary>
/// While a remote player carries a teammate, vanilla hides that carrier's backpack.
/// A stripped copy of vanilla's own backpack visual is kept next to it instead,
/// mirrored from the back to the front of the torso, so the bag stays visible.
/// </summary>
internal static class ChestBackpack
{
    // Stale entries (destroyed handlers or copies) are only swept once the table
    // grows past this.
    private const int PruneAbove = 16;

    /// <summary>
    /// At most one copy per handler. An entry can outlive its handler or its copy until Prune
    /// sweeps it.
    /// </summary>
    private static readonly Dictionary<CharacterBackpackHandler, Transform> Copies = new();
    private static readonly List<CharacterBackpackHandler> Gone = new();

    public static void Update(CharacterBackpackHandler handler, Character character, bool isHiddenForCarry)
    {
        // A copy is shown only for a remote carrier with an empty hand who is carrying someone and
        // owns a backpack. The local player never gets one.
        bool show = isHiddenForCarry
                    && !character.IsLocal
                    && character.data.carriedPlayer != null
                    && character.data.currentItem == null
                    && character.player.backpackSlot.backpackType != BackpackSlot.BackpackType.None;
        Transform copy;
        Copies.TryGetValue(handler, out copy);
        // Null when the copy should not show or the handler has no active visual. The copy is then
        // destroyed and the entry dropped.
        GameObject source = show && handler.activeBackpackVisuals != null ? handler.activeBackpackVisuals.view : null;
        if (source == null)
        {
            if (copy != null)
            {
                Object.Destroy(copy.gameObject);
            }
            Copies.Remove(handler);
            return;
        }

        // Also true when the stored copy was destroyed elsewhere, since Unity's == treats it as
        // null. The new copy then overwrites the stale entry.
        if (copy == null)
        {
            Prune();
            copy = CreateCopy(source);
            Copies[handler] = copy;
        }

        Place(copy, source.transform, character);
    }

    /// <summary>
    /// The copy is made under an inactive holder so none of its scripts wake up,
    /// then stripped of scripts, colliders and rigidbodies so it is purely visual,
    /// and finally moved next to the source and activated.
    /// </summary>
    private static Transform CreateCopy(GameObject source)
    {
        var holder = new GameObject("PeakSuite_ChestBackpackHolder");
        holder.SetActive(false);
        // Because the parent is inactive, the clone's scripts do not wake up before Strip removes
        // them.
        GameObject copy = Object.Instantiate(source, holder.transform, worldPositionStays: false);
        Strip(copy);
        copy.name = "PeakSuite_ChestBackpack";
        // Under the source's own parent, so the copy shares the bag's local space and Place can
        // work in world space.
        copy.transform.SetParent(source.transform.parent, worldPositionStays: false);
        copy.SetActive(true);
        // The copy was moved out first, so destroying the holder leaves the copy alone.
        Object.Destroy(holder);
        return copy.transform;
    }

    /// <summary>
    /// Scripts are removed in up to four passes, since a script that another one
    /// requires can only go once that one is gone.
    /// </summary>
    private static void Strip(GameObject copy)
    {
        const int passes = 4;
        for (int pass = 0; pass < passes; pass++)
        {
            MonoBehaviour[] scripts = copy.GetComponentsInChildren<MonoBehaviour>(true);
            if (scripts.Length == 0)
            {
                break;
            }
            // A script that another one still requires survives its DestroyImmediate. The next
            // pass tries it again.
            for (int i = scripts.Length - 1; i >= 0; i--)
            {
                Object.DestroyImmediate(scripts[i]);
            }
        }
        foreach (Collider collider in copy.GetComponentsInChildren<Collider>(true))
        {
            Object.DestroyImmediate(collider);
        }
        foreach (Rigidbody rigidbody in copy.GetComponentsInChildren<Rigidbody>(true))
        {
            Object.DestroyImmediate(rigidbody);
        }
    }

    /// <summary>
    /// Reflects the bag across the plane through the torso that faces
    /// <c>lookDirection_Flat</c>, moving it from the back to the front, and turns
    /// it 180 degrees about world up so it faces outward. When the look direction
    /// is near zero, the torso's flattened forward is used instead.
    /// </summary>
    private static void Place(Transform copy, Transform source, Character character)
    {
        Bodypart chest = character.GetBodypart(BodypartType.Chest);
        if (chest == null)
        {
            return;
        }
        Vector3 forwardFlat = character.data.lookDirection_Flat;
        // A squared length of 0.01 means a length of 0.1.
        forwardFlat = forwardFlat.sqrMagnitude > 0.01f
            ? forwardFlat.normalized
            : Vector3.ProjectOnPlane(chest.transform.forward, Vector3.up).normalized;
        // The signed distance from the chest to the bag along forward. A bag 0.3 m behind gives
        // -0.3, so the copy lands 0.6 m further forward, 0.3 m in front.
        float along = Vector3.Dot(source.position - chest.transform.position, forwardFlat);
        copy.SetPositionAndRotation(
            source.position - 2f * along * forwardFlat,
            Quaternion.AngleAxis(180f, Vector3.up) * source.rotation);
    }

    private static void Prune()
    {
        if (Copies.Count <= PruneAbove)
        {
            return;
        }
        // Entries are collected first because a Dictionary cannot be changed while it is being
        // enumerated.
        Gone.Clear();
        foreach (KeyValuePair<CharacterBackpackHandler, Transform> entry in Copies)
        {
            // A destroyed key compares equal to null through Unity's ==, but the dictionary still
            // holds the reference, so Remove finds it.
            if (entry.Key == null || entry.Value == null)
            {
                Gone.Add(entry.Key);
            }
        }
        foreach (CharacterBackpackHandler handler in Gone)
        {
            Copies.Remove(handler);
        }
    }
}
