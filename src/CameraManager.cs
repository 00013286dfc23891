/*
 * Turns pointer, wheel and touch input into a smoothed top-down camera that pans over the level
 * and zooms along one local axis. Input handlers and a small click/drag state record intent as two
 * targets: positionTarget for the parent's horizontal position and zoomTarget for the child's
 * local z. Each LateUpdate first runs the drag state, then eases the parent and child toward those
 * targets, softly pulling them back inside the level bounds and zoom range. Selecting an
 * interactable locks the view and tweens onto it, leaving that board state tweens back to the
 * saved targets, and a dialogue UI state also locks the view.
 */
using System.Collections;
using Cinemachine;
using DG.Tweening;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Touch = UnityEngine.Touch;


public class CameraManager : Singleton<CameraManager>
{
    public Camera mainCamera;
    public Camera uiCamera;
    /// <summary>
    /// Its local z is the zoom: GetZoomPercentage reads it and HandleZoom eases it toward
    /// zoomTarget.
    /// </summary>
    public Transform cameraTargetPoint;
    /// <summary>
    /// Moved only on x and z toward positionTarget, so panning carries the child along without
    /// changing its zoom offset.
    /// </summary>
    public Transform cameraTargetPointParent;

    [Space]
    public Vector2 movementSensitivity;

    /// <summary>
    /// Drag speed factor at full zoom; HandleDragging lerps from 1 at zoomLevels.y to this value at
    /// zoomLevels.x, e.g. 0.7 at half zoom with the default 0.4.
    /// </summary>
    public float movementSensitivityMultiplierWhenZoomedIn = 0.4f;

    /// <summary>
    /// Fraction of the remaining gap to positionTarget that the parent covers each LateUpdate, so
    /// the easing speed depends on frame rate.
    /// </summary>
    public float movementDelta = 0.2f;

    [Tooltip("The distance the cursor has to be moved from the last click to start dragging")]
    public float preDragDistance = 10;

    /// <summary>
    /// Scaled by zoom percentage and added to the level bounds in HandleMovements, so a zoomed-in
    /// view can pan further than a zoomed-out one.
    /// </summary>
    [Space]
    public Vector2 boundsAddedWhenZoomedIn;

    public float boundCorrectionDelta = 0.1f;

    public float zAmountPerScroll = 10;

    /// <summary>
    /// x is the fully zoomed-in z (zoom percentage 1) and y the fully zoomed-out z (percentage 0);
    /// HandleZoom lets zoomTarget overshoot either end by up to 10 before easing it back.
    /// </summary>
    [Space]
    [Tooltip("The minimum and maximum z offset of the camera")]
    public Vector2 zoomLevels;

    public float zoomDelta = 0.1f;

    /// <summary>
    /// Pan distance per scroll step when the cursor sits at a screen edge; nearer the centre the
    /// shift shrinks toward zero.
    /// </summary>
    public float moveMultiplierPerZoomIncrement;

    /// <summary>
    /// Zoom change per pixel of change in the distance between the first two touches.
    /// </summary>
    public float pinchSensitivity = 0.1f;

    [Space]
    public float snapToInteractableDuration = 0.5f;
    
    // I'd prefer using state machines, but this is simple enough for the time being
    public CameraControllerState state { get; private set; }

    public Cinemachine.CinemachineBrain cinemachineBrain { get; private set; }

    public Vector3 positionTarget { get; private set; }
    public float zoomTarget { get; set; }

    private Vector2 _currentCursorPosition;
    private Vector2 _currentCursorDelta;
    private Vector2 _lastClickPosition;

    private Coroutine _pauseDragCoroutine;

    private bool _isViewLocked;
    /// <summary>
    /// Read by the restore tween's completion callback; a new selection clears it, so a restore
    /// tween that finishes late leaves the new focus locked.
    /// </summary>
    private bool _shouldUnlockView;
    private Vector3 _positionBeforeLockingView;
    private float _zoomTargetBeforeLockingView;

    private float _basePinchDistance;
    private float _distanceBetweenPinchFingers;
    private bool _isPinching;

    /// <summary>
    /// Arms a possible drag; HandlePreDragging promotes it to Dragging only once the pointer moves
    /// more than preDragDistance away from this point.
    /// </summary>
    private void InputManager_OnClicked()
    {
        // Ignore click position if on UI
        if (EventSystemHelper.IsScreenPositionOnBlockingCursorUI(_currentCursorPosition)) return;

        _lastClickPosition = _currentCursorPosition;
        state = CameraControllerState.PreDragging;
    }

    private void InputManager_OnClickCanceled()
    {
        // Leaving Dragging is deferred by one frame, so code reading the public state in the
        // release frame still sees Dragging and can tell a drag from a plain click.
        if (state == CameraControllerState.Dragging)
        {
            StartCoroutine(CO_PauseDragStateNextFrame());
        }
        else
        {
            state = CameraControllerState.None;
        }
    }

    private void InputManager_OnCursorMoved(Vector2 position)
    {
        _currentCursorPosition = position;
    }

    /// <summary>
    /// Stored negated, like the touch deltas in HandleDragging, so both input kinds move the target
    /// against the pointer's motion.
    /// </summary>
    private void InputManager_OnCursorDeltaChanged(Vector2 value)
    {
        _currentCursorDelta = -value;
    }

    private void HandlePreDragging()
    {
        if (Vector2.Distance(_currentCursorPosition, _lastClickPosition) > preDragDistance)
        {
            state = CameraControllerState.Dragging;
        }
    }

    /// <summary>
    /// Reads the child's actual z rather than zoomTarget; InverseLerp clamps the result to 0..1,
    /// e.g. y = -50, x = -10 and z = -30 give 0.5.
    /// </summary>
    public float GetZoomPercentage()
    {
        return Mathf.InverseLerp(zoomLevels.y, zoomLevels.x, cameraTargetPoint.localPosition.z);
    }

    private void HandleDragging()
    {
        // Ignore camera input during the morning cinematic and while waiting
        switch (Singleton<GameManager>.Instance.currentPhase)
        {
            case GamePhase.MorningCinematic:
            case GamePhase.Waiting:
                return;
            default:
                // The pan also stops while the view is locked, so drags can't fight the selection
                // tweens.
                if (_isViewLocked ||
                    ((_currentCursorDelta.x == 0 && _currentCursorDelta.y == 0) && Input.touchCount == 0))
                    return;
                break;
        }
        
        Vector2 cursorMove = Vector2.zero;

        // With touches, the pan is the mean of all negated finger deltas, e.g. two fingers moving
        // (4,0) and (6,0) give (-5,0).
        if (Input.touchCount > 0)
        {
            // Get touch move add average in cursormove
            foreach (Touch t in Input.touches)
            {
                cursorMove -= t.deltaPosition;
            }

            cursorMove /= Input.touchCount;
        }
        else
        {
            cursorMove = _currentCursorDelta;
        }

        // The move is taken as a fraction of the display resolution and then scaled, e.g. 192 px
        // on a 1920-wide display with sensitivity.x 20 and multiplier 1 moves x by 2; y is always
        // kept at 0.
        float sensitivityMultiplier = Mathf.Lerp(1, movementSensitivityMultiplierWhenZoomedIn, GetZoomPercentage());
        positionTarget = new Vector3(
            positionTarget.x + cursorMove.x / Screen.currentResolution.width * movementSensitivity.x *
                sensitivityMultiplier,
            0,
            positionTarget.z + cursorMove.y / Screen.currentResolution.height * movementSensitivity.y *
                sensitivityMultiplier);
    }

    private void InputManager_OnScrolled(float value)
    {
        if (EventSystemHelper.IsScreenPositionOnBlockingCursorUI(_currentCursorPosition)) return;
        // A value of 120 gives scrollValue 1, so with zAmountPerScroll 10 the zoom target rises by
        // 10; positive values zoom in toward zoomLevels.x.
        float scrollValue = value / 120;

        // Only while there is room to zoom does the pan target slide toward the cursor when
        // zooming in, or away from it when zooming out.
        if ((zoomTarget < zoomLevels.x && value > 0) ||
            (zoomTarget > zoomLevels.y && value < 0))
        {
            // Maps the cursor to -1..1 on each axis, e.g. the right edge with scrollValue 1 and
            // multiplier 5 moves x by 5.
            Vector2 normalizedCursorPos =
                new Vector2(_currentCursorPosition.x / Screen.width - 0.5f,
                    _currentCursorPosition.y / Screen.height - 0.5f) * 2;
            positionTarget += scrollValue *
                              new Vector3(normalizedCursorPos.x * moveMultiplierPerZoomIncrement, 0,
                                  normalizedCursorPos.y * moveMultiplierPerZoomIncrement);
        }

        zoomTarget += scrollValue * zAmountPerScroll;
    }

    private void BoardControllerManager_OnControllerStateChanged(ControllerPhaseState phase)
    {
        if (phase == ControllerPhaseState.InteractableSelected)
        {
            // Keeps the free-camera targets so the restore branch can tween back to them.
            _positionBeforeLockingView = positionTarget;
            _zoomTargetBeforeLockingView = zoomTarget;
            zoomTarget = zoomLevels.x;
            
            Vector3 positionToFocus =
                Singleton<BoardControllerManager>.Instance.currentSelectedInteractable.transform.position;
            cameraTargetPoint.DOLocalMoveZ(zoomLevels.x, snapToInteractableDuration);
            // Scaling by (1,0,1) drops the interactable's height so the parent stays on the ground
            // plane.
            cameraTargetPointParent.DOMove(Vector3.Scale(positionToFocus, new Vector3(1, 0, 1)), snapToInteractableDuration);
            // Locking stops HandleMovements and HandleZoom from overriding the tweens each frame.
            _isViewLocked = true;
            _shouldUnlockView = false;
        }
        else
        {
            // Only a locked view is restored; the lock lifts when the return tween completes,
            // unless a new selection has cleared _shouldUnlockView in the meantime.
            if (_isViewLocked)
            {
                _shouldUnlockView = true;
                zoomTarget = _zoomTargetBeforeLockingView;
                cameraTargetPoint.DOLocalMoveZ(_zoomTargetBeforeLockingView, snapToInteractableDuration);
                cameraTargetPointParent.DOMove(_positionBeforeLockingView, snapToInteractableDuration)
                    .OnComplete(() => { _isViewLocked = !_shouldUnlockView;});
            }
            
            
        }
    }

    private IEnumerator CO_PauseDragStateNextFrame()
    {
        yield return null;
        state = CameraControllerState.None;
    }

    private void HandleMovements()
    {

        // While locked, positionTarget is left unchanged, so after unlocking the parent resumes
        // easing from the restored position.
        if (_isViewLocked) return;
        // currentLevelBounds holds zMax in x, xMax in y, zMin in z and xMin in w, and each is
        // widened by the zoom-scaled padding.
        Vector2 boundsDelta = Vector2.Lerp(Vector2.zero, boundsAddedWhenZoomedIn, GetZoomPercentage());
        float xMax = Singleton<LevelManager>.Instance.currentLevelBounds.y + boundsDelta.x;
        float xMin = Singleton<LevelManager>.Instance.currentLevelBounds.w - boundsDelta.y;
        float zMin = Singleton<LevelManager>.Instance.currentLevelBounds.z - boundsDelta.x;
        float zMax = Singleton<LevelManager>.Instance.currentLevelBounds.x + boundsDelta.y;
        // The hard clamp caps overshoot at 10 units beyond the bounds, and the branches below then
        // pull the target back each frame, e.g. xMax 50, x 58 and delta 0.1 give 57.2.
        positionTarget = new Vector3(Mathf.Clamp(positionTarget.x, xMin - 10, xMax + 10), 0,
            Mathf.Clamp(positionTarget.z, zMin - 10, zMax + 10));

        if (positionTarget.x < xMin)
        {
            float newX = positionTarget.x;
            newX = Mathf.Lerp(newX, xMin, boundCorrectionDelta);
            positionTarget = new Vector3(newX, 0, positionTarget.z);
        }

        if (positionTarget.x > xMax)
        {
            float newX = positionTarget.x;
            newX = Mathf.Lerp(newX, xMax, boundCorrectionDelta);
            positionTarget = new Vector3(newX, 0, positionTarget.z);
        }

        if (positionTarget.z > zMax)
        {
            float newZ = positionTarget.z;
            newZ = Mathf.Lerp(newZ, zMax, boundCorrectionDelta);
            positionTarget = new Vector3(positionTarget.x, 0, newZ);
        }

        if (positionTarget.z < zMin)
        {
            float newZ = positionTarget.z;
            newZ = Mathf.Lerp(newZ, zMin, boundCorrectionDelta);
            positionTarget = new Vector3(positionTarget.x, 0, newZ);
        }

        cameraTargetPointParent.position = Vector3.Lerp(cameraTargetPointParent.position, positionTarget, movementDelta);
    }

    private void HandlePinching()
    {
        // Fewer than two touches ends the pinch, so the next pinch starts from a fresh base
        // distance.
        if (Input.touchCount <= 1)
        {
            _isPinching = false;
            return;
        }

        _distanceBetweenPinchFingers = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);

        // The first two-touch frame only records the distance, so a pinch never jumps. After that,
        // growing from 200 to 220 px with sensitivity 0.1 adds 2, and spreading the fingers zooms
        // in.
        if (_isPinching)
        {
            float distanceDelta = _distanceBetweenPinchFingers - _basePinchDistance;
            zoomTarget += distanceDelta * pinchSensitivity;
        }

        _basePinchDistance = _distanceBetweenPinchFingers;
        _isPinching = true;
    }

    private void HandleZoom()
    {
        if (_isViewLocked) return;
        // Same overshoot-then-ease scheme as HandleMovements, applied to zoomTarget within
        // zoomLevels.
        zoomTarget = Mathf.Clamp(zoomTarget, zoomLevels.y - 10, zoomLevels.x + 10);

        if (zoomTarget > zoomLevels.x)
        {
            zoomTarget = Mathf.Lerp(zoomTarget, zoomLevels.x, zoomDelta);
        }

        if (zoomTarget < zoomLevels.y)
        {
            zoomTarget = Mathf.Lerp(zoomTarget, zoomLevels.y, zoomDelta);
        }

        float newZPos = cameraTargetPoint.localPosition.z;
        // The child covers zoomDelta of the gap to zoomTarget per frame.
        newZPos = Mathf.Lerp(newZPos, zoomTarget, zoomDelta);
        cameraTargetPoint.localPosition = new Vector3(cameraTargetPoint.localPosition.x,
            cameraTargetPoint.localPosition.y, newZPos);
    }

    private void LevelManager_OnLevelLoaded(Level_ScriptableObject level_scriptable)
    {
        Vector4 bounds = Singleton<LevelManager>.Instance.currentLevelBounds;
        // Centre of the bounds, e.g. x 20, y 30, z -20 and w -30 give (0,0,0).
        Vector3 centerPosition = new Vector3((bounds.y + bounds.w) / 2, 0, (bounds.x + bounds.z) / 2);
        // Only the targets are set, so the camera eases to the ship zoomed in, or to the centre
        // zoomed out, over the following frames.
        positionTarget = level_scriptable.linkedZone.focusShipAtStart ? Singleton<GameManager>.Instance.ship.transform.position : centerPosition;
        zoomTarget = level_scriptable.linkedZone.focusShipAtStart ? zoomLevels.x : zoomLevels.y;
    }

    private void InGameUIManager_OnStateChanged(InGameUIState current_state)
    {
        // Any state other than Dialogue clears the lock, including a lock set by a selection.
        _isViewLocked = current_state == InGameUIState.Dialogue;
    }

    private void BootstrapManager_OnLoadFinalized(Level_ScriptableObject level_scriptable, bool continue_game)
    {
        Singleton<InGameUIManager>.Instance.StateChanged += InGameUIManager_OnStateChanged;
        // After the UI state's handler, so a selection's lock is set after the UI state resets it.
        Singleton<BoardControllerManager>.Instance.ControllerStateChanged += BoardControllerManager_OnControllerStateChanged;
    }

    // Listeners
    void Start()
    {
        Singleton<InputManager>.Instance.Clicked += InputManager_OnClicked;
        Singleton<InputManager>.Instance.ClickCanceled += InputManager_OnClickCanceled;
        Singleton<InputManager>.Instance.CursorMoved += InputManager_OnCursorMoved;
        Singleton<InputManager>.Instance.CursorDeltaChanged += InputManager_OnCursorDeltaChanged;
        Singleton<InputManager>.Instance.Scrolled += InputManager_OnScrolled;
        Singleton<BootstrapManager>.Instance.LoadFinalized += BootstrapManager_OnLoadFinalized;
        Singleton<LevelManager>.Instance.LevelLoaded += LevelManager_OnLevelLoaded;
        // The starting targets match the parent's current position and the fully zoomed-out level,
        // so nothing moves until input or a level load changes them.
        positionTarget = cameraTargetPointParent.position;
        zoomTarget = zoomLevels.y;
        cinemachineBrain = mainCamera.GetComponent<CinemachineBrain>();
    }

    /// <summary>
    /// Runs after every Update, so drag handling updates positionTarget before HandleMovements
    /// eases toward it in the same frame; pinch changes to zoomTarget are applied by the next
    /// frame's HandleZoom.
    /// </summary>
    public void LateUpdate()
    {
        // State changes are managed in this switch
        switch (state)
        {
            case CameraControllerState.PreDragging:
                HandlePreDragging();
                break;
            case CameraControllerState.Dragging:
                HandleDragging();
                break;
        }

        HandleMovements();

        HandleZoom();

        HandlePinching();
    }
}
