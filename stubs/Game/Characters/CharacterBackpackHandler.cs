// Stand-in for the game's CharacterBackpackHandler and BackpackOnBackVisuals (the backpack shown on a scout's back), written for PeakSuite's callers.
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Shows the worn backpack on the scout's back: after each frame, a BackpackOnBackVisuals of the
/// worn Backpack's type and slot count (made under the Chest bodypart when the backpack changes),
/// whose view is hidden while the scout carries someone (who takes the back); none without a
/// worn backpack.
/// </summary>
public class CharacterBackpackHandler : MonoBehaviour
{
    public Character character;

    public BackpackOnBackVisuals activeBackpackVisuals;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void LateUpdate()
    {
        BackpackSlot slot = character.player.backpackSlot;
        Backpack worn = slot.IsEmpty() ? null : slot.prefab as Backpack;
        if (worn == null)
        {
            if (activeBackpackVisuals != null) Destroy(activeBackpackVisuals.gameObject);
            activeBackpackVisuals = null;
            return;
        }

        if (activeBackpackVisuals == null || activeBackpackVisuals.backpackType != worn.backpackType
            || activeBackpackVisuals.slotCount != worn.slotCount)
        {
            if (activeBackpackVisuals != null) Destroy(activeBackpackVisuals.gameObject);
            activeBackpackVisuals = CreateVisuals(worn);
        }

        activeBackpackVisuals.view.SetActive(character.data.carriedPlayer == null);
    }

    private BackpackOnBackVisuals CreateVisuals(Backpack worn)
    {
        Bodypart chest = character.GetBodypart(BodypartType.Chest);
        var holder = new GameObject("BackpackOnBack");
        holder.transform.SetParent(chest != null ? chest.transform : character.transform, false);
        holder.transform.localPosition = new Vector3(0f, 0f, -0.3f);

        var view = new GameObject(worn.name);
        view.transform.SetParent(holder.transform, false);

        BackpackOnBackVisuals visuals = holder.AddComponent<BackpackOnBackVisuals>();
        visuals.backpackType = worn.backpackType;
        visuals.slotCount = worn.slotCount;
        visuals.view = view;
        return visuals;
    }
}

/// <summary>The backpack on a scout's back: its type, its slot count and the object that shows it.</summary>
public class BackpackOnBackVisuals : MonoBehaviour
{
    public BackpackSlot.BackpackType backpackType;
    public int slotCount;
    public GameObject view;
}
