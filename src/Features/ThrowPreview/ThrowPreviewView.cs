/*
 * Each LateUpdate it previews the local character's charging throw as a path, a landing ring and,
 * for beans, a vine line, and keeps a vine marker for each planted bean. When drawing is
 * impossible, the feature is off or there is no main camera, everything is hidden instead.
 * Initialize must run first, because LateUpdate reads the owner it stores. Item traits are cached
 * until the held item changes, and the hider puts the item's renderers back on every hide path and
 * on destroy.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using PeakSuite.Core;
using UnityEngine;

namespace PeakSuite.Features.ThrowPreview;

// Draws the throw preview. It only predicts: the real throw happens in the game's
// own code.
internal sealed class ThrowPreviewView : MonoBehaviour
{
	private const float PathWidth = 0.04f;
	private const float PathFadeIn = 0.12f;
	private static readonly Color PathColor = new Color(1f, 1f, 1f, 0.9f);

	private readonly ThrowSimulator simulator = new ThrowSimulator();
	private readonly HeldItemHider hider = new HeldItemHider();
	private readonly Dictionary<MagicBean, PlantedBeanView> plantedViews =
		new Dictionary<MagicBean, PlantedBeanView>();
	private readonly List<MagicBean> goneBeans = new List<MagicBean>();

	private ThrowPreviewFeature feature;
	private RectTransform root;
	private WorldLine path;
	private LandingMarker landing;
	private VineMarker aimVine;
	private ThrowItemTraits traits;
	private bool canDraw;

	public void Initialize(RectTransform hudRoot, ThrowPreviewFeature owner)
	{
		root = hudRoot;
		feature = owner;
		var pathLine = WorldLine.Create("PeakSuite_ThrowPath", PathWidth, false, PathFadeIn, TaperedWidth());
		var pointMarker = LandingMarker.Create(hudRoot);
		var aimMarker = VineMarker.Create(hudRoot);

		// All three visuals are needed. If any of them fails to be created, the rest are destroyed
		// and canDraw stays false, so every later call skips drawing.
		canDraw = pathLine != null && pointMarker != null && aimMarker != null;
		if (!canDraw)
		{
			pathLine?.Destroy();
			pointMarker?.Destroy();
			aimMarker?.Destroy();
			return;
		}

		path = pathLine;
		landing = pointMarker;
		aimVine = aimMarker;
	}

	private void LateUpdate()
	{
		var camera = Camera.main;
		if (!canDraw || !feature.Enabled.Value || camera == null)
		{
			// HideAll restores the hider even when canDraw is false.
			HideAll();
			return;
		}

		UpdateAim(camera);
		UpdatePlanted(camera);
	}

	private void OnDisable()
	{
		if (canDraw)
			HideAll();
	}

	private void OnDestroy()
	{
		// Renderers are put back before the canDraw check, whatever state the view is left in.
		hider.Restore();
		if (!canDraw)
			return;

		path.Destroy();
		landing.Destroy();
		aimVine.Destroy();
		foreach (var view in plantedViews.Values)
			view.Destroy();
		plantedViews.Clear();
	}

	// --- The item being thrown right now.

	private void UpdateAim(Camera camera)
	{
		var character = Character.localCharacter;
		if (!TryGetChargedItem(character, out var item))
		{
			HideAim();
			return;
		}

		// Traits are rebuilt only when the held item changes, which keeps their component lookups
		// out of the per-frame work.
		if (traits == null || traits.Item != item)
			traits = new ThrowItemTraits(item);

		if (ThrowPreviewFeature.HideHeldItem.Value)
			hider.Hide(item);
		else
			hider.Restore();

		var charge = character.refs.items.throwChargeLevel;
		var launch = ThrowLaunch.FromHeld(character, item, charge);
		var impact = simulator.Run(launch, traits, character);
		// A sticky item can demand more charge than this; below it the path and ring are drawn
		// muted.
		var charged = IsChargeEnough(character, charge);

		path.Show(simulator.Path, charged ? PathColor : HudStyle.MutedText);
		var vine = ShowLanding(impact, charged ? HudStyle.HighlightText : HudStyle.MutedText, camera);

		ThrowAccuracyLog.Aimed(traits.Name, charge, impact, simulator.FlightSeconds, vine);
	}

	private VinePrediction? ShowLanding(
		ThrowImpact? impact, Color ringColor, Camera camera)
	{
		// A null impact means nothing was struck within the simulated time, so both markers are
		// hidden.
		if (impact is not ThrowImpact landed)
		{
			landing.Hide();
			aimVine.Hide();
			return null;
		}

		var bean = traits.Bean;
		if (bean == null || !ThrowPreviewFeature.ShowVine.Value)
		{
			landing.Show(landed, ringColor, null, camera);
			aimVine.Hide();
			return null;
		}

		// A hit on anything outside the terrain layers shows a muted ring with the no-sprout text
		// and no vine.
		if (!VinePredictor.Plants(landed.HitObject))
		{
			landing.Show(landed, HudStyle.MutedText, ThrowPreviewText.NoSprout, camera);
			aimVine.Hide();
			return null;
		}

		var vine = VinePredictor.Predict(bean, landed.Center, landed.Point, landed.Normal);
		landing.Show(landed, ringColor, null, camera);
		aimVine.Show(vine, camera);
		return vine;
	}

	/// <summary>
	/// Fails for a dead or passed-out scout, while another character is being observed, when
	/// nothing with a rigidbody is held, or at zero charge.
	/// </summary>
	private static bool TryGetChargedItem([NotNullWhen(true)] Character scout, [NotNullWhen(true)] out Item item)
	{
		item = null;
		if (scout == null || scout.data.dead || scout.data.passedOut || scout.data.fullyPassedOut)
			return false;

		var observed = Character.observedCharacter;
		if (observed != null && observed != scout)
			return false;

		var held = scout.data.currentItem;
		if (held == null || held.rig == null || scout.refs.items.throwChargeLevel <= 0f)
			return false;

		item = held;
		return true;
	}

	private static bool IsChargeEnough(Character scout, float charge)
	{
		var sticky = scout.data.currentStickyItem;
		// With no sticky item any charge is enough.
		return sticky == null || charge >= sticky.throwChargeRequirement;
	}

	private static AnimationCurve TaperedWidth()
	{
		// The width grows from a quarter at the start to full at PathFadeIn, that is 0.12 of the
		// way along, and stays full to the end.
		return new AnimationCurve(
			new Keyframe(0f, 0.25f),
			new Keyframe(PathFadeIn, 1f),
			new Keyframe(1f, 1f));
	}

	// --- Beans already in the ground.

	private void UpdatePlanted(Camera camera)
	{
		var alive = PlantedBeans.Alive();

		// Gone beans are dropped before the toggle check, so their markers are destroyed even
		// while planted vines are hidden.
		DropGoneBeans(alive);

		if (!ThrowPreviewFeature.ShowPlantedVine.Value)
		{
			HidePlanted();
			return;
		}

		foreach (var bean in alive)
		{
			if (!plantedViews.TryGetValue(bean, out var view))
			{
				var marker = VineMarker.Create(root);
				// If a marker cannot be created, the bean is skipped and tried again next frame.
				if (marker == null)
					continue;
				view = new PlantedBeanView(marker);
				plantedViews[bean] = view;
			}

			view.Update(bean, camera);
		}
	}

	// Drops the views of beans that were destroyed or are no longer listed.
	private void DropGoneBeans(List<MagicBean> alive)
	{
		// Keys are gathered first and removed afterwards, because removing from a dictionary while
		// enumerating it throws.
		goneBeans.Clear();
		foreach (var pair in plantedViews)
		{
			// A destroyed bean compares equal to null through Unity's object equality.
			if (pair.Key == null || !alive.Contains(pair.Key))
			{
				pair.Value.Destroy();
				goneBeans.Add(pair.Key);
			}
		}
		foreach (var bean in goneBeans)
			plantedViews.Remove(bean);
	}

	// --- Hiding.

	private void HideAim()
	{
		hider.Restore();
		path.Hide();
		landing.Hide();
		aimVine.Hide();
	}

	private void HidePlanted()
	{
		foreach (var view in plantedViews.Values)
			view.Hide();
	}

	private void HideAll()
	{
		hider.Restore();
		if (!canDraw)
			return;
		HideAim();
		HidePlanted();
	}

	private sealed class PlantedBeanView
	{
		private readonly VineMarker marker;
		/// <summary>
		/// NaN never matches a real position, so the first Update always computes a vine.
		/// </summary>
		private Vector3 computedAt = new Vector3(float.NaN, float.NaN, float.NaN);
		private VinePrediction vine;
		private bool hasVine;

		public PlantedBeanView(VineMarker marker)
		{
			this.marker = marker;
		}

		public void Update(MagicBean bean, Camera camera)
		{
			if (!VinePredictor.IsPlanted(bean))
			{
				// Resetting forces a fresh computation once the bean counts as planted again.
				computedAt = new Vector3(float.NaN, float.NaN, float.NaN);
				marker.Hide();
				return;
			}

			// Recompute only when the bean moves.
			var position = bean.transform.position;
			if (position != computedAt)
			{
				computedAt = position;
				hasVine = VinePredictor.TryPlanted(bean, out vine);
				// Only a bean whose own plant flag is set is logged, not one in the widened
				// resting state.
				if (hasVine && bean.isPlanted)
					ThrowAccuracyLog.Planted(bean, vine);
			}

			if (hasVine)
				marker.Show(vine, camera);
			else
				marker.Hide();
		}

		public void Hide()
		{
			marker.Hide();
		}

		public void Destroy()
		{
			marker.Destroy();
		}
	}
}
