/*
 * Draws a scoreboard card on the HUD with one row per player-controlled character. Each row has a
 * colour dot, the name with host, dead or down tags, a stamina bar replica and six stat columns
 * from ScoutStats. Initialize must run before LateUpdate, which uses the card. Each frame
 * LateUpdate decides whether the card is visible. While it is shown, LateUpdate rebuilds the
 * contents at most once per StaminaNumbers refresh interval, or at once when the card has just
 * appeared. Rows are cached per Character and moved into sorted order by sibling index. A row is
 * destroyed once its Character has been destroyed.
 */
using System.Collections.Generic;
using PeakSuite.Core;
using PeakSuite.Features.StaminaNumbers;
using TMPro;
using UnityEngine;

namespace PeakSuite.Features.Scoreboard;

internal sealed class ScoreboardView : MonoBehaviour
{
    /// <summary>
    /// This anchor goes to card.Place together with a centred pivot of (0.5, 0.5).
    /// </summary>
    private static readonly Vector2 Anchor = new(0.5f, 0.56f);

    private const float NameWidth = 210f;
    private const float BarCellWidth = 300f;
    private const float RowHeight = 40f;
    private const float NumberWidth = 74f;
    private const float DotSize = 14f;
    private const float HeaderFontSize = 16f;
    private const float CellFontSize = 20f;
    private const float TitleFontSize = 24f;
    private const float CardOutlineScale = 0.6f;
    /// <summary>
    /// The scaled bar fills this fraction of its cell: 300 × 0.8 gives a 240 px target width.
    /// </summary>
    private const float BarFill = 0.8f;

    private HudCard card;
    private TextMeshProUGUI subtitle;
    /// <summary>
    /// Rows are created lazily for each character. Destroyed characters compare equal to null, and
    /// RemoveGoneRows drops them.
    /// </summary>
    private readonly Dictionary<Character, Row> rows = new();
    /// <summary>
    /// Reused between refreshes. The dictionary cannot be changed while it is being enumerated, so
    /// dead keys are collected here first.
    /// </summary>
    private readonly List<Character> gone = new();
    private readonly List<Character> order = new();

    /// <summary>
    /// Tap-mode state. It persists while the card is hidden or input is blocked.
    /// </summary>
    private bool isToggledOn;
    /// <summary>
    /// The sibling index under card.Root where the first player row goes, right after the header.
    /// </summary>
    private int firstRowIndex;
    /// <summary>
    /// Compared against unscaled time to throttle refreshes.
    /// </summary>
    private float nextRefreshTime;

    public void Initialize(RectTransform hudRoot)
    {
        card = new HudCard("PeakSuite_Scoreboard", hudRoot, 0f, new RectOffset(18, 18, 12, 14), 6f);

        // The title and the subtitle (elapsed run time) share one row, with a spacer between them.
        RectTransform titleRow = HudCard.Row("Title", card.Root, 12f);
        TextMeshProUGUI title = HudStyle.CreateLabel("Title", titleRow, TitleFontSize, CardOutlineScale, true);
        title.fontStyle = FontStyles.Bold;
        HudStyle.SetText(title, ScoreboardText.Title);
        HudCard.Spacer(titleRow);
        subtitle = HudStyle.CreateLabel("Subtitle", titleRow, HeaderFontSize, CardOutlineScale, true);
        subtitle.color = HudStyle.WithOpacity(HudStyle.MutedText);

        // Must run before any row exists, because it records firstRowIndex. Title is 0 and header
        // is 1, so rows start at 2. The divider and footnote are pushed below each row as it is
        // moved into place.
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
        // Short-circuiting means IsKeyOn is only called while the feature is active, so key
        // presses made while it is inactive do not toggle the board.
        bool show = ScoreboardFeature.IsActive && IsKeyOn()
            && Character.localCharacter != null && MapHandler.ExistsAndInitialized;
        // Read before SetVisible so that a card that has just become visible refreshes at once,
        // even before nextRefreshTime.
        bool wasVisible = card.Root.gameObject.activeSelf;
        card.SetVisible(show);
        // && binds tighter than ||. This returns when the card is hidden, or when it was already
        // visible and the throttle time has not yet been reached.
        if (!show || wasVisible && Time.unscaledTime < nextRefreshTime)
        {
            return;
        }

        // Unscaled time keeps the throttle running when timeScale changes. For example, a
        // RefreshRate of 4 gives a refresh every 0.25 s.
        nextRefreshTime = Time.unscaledTime + 1f / StaminaNumbersFeature.RefreshRate.Value;
        // Runs before Refresh so that rows of destroyed characters are gone before the rows are
        // reordered.
        RemoveGoneRows();
        Refresh();
        card.Place(Anchor, new Vector2(0.5f, 0.5f), ScoreboardFeature.BoardScale.Value);
    }

    private void OnDestroy()
    {
        // Guards against Initialize never having run, and against a root that Unity has already
        // destroyed.
        if (card != null && card.Root != null)
        {
            Destroy(card.Root.gameObject);
        }
    }

    private bool IsKeyOn()
    {
        UnityEngine.InputSystem.Keyboard keyboard = UnityEngine.InputSystem.Keyboard.current;
        UnityEngine.InputSystem.Key key = ScoreboardFeature.Key.Value;
        // A blocking game window makes this return false and hides the board. In tap mode
        // isToggledOn is kept, so the board returns when the window closes.
        bool blocked = GUIManager.instance != null && GUIManager.instance.windowBlockingInput;
        // Key.None disables the board completely.
        if (keyboard == null || key == UnityEngine.InputSystem.Key.None || blocked)
        {
            return false;
        }

        if (ScoreboardFeature.HoldMode.Value)
        {
            // Hold mode shows the board exactly while the key is down and leaves isToggledOn
            // untouched.
            return keyboard[key].isPressed;
        }

        // Each press flips the toggle. This method is called once per frame, so one press counts
        // only once.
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
        foreach (Character candidate in Character.AllCharacters)
        {
            // Players only.
            if (candidate != null && candidate.IsPlayerControlled)
            {
                order.Add(candidate);
            }
        }

        // CompareForBoard puts living players first, with the highest first.
        order.Sort(CompareForBoard);

        for (int i = 0; i < order.Count; i++)
        {
            Row row = GetOrCreateRow(order[i]);
            // Row.Create failed. Nothing was cached, so this character is tried again on the next
            // refresh.
            if (row == null)
            {
                continue;
            }

            // Row i must sit at sibling index firstRowIndex + i so the screen order matches the
            // sort. It is only moved when out of place.
            if (row.Root.GetSiblingIndex() != firstRowIndex + i)
            {
                row.Root.SetSiblingIndex(firstRowIndex + i);
            }

            row.Show(order[i]);
        }
    }

    /// <summary>
    /// Dead players sort after living ones, and each group is sorted by height, highest first (b
    /// compared to a). Example: alive at 50 m and 20 m and dead at 80 m gives 50, 20, 80.
    /// </summary>
    private static int CompareForBoard(Character a, Character b)
    {
        if (a.data.dead != b.data.dead)
        {
            return a.data.dead ? 1 : -1;
        }

        return ScoutStats.HeightMeters(b).CompareTo(ScoutStats.HeightMeters(a));
    }

    private static string Subtitle()
    {
        RunManager runManager = RunManager.Instance;
        // The subtitle is empty while no RunManager exists.
        return runManager != null ? HudFormat.Elapsed(runManager.TimeSinceRunStarted) : string.Empty;
    }

    private void BuildHeader()
    {
        RectTransform row = HudCard.Row("Header", card.Root, 10f);
        // The header's own index plus one is where player rows begin.
        firstRowIndex = row.GetSiblingIndex() + 1;

        // An empty rect the size of the dot keeps the header columns lined up with the row dot.
        HudCard.FixSize(HudCard.NewRect("Dot", row), DotSize, DotSize);
        // The column order must match Row.Create and the Row constructor: name, bar, then height,
        // best, consumed, fed, downs and deaths.
        Header(row, ScoreboardText.Scout, NameWidth, TextAlignmentOptions.Left);
        Header(row, ScoreboardText.Stamina, BarCellWidth, TextAlignmentOptions.Center);
        Header(row, ScoreboardText.Height, NumberWidth, TextAlignmentOptions.Right);
        Header(row, ScoreboardText.Best, NumberWidth, TextAlignmentOptions.Right);
        Header(row, ScoreboardText.Consumed, NumberWidth, TextAlignmentOptions.Right);
        Header(row, ScoreboardText.Fed, NumberWidth, TextAlignmentOptions.Right);
        Header(row, ScoreboardText.Downs, NumberWidth, TextAlignmentOptions.Right);
        Header(row, ScoreboardText.Deaths, NumberWidth, TextAlignmentOptions.Right);
    }

    private static void Header(Transform row, string text, float width, TextAlignmentOptions alignment)
    {
        TextMeshProUGUI label = HudStyle.CreateLabel("Header", row, HeaderFontSize, CardOutlineScale, true);
        label.alignment = alignment;
        label.color = HudStyle.WithOpacity(HudStyle.MutedText);
        HudStyle.SetText(label, text);
        // The widths match the row cells so each header stays above its column. The header height
        // is 22.
        HudCard.FixSize(label, width, 22f);
    }

    private Row GetOrCreateRow(Character character)
    {
        if (rows.TryGetValue(character, out Row row))
        {
            return row;
        }

        // The new row is appended last under card.Root. Refresh then moves it to its sorted index.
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
            // Unity reports a destroyed Character as null, but the stale key can still be used to
            // remove the entry.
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

    /// <summary>
    /// One scoreboard line: references to its dot, name, bar and six number cells, filled by Show.
    /// </summary>
    private sealed class Row
    {
        private readonly UnityEngine.UI.Image dot;
        private readonly TextMeshProUGUI name;
        private readonly StaminaBarReplica bar;
        private readonly TextMeshProUGUI height;
        private readonly TextMeshProUGUI best;
        private readonly TextMeshProUGUI consumed;
        private readonly TextMeshProUGUI fed;
        private readonly TextMeshProUGUI downs;
        private readonly TextMeshProUGUI deaths;

        /// <summary>
        /// numbers must hold at least six labels, mapped in header order from index 0 (height) to
        /// index 5 (deaths).
        /// </summary>
        private Row(RectTransform root, UnityEngine.UI.Image dot, TextMeshProUGUI name,
            StaminaBarReplica bar, TextMeshProUGUI[] numbers)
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
            // The corner radius is half the size: 7 for a 14 px dot.
            UnityEngine.UI.Image dot = HudShapes.AddRounded(dotRect.gameObject, HudShapes.Fill, Color.white, DotSize / 2f);

            TextMeshProUGUI name = Cell(root, NameWidth, TextAlignmentOptions.Left);

            RectTransform barRect = HudCard.NewRect("Bar", root);
            HudCard.FixSize(barRect, BarCellWidth, RowHeight);
            StaminaBarReplica bar = StaminaBarReplica.Create("Replica", barRect, ScoreboardFeature.BarTextScale.Value);
            // If the replica cannot be built, the partial row is destroyed and null is returned,
            // so GetOrCreateRow caches nothing.
            if (bar == null)
            {
                Destroy(root.gameObject);
                return null;
            }

            const float fit = BarCellWidth * BarFill;
            // Example: with a BarWidth of 480, the scale is 240 / 480 = 0.5. Max(1, …) avoids
            // dividing by a zero or negative width.
            float scale = fit / Mathf.Max(1f, bar.BarWidth);
            bar.Root.localScale = new Vector3(scale, scale, 1f);
            // Resets any offset so the bar sits at its anchor inside the cell.
            bar.Root.anchoredPosition = Vector2.zero;

            TextMeshProUGUI[] numbers = new TextMeshProUGUI[6];
            for (int i = 0; i < numbers.Length; i++)
            {
                numbers[i] = Cell(root, NumberWidth, TextAlignmentOptions.Right);
            }

            return new Row(root, dot, name, bar, numbers);
        }

        public void Show(Character character)
        {
            Color color = character.refs.customization.PlayerColor;
            // Alpha is forced to 1 before WithOpacity, so the player colour's own alpha does not
            // fade the dot.
            color.a = 1f;
            dot.color = HudStyle.WithOpacity(color);

            HudStyle.SetText(name, NameText(character));

            // Dead players have their bar hidden and are never passed to bar.Show.
            bar.SetVisible(!character.data.dead);
            if (!character.data.dead)
            {
                bar.Show(character, true, true, StaminaNumbersFeature.DecimalPlaces.Value);
            }

            ScoutStats.Counts counts = ScoutStats.For(character);
            // Current height shows a dash for the dead. The best height is still shown.
            HudStyle.SetText(height, character.data.dead ? "—" : HudFormat.Meters(ScoutStats.HeightMeters(character)));
            HudStyle.SetText(best, HudFormat.Meters(counts.MaxMeters));
            HudStyle.SetText(consumed, Count(counts.Consumed));
            HudStyle.SetText(fed, Count(counts.Fed));
            HudStyle.SetText(downs, Count(counts.PassedOut));
            HudStyle.SetText(deaths, Count(counts.Deaths));
        }

        private static string NameText(Character character)
        {
            string text = character.characterName;
            // Each link is checked for null before IsMasterClient is read. Only the master
            // client's character gets the host tag.
            if (character.photonView != null && character.photonView.Owner != null
                && character.photonView.Owner.IsMasterClient)
            {
                // TextMeshPro rich text: the tag is 75% size, in a hex colour, after two spaces.
                text += "  <size=75%><color=#" + HudStyle.Hex(HudStyle.MutedText)
                    + ">" + ScoreboardText.Host + "</color></size>";
            }

            // Dead takes precedence over passed out, so at most one of these two tags is added.
            if (character.data.dead)
            {
                text += "  <size=75%><color=#" + HudStyle.Hex(HudStyle.BadText)
                    + ">" + ScoreboardText.Dead + "</color></size>";
            }
            else if (character.data.fullyPassedOut)
            {
                text += "  <size=75%><color=#" + HudStyle.Hex(HudStyle.WarningText)
                    + ">" + ScoreboardText.Down + "</color></size>";
            }

            return text;
        }

        private static string Count(int value)
        {
            // Invariant culture keeps the digits the same in every locale.
            return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        private static TextMeshProUGUI Cell(Transform row, float width, TextAlignmentOptions alignment)
        {
            TextMeshProUGUI label = HudStyle.CreateLabel("Cell", row, CellFontSize, CardOutlineScale, true);
            label.alignment = alignment;
            HudCard.FixSize(label, width, RowHeight);
            return label;
        }
    }
}
