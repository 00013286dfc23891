// Plain stand-in of the Input System keyboard (UnityEngine.InputSystem) for running the game without Unity.
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        A, D, E, Q, S, W,
        LeftShift, RightShift, LeftCtrl, RightCtrl,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    /// <summary>Keys are pressed and released by the host (SetKey); a press counts as "this frame" in the first frame that sees it.</summary>
    public class Keyboard
    {
        public static Keyboard current { get; } = new Keyboard();

        private readonly Dictionary<Key, KeyControl> _keys = new Dictionary<Key, KeyControl>();
        private readonly List<KeyControl> _pending = new List<KeyControl>();

        private Keyboard()
        {
            EngineLoop.FrameStarted += () => Stamp(true);
            EngineLoop.AfterUpdate += () => Stamp(false);
            EngineLoop.Resetting += () =>
            {
                _keys.Clear();
                _pending.Clear();
            };
        }

        public KeyControl this[Key key] => _keys.TryGetValue(key, out KeyControl control) ? control : _keys[key] = new KeyControl();

        /// <summary>Stand-in: the host presses or releases a key.</summary>
        public void SetKey(Key key, bool pressed)
        {
            KeyControl control = this[key];
            if (control.pressed == pressed) return;
            control.pressed = pressed;
            control.changeFrame = Time.frameCount;
            _pending.Add(control);
        }

        /// <summary>A change made between frames belongs to the next frame; one made during a frame to that frame.</summary>
        private void Stamp(bool frame_started)
        {
            if (frame_started) _pending.ForEach(control => control.changeFrame = Time.frameCount);
            _pending.Clear();
        }

        public ButtonControl ctrlKey => new AnyKeyControl(this[Key.LeftCtrl], this[Key.RightCtrl]);
        public ButtonControl shiftKey => new AnyKeyControl(this[Key.LeftShift], this[Key.RightShift]);
        public KeyControl wKey => this[Key.W];
        public KeyControl aKey => this[Key.A];
        public KeyControl sKey => this[Key.S];
        public KeyControl dKey => this[Key.D];
        public KeyControl qKey => this[Key.Q];
        public KeyControl eKey => this[Key.E];
        public KeyControl f1Key => this[Key.F1];
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        internal bool pressed;
        internal int changeFrame = -1;

        public virtual bool isPressed => pressed;
        public virtual bool wasPressedThisFrame => pressed && changeFrame == Time.frameCount;
    }

    public class KeyControl : ButtonControl { }

    /// <summary>The left/right pair behind Keyboard.ctrlKey and shiftKey.</summary>
    internal class AnyKeyControl : ButtonControl
    {
        private readonly ButtonControl _left, _right;

        internal AnyKeyControl(ButtonControl left, ButtonControl right)
        {
            _left = left;
            _right = right;
        }

        public override bool isPressed => _left.isPressed || _right.isPressed;
        public override bool wasPressedThisFrame => _left.wasPressedThisFrame && !_right.isPressed || _right.wasPressedThisFrame && !_left.isPressed;
    }
}
