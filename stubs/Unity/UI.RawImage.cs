// Stand-in for Unity UI's RawImage (UnityEngine.UI), written for PeakSuite's callers.
namespace UnityEngine.UI
{
    /// <summary>A texture drawn as is, in its tint colour.</summary>
    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }
}
