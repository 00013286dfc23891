/// <summary>
/// Camera controller drag states: none, pre-dragging and dragging.
/// </summary>
public enum CameraControllerState
{
    None,
    PreDragging,
    Dragging
}
