// Stand-in for TextMeshPro's TMP_Text and TextMeshProUGUI (TMPro), written for PeakSuite's callers.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// A text label: its string and how it is set (font, size, alignment, style, wrapping). No
    /// glyphs are laid out here; preferredWidth / preferredHeight / textBounds are estimates from
    /// the visible characters: each is about half the font size wide, and a line is the font size
    /// high.
    /// </summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        private const float CharacterWidthEms = 0.5f;
        private const float LineHeightEms = 1f;

        // Rich-text tags such as <b>, <color=#FFFFFFFF> or </size>.
        private static readonly Regex RichTextTag = new Regex("<[^<>]*>");

        private TMP_FontAsset m_fontAsset;

        /// <summary>The shown string.</summary>
        public string text { get; set; } = string.Empty;

        public float fontSize { get; set; } = 36f;

        public FontStyles fontStyle { get; set; } = FontStyles.Normal;

        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;

        public TextWrappingModes textWrappingMode { get; set; } = TextWrappingModes.Normal;

        public TextOverflowModes overflowMode { get; set; } = TextOverflowModes.Overflow;

        public bool richText { get; set; } = true;

        /// <summary>Setting a font also takes its material, as TextMeshPro does.</summary>
        public TMP_FontAsset font
        {
            get => m_fontAsset;
            set
            {
                if (m_fontAsset == value)
                {
                    return;
                }

                m_fontAsset = value;
                fontSharedMaterial = value != null ? value.material : null;
            }
        }

        public Material fontSharedMaterial { get; set; }

        /// <summary>Width of the longest line at this font size (estimate, see the class).</summary>
        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in Lines())
                {
                    longest = Math.Max(longest, line.Length);
                }

                return longest * fontSize * CharacterWidthEms;
            }
        }

        /// <summary>Number of lines times the font size (0 for no text).</summary>
        public float preferredHeight => VisibleText().Length == 0 ? 0f : Lines().Length * fontSize * LineHeightEms;

        /// <summary>
        /// Bounds of the text in the label's local space: the estimated size, centred on the
        /// label's rect; zero size when there is no text.
        /// </summary>
        public Bounds textBounds
        {
            get
            {
                Vector2 centre = rectTransform != null ? rectTransform.rect.center : Vector2.zero;
                return new Bounds(new Vector3(centre.x, centre.y, 0f), new Vector3(preferredWidth, preferredHeight, 0f));
            }
        }

        private string VisibleText()
        {
            string shown = text ?? string.Empty;
            return richText ? RichTextTag.Replace(shown, string.Empty) : shown;
        }

        private string[] Lines()
        {
            return VisibleText().Split('\n');
        }
    }

    /// <summary>A TextMeshPro label drawn on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
