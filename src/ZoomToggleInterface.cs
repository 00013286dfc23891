/*
 * Toggles the camera's zoom target between the two ends of its zoom range, and disables the button
 * while an interactable is selected.
 */
using UnityEngine;

public class ZoomToggleInterface : MonoBehaviour
{
    public UnityEngine.UI.Button zoomButton;

    public void ToggleCameraZoom()
    {
        CameraManager cameraManager = Singleton<CameraManager>.Instance;
        // Example: with levels (2, 10) and a target of 3, the distances are 1 and 7, so the target
        // becomes 10; equal distances also pick y.
        Vector2 zoomLevels = cameraManager.zoomLevels;
        // Goes to whichever end of the zoom range is farther from the current zoom.
        cameraManager.zoomTarget =
            Mathf.Abs(cameraManager.zoomTarget - zoomLevels.x) > Mathf.Abs(cameraManager.zoomTarget - zoomLevels.y)
                ? zoomLevels.x
                : zoomLevels.y;
    }

    private void InGameUIManager_OnStateChanged(InGameUIState state)
    {
        // States that are not listed leave interactable as it was.
        switch (state)
        {
            case InGameUIState.WaitingForCrewMemberSelection:
                zoomButton.interactable = true;
                break;
            case InGameUIState.UnitSelected:
                zoomButton.interactable = true;
                break;
            case InGameUIState.InteractableSelected:
                zoomButton.interactable = false;
                break;
            case InGameUIState.WaitingForFollowUpTask:
                zoomButton.interactable = true;
                break;
        }
    }

    private void Start()
    {
        InGameUIManager.Instance.StateChanged += InGameUIManager_OnStateChanged;
        zoomButton.interactable = true;
    }
}
