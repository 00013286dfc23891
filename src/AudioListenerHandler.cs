/*
 * Moves the audio listener each frame. During the morning cinematic it sits a fixed distance in
 * front of the main camera. Otherwise it stays above the followed target, at a height that depends
 * on camera zoom.
 */
using UnityEngine;

public class AudioListenerHandler : MonoBehaviour
{
    [Header("References")]
    public Transform targetToFollow;

    [Header("Settings")]
    public float minHeightFromZoom;
    public float maxHeightFromZoom;
    [Space]
    public float distanceFromObjectivesDuringCinematics = 20;

    private void Update()
    {
        if (Singleton<GameManager>.Instance.currentPhase == GamePhase.MorningCinematic)
        {
            Camera cam = Singleton<CameraManager>.Instance.mainCamera;
            transform.position = cam.transform.position + cam.transform.forward * distanceFromObjectivesDuringCinematics;
            return;
        }
        
        // Zoom percentage 0 gives maxHeightFromZoom and 1 gives minHeightFromZoom. With min 5 and
        // max 15, a zoom of 0.5 puts the listener 10 units above the target. Mathf.Lerp clamps the
        // percentage to 0..1.
        transform.position = new(targetToFollow.position.x,
            targetToFollow.position.y + Mathf.Lerp(maxHeightFromZoom, minHeightFromZoom,
                Singleton<CameraManager>.Instance.GetZoomPercentage()),
            targetToFollow.position.z);
    }
}
