// Plain stand-in of the Input System (UnityEngine.InputSystem) actions and PlayerInput for running the game without Unity.
using System;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase
    {
        Disabled,
        Waiting,
        Started,
        Performed,
        Canceled
    }

    public class InputAction
    {
        public string name { get; }

        public InputAction(string name = null) => this.name = name;

        /// <summary>
        /// Unlike the Input System's context, this one carries only the action, the phase and a
        /// boxed value: no control, time or interaction.
        /// </summary>
        public struct CallbackContext
        {
            private readonly object _value;

            internal CallbackContext(InputAction action, InputActionPhase phase, object value)
            {
                this.action = action;
                this.phase = phase;
                _value = value;
            }

            public InputAction action { get; }
            public InputActionPhase phase { get; }
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;

            public TValue ReadValue<TValue>() where TValue : struct => _value == null ? default : (TValue)_value;
        }
    }

    public class PlayerInput : MonoBehaviour
    {
        public event Action<InputAction.CallbackContext> onActionTriggered;

        /// <summary>Stand-in: the host raises an action callback from typed input.</summary>
        public void Trigger(string action_name, InputActionPhase phase, object value)
            => onActionTriggered?.Invoke(new InputAction.CallbackContext(new InputAction(action_name), phase, value));
    }
}
