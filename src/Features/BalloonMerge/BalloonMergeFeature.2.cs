using BepInEx.Configuration;
using HarmonyLib;
using PeakSuite.Core;
using UnityEngine;
using UnityEngine.InputSystem;
using Zorro.Core;

namespace PeakSuite.Features.BalloonMerge {
internal sealed class BalloonMergeFeature : Feature {
	const string SingleBalloonPrefab = "Balloon";
	const string BalloonBunchPrefab = "BalloonBunch";
	const int HandSlotCount = 3;

	public override string Id => "BalloonMerge";
	public override string ChineseName => "合成氣球";
	public static ConfigEntry<Key> MergeKey { get; private set; }
	protected override string Description => "Merge three single balloons in your hand slots into one balloon bunch.";

	protected override void BindOptions(ConfigFile config) {
		MergeKey = Bind(config, "Key", Key.J, "按鍵", "Press with a balloon in each of the 3 hand slots.");
	}

	protected override void Apply(Harmony harmony) {
		// A fresh input component is added to every new HUD root, so it is rebuilt along with the
		// HUD.
		HudRoot.Created += (root, _) => root.gameObject.AddComponent<BalloonMergeInput>().Initialize(this);
	}

	internal static bool TryMerge() {
		var me = Character.localCharacter;
		if (me == null || me.data.dead || me.data.fullyPassedOut)
			return false;

		var player = me.player;
		// All three slots are checked before anything is emptied. An empty slot or any other item
		// aborts with the inventory untouched.
		for (byte i = 0; i < HandSlotCount; i++) {
			var slot = player.GetItemSlot(i);
			if (slot == null || slot.IsEmpty() || slot.prefab == null || slot.prefab.name != SingleBalloonPrefab)
				return false;
		}

		var items = me.refs.items;
		// The selection is read before emptying because the slots are cleared next.
		var previouslySelected = items.currentSelectedSlot;
		for (byte i = 0; i < HandSlotCount; i++)
			player.EmptySlot(Optionable<byte>.Some(i), true);

		// The earlier slot is re-equipped only if it was one of the emptied hand slots, and this
		// happens before the bunch spawns.
		if (previouslySelected.IsSome && previouslySelected.Value < HandSlotCount)
			items.EquipSlot(previouslySelected);
		items.SpawnItemInHand(BalloonBunchPrefab);
		Plugin.Log.LogInfo("[BalloonMerge] merged 3 balloons into a bunch.");
		return true;
	}
}

internal sealed class BalloonMergeInput : MonoBehaviour {
	BalloonMergeFeature feature;
	public void Initialize(BalloonMergeFeature owner) => feature = owner;

	void Update() {
		if (!feature.Enabled.Value || Keyboard.current == null)
			return;
		// The key is ignored while a window or the item wheel holds input.
		if (GUIManager.instance != null && (GUIManager.instance.windowBlockingInput || GUIManager.instance.wheelActive))
			return;
		if (Keyboard.current[BalloonMergeFeature.MergeKey.Value].wasPressedThisFrame)
			BalloonMergeFeature.TryMerge();
	}
}
}
