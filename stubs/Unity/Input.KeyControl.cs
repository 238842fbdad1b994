// Stand-in for the Input System's KeyControl (UnityEngine.InputSystem.Controls), written for PeakSuite's callers.
namespace UnityEngine.InputSystem.Controls
{
    /// <summary>
    /// One key of the keyboard, whose state the host sets through Keyboard.SetKey. A change made
    /// between frames shows on the next frame, as Unity applies queued input at the start of a
    /// frame: wasPressedThisFrame / wasReleasedThisFrame hold only during that frame.
    /// </summary>
    public class KeyControl
    {
        private bool pressed;
        private int pressedFrame = -1;
        private int releasedFrame = -1;

        public KeyControl(Key key)
        {
            keyCode = key;
        }

        public Key keyCode { get; }

        public bool isPressed => pressed;

        public bool wasPressedThisFrame => pressedFrame == Time.frameCount;

        public bool wasReleasedThisFrame => releasedFrame == Time.frameCount;

        /// <summary>Host side: records a press or release; nothing changes when the state is the same.</summary>
        internal void SetPressed(bool value)
        {
            if (pressed == value)
            {
                return;
            }

            pressed = value;
            // EngineLoop.Frame() increments Time.frameCount at its start, so the frame that sees
            // this change is the next one.
            if (value)
            {
                pressedFrame = Time.frameCount + 1;
            }
            else
            {
                releasedFrame = Time.frameCount + 1;
            }
        }
    }
}
