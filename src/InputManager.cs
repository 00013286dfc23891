/*
 * Turns PlayerInput action callbacks into typed C# events for cursor position, drag delta, scroll
 * and click. Awake takes the PlayerInput on the same GameObject and creates a DroneExplorersInputs
 * instance whose actions serve only as a source of names. Start subscribes to onActionTriggered,
 * which routes each callback to a handler by comparing action names.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class InputManager : Singleton<InputManager>
{
    private PlayerInput _playerInput;
    private DroneExplorersInputs _inputAction;

    public bool isClicking;

    public delegate void Vector2Handler(Vector2 value);
    public delegate void FloatHandler(float value);
    public event Vector2Handler CursorMoved;
    public event Vector2Handler CursorDeltaChanged;
    public event FloatHandler Scrolled;
    public event CustomDelegates.VoidHandler Clicked;
    public event CustomDelegates.VoidHandler ClickCanceled;

    private void PlayerInput_OnCursorMoveHandler(InputAction.CallbackContext ctx)
    {
        CursorMoved?.Invoke(ctx.ReadValue<Vector2>());
    }

    private void PlayerInput_OnClickHandler(InputAction.CallbackContext ctx)
    {
        // Started callbacks fall through both checks and are ignored. isClicking changes after the
        // event is raised, so Clicked handlers still read the previous value.
        if (ctx.performed)
        {
            Clicked?.Invoke();
            isClicking = true;
        }

        if (ctx.canceled)
        {
            ClickCanceled?.Invoke();
            isClicking = false;
        }
    }

    private void PlayerInput_OnCursorDeltaHandler(InputAction.CallbackContext ctx)
    {
        CursorDeltaChanged?.Invoke(ctx.ReadValue<Vector2>());
    }

    private void PlayerInput_OnScrollHandler(InputAction.CallbackContext ctx)
    {
        Scrolled?.Invoke(ctx.ReadValue<float>());
    }

    private void PlayerInput_OnActionTriggered(InputAction.CallbackContext ctx) 
    {
        // The action in ctx belongs to PlayerInput's own asset, not to _inputAction, so actions
        // are matched by name. Each check runs on its own, and two actions with the same name
        // would both be handled.
        if (ctx.action.name == _inputAction.Player.CursorPosition.name) PlayerInput_OnCursorMoveHandler(ctx);
        if (ctx.action.name == _inputAction.Player.Click.name) PlayerInput_OnClickHandler(ctx);
        if (ctx.action.name == _inputAction.Player.Drag.name) PlayerInput_OnCursorDeltaHandler(ctx);
        if (ctx.action.name == _inputAction.Player.Scroll.name) PlayerInput_OnScrollHandler(ctx);
    }

    public override void Awake()
    {
        base.Awake();
        _playerInput = GetComponent<PlayerInput>();
        _inputAction = new DroneExplorersInputs();
    }

    private void Start()
    {
        _playerInput.onActionTriggered += PlayerInput_OnActionTriggered;
    }
}
