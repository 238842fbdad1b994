using System.Collections.Generic;
using PeakSuite.Core;
using UnityEngine;

namespace PeakSuite.Features.TeammateStatus
{
    // Keeps a small StaminaBarReplica above every other living character.
    internal sealed class TeammateStatusView : MonoBehaviour
    {
        /// <summary>
        /// Base shrink for the replica; the user's BarScale multiplies it, e.g. 0.42 * 1.0 gives
        /// 0.42, 0.42 * 2.5 gives 1.05.
        /// </summary>
        private const float OverheadScale = 0.42f;
        /// <summary>
        /// Lifts the anchor from the character's centre to above the head, in world units.
        /// </summary>
        private const float HeadOffsetUnits = 1.35f;

        private readonly Dictionary<Character, StaminaBarReplica> bars = new Dictionary<Character, StaminaBarReplica>();
        private readonly List<Character> stale = new List<Character>();

        private TeammateStatusFeature feature = null!;
        private RectTransform root = null!;

        public void Initialize(RectTransform hudRoot, TeammateStatusFeature owner)
        {
            root = hudRoot;
            feature = owner;
        }

        private void LateUpdate()
        {
            // Runs before the loop so bars whose character object was destroyed are gone before
            // new ones are looked up.
            RemoveStale();

            var camera = Camera.main;
            var local = Character.localCharacter;
            // When this is false every bar is hidden but still created and kept, so they reappear
            // without being rebuilt.
            bool visible = feature.Enabled.Value && camera != null && local != null;

            foreach (var character in Character.AllCharacters)
            {
                // The local player and bots never get a bar.
                if (character == null || character.IsLocal || character.isBot)
                {
                    continue;
                }

                var bar = GetOrCreate(character);
                if (bar == null)
                {
                    continue;
                }

                // Only computed when visible, because local and camera may be null otherwise.
                float distance = visible
                    ? HudFormat.WorldToMeters(Vector3.Distance(local!.Center, character.Center))
                    : 0f;
                // Dead or out-of-range teammates keep their bar but hidden.
                if (!visible || character.data.dead || distance > TeammateStatusFeature.MaxDistanceMeters.Value)
                {
                    bar.SetVisible(false);
                    continue;
                }

                Place(bar, character, camera!);
            }
        }

        private void Place(StaminaBarReplica bar, Character character, Camera camera)
        {
            Vector3 screen = camera.WorldToScreenPoint(character.Center + Vector3.up * HeadOffsetUnits);
            // Fails when the point cannot be mapped onto the HUD root, for example when it is
            // behind the camera, so the bar is hidden.
            if (!HudRoot.TryScreenToLocal(root, screen, out Vector2 local))
            {
                bar.SetVisible(false);
                return;
            }

            bar.SetVisible(true);
            bar.Root.anchoredPosition = local;

            float scale = OverheadScale * TeammateStatusFeature.BarScale.Value;
            // Z stays 1 so only the flat UI size changes.
            bar.Root.localScale = new Vector3(scale, scale, 1f);

            bar.Show(character,
                TeammateStatusFeature.ShowNumber.Value,
                TeammateStatusFeature.ShowAfflictionNumbers.Value);
        }

        private void OnDestroy()
        {
            foreach (var bar in bars.Values)
            {
                bar.Destroy();
            }
            bars.Clear();
        }

        /// <summary>
        /// Returns null when creation fails; nothing is cached then, so creation is retried next
        /// frame.
        /// </summary>
        private StaminaBarReplica? GetOrCreate(Character character)
        {
            if (bars.TryGetValue(character, out var bar))
            {
                return bar;
            }
            var replica = StaminaBarReplica.Create(
                "PeakSuite_TeammateStatus", root, TeammateStatusFeature.TextScale.Value);
            if (replica != null)
            {
                bars[character] = replica;
            }
            return replica;
        }

        private void RemoveStale()
        {
            stale.Clear();
            foreach (var pair in bars)
            {
                // Unity's overloaded == treats a destroyed Character as null, while the key still
                // works for removal.
                if (pair.Key == null)
                {
                    pair.Value.Destroy();
                    stale.Add(pair.Key);
                }
            }
            // Removal happens in a second pass because a Dictionary cannot be changed while it is
            // being enumerated.
            foreach (var character in stale)
            {
                bars.Remove(character);
            }
        }
    }
}
