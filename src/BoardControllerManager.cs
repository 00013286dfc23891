/*
 * Turns a released click into unit and interactable selection on the board, and tracks that
 * selection as a small state machine in controllerState. Each click is raycast against units, then
 * interactables, then tiles; the legal and illegal selection lists filter it, and it is passed to
 * a handler for that kind of element. Confirming a resource-giving interactable queues a game
 * action and waits in WaitingForFollowUpTask until an empty tile or a ship is clicked as the place
 * to drop the resource. The selection setters raise the public events, so listeners see each
 * change, and a coroutine subscribes to input and phase events once the input singleton exists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class BoardControllerManager : Singleton<BoardControllerManager>
{
    /// <summary>
    /// Kinds of action checked against the selection lists: Click for raycast clicks, Confirm when
    /// queuing, and Dequeue or Deselect when cancelling or leaving the current interactable.
    /// </summary>
    public enum LegalSelection
    {
        Click,
        Confirm,
        Dequeue,
        Deselect
    }

    public delegate void UnitSelectionHandler(Unit unit);

    public delegate void ControllerStateHandler(ControllerPhaseState state);

    public delegate void InteractableSelectionHandler(InteractableBase interactable);

    public InteractableGhostResource ghostResourcePrefab;
    /// <summary>
    /// Pairs of element and action kind; when this list is non-empty, only the listed pairs are
    /// accepted, while any pair in illegalSelections is refused first.
    /// </summary>
    public readonly List<(MonoBehaviour, LegalSelection)> legalSelections = new();
    public readonly List<(MonoBehaviour, LegalSelection)> illegalSelections = new();
    private InteractableDynamic _currentSelectedInteractable;
    private ControllerPhaseState _controllerState;
    private Vector2 _cursorPosition;

    private Coroutine _eventSubscriptionCoroutine;

    public ControllerPhaseState controllerState
    {
        get => _controllerState;
        // Every assignment raises ControllerStateChanged, even a repeat of the same state, and any
        // state other than the two follow-up states clears the pending follow-up interactable.
        private set
        {
            _controllerState = value;
            ControllerStateChanged?.Invoke(_controllerState);
            if (value != ControllerPhaseState.WaitingForFollowUpTask &&
                value != ControllerPhaseState.InteractableSelected) currentInteractableWaitingForFollowUp = null;
        }
    }

    public Unit currentSelectedUnit { get; private set; }
    public InteractableDynamic currentInteractableWaitingForFollowUp { get; private set; }

    public InteractableDynamic currentSelectedInteractable
    {
        get => _currentSelectedInteractable;
        private set
        {
            // Assigning the same value raises no events.
            var has_changed = value != _currentSelectedInteractable;

            // The old value, which may be null, is reported as unselected before the field
            // changes; InteractableSelected fires only for a non-null new value.
            if (has_changed) InteractableUnselected?.Invoke(_currentSelectedInteractable);

            _currentSelectedInteractable = value;

            if (has_changed && _currentSelectedInteractable) InteractableSelected?.Invoke(_currentSelectedInteractable);
        }
    }

    public event UnitSelectionHandler UnitSelected;
    public event UnitSelectionHandler UnitUnselected;
    public event InteractableSelectionHandler InteractableSelected;
    public event InteractableSelectionHandler InteractableUnselected;
    public event ControllerStateHandler ControllerStateChanged;

    /// <summary>
    /// Acts on release and is ignored while the camera drags, during the cinematic or waiting
    /// phases, over blocking UI or while fast-forwarding. Rays reach 1000 units and are tried in
    /// priority order, so a unit in front of a tile wins.
    /// </summary>
    private void InputManager_OnClickCanceled()
    {
        if (Singleton<CameraManager>.Instance.state == CameraControllerState.Dragging ||
            Singleton<GameManager>.Instance.currentPhase == GamePhase.MorningCinematic ||
            Singleton<GameManager>.Instance.currentPhase == GamePhase.Waiting ||
            EventSystemHelper.IsScreenPositionOnBlockingCursorUI(_cursorPosition) ||
            Singleton<DayNightCycleManager>.Instance.isFastForwarding)
            return;
        var ray = Singleton<CameraManager>.Instance.mainCamera.ScreenPointToRay(_cursorPosition);
        if (Physics.Raycast(ray, out var hit, 1000, Constants.unitLayerMask))
        {
            OnElementClicked<Unit>(hit, OnUnitClicked);
            return;
        }

        if (Physics.Raycast(ray, out hit, 1000, Constants.interactableLayerMask))
        {
            OnElementClicked<InteractableBase>(hit, OnInteractableClicked);
            return;
        }

        if (Physics.Raycast(ray, out hit, 1000, Constants.tileLayerMask))
        {
            OnElementClicked<Tile>(hit, OnTileClicked);
            return;
        }

        // Nothing was hit: with no interactable chosen this drops the unit selection, otherwise it
        // only tries to leave the current interactable.
        if (!currentSelectedInteractable)
        {
            // A non-empty legal list means input is restricted, so clicking empty space then keeps
            // the unit selected.
            if (!currentSelectedUnit || legalSelections.Count != 0) return;
            currentSelectedUnit.ToggleSelected();
            UnitUnselected?.Invoke(currentSelectedUnit);
            currentSelectedUnit = null;
            controllerState = ControllerPhaseState.None;
        }
        else
        {
            TryKeepCurrentInteractable();
        }
    }

    /// <summary>
    /// Returns true, with a warning, when the pair must be refused. Example: with the legal list
    /// holding only (tileA, Click), a Click on tileA passes, a Click on tileB fails, and Confirm on
    /// tileA fails as well.
    /// </summary>
    private bool IsBehaviourIllegal(MonoBehaviour element, LegalSelection selection_type)
    {
        if (illegalSelections.Contains((element, selection_type)))
        {
            Debug.LogWarning($"{element.gameObject} is in illegal selection ({selection_type})");
            return true;
        }

        // An empty legal list allows everything; otherwise the element is accepted only when its
        // exact pair is listed.
        if (legalSelections.Count <= 0 || legalSelections.Any(selection =>
                selection.Item1 == element && selection.Item2 == selection_type)) return false;
        Debug.LogWarning($"{element.gameObject} is not legal selection ({selection_type})");
        return true;
    }

    private void OnElementClicked<T>(RaycastHit hit, System.Action<T> callback) where T : MonoBehaviour
    {
        var element = hit.collider.GetComponentInParent<T>();
        // A tile carrying an interactable is checked as that interactable, so the lists must name
        // the interactable; the callback still receives the tile itself.
        MonoBehaviour selectedGameObject = element switch
        {
            Tile tile => tile.interactable ? tile.interactable : tile,
            _ => element
        };
        if (IsBehaviourIllegal(selectedGameObject, LegalSelection.Click))
            return;

        callback?.Invoke(element);
    }

    private void OnUnitClicked(Unit unit)
    {
        // Ignored while a drop target is pending or outside the morning phase; clicking the
        // selected unit again deselects it, and clicking another unit replaces it.
        if (controllerState == ControllerPhaseState.WaitingForFollowUpTask ||
            Singleton<GameManager>.Instance.currentPhase != GamePhase.Morning)
            return;

        TryKeepCurrentInteractable();

        if (unit == currentSelectedUnit)
            DeselectCurrentUnit();
        else
            SelectUnit(unit);
    }

    public void SelectUnit(Unit unit)
    {
        // Hungry units and the already selected unit are refused; the previous unit's highlight is
        // toggled off before the new one is toggled on.
        if (controllerState == ControllerPhaseState.WaitingForFollowUpTask ||
            Singleton<GameManager>.Instance.currentPhase != GamePhase.Morning ||
            unit == currentSelectedUnit || unit.state == UnitState.Hungry)
            return;

        TryKeepCurrentInteractable();

        if (currentSelectedUnit)
            currentSelectedUnit.ToggleSelected();

        currentSelectedUnit = unit;
        unit.ToggleSelected();
        UnitSelected?.Invoke(currentSelectedUnit);
        controllerState = ControllerPhaseState.UnitSelected;
    }

    public void DeselectCurrentUnit()
    {
        if (!currentSelectedUnit) return;
        currentSelectedUnit.ToggleSelected();
        UnitUnselected?.Invoke(currentSelectedUnit);
        controllerState = ControllerPhaseState.None;
        currentSelectedUnit = null;
    }

    private void OnInteractableClicked(InteractableBase interactable)
    {
        // The tile under the interactable is checked too, so a Click ban on the tile also blocks
        // clicks on its interactable.
        if (illegalSelections.Contains((interactable.tile, LegalSelection.Click)))
            return;
        if (currentSelectedInteractable && interactable != currentSelectedInteractable)
            TryKeepCurrentInteractable();

        // Ships are routed to OnShipClicked and never receive Clicked.
        if (interactable is InteractableShip interactableShip)
        {
            OnShipClicked(interactableShip);
            return;
        }

        interactable.Clicked();


        // Only a fed, selected unit during the morning can queue a queueable dynamic interactable;
        // while one is already chosen only resource-requiring ones replace it.
        if (!currentSelectedUnit || currentSelectedUnit.state == UnitState.Hungry ||
            Singleton<GameManager>.Instance.currentPhase != GamePhase.Morning ||
            controllerState == ControllerPhaseState.InteractableSelected ||
            interactable is not InteractableDynamic interactableDynamic || !interactableDynamic.CanBeQueued() ||
            currentSelectedInteractable && interactable is not InteractableRequiringResource) return;
        // The choice is not queued yet: AddCurrentInteractableToUnit queues it,
        // CancelCurrentInteractable drops it.
        currentSelectedInteractable = interactableDynamic;
        controllerState = ControllerPhaseState.InteractableSelected;
    }

    private void OnShipClicked(InteractableShip interactable_ship)
    {
        // Acts only when the pending resource can be stored in a ship; First throws if the unit
        // has no queued action for the current interactable.
        if (!currentSelectedInteractable || !currentSelectedInteractable.GetResourceGivenSO() ||
            !currentSelectedInteractable.GetResourceGivenSO().canBeStoredInShip ||
            controllerState != ControllerPhaseState.WaitingForFollowUpTask) return;

        var action = Singleton<GameActionManager>.Instance.GetUnitQueuedActions(currentSelectedUnit).First(action =>
            action.interactable == currentSelectedInteractable);
        action.tileToDropResource = interactable_ship.tile;
        currentSelectedUnit.OnQueuedActionUpdated();
        // The ship is announced as selected and then unselected, with the current selection
        // cleared in between, which also raises InteractableUnselected for the previous
        // interactable.
        InteractableSelected?.Invoke(interactable_ship);
        currentSelectedInteractable = null;
        InteractableUnselected?.Invoke(interactable_ship);
        controllerState = ControllerPhaseState.UnitSelected;
    }

    private void OnTileClicked(Tile tile)
    {
        if (!tile) return;
        if (tile.interactable)
        {
            OnInteractableClicked(tile.interactable);
            return;
        }

        // A sphere of radius 1 cast upward from the tile finds a unit standing on it, so clicking
        // under a unit acts as clicking the unit; the one-slot buffer keeps only the first hit.
        var hit = new RaycastHit[1];
        var hitNb = Physics.SphereCastNonAlloc(tile.transform.position, 1f, Vector3.up, hit, 1f,
            Constants.unitLayerMask);

        if (hitNb > 0)
            OnUnitClicked(hit[0].collider.GetComponentInParent<Unit>());
        else
            OnEmptyTileClicked(tile);
    }

    private void OnEmptyTileClicked(Tile tile)
    {
        if (!currentSelectedUnit) return;
        // With a resource follow-up pending, this tile becomes the drop target and gets a ghost
        // resource parented to it and tied to the queued action.
        if (currentSelectedInteractable && currentSelectedInteractable.GetResourceGivenSO() &&
            controllerState == ControllerPhaseState.WaitingForFollowUpTask)
        {
            if (!tile.canReceiveInteractable) return;

            var action = Singleton<GameActionManager>.Instance.GetUnitQueuedActions(currentSelectedUnit).First(
                game_action =>
                    game_action.interactable == currentSelectedInteractable);
            action.tileToDropResource = tile;
            var ghostResource = Instantiate(ghostResourcePrefab, action.tileToDropResource.interactablePosition,
                Quaternion.identity, action.tileToDropResource.transform);
            Singleton<GameActionManager>.Instance.MakeInteractableDependOnAction(ghostResource, action);
            ghostResource.AssignResourceSO(currentSelectedInteractable.GetResourceGivenSO(),
                action.interactable is InteractableResource { isHidingPreview: true });
            // When the current selection is itself a ghost, the new ghost is linked to it so they
            // are removed together.
            if (currentSelectedInteractable is InteractableGhostResource interactableGhostResource)
                interactableGhostResource.linkedGhostResourcesToRemove.Add(ghostResource);
            currentSelectedUnit.OnQueuedActionUpdated();
            currentSelectedInteractable = null;
            controllerState = ControllerPhaseState.UnitSelected;
        }
        else
        {
            if (Singleton<GameManager>.Instance.DEBUG_isClickOnTileToMoveEnabled)
                currentSelectedUnit.GetComponent<UnitMovements>().SetDestination(tile.transform.position);
            TryKeepCurrentInteractable();
        }
    }

    /// <summary>
    /// The index is used only for an InteractableMultiple, picking one of its sub-interactables. A
    /// resource-giving choice stays selected and waits for a drop target; any other returns to
    /// UnitSelected.
    /// </summary>
    public void AddCurrentInteractableToUnit(int index)
    {
        if (IsBehaviourIllegal(currentSelectedInteractable, LegalSelection.Confirm))
            return;
        InteractableDynamic interactable = currentSelectedInteractable switch
        {
            InteractableMultiple interactableMultiple => interactableMultiple.interactables[index],
            _ => currentSelectedInteractable
        };
        if (interactable.GetResourceGivenSO())
        {
            currentSelectedInteractable = interactable;
            currentInteractableWaitingForFollowUp = interactable;
            Singleton<GameActionManager>.Instance.EnqueueGameAction(currentSelectedUnit, interactable);
            controllerState = ControllerPhaseState.WaitingForFollowUpTask;
        }
        else
        {
            Singleton<GameActionManager>.Instance.EnqueueGameAction(currentSelectedUnit, interactable);

            // The state changes before the selection is cleared, so ControllerStateChanged
            // listeners still see the queued interactable.
            controllerState = ControllerPhaseState.UnitSelected;
            currentSelectedInteractable = null;
        }
    }

    private void TryKeepCurrentInteractable()
    {
        // Acts only while an interactable is chosen but not yet confirmed, and only if Deselect is
        // allowed for it.
        if (!currentSelectedInteractable || controllerState != ControllerPhaseState.InteractableSelected)
            return;
        if (IsBehaviourIllegal(currentSelectedInteractable, LegalSelection.Deselect))
            return;
        KeepCurrentInteractable();
    }

    public void CancelCurrentInteractable()
    {
        if (!currentSelectedInteractable) return;
        // Queued interactables, found by Contains with a new GameAction built from it, and
        // resource-requiring ones are dequeued under the Dequeue rule; others only need Deselect
        // to be allowed.
        if (Singleton<GameActionManager>.Instance.GetUnitQueuedActions(currentSelectedUnit)
                .Contains(new GameAction(currentSelectedInteractable)) ||
            currentSelectedInteractable is InteractableRequiringResource)
        {
            if (IsBehaviourIllegal(currentSelectedInteractable, LegalSelection.Dequeue))
                return;
            Singleton<GameActionManager>.Instance.DequeueInteractable(currentSelectedUnit, currentSelectedInteractable);
        }
        else if (IsBehaviourIllegal(currentSelectedInteractable, LegalSelection.Deselect))
        {
            return;
        }

        KeepCurrentInteractable();
    }

    public void KeepCurrentInteractable()
    {
        // Finds the first queued action that gives a resource, has no drop tile and is not
        // followed by an action depending on it. Example: for [A gives wood, no tile; B depends on
        // A] A is skipped; for [A; C independent] A becomes the pending follow-up again.
        var actions = Singleton<GameActionManager>.Instance.GetUnitQueuedActions(currentSelectedUnit);
        for (var i = 0; i < actions.Count; i++)
            if (actions[i].interactable.GetResourceGivenSO() && !actions[i].tileToDropResource &&
                (i + 1 == actions.Count || actions[i + 1].dependencyGameAction != actions[i]))
            {
                currentSelectedInteractable = actions[i].interactable;
                currentInteractableWaitingForFollowUp = actions[i].interactable;
                controllerState = ControllerPhaseState.WaitingForFollowUpTask;
                return;
            }

        currentSelectedInteractable = null;
        controllerState = ControllerPhaseState.UnitSelected;
    }

    private void InputManager_OnCursorMoved(Vector2 position)
    {
        _cursorPosition = position;
    }

    private void GameManager_OnPhaseChanged(GamePhase phase)
    {
        // Entering the day phase drops the unit selection.
        if (phase == GamePhase.Day)
            DeselectCurrentUnit();
    }

    private void LevelManager_OnLevelStartedLoading(Level_ScriptableObject level_scriptable)
    {
        DeselectCurrentUnit();
    }

    private IEnumerator SubscribeToEventsCoroutine()
    {
        // Waits a frame at a time for the input singleton, then assumes GameManager and
        // LevelManager already exist; clearing the handle afterwards keeps OnDisable from stopping
        // a finished coroutine.
        while (!Singleton<InputManager>.Instance)
            yield return null;
        Singleton<InputManager>.Instance.ClickCanceled += InputManager_OnClickCanceled;
        Singleton<InputManager>.Instance.CursorMoved += InputManager_OnCursorMoved;
        Singleton<GameManager>.Instance.PhaseChanged += GameManager_OnPhaseChanged;
        Singleton<LevelManager>.Instance.LevelStartedLoading += LevelManager_OnLevelStartedLoading;
        _eventSubscriptionCoroutine = null;
    }

    private void SubscribeToEvents()
    {
        _eventSubscriptionCoroutine = StartCoroutine(SubscribeToEventsCoroutine());
    }

    private void OnEnable()
    {
        SubscribeToEvents();
    }

    private void OnDisable()
    {
        // Unsubscribes even if subscription never finished; removing a handler that was never
        // added leaves a C# event unchanged.
        if (_eventSubscriptionCoroutine != null)
            StopCoroutine(_eventSubscriptionCoroutine);

        Singleton<InputManager>.Instance.ClickCanceled -= InputManager_OnClickCanceled;
        Singleton<InputManager>.Instance.CursorMoved -= InputManager_OnCursorMoved;
        Singleton<GameManager>.Instance.PhaseChanged -= GameManager_OnPhaseChanged;
        Singleton<LevelManager>.Instance.LevelStartedLoading -= LevelManager_OnLevelStartedLoading;
    }
}
