// Stand-in for Unity UI's Button (UnityEngine.UI), written for PeakSuite's callers.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>A clickable control; a click is onClick.Invoke(), which calls its listeners.</summary>
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
}
