// Stand-in for the game's ItemDatabase (every item prefab, by name), written for the stand-ins' own inventory work.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The item prefabs every client knows, by name: the inventory writes a slot's prefab by name and
/// finds it again here, and SpawnItemInHand finds the prefab it is named. The host may Add its
/// prefabs; a name never added gets a plain Item prefab of that name.
/// </summary>
public static class ItemDatabase
{
    private static readonly Dictionary<string, Item> Prefabs = new Dictionary<string, Item>();

    public static void Add(Item prefab)
    {
        Prefabs[prefab.name] = prefab;
    }

    public static Item GetOrCreate(string itemName)
    {
        if (Prefabs.TryGetValue(itemName, out Item prefab) && prefab != null) return prefab;

        // A prefab is an inactive object: it is only copied, never run.
        var holder = new GameObject(itemName);
        holder.SetActive(false);
        prefab = holder.AddComponent<Item>();
        Prefabs[itemName] = prefab;
        return prefab;
    }
}
