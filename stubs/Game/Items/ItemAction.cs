// Stand-in for the game's ItemAction (the base of every Action_* item behaviour), written for PeakSuite's callers.
using UnityEngine;

/// <summary>
/// One thing an item does. The flags say when it runs: on pressing, holding or finishing the cast of the
/// primary use, or when the item is consumed.
/// </summary>
public abstract class ItemAction : MonoBehaviour
{
    public bool OnPressed;
    public bool OnHeld;
    public bool OnCastFinished;
    public bool OnConsumed;

    /// <summary>Does the action for <paramref name="character"/>, the one using or eating <paramref name="item"/>.</summary>
    public virtual void RunAction(Item item, Character character)
    {
    }
}
