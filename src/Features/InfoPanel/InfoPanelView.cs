/*
 * Drives an in-run HUD card: a header with the map name and elapsed timer, then the route through
 * the areas, the climber's height against the next goal, the day/night countdown, and rows for fog
 * and a rising hazard. Initialize builds the label tree once and leaves the card hidden. Update
 * then decides visibility from the settings, run state and observed character, fills each enabled
 * section, and re-places the card. Refreshes are throttled on unscaled time, except that the
 * toggle key is read every frame and forces an immediate refresh. Collapsed mode keeps only the
 * header and hides the body.
 */
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PeakSuite.Core;

namespace PeakSuite.Features.InfoPanel {
    /// <summary>Keeps the card up to date. The work is a handful of game reads, so refreshing a few times
    /// a second is plenty and keeps the timer readable while costing nothing.</summary>
    internal sealed class InfoPanelView : MonoBehaviour {
        /// <summary>
        /// Measured against Time.unscaledTime, so refreshes keep coming while the game's time scale
        /// is slowed or zero.
        /// </summary>
        private const float RefreshSeconds = 0.25f;
        private const float MinWidth = 300f;
        private const float TimerFontSize = 24f;
        private const float MapFontSize = 16f;
        private const float RouteFontSize = 17f;
        private const float TagFontSize = 16f;
        private const float ValueFontSize = 19f;
        private const float TagMinWidth = 52f;
        /// <summary>
        /// Passed to every label this card creates, so all its text shares one outline weight.
        /// </summary>
        private const float CardOutlineScale = 0.6f;

        /// <summary>One or the other is coming inside this long and gets the highlight colour; further off it stays quiet.</summary>
        private const float UrgentSeconds = 60f;

        /// <summary>
        /// Colour of areas already passed on the route, also reused for the day row's value at
        /// night.
        /// </summary>
        private static readonly Color PassedArea = new(0.9f, 0.92f, 0.94f);
        /// <summary>
        /// Colour of the cold-night marker in the day/night row.
        /// </summary>
        private static readonly Color ColdText = new(0.45f, 0.7f, 1f);

        private InfoPanelFeature feature;
        private HudCard card;
        private GameObject header;
        private TextMeshProUGUI mapLabel;
        private TextMeshProUGUI timerLabel;
        private TextMeshProUGUI route;
        private InfoRow heightRow;
        private InfoRow dayRow;
        private InfoRow fogRow;
        private InfoRow risingRow;
        /// <summary>
        /// Starts at zero so the first Update refreshes at once; setting it back to zero forces the
        /// next check to refresh.
        /// </summary>
        private float nextRefreshTime;

        /// <summary>A tag and its value on one line, hidden as a whole when the line is not shown.</summary>
        private sealed class InfoRow {
            private readonly GameObject root;
            private readonly TextMeshProUGUI tag;
            private readonly TextMeshProUGUI value;

            /// <summary>
            /// Builds the row under the given parent with a muted, left-aligned tag followed by the
            /// value label.
            /// </summary>
            public InfoRow(string name, Transform parent) {
                RectTransform row = HudCard.Row(name, parent, 10f);
                root = row.gameObject;
                tag = HudStyle.CreateLabel("Tag", row, TagFontSize, CardOutlineScale, true);
                tag.alignment = TextAlignmentOptions.Left;
                tag.color = HudStyle.WithOpacity(HudStyle.MutedText);
                // A fixed width so the values line up down the column however mixed the tag lengths are.
                tag.gameObject.AddComponent<LayoutElement>().minWidth = TagMinWidth;
                value = HudStyle.CreateLabel("Value", row, ValueFontSize, CardOutlineScale, true);
                value.alignment = TextAlignmentOptions.Left;
            }

            /// <summary>Puts the value in its colour and shows the row.</summary>
            public void Show(string tagText, string valueText, Color colour) {
                // Activates the row before writing text so a row hidden on an earlier refresh
                // reappears with current values.
                SetActive(root, true);
                HudStyle.SetText(tag, tagText);
                HudStyle.SetText(value, valueText);
                value.color = HudStyle.WithOpacity(colour);
            }

            public void Hide() => SetActive(root, false);
        }

        /// <summary>
        /// Must run before the first Update, which dereferences the card and owner without checks;
        /// the header holds the map label, a spacer and the timer, with the route and four rows
        /// stacked below it.
        /// </summary>
        public void Initialize(RectTransform root, InfoPanelFeature owner) {
            feature = owner;

            // RectOffset takes left, right, top, bottom, so the padding here is 14, 16, 10 and 12.
            card = new HudCard("PeakSuite_InfoPanel", root, MinWidth, new RectOffset(14, 16, 10, 12), 6f);

            RectTransform headerRow = HudCard.Row("Header", card.Root, 10f);
            header = headerRow.gameObject;
            mapLabel = HudStyle.CreateLabel("Map", headerRow, MapFontSize, CardOutlineScale, true);
            mapLabel.color = HudStyle.WithOpacity(HudStyle.MutedText);
            HudCard.Spacer(headerRow);
            timerLabel = HudStyle.CreateLabel("Timer", headerRow, TimerFontSize, CardOutlineScale, true);
            timerLabel.fontStyle = FontStyles.Bold;

            route = HudStyle.CreateLabel("Route", card.Root, RouteFontSize, CardOutlineScale, true);
            route.alignment = TextAlignmentOptions.Left;

            heightRow = new InfoRow("Height", card.Root);
            dayRow = new InfoRow("DayNight", card.Root);
            fogRow = new InfoRow("Fog", card.Root);
            risingRow = new InfoRow("Rising", card.Root);

            // Hidden until Update has decided whether anything should show.
            card.SetVisible(false);
        }

        private void Update() {
            // Read before the throttle because wasPressedThisFrame is only true for one frame and
            // a press would otherwise be lost between refreshes.
            HandleToggleKey();

            if (Time.unscaledTime < nextRefreshTime) {
                return;
            }
            // For example, a refresh at 10.0 s schedules the next one for 10.25 s, and Updates
            // before then return here.
            nextRefreshTime = Time.unscaledTime + RefreshSeconds;

            Character character = Character.observedCharacter;
            InfoPanelFeature.PanelMode mode = InfoPanelFeature.Mode.Value;
            bool collapsed = mode == InfoPanelFeature.PanelMode.Collapsed;
            bool showHeader = InfoPanelFeature.ShowMap.Value || InfoPanelFeature.ShowTimer.Value;
            // A collapsed card with neither map nor timer enabled would be empty, so it is hidden
            // instead.
            bool visible = feature.Enabled.Value && mode != InfoPanelFeature.PanelMode.Hidden && RunInfo.InRun
                && character != null && (showHeader || !collapsed);

            card.SetVisible(visible);
            if (!visible) {
                return;
            }

            // The header shows in both modes, while the body sections run only when expanded.
            RefreshHeader();
            if (collapsed) {
                HideBody();
            }
            else {
                RefreshRoute();
                RefreshHeight(character);
                RefreshDayNight();
                RefreshHazards(character);
            }

            // Placement is reapplied on each refresh, so changed anchor, pivot or scale settings
            // take effect within a quarter second.
            card.Place(InfoPanelFeature.Anchor.Value, InfoPanelFeature.Pivot.Value, InfoPanelFeature.Scale.Value);
        }

        private void HandleToggleKey() {
            UnityEngine.InputSystem.Key key = InfoPanelFeature.ToggleKey.Value;
            UnityEngine.InputSystem.Keyboard keyboard = UnityEngine.InputSystem.Keyboard.current;
            // Ignored when no key is bound, no keyboard exists, or a game window is taking input,
            // so typing there does not cycle the panel.
            if (key == UnityEngine.InputSystem.Key.None || keyboard == null ||
                (GUIManager.instance != null && GUIManager.instance.windowBlockingInput)) {
                return;
            }

            if (keyboard[key].wasPressedThisFrame) {
                // Cycles Expanded to Collapsed to Hidden and back; any other value goes to
                // Expanded.
                InfoPanelFeature.Mode.Value = InfoPanelFeature.Mode.Value switch {
                    InfoPanelFeature.PanelMode.Expanded => InfoPanelFeature.PanelMode.Collapsed,
                    InfoPanelFeature.PanelMode.Collapsed => InfoPanelFeature.PanelMode.Hidden,
                    _ => InfoPanelFeature.PanelMode.Expanded
                };
                // Because Update calls this before its throttle check, the new mode is drawn in
                // this same frame.
                nextRefreshTime = 0f;
            }
        }

        private void HideBody() {
            SetActive(route.gameObject, false);
            heightRow.Hide();
            dayRow.Hide();
            fogRow.Hide();
            risingRow.Hide();
        }

        // ------------------------------------------------------------ sections

        private void RefreshHeader() {
            bool showMap = InfoPanelFeature.ShowMap.Value;
            bool showTimer = InfoPanelFeature.ShowTimer.Value;
            SetActive(header, showMap || showTimer);

            // The label is cleared when the map is off or its name is null, rather than showing
            // the prefix alone.
            string mapName = showMap ? RunInfo.MapName() : null;
            HudStyle.SetText(mapLabel, mapName != null ? InfoPanelText.Map + " " + mapName : string.Empty);
            HudStyle.SetText(timerLabel, showTimer ? HudFormat.Elapsed(RunInfo.ElapsedSeconds) : string.Empty);
        }

        private void RefreshRoute() {
            // A null result, from the setting being off or the route being unavailable, hides the
            // route line.
            var route = InfoPanelFeature.ShowRoute.Value ? RunInfo.Route() : null;
            SetActive(this.route.gameObject, route.HasValue);
            if (!route.HasValue) {
                return;
            }

#pragma warning disable CS8629 // The nullable was checked for a value above
            var (areas, current) = route.Value;
#pragma warning restore CS8629

            // An arrow between areas, or > where the game's fonts cannot draw it.
            string separator = " " + HudStyle.Glyph('→', ">") + " ";

            // The shared builder is cleared and reused on each refresh.
            builder.Clear();
            for (int i = 0; i < areas.Count; i++) {
                if (i > 0) {
                    builder.Append("<color=#").Append(HudStyle.Hex(HudStyle.MutedText)).Append('>')
                        .Append(separator).Append("</color>");
                }

                // With areas A, B, C and current 1, A is drawn in the passed colour, B in bold
                // highlight and C muted; a current index past the end would mark every area
                // passed.
                Color colour = i < current ? PassedArea : i == current ? HudStyle.HighlightText : HudStyle.MutedText;
                builder.Append(i == current ? "<b>" : string.Empty)
                    .Append("<color=#").Append(HudStyle.Hex(colour)).Append('>').Append(areas[i]).Append("</color>")
                    .Append(i == current ? "</b>" : string.Empty);
            }
            HudStyle.SetText(this.route, builder.ToString());
        }

        private void RefreshHeight(Character character) {
            if (!InfoPanelFeature.ShowHeight.Value) {
                heightRow.Hide();
                return;
            }

            // The height is bolded, then the next goal, if any, is appended with its height.
            float heightMeters = RunInfo.HeightMeters(character);
            string value = "<b>" + HudFormat.Meters(heightMeters) + "</b>";

            var goal = RunInfo.NextGoal();
            if (goal.HasValue) {
                var (name, goalMeters) = goal.Value;
                // A goal without a name is labelled as the campfire.
                value += Separator() + (name ?? InfoPanelText.Campfire) + " " + HudFormat.Meters(goalMeters);

                float toGo = goalMeters - heightMeters;
                // The remaining distance only shows when at least one metre is left, so at 120 m
                // with a goal at 150 m it reads 30 m to go, while at or above the goal it is
                // omitted.
                if (toGo >= 1f) {
                    value += "<color=#" + HudStyle.Hex(HudStyle.MutedText) + ">（" + InfoPanelText.ToGo(HudFormat.Meters(toGo)) + "）</color>";
                }
            }

            heightRow.Show(InfoPanelText.Height, value, HudStyle.PrimaryText);
        }

        private void RefreshDayNight() {
            var state = InfoPanelFeature.ShowDayNight.Value ? RunInfo.DayNight() : null;
            if (state == null) {
                dayRow.Hide();
                return;
            }

            // The value names the current phase and counts down to the next one: nightfall during
            // the day, dawn at night.
            DayNightState dayNight = state.Value;
            string countdown = HudFormat.Countdown(dayNight.SecondsToSwitch);
            string detail = (dayNight.IsDay ? InfoPanelText.Daytime : InfoPanelText.Nighttime)
                          + Separator()
                          + (dayNight.IsDay ? InfoPanelText.Nightfall(countdown) : InfoPanelText.Dawn(countdown));
            // A cold night adds its own coloured marker after the countdown.
            if (dayNight.IsColdNight) {
                detail += Separator() + "<color=#" + HudStyle.Hex(ColdText) + ">" + InfoPanelText.ColdNight + "</color>";
            }

            // The tag carries the day number, and the value is drawn in the primary colour by day
            // and the passed-area colour at night.
            dayRow.Show(InfoPanelText.Day(dayNight.Day), detail, dayNight.IsDay ? HudStyle.PrimaryText : PassedArea);
        }

        private void RefreshHazards(Character character) {
            bool showHazards = InfoPanelFeature.ShowHazards.Value;

            // One setting gates both hazard rows; each row also hides when its hazard reports
            // nothing.
            FogState? fog = showHazards ? RunInfo.Fog(character) : null;
            if (fog != null) {
                fogRow.Show(InfoPanelText.FogName, InfoPanelText.FogStatus(fog.Value), FogColour(fog.Value));
            }
            else {
                fogRow.Hide();
            }

            RisingState? rising = showHazards ? RunInfo.Rising(character) : null;
            if (rising == null) {
                risingRow.Hide();
                return;
            }

            RisingState risingFacts = rising.Value;
            string status = InfoPanelText.RisingStatus(risingFacts);

            // While it rises or is above the climber, show the height of its surface too.
            string detail = risingFacts.Phase is RisingPhase.Rising or RisingPhase.AboveYou
                ? HudFormat.Meters(risingFacts.SurfaceMeters) + Separator() + status
                : status;

            // The tag names whichever kind of hazard is rising.
            risingRow.Show(InfoPanelText.HazardName(risingFacts.Kind), detail, RisingColour(risingFacts));
        }

        /// <summary>The normal colour while it moves in, the highlight colour once it is less than
        /// UrgentSeconds away, and the bad colour once it has arrived.</summary>
        private static Color FogColour(FogState fog) {
            // While fog approaches, 45 seconds away gives the highlight colour and 90 seconds the
            // primary colour.
            if (fog.Phase == FogPhase.Approaching) {
                return fog.Seconds < UrgentSeconds ? HudStyle.HighlightText : HudStyle.PrimaryText;
            }

            // Engulfed and Filling use the bad colour; any other phase stays primary.
            return fog.Phase is FogPhase.Engulfed or FogPhase.Filling ? HudStyle.BadText : HudStyle.PrimaryText;
        }

        /// <summary>The normal colour while it climbs towards the climber, the highlight colour once it is
        /// less than UrgentSeconds away, and the bad colour once it is above them.</summary>
        private static Color RisingColour(RisingState rising) {
            // Only the Rising phase looks at the seconds; AboveYou is bad and any other phase is
            // primary.
            if (rising.Phase == RisingPhase.Rising) {
                return rising.Seconds < UrgentSeconds ? HudStyle.HighlightText : HudStyle.PrimaryText;
            }

            return rising.Phase == RisingPhase.AboveYou ? HudStyle.BadText : HudStyle.PrimaryText;
        }

        // ----------------------------------------------------------- composition

        /// <summary>A middot between the parts of a row, or | where the game's fonts cannot draw it.</summary>
        private static string Separator() => "  " + HudStyle.Glyph('·', "|") + "  ";

        /// <summary>
        /// Only calls SetActive on an actual change, avoiding redundant activation calls on every
        /// refresh.
        /// </summary>
        private static void SetActive(GameObject target, bool isActive) {
            if (target.activeSelf != isActive) {
                target.SetActive(isActive);
            }
        }

        /// <summary>
        /// Used only by RefreshRoute to assemble the rich-text route line.
        /// </summary>
        private readonly StringBuilder builder = new();
    }
}
