using System.Collections.Generic;
using UnityEngine;

namespace PeakSuite.Features.ThrowPreview;

// Hides an item's own renderers while it is being charged, and puts them back afterwards.
internal sealed class HeldItemHider
{
	private readonly List<Renderer> hidden = new List<Renderer>();
	private Item item;

	public void Hide(Item target)
	{
		// Hiding the same item again does nothing; switching items first restores the previous
		// item's renderers.
		if (item == target)
			return;

		Restore();
		item = target;
		foreach (var renderer in target.GetComponentsInChildren<Renderer>())
		{
			// Renderers already forced off are skipped, so Restore never turns on one that
			// something else had hidden.
			if (renderer == null || renderer.forceRenderingOff)
				continue;
			renderer.forceRenderingOff = true;
			hidden.Add(renderer);
		}
	}

	public void Restore()
	{
		foreach (var renderer in hidden)
		{
			if (renderer != null)
				renderer.forceRenderingOff = false;
		}
		hidden.Clear();
		item = null;
	}
}
