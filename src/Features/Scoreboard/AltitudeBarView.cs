using System.Collections.Generic;
using PeakSuite.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zorro.Core;

namespace PeakSuite.Features.Scoreboard
{
    /// <summary>
    /// The altitude bar on the right edge of the screen. Its scale comes from the
    /// vanilla progress points, so the bands are exactly where the biomes change.
    ///
    /// Pins are clamped to the bar's ends, so everyone is always visible.
    ///
    /// Scouts who stood in the same spot would share a pin; their names are pushed
    /// apart instead, because a pin you cannot point at is worse than an imprecise one.
    /// </summary>
    internal sealed class AltitudeBarView : MonoBehaviour
    {
        private const float BarWidth = 14f;
        private const float BarHeight = 560f;
        private const float EdgeMargin = 22f;
        private const float PinSize = 12f;
        private const float SelfPinSize = 18f;
        private const float LabelGap = 10f;
        private const float LabelSpacing = 22f; // names within this distance are pushed apart
        private const float PinFontSize = 17f;
        private const float SelfFontSize = 21f;
        private const float TickOverhang = 4f; // a campfire tick sticks out past the bar on each side

        private RectTransform root;
        private RectTransform bar;
        private RectTransform pinLayer;
        private RectTransform labels;
        private readonly List<Image> bands = new List<Image>();
        private readonly List<Image> ticks = new List<Image>();
        private readonly Dictionary<Character, Pin> pins = new Dictionary<Character, Pin>();
        private readonly List<Character> gone = new List<Character>();
        private readonly List<Pin> visiblePins = new List<Pin>();

        // Compared by reference: the bar is rebuilt exactly when the list changes.
        private MountainProgressHandler.ProgressPoint[] builtFor;

        private float bottom;
        private float top;

        public void Initialize(RectTransform hudRoot)
        {
            root = HudCard.NewRect("PeakSuite_AltitudeBar", hudRoot);
            // Pivot and anchor on the middle right.
            root.pivot = root.anchorMin = root.anchorMax = new Vector2(1f, 0.5f);
            root.sizeDelta = new Vector2(BarWidth, BarHeight);

            var back = HudCard.NewRect("Back", root);
            Stretch(back, -3f);
            HudShapes.AddRounded(back.gameObject, HudShapes.Fill,
                HudStyle.WithOpacity(new Color(0.06f, 0.07f, 0.09f, 0.75f)), 7f);

            bar = HudCard.NewRect("Bands", root);
            Stretch(bar, 0f);

            pinLayer = HudCard.NewRect("Pins", root);
            Stretch(pinLayer, 0f);

            // The names sit OUTSIDE the bar, anchored on its left middle; a label's
            // own offset is what places a name beside the bar.
            labels = HudCard.NewRect("Labels", root);
            labels.anchorMax = labels.anchorMin = new Vector2(0f, 0.5f);
            labels.sizeDelta = Vector2.zero;

            root.gameObject.SetActive(false);
        }

        private void LateUpdate()
        {
            ScoutStats.Track();

            var self = Character.localCharacter;
            var show = ScoreboardFeature.IsActive && ScoreboardFeature.ShowAltitudeBar.Value
                       && self != null && MapHandler.ExistsAndInitialized && TryBuildBands();

            if (root.gameObject.activeSelf != show) root.gameObject.SetActive(show);
            if (!show) return;

            var scale = ScoreboardFeature.AltitudeBarScale.Value;
            root.localScale = new Vector3(scale, scale, 1f);
            root.anchoredPosition = new Vector2(-EdgeMargin, 0f);

            UpdatePins(self);
        }

        private void OnDestroy()
        {
            if (root != null) Destroy(root.gameObject);
        }

        // ---------------------------------------------------------------
        // Building
        // ---------------------------------------------------------------

        private bool TryBuildBands()
        {
            var handler = Singleton<MountainProgressHandler>.Instance;
            var points = handler != null ? handler.progressPoints : null;

            // Fewer than two points leave no span to scale against, and a missing end transform
            // leaves no end height, so the bar stays hidden until both ends exist.
            if (points == null || points.Length < 2
                || points[0].transform == null || points[points.Length - 1].transform == null)
                return false;

            // Same array as last build: bands and ticks stand, and bottom and top still hold their
            // values.
            if (points == builtFor) return true;
            // Recorded before the span check below, so a span under one metre is not retried until
            // the handler hands over a different array.
            builtFor = points;

            bottom = points[0].transform.position.y;
            top = points[points.Length - 1].transform.position.y;
            // A span this small would make Fraction divide by almost nothing and crush every band
            // into a sliver.
            if (top - bottom < 1f) return false;

            Clear(bands);
            for (var i = 0; i < points.Length - 1; i++)
            {
                // A band whose lower or upper point has lost its transform is skipped, leaving a
                // gap on the bar rather than a wrong band.
                if (points[i].transform == null || points[i + 1].transform == null) continue;

                // Each band takes the colour of the point at its lower edge and runs up to the
                // next point.
                var band = NewImage("Band_" + points[i].biome, bar, BiomeColor(points[i].biome));
                band.rectTransform.anchorMin = new Vector2(0f, Fraction(points[i].transform.position.y));
                band.rectTransform.anchorMax = new Vector2(1f, Fraction(points[i + 1].transform.position.y));
                bands.Add(band);
            }

            BuildCampfireTicks();
            return true;
        }

        // A short tick across the bar at the height of each segment's campfire.
        private void BuildCampfireTicks()
        {
            // Ticks are rebuilt together with the bands, because their positions depend on the
            // same bottom and top.
            Clear(ticks);

            var map = Singleton<MapHandler>.Instance;
            if (map == null || map.segments == null) return;

            foreach (var segment in map.segments)
            {
                var prop = segment?.segmentCampfire;
                // The true argument includes inactive children, so a campfire still counts while
                // its segment is switched off.
                var campfire = prop != null ? prop.GetComponentInChildren<Campfire>(true) : null;
                if (campfire == null) continue;

                var tick = NewImage("Campfire", bar, new Color(1f, 0.78f, 0.35f, 0.95f));
                var fraction = Fraction(campfire.transform.position.y);
                tick.rectTransform.anchorMin = new Vector2(0f, fraction);
                tick.rectTransform.anchorMax = new Vector2(1f, fraction);
                // Anchors span the full width at one height; the positive size delta widens the
                // tick by TickOverhang on each side and gives it a height of three.
                tick.rectTransform.sizeDelta = new Vector2(TickOverhang * 2f, 3f);
                ticks.Add(tick);
            }
        }

        // One colour per biome band.
        private static Color BiomeColor(Biome.BiomeType biome)
        {
            switch (biome)
            {
                case Biome.BiomeType.Shore: return new Color(0.93f, 0.83f, 0.58f);
                case Biome.BiomeType.Tropics: return new Color(0.33f, 0.70f, 0.36f);
                case Biome.BiomeType.Alpine: return new Color(0.74f, 0.86f, 0.96f);
                case Biome.BiomeType.Mesa: return new Color(0.86f, 0.55f, 0.30f);
                case Biome.BiomeType.Volcano: return new Color(0.82f, 0.27f, 0.20f);
                case Biome.BiomeType.Roots: return new Color(0.50f, 0.38f, 0.26f);
                case Biome.BiomeType.Peak: return new Color(0.96f, 0.96f, 0.98f);
                default: return new Color(0.60f, 0.62f, 0.66f);
            }
        }

        // ---------------------------------------------------------------
        // The pins
        // ---------------------------------------------------------------

        private void UpdatePins(Character self)
        {
            // Runs first, so a pin whose character has been destroyed is removed before the loop
            // below could look it up again.
            RemoveGonePins();

            visiblePins.Clear();
            foreach (var character in Character.AllCharacters)
            {
                if (character == null || character.isBot) continue;

                var pin = GetOrCreatePin(character);
                // A dead scout keeps its pin, only hidden, and stays out of visiblePins so it
                // takes no part in label spreading.
                if (character.data.dead) { pin.SetVisible(false); continue; }

                var meters = ScoutStats.HeightMeters(character);
                var isSelf = character == self;
                // Fraction clamps, so a scout below the first point or above the last sits on the
                // bar's end instead of off it.
                var fraction = Fraction(character.HipPos().y);

                pin.Place(fraction, character.refs.customization.PlayerColor,
                    character.data.fullyPassedOut, isSelf);
                HudStyle.SetText(pin.Label, isSelf
                    ? "<b>" + HudFormat.Meters(meters) + "</b>"
                    : character.characterName + "  " + HudFormat.Meters(meters));
                // Stored for SpreadLabels, which sorts and spaces the labels by this value after
                // every pin is placed.
                pin.Fraction = fraction;
                visiblePins.Add(pin);
            }

            SpreadLabels();
        }

        // Scouts standing close together would stack into one illegible mess, so
        // their names are pushed apart - the pin stays exactly where the scout is.
        private void SpreadLabels()
        {
            // Highest first, so each label can only be pushed downward from the one above it.
            visiblePins.Sort((a, b) => b.Fraction.CompareTo(a.Fraction));

            // Going down the bar, each name sits at least LabelSpacing below the
            // one before it.
            var previousTop = float.PositiveInfinity;
            foreach (var pin in visiblePins)
            {
                // The label's own height is the fraction measured from the bar's middle: fraction
                // 0.75 on a 560 bar is (0.75 - 0.5) * 560 = 140. A label that height or closer to
                // the one above drops to 22 below it; for 140 and 135 the second goes to 118.
                var y = Mathf.Min((pin.Fraction - 0.5f) * BarHeight, previousTop - LabelSpacing);
                pin.Label.rectTransform.anchoredPosition = new Vector2(-LabelGap, y);
                // The pushed value, not the true height, carries on, so a whole cluster cascades
                // down in 22-unit steps.
                previousTop = y;
            }
        }

        private Pin GetOrCreatePin(Character character)
        {
            if (!pins.TryGetValue(character, out var pin))
            {
                pin = new Pin(pinLayer, labels);
                pins[character] = pin;
            }
            return pin;
        }

        private void RemoveGonePins()
        {
            gone.Clear();
            foreach (var pair in pins)
            {
                // Unity's overloaded equality makes a destroyed character compare equal to null,
                // which is what marks its pin as gone here.
                if (pair.Key != null) continue;
                pair.Value.Destroy();
                gone.Add(pair.Key);
            }
            // Removal is done after the loop because changing the dictionary while enumerating it
            // throws.
            foreach (var character in gone) pins.Remove(character);
        }

        /// <summary>
        /// Maps a world height to 0 at the first progress point and 1 at the last, clamped to that
        /// range; bottom 0 and top 200 give 0.5 for a height of 100.
        /// </summary>
        private float Fraction(float y) => Mathf.Clamp01((y - bottom) / (top - bottom));

        private static Image NewImage(string name, Transform parent, Color color)
        {
            var rect = HudCard.NewRect(name, parent);
            // Offsets set to zero, so the image fills exactly the area between its anchors.
            rect.offsetMin = rect.offsetMax = Vector2.zero;

            var image = rect.gameObject.AddComponent<Image>();
            image.color = HudStyle.WithOpacity(color);
            image.raycastTarget = false;
            return image;
        }

        private static void Stretch(RectTransform rect, float inset)
        {
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = new Vector2(inset, inset);
            rect.offsetMax = new Vector2(-inset, -inset);
        }

        private static void Clear(List<Image> images)
        {
            foreach (var image in images)
                if (image != null) Destroy(image.gameObject);
            images.Clear();
        }

        // ---------------------------------------------------------------

        /// <summary>
        /// A scout's mark: a dark rim, the player's own colour in the middle, and a
        /// label with name and height beside the bar. The scout's own is the bigger
        /// one and shows only the height.
        ///
        /// The rim is what keeps the colour readable on whatever band it lands on.
        /// </summary>
        private sealed class Pin
        {
            private readonly RectTransform marker;
            private readonly Image fill;

            public Pin(Transform layer, Transform labels)
            {
                marker = HudCard.NewRect("Pin", layer);

                var rim = HudCard.NewRect("Rim", marker);
                Stretch(rim, -2f);
                HudShapes.AddRounded(rim.gameObject, HudShapes.Fill,
                    HudStyle.WithOpacity(new Color(0.05f, 0.05f, 0.06f, 0.9f)), 5f);

                var middle = HudCard.NewRect("Fill", marker);
                Stretch(middle, 0f);
                fill = HudShapes.AddRounded(middle.gameObject, HudShapes.Fill, Color.white, 4f);

                Label = HudStyle.CreateLabel("PinLabel", labels, PinFontSize, 1f, true);
                Label.alignment = TextAlignmentOptions.Right;
                // It sits to the bar's left, so its right edge is the one that is fixed.
                Label.rectTransform.pivot = new Vector2(1f, 0.5f);
                Label.rectTransform.anchorMin = Label.rectTransform.anchorMax = new Vector2(0f, 0.5f);
            }

            public TextMeshProUGUI Label { get; }
            public float Fraction { get; set; }

            public void Place(float fraction, Color playerColor, bool isDown, bool isSelf)
            {
                SetVisible(true);

                var size = isSelf ? SelfPinSize : PinSize;
                marker.anchorMin = marker.anchorMax = new Vector2(0.5f, fraction);
                marker.sizeDelta = new Vector2(size, size);

                // A passed-out scout's pin is half transparent.
                playerColor.a = isDown ? 0.5f : 1f;
                fill.color = HudStyle.WithOpacity(playerColor);

                // The setting multiplies the base size: a scout's own label at text scale 1.5 is
                // 21 * 1.5 = 31.5.
                Label.fontSize = (isSelf ? SelfFontSize : PinFontSize)
                                 * ScoreboardFeature.AltitudeTextScale.Value;
                Label.color = HudStyle.WithOpacity(isDown ? HudStyle.MutedText
                    : isSelf ? HudStyle.HighlightText : HudStyle.PrimaryText);
            }

            public void SetVisible(bool isVisible)
            {
                // Marker and label are switched together, so the marker's state is what tells
                // whether both are already in that state.
                if (marker.gameObject.activeSelf == isVisible) return;
                marker.gameObject.SetActive(isVisible);
                Label.gameObject.SetActive(isVisible);
            }

            public void Destroy()
            {
                if (marker != null) Object.Destroy(marker.gameObject);
                if (Label != null) Object.Destroy(Label.gameObject);
            }
        }
    }
}
