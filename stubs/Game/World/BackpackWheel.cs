// Stand-in for the game's BackpackWheel and its slices (the radial menu of a backpack's slots), written for PeakSuite's callers.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// The backpack wheel. Slice 0 takes the backpack off (or puts it on); slices 1..slotCount stand for
/// the backpack's slots. While open (its object active) it runs each frame: once the interact button
/// is released it chooses the slice under the cursor and closes through GUIManager.CloseBackpackWheel.
/// </summary>
public class BackpackWheel : MonoBehaviour
{
    public BackpackWheelSlice[] slices = new BackpackWheelSlice[0];

    /// <summary>The backpack whose slots the wheel shows.</summary>
    public BackpackReference backpack;

    /// <summary>The slice under the cursor (null while the cursor rests in the middle).</summary>
    public BackpackWheelSlice currentSlice;

    /// <summary>The slice chosen when the wheel last closed by a release (null if none).</summary>
    public BackpackWheelSlice chosenSlice;

    /// <summary>Shows slice 0 and one slice per slot, hides the others, and activates the wheel.</summary>
    public void InitWheel(BackpackReference backpackReference, int slotCount, BackpackSlot.BackpackType backpackType)
    {
        backpack = backpackReference;
        currentSlice = null;
        chosenSlice = null;
        if (slices.Length < slotCount + 1)
        {
            int old = slices.Length;
            Array.Resize(ref slices, slotCount + 1);
            for (int i = old; i < slices.Length; i++)
            {
                var go = new GameObject("Slice_" + i, typeof(RectTransform));
                go.transform.SetParent(transform, false);
                slices[i] = go.AddComponent<BackpackWheelSlice>();
                slices[i].index = i;
            }
        }

        for (int i = 0; i < slices.Length; i++)
        {
            slices[i].gameObject.SetActive(i <= slotCount);
        }

        gameObject.SetActive(true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update()
    {
        Character local = Character.localCharacter;
        if (local == null || local.input.interactIsPressed)
        {
            return;
        }

        // Released: the slice under the cursor is chosen, if it is shown.
        if (currentSlice != null && currentSlice.gameObject.activeSelf)
        {
            chosenSlice = currentSlice;
        }

        GUIManager.instance.CloseBackpackWheel();
    }
}

/// <summary>One slice of the backpack wheel: index 0 is the backpack itself, 1.. its slots.</summary>
public class BackpackWheelSlice : MonoBehaviour
{
    public int index;
}
