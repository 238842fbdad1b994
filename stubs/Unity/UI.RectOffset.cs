// Stand-in for Unity's RectOffset (UnityEngine), written for PeakSuite's callers.
namespace UnityEngine
{
    /// <summary>Left, right, top and bottom offsets, such as a layout group's padding.</summary>
    public class RectOffset
    {
        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }
}
