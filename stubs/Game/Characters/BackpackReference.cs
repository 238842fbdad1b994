// Stand-in for the game's BackpackReference (which backpack a wheel opens), written for PeakSuite's callers.

/// <summary>Names a backpack: the one a scout wears.</summary>
public struct BackpackReference
{
    /// <summary>The scout wearing it.</summary>
    public Character character;

    public static BackpackReference GetFromEquippedBackpack(Character character)
    {
        return new BackpackReference { character = character };
    }
}
