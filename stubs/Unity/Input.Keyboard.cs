// Stand-in for the Input System's Keyboard (UnityEngine.InputSystem), written for PeakSuite's callers.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// The one keyboard, with a KeyControl per Key (None excluded). Its state is set by the host
    /// through SetKey.
    /// </summary>
    public class Keyboard
    {
        private readonly KeyControl[] keys;

        public Keyboard()
        {
            var all = (Key[])Enum.GetValues(typeof(Key));
            var list = new List<KeyControl>();
            foreach (Key key in all)
            {
                if (key != Key.None)
                {
                    list.Add(new KeyControl(key));
                }
            }

            keys = list.ToArray();
        }

        /// <summary>The keyboard in use; the stand-in always has one.</summary>
        public static Keyboard current { get; } = new Keyboard();

        /// <summary>Every key control, in Key order.</summary>
        public IReadOnlyList<KeyControl> allKeys => keys;

        public KeyControl escapeKey => this[Key.Escape];

        /// <summary>The control of a key; as in Unity, Key.None has none and throws.</summary>
        public KeyControl this[Key key]
        {
            get
            {
                int index = (int)key - 1;
                if (index < 0 || index >= keys.Length)
                {
                    throw new ArgumentOutOfRangeException(nameof(key));
                }

                return keys[index];
            }
        }

        /// <summary>
        /// Host hook of the stand-in (not Unity API): presses or releases a key. Set keys between
        /// frames, then call EngineLoop.Frame(); the change is seen on that frame
        /// (wasPressedThisFrame / wasReleasedThisFrame true during it only).
        /// </summary>
        public void SetKey(Key key, bool pressed)
        {
            this[key].SetPressed(pressed);
        }
    }
}
