// Plain stand-in of the Input System keyboard (UnityEngine.InputSystem) for running the game without Unity.
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None, Space, Enter, Tab, Backspace, Escape,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl,
        LeftArrow, RightArrow, UpArrow, DownArrow,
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
        public KeyControl leftCtrlKey => this[Key.LeftCtrl];
        public KeyControl rightCtrlKey => this[Key.RightCtrl];
        public KeyControl leftShiftKey => this[Key.LeftShift];
        public KeyControl rightShiftKey => this[Key.RightShift];
        public KeyControl spaceKey => this[Key.Space];
        public KeyControl escapeKey => this[Key.Escape];
        public KeyControl upArrowKey => this[Key.UpArrow];
        public KeyControl downArrowKey => this[Key.DownArrow];
        public KeyControl leftArrowKey => this[Key.LeftArrow];
        public KeyControl rightArrowKey => this[Key.RightArrow];
        public KeyControl wKey => this[Key.W];
        public KeyControl aKey => this[Key.A];
        public KeyControl sKey => this[Key.S];
        public KeyControl dKey => this[Key.D];
        public KeyControl qKey => this[Key.Q];
        public KeyControl eKey => this[Key.E];
        public KeyControl f1Key => this[Key.F1];
        public KeyControl f2Key => this[Key.F2];
        public KeyControl f3Key => this[Key.F3];
        public KeyControl f4Key => this[Key.F4];
        public KeyControl f5Key => this[Key.F5];
        public KeyControl f6Key => this[Key.F6];
        public KeyControl f7Key => this[Key.F7];
        public KeyControl f8Key => this[Key.F8];
        public KeyControl f9Key => this[Key.F9];
        public KeyControl f10Key => this[Key.F10];
        public KeyControl f11Key => this[Key.F11];
        public KeyControl f12Key => this[Key.F12];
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
        public virtual bool wasReleasedThisFrame => !pressed && changeFrame == Time.frameCount;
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
        public override bool wasReleasedThisFrame => (_left.wasReleasedThisFrame || _right.wasReleasedThisFrame) && !isPressed;
    }
}
