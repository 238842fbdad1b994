// Stand-in for the game's GlobalEvents (game-wide events), written for PeakSuite's callers.
using System;
using System.Runtime.CompilerServices;

/// <summary>The game raises these where they happen: an item eaten, a scout passing out, a scout dying.</summary>
public static class GlobalEvents
{
    public static Action<Item, Character> OnItemConsumed;
    public static Action<Character> OnCharacterPassedOut;
    public static Action<Character> OnCharacterDied;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void TriggerItemConsumed(Item item, Character character)
    {
        OnItemConsumed?.Invoke(item, character);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void TriggerCharacterPassedOut(Character character)
    {
        OnCharacterPassedOut?.Invoke(character);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void TriggerCharacterDied(Character character)
    {
        OnCharacterDied?.Invoke(character);
    }
}
