using PeakSuite.Core;
using UnityEngine;

namespace PeakSuite.Features.TeammateStatus
{
    internal sealed partial class TeammateStatusView : MonoBehaviour
    {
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
    }
}
