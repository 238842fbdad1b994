using System;
using System.Collections.Generic;
using PeakSuite.Core;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace PeakSuite.Features.Scoreboard
{
    /// <summary>
    /// The scout board. It does not watch stamina itself: every bar is a copy
    /// of the game's stamina bar, drawn by <see cref="StaminaBarReplica"/>,
    /// which is why the bars reorder with the rows and move with the card.
    /// </summary>
    internal sealed class ScoreboardView : MonoBehaviour
    {
        // Rows are laid out once and reordered by the card, so every cell has a
        // fixed width or the tallies under the header drift off their columns.
        private const float NameWidth = 210f;
        /// <summary>
        /// Each bar is scaled to fill BarFill of this width, so this sets the size of every scout's
        /// bar.
        /// </summary>
        private const float BarCellWidth = 300f;
        private const float RowHeight = 40f;
        private const float NumberWidth = 74f;
        private const float DotSize = 14f;

        private const float HeaderFontSize = 16f;
        private const float CellFontSize = 20f;
        private const float TitleFontSize = 24f;

        private const float CardOutlineScale = 0.6f;

        // How much of its cell a scout's bar fills.
        private const float BarFill = 0.8f;

        private static readonly Vector2 Anchor = new Vector2(0.5f, 0.56f);

        /// <summary>
        /// Keyed by Character, so a row follows its scout as the sort moves it; rows of destroyed
        /// characters are dropped in RemoveGoneRows.
        /// </summary>
        private readonly Dictionary<Character, Row> rows = new Dictionary<Character, Row>();
        /// <summary>
        /// Reused buffer: entries can't be removed from rows while it is being enumerated.
        /// </summary>
        private readonly List<Character> gone = new List<Character>();
        /// <summary>
        /// Refilled every frame and kept to avoid a new list per frame.
        /// </summary>
        private readonly List<Character> order = new List<Character>();
        private HudCard card;
        private TextMeshProUGUI subtitle;
        private bool isToggledOn;
        /// <summary>
        /// Sibling index just after the header; rows are moved here so they sit above the divider
        /// and footnote.
        /// </summary>
        private int firstRowIndex;

        public void Initialize(RectTransform hudRoot)
        {
            card = new HudCard("PeakSuite_Scoreboard", hudRoot, 0f, new RectOffset(18, 18, 12, 14), 6f);

            RectTransform titleRow = HudCard.Row("Title", card.Root, 12f);
            TextMeshProUGUI title = HudStyle.CreateLabel("Title", titleRow, TitleFontSize, CardOutlineScale, true);
            title.fontStyle = FontStyles.Bold;
            HudStyle.SetText(title, ScoreboardText.Title);
            HudCard.Spacer(titleRow);
            subtitle = HudStyle.CreateLabel("Subtitle", titleRow, HeaderFontSize, CardOutlineScale, true);
            subtitle.color = HudStyle.WithOpacity(HudStyle.MutedText);

            BuildHeader();
            HudCard.Divider(card.Root);

            TextMeshProUGUI footnote = HudStyle.CreateLabel("Footnote", card.Root, 13.6f, CardOutlineScale, true);
            footnote.alignment = TextAlignmentOptions.Left;
            footnote.color = HudStyle.WithOpacity(HudStyle.MutedText);
            HudStyle.SetText(footnote, ScoreboardText.Footnote);

            card.SetVisible(false);
        }

        private void LateUpdate()
        {
            // IsKeyOn runs only while the feature is active, so a toggle press made while it is
            // inactive is not counted.
            bool show = ScoreboardFeature.IsActive && IsKeyOn() && Character.localCharacter != null && MapHandler.ExistsAndInitialized;
            card.SetVisible(show);
            if (!show)
            {
                return;
            }

            // Rows of destroyed characters go first, so only live scouts are shown and reordered.
            RemoveGoneRows();
            Refresh();
            card.Place(Anchor, new Vector2(0.5f, 0.5f), ScoreboardFeature.BoardScale.Value);
        }

        private void OnDestroy()
        {
            // The card is its own GameObject, so it is destroyed along with this view.
            if (card != null && card.Root != null)
            {
                Destroy(card.Root.gameObject);
            }
        }

        private bool IsKeyOn()
        {
            Keyboard keyboard = Keyboard.current;
            Key key = ScoreboardFeature.Key.Value;
            bool typing = GUIManager.instance != null && GUIManager.instance.windowBlockingInput;
            // An unbound key (None), a missing keyboard or an open window always hides the board.
            if (keyboard == null || key == Key.None || typing)
            {
                return false;
            }

            // Hold mode leaves isToggledOn untouched, so switching back to toggle resumes its last
            // state.
            if (ScoreboardFeature.HoldMode.Value)
            {
                return keyboard[key].isPressed;
            }

            // Flips once per press, not once per frame held.
            if (keyboard[key].wasPressedThisFrame)
            {
                isToggledOn = !isToggledOn;
            }

            return isToggledOn;
        }

        private void Refresh()
        {
            HudStyle.SetText(subtitle, Subtitle());

            order.Clear();
            // Bots get no row. The list is rebuilt every frame, so joins and leaves show at once.
            foreach (Character character in Character.AllCharacters)
            {
                if (character != null && !character.isBot)
                {
                    order.Add(character);
                }
            }
            // Re-sorted every frame so rows move as heights change.
            order.Sort(CompareForBoard);

            for (int i = 0; i < order.Count; i++)
            {
                Row row = GetOrCreateRow(order[i]);
                // Row.Create returns null when the bar can't be built. Nothing is stored then, so
                // that scout gets another try next frame.
                if (row == null)
                {
                    continue;
                }
                // Moving rows by sibling index reorders them without rebuilding.
                row.Root.SetSiblingIndex(firstRowIndex + i);
                row.Show(order[i]);
            }
        }

        /// <summary>Living scouts first, tallest first, the dead at the bottom.</summary>
        private static int CompareForBoard(Character a, Character b)
        {
            // Dead scouts sort after the living, whatever their height.
            if (a.data.dead != b.data.dead)
            {
                return a.data.dead ? 1 : -1;
            }
            // b before a: higher hips come first. Dead scouts are ordered the same way among
            // themselves.
            return ScoutStats.HeightMeters(b).CompareTo(ScoutStats.HeightMeters(a));
        }

        private void BuildHeader()
        {
            RectTransform header = HudCard.Row("Header", card.Root, 10f);
            // New rows are appended after the footnote, and Refresh moves them up to this index.
            firstRowIndex = header.GetSiblingIndex() + 1;

            // Indents the headers by a row's own dot.
            HudCard.FixSize(HudCard.NewRect("Dot", header), DotSize, DotSize);
            Header(header, ScoreboardText.Scout, NameWidth, TextAlignmentOptions.Left);
            Header(header, ScoreboardText.Stamina, BarCellWidth, TextAlignmentOptions.Center);
            Header(header, ScoreboardText.Height, NumberWidth, TextAlignmentOptions.Right);
            Header(header, ScoreboardText.Best, NumberWidth, TextAlignmentOptions.Right);
            Header(header, ScoreboardText.Consumed, NumberWidth, TextAlignmentOptions.Right);
            Header(header, ScoreboardText.Fed, NumberWidth, TextAlignmentOptions.Right);
            Header(header, ScoreboardText.Downs, NumberWidth, TextAlignmentOptions.Right);
            Header(header, ScoreboardText.Deaths, NumberWidth, TextAlignmentOptions.Right);
        }

        private static void Header(Transform row, string text, float width, TextAlignmentOptions alignment)
        {
            TextMeshProUGUI label = HudStyle.CreateLabel("Header", row, 16f, CardOutlineScale, true);
            label.alignment = alignment;
            label.color = HudStyle.WithOpacity(HudStyle.MutedText);
            HudStyle.SetText(label, text);
            // Same fixed widths as the row cells, so each header sits over its column.
            HudCard.FixSize(label, width, 22f);
        }

        private Row GetOrCreateRow(Character character)
        {
            if (rows.TryGetValue(character, out Row row))
            {
                return row;
            }

            // Created at the end of the card; Refresh moves it into place.
            Row created = Row.Create(card.Root);
            if (created != null)
            {
                rows[character] = created;
            }
            return created;
        }

        private void RemoveGoneRows()
        {
            gone.Clear();
            foreach (KeyValuePair<Character, Row> pair in rows)
            {
                // Unity's == reports destroyed characters as null even though the key is still
                // stored.
                if (pair.Key == null)
                {
                    Destroy(pair.Value.Root.gameObject);
                    gone.Add(pair.Key);
                }
            }
            foreach (Character character in gone)
            {
                rows.Remove(character);
            }
        }

        private static string Subtitle()
        {
            RunManager run = RunManager.Instance;
            // Empty subtitle when no run exists.
            return run != null ? HudFormat.Elapsed(run.TimeSinceRunStarted) : string.Empty;
        }

        /// <summary>
        /// One scout. Its bar is a <see cref="StaminaBarReplica"/>, scaled
        /// down to fit its cell.
        /// </summary>
        private sealed class Row
        {
            private readonly Image dot;
            private readonly TextMeshProUGUI name;
            private readonly StaminaBarReplica bar;
            private readonly TextMeshProUGUI height;
            private readonly TextMeshProUGUI best;
            private readonly TextMeshProUGUI consumed;
            private readonly TextMeshProUGUI fed;
            private readonly TextMeshProUGUI downs;
            private readonly TextMeshProUGUI deaths;

            /// <summary>
            /// numbers must be in header order: height, best, consumed, fed, downs, deaths.
            /// </summary>
            private Row(RectTransform root, Image dot, TextMeshProUGUI name, StaminaBarReplica bar, TextMeshProUGUI[] numbers)
            {
                Root = root;
                this.dot = dot;
                this.name = name;
                this.bar = bar;
                height = numbers[0];
                best = numbers[1];
                consumed = numbers[2];
                fed = numbers[3];
                downs = numbers[4];
                deaths = numbers[5];
            }

            public RectTransform Root { get; }

            public static Row Create(Transform parent)
            {
                RectTransform root = HudCard.Row("ScoutRow", parent, 10f);

                RectTransform dotRect = HudCard.NewRect("Dot", root);
                HudCard.FixSize(dotRect, DotSize, DotSize);
                Image dot = HudShapes.AddRounded(dotRect.gameObject, HudShapes.Fill, Color.white, 7f);

                TextMeshProUGUI name = Cell(root, NameWidth, TextAlignmentOptions.Left);

                // The bar is drawn at its own size inside a fixed cell and
                // scaled down to fit it.
                RectTransform barRect = HudCard.NewRect("Bar", root);
                // Fixed 300 x 40 cell, whatever size the bar is drawn at.
                HudCard.FixSize(barRect, BarCellWidth, RowHeight);

                StaminaBarReplica slot = StaminaBarReplica.Create("Replica", barRect, ScoreboardFeature.BarTextScale.Value);
                // No bar means no row: the half-built root is destroyed and the caller retries
                // next frame.
                if (slot == null)
                {
                    Destroy(root.gameObject);
                    return null;
                }
                // E.g. a bar 400 wide: 300 * 0.8 / 400 = 0.6. Max(1) keeps a zero width from
                // dividing by zero.
                float barScale = BarCellWidth * BarFill / Mathf.Max(1f, slot.BarWidth);
                // z stays 1 so only the flat size changes.
                slot.Root.localScale = new Vector3(barScale, barScale, 1f);
                slot.Root.anchoredPosition = Vector2.zero;

                // Six number columns, matching the six number headers.
                TextMeshProUGUI[] numbers = new TextMeshProUGUI[6];
                for (int i = 0; i < numbers.Length; i++)
                {
                    numbers[i] = Cell(root, NumberWidth, TextAlignmentOptions.Right);
                }

                return new Row(root, dot, name, slot, numbers);
            }

            public void Show(Character character)
            {
                // The mark is the scout's own color.
                Color color = character.refs.customization.PlayerColor;
                // Forced opaque so the dot's opacity comes only from WithOpacity.
                color.a = 1f;
                dot.color = HudStyle.WithOpacity(color);

                HudStyle.SetText(name, NameText(character));

                // A dead scout's bar is hidden and no longer fed their character.
                bar.SetVisible(!character.data.dead);
                if (!character.data.dead)
                {
                    bar.Show(character, true, true);
                }

                ScoutStats.Counts counts = ScoutStats.For(character);
                // The dead show a dash for height, but their best height and tallies stay.
                HudStyle.SetText(height, character.data.dead ? "—" : HudFormat.Meters(ScoutStats.HeightMeters(character)));
                HudStyle.SetText(best, HudFormat.Meters(counts.MaxMeters));
                HudStyle.SetText(consumed, Count(counts.Consumed));
                HudStyle.SetText(fed, Count(counts.Fed));
                HudStyle.SetText(downs, Count(counts.PassedOut));
                HudStyle.SetText(deaths, Count(counts.Deaths));
            }

            /// <summary>The master is the run's host, and a downed scout is not gone.</summary>
            private static string NameText(Character character)
            {
                string name = character.characterName;
                // photonView and its Owner are null-checked before asking whether the owner is
                // master.
                if (character.photonView != null && character.photonView.Owner != null && character.photonView.Owner.IsMasterClient)
                {
                    name += "  <size=75%><color=#" + HudStyle.Hex(HudStyle.MutedText) + ">" + ScoreboardText.Host + "</color></size>";
                }
                // Dead and down are exclusive; dead wins.
                if (character.data.dead)
                {
                    name += "  <size=75%><color=#" + HudStyle.Hex(HudStyle.BadText) + ">" + ScoreboardText.Dead + "</color></size>";
                }
                else if (character.data.fullyPassedOut)
                {
                    name += "  <size=75%><color=#" + HudStyle.Hex(HudStyle.WarningText) + ">" + ScoreboardText.Down + "</color></size>";
                }
                return name;
            }

            private static string Count(int value)
            {
                // Invariant culture keeps the digits the same in every locale.
                return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            private static TextMeshProUGUI Cell(Transform row, float width, TextAlignmentOptions alignment)
            {
                TextMeshProUGUI label = HudStyle.CreateLabel("Cell", row, 20f, CardOutlineScale, true);
                label.alignment = alignment;
                HudCard.FixSize(label, width, RowHeight);
                return label;
            }
        }
    }
}
