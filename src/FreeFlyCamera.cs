using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

/// <summary>
/// Debug camera: while enabled, moves the given camera transform with WASD (plane) and QE (down/up).
/// </summary>
public class FreeFlyCamera : MonoBehaviour
{
    public bool lockCursor;
    public float speed = 10f;

    private Transform _cameraTransform;

    public void UpdateCursorMode(bool lock_cursor, bool hide_cursor)
    {
        Cursor.lockState = lock_cursor ? CursorLockMode.Locked : CursorLockMode.None;
        Cursor.visible = !hide_cursor;
    }

    public void ChangeCam(Transform camera_transform)
    {
        _cameraTransform = camera_transform;
    }

    private static float GetAxis(KeyControl positive_key, KeyControl negative_key) =>
        (positive_key.isPressed ? 1f : 0f) - (negative_key.isPressed ? 1f : 0f);

    private void Update()
    {
        if (!_cameraTransform) return;

        Keyboard keyboard = Keyboard.current;
        Vector3 direction = new Vector3(GetAxis(keyboard.dKey, keyboard.aKey), GetAxis(keyboard.eKey, keyboard.qKey), GetAxis(keyboard.wKey, keyboard.sKey));
        // Unscaled, so the time-scale cheat does not change the flying speed.
        _cameraTransform.position += _cameraTransform.rotation * direction * (speed * Time.unscaledDeltaTime);
    }
}
