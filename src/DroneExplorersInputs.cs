using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions; their names match the PlayerInput asset's actions.
/// </summary>
public class DroneExplorersInputs
{
    public PlayerActions Player { get; } = new PlayerActions();

    public class PlayerActions
    {
        public InputAction CursorPosition { get; } = new InputAction("CursorPosition");
        public InputAction Click { get; } = new InputAction("Click");
        public InputAction Drag { get; } = new InputAction("Drag");
        public InputAction Scroll { get; } = new InputAction("Scroll");
    }
}
