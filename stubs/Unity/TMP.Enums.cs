// Stand-in for TextMeshPro's TextAlignmentOptions, FontStyles, TextOverflowModes and TextWrappingModes (TMPro), written for PeakSuite's callers.
using System;

namespace TMPro
{
    /// <summary>Text alignments, numbered as TextMeshPro does (horizontal flag | vertical flag).</summary>
    public enum TextAlignmentOptions
    {
        TopLeft = 0x101,
        Left = 0x201,
        Center = 0x202,
        Right = 0x204,
        Capline = 0x2002,
    }

    [Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1,
    }

    public enum TextOverflowModes
    {
        Overflow = 0,
    }

    public enum TextWrappingModes
    {
        NoWrap = 0,
        Normal = 1,
    }
}
