using System.Collections.Generic;

namespace PeakSuite.Features.ThrowPreview;

/// <summary>
/// The magic beans that have already left a player's hand. They are remembered from the
/// throw itself, through <see cref="Item.RPC_SetThrownData"/>.
/// </summary>
internal static class PlantedBeans
{
    private static readonly List<MagicBean> Tracked = [];

    public static void Track(Item item)
    {
        // Null items, non-beans and repeats are skipped, so each bean is listed once.
        if (item == null || !item.TryGetComponent(out MagicBean bean) || Tracked.Contains(bean))
        {
            return;
        }

        Tracked.Add(bean);
    }

    /// <summary>
    /// The beans still in play. Destroyed ones are dropped from the list for good.
    /// </summary>
    public static List<MagicBean> Alive()
    {
        // Unity's overloaded null check also catches destroyed objects, so they are pruned here
        // before the list is handed out.
        Tracked.RemoveAll(bean => bean == null);
        // The live list itself is returned, not a copy; callers should not change it.
        return Tracked;
    }
}
