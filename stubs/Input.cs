// Stand-in for the Input System package (UnityEngine.InputSystem): a desktop Keyboard whose keys the host
// presses and releases between frames. Not the package.
using System.Collections.Generic;
using UnityEngine.InputSystem;

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        Space, Tab, Escape, LeftArrow, RightArrow,
        A, D, E, F, Q, S, W, X, Z,
        Digit1, Digit2, Digit3, Digit4
    }

    public sealed class KeyControl
    {
        internal int pressedFrame = -1;
        public bool isPressed { get; internal set; }
        public bool wasPressedThisFrame => pressedFrame == Time.frameCount;
    }

    public sealed class Keyboard
    {
        readonly Dictionary<Key, KeyControl> keys = new Dictionary<Key, KeyControl>();

        public static Keyboard current { get; internal set; } = new Keyboard();

        public KeyControl this[Key key] => keys.TryGetValue(key, out KeyControl k) ? k : keys[key] = new KeyControl();

        public KeyControl aKey => this[Key.A];
        public KeyControl dKey => this[Key.D];
        public KeyControl eKey => this[Key.E];
        public KeyControl qKey => this[Key.Q];
        public KeyControl sKey => this[Key.S];
        public KeyControl wKey => this[Key.W];
        public KeyControl xKey => this[Key.X];
        public KeyControl zKey => this[Key.Z];
        public KeyControl spaceKey => this[Key.Space];
        public KeyControl tabKey => this[Key.Tab];
        public KeyControl escapeKey => this[Key.Escape];
        public KeyControl digit4Key => this[Key.Digit4];
        public KeyControl leftArrowKey => this[Key.LeftArrow];
        public KeyControl rightArrowKey => this[Key.RightArrow];
    }
}

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>Holds a key down from the next frame on; that frame sees it as just pressed.</summary>
        public static void Press(Key key)
        {
            KeyControl k = Keyboard.current[key];
            if (k.isPressed) return;
            k.isPressed = true;
            k.pressedFrame = Time.frameCount + 1;
        }

        /// <summary>Lets a key go from the next frame on.</summary>
        public static void Release(Key key)
        {
            KeyControl k = Keyboard.current[key];
            if (!k.isPressed) return;
            k.isPressed = false;
        }

        static void ResetInput() => Keyboard.current = new Keyboard();
    }
}
