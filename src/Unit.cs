/*
 * Drives one crew unit through a game day: when the phase changes to Day it runs a coroutine that
 * walks the unit's queued game actions in order, moving to each interactable, waiting until it is
 * free, interacting for a timed duration and then carrying any produced resource to the ship or to
 * a drop tile. The state property and the events report each step to listeners. When units are
 * told to return, the unit either stops at once or is allowed a short overtime to finish its
 * current interaction or trip, tracked through the _isInOvertime and _canCarryInOvertime flags.
 * Both ways the day can end drop any carried resource and walk the unit to its spawn point,
 * marking it done for the day.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Unit : MonoBehaviour
{
    public delegate void InteractionProgressHandler(float progress_percentage);
    public delegate void InteractionHandler(InteractableDynamic interactable);
    public delegate void CarriedResourceHandler(Resource_ScriptableObject resource_scriptable_object);
    public delegate void StateHandler(UnitState previous_state, UnitState current_state);
    public delegate void UnitSelectionHandler(bool is_selected);
    public event InteractionProgressHandler InteractionProgressChanged;
    public event InteractionHandler InteractionStarted;
    public event CarriedResourceHandler CarriedResourceAdded;
    public event CarriedResourceHandler CarriedResourceRemoved;
    public event CustomDelegates.VoidHandler DroppedResourceOnFloorOrShip;
    public event InteractionHandler FinishedInteracting;
    public event UnitSelectionHandler SelectionChanged;
    public event StateHandler StateChanged;
    /// <summary>
    /// Interactable types whose targets let a moving unit qualify for movement overtime; matched by
    /// exact runtime type in CanEnterMovementOvertime, so subclasses do not count.
    /// </summary>
    private List<Type> _movementOvertimeInteractables = new() { typeof(InteractableCraftPlant) };
    /// <summary>
    /// Per-interactable multipliers on interaction duration, read by GetInteractableSpeedModifier.
    /// It must be assigned before any interaction starts, since it is read without a null check. A
    /// value of 0.5 halves the time.
    /// </summary>
    public Dictionary<Interactable_ScriptableObject, float> currentInteractableSpeedModifiers;
    public int unitIndex { get; set; }
    public UnitState state
    {
        get => _stateBackingField;
        set
        {
            // While the unit is Hungry, every assignment except WaitingForDay is silently dropped
            // and raises no event. StateChanged fires before the field changes, and it also fires
            // when the new value equals the old one.
            if (_stateBackingField == UnitState.Hungry && value != UnitState.WaitingForDay)
                return;

            StateChanged?.Invoke(_stateBackingField, value);
            _stateBackingField = value;
        }
    }

    public Transform carriedItemParent;
    public bool isInsideShip { get; set; }
    public InteractableDroppedResource droppedResourcePrefab;
    public Resource_ScriptableObject carriedResource { get; private set; }
    public bool isSelected { get; private set; }
    public UnitMovements unitMovements { get; private set; }
    public UnitAttributes unitAttributes { get; private set; }
    [Space]
    public float tryDropItemPeriod = 0.25f;
    public GameAction currentGameAction;
    /// <summary>
    /// Set by CanEnterOvertime when the unit may keep going after units are told to return. It
    /// stops new actions from starting and makes unfinished work end early.
    /// </summary>
    private bool _isInOvertime;
    /// <summary>
    /// True only while GoToShipAndDepositResource is walking to the ship; it widens the movement
    /// overtime allowance.
    /// </summary>
    private bool _isGoingToShip;
    /// <summary>
    /// Set once the remaining path is short enough. It lets an overtime unit finish carrying
    /// instead of dropping its resource.
    /// </summary>
    private bool _canCarryInOvertime;
    /// <summary>
    /// Handle of the running DayPhase. It is null when no day is in progress, which makes
    /// StopDayPhase do nothing.
    /// </summary>
    private Coroutine _dayPhaseCoroutine;

    private UnitState _stateBackingField;

    public void OnQueuedActionUpdated()
    {
        Singleton<GameActionManager>.Instance.CallQueuedActionsUpdated(this, null, true);
    }

    private void StartDayPhase()
    {
        // Resets the overtime flags left from the previous day before the action loop starts.
        _isInOvertime = false;
        _canCarryInOvertime = false;
        _isGoingToShip = false;
        _dayPhaseCoroutine = StartCoroutine(DayPhase());
    }

    private bool ShouldDestroyInteractableToDropResource(GameAction action)
    {
        // True when the drop tile holds a non-ship interactable. Abandoned actions destroy it so
        // that the placeholder does not stay on the tile.
        return action.tileToDropResource && action.tileToDropResource.interactable && action.tileToDropResource.interactable is not InteractableShip && action.tileToDropResource.interactable.gameObject;
    }

    private IEnumerator GoToInteractable(GameAction action)
    {
        // Works through the action's interactables one at a time: move, wait, interact, finish,
        // then call itself again for the next one. Recursion ends when the list is empty, when the
        // unit is in overtime, or when a nested step sets should_break. The local coroutines share
        // should_break, and each caller checks it after yielding.
        if (action.interactables.Count == 0 || _isInOvertime)
            yield break;

        bool should_break = false;
        
        yield return VerifyAvailability();
        if (should_break)
            yield break;

        IEnumerator VerifyAvailability()
        {
            // Checked before moving and on every frame of the walk, so a target that is destroyed,
            // disabled or taken on the way stops the action.
            if (IsActionImpossible(action))
            {
                if (ShouldDestroyInteractableToDropResource(action))
                    Destroy(action.tileToDropResource.interactable.gameObject);
                should_break = true;
                yield break;
            }
            
            unitMovements.SetDestination(action.interactable.transform.position);
            state = UnitState.Moving;

            while (!unitMovements.hasReachedDestination)
            {
                if (IsActionImpossible(action))
                {
                    if (ShouldDestroyInteractableToDropResource(action))
                        Destroy(action.tileToDropResource.interactable.gameObject);
                    should_break = true;
                    break;
                }

                yield return null;
            }
        }
        
        yield return WaitForInteractableAvailable();
        if (should_break)
            yield break;

        IEnumerator WaitForInteractableAvailable()
        {
            // Polls once per frame. The impossibility check runs after the yield, so a target that
            // becomes unusable while the unit waits ends the action.
            while (!action.interactable.CanInteract())
            {
                state = UnitState.WaitingForTaskAvailability;
                yield return null;

                if (IsActionImpossible(action))
                {
                    if (ShouldDestroyInteractableToDropResource(action))
                        Destroy(action.tileToDropResource.interactable.gameObject);
                    should_break = true;
                    yield break;
                }
            }
        }
        
        yield return DoInteraction();
        if (should_break)
            yield break;

        IEnumerator DoInteraction()
        {
            action.interactable.StartInteracting(this);

            float t = Time.time;
            state = UnitState.Interacting;
            InteractionStarted?.Invoke(action.interactable);
            InteractionProgressChanged?.Invoke(0);

            // The base duration is scaled by the unit's modifier for this interactable: a duration
            // of 4 with a modifier of 0.5 gives 2 seconds.
            var duration = action.interactable.duration * GetInteractableSpeedModifier(action.interactable.interactableSO);
            var interaction_overtime = Singleton<CrewManager>.Instance.GetSOLinkedToUnit(this).interactionOvertimeThreshold;

            do
            {
                yield return null;

                // Equals elapsed time over duration. With a duration of 4 and 1 second elapsed, 1
                // - 3/4 = 0.25.
                var progress_percentage = 1 - (t + duration - Time.time) / duration;

                // In overtime, an interaction still below the crew member's threshold is
                // abandoned: with a threshold of 0.6, progress of 0.4 stops the day, while 0.7 is
                // allowed to finish. A unit already cleared to carry in overtime is never stopped
                // here.
                if (_isInOvertime && progress_percentage < interaction_overtime && !_canCarryInOvertime)
                {
                    StopDayPhase();
                    should_break = true;
                    yield break;
                }
                
                InteractionProgressChanged?.Invoke(progress_percentage);

                // If the target vanishes mid-interaction, the action ends without calling
                // FinishInteracting.
                if (!action.interactable || !action.interactable.gameObject.activeSelf)
                {
                    if (ShouldDestroyInteractableToDropResource(action))
                        Destroy(action.tileToDropResource.interactable.gameObject);
                    should_break = true;
                    yield break;
                }
            } while (Time.time < t + duration);
        }

        yield return FinishInteractable();
        // Re-enters for the action's next interactable; this recursion is how multi-target actions
        // loop.
        yield return GoToInteractable(action);
        
        IEnumerator FinishInteractable()
        {
            // An interaction that needs a resource consumes whatever the unit carries.
            if (carriedResource && action.interactable is InteractableRequiringResource)
            {
                RemoveCarriedResource();
            }

            if (action.interactable is InteractableGhostResource interactable_ghost_resource)
                interactable_ghost_resource.RemoveLinkedGhostResourceFromUnit(this);

            var interactable = action.interactable;
            
            // Removed from the list before FinishInteracting, so the recursive call sees only the
            // remaining targets.
            action.interactables.Remove(interactable);
            var resource_scriptable_object = interactable.FinishInteracting();
            
            // A returned resource is picked up and delivered at once, either to the ship or to the
            // action's drop tile, before the next interactable is visited.
            if (resource_scriptable_object)
            {
                AddCarriedResource(resource_scriptable_object);
                FinishedInteracting?.Invoke(interactable);

                if (action.tileToDropResource && action.tileToDropResource.interactable is InteractableShip)
                    yield return GoToShipAndDepositResource();
                else
                    yield return DropCarriedResourceAtPosition(action);
            }
            else
                FinishedInteracting?.Invoke(interactable);

            // Once the last interactable is done, clearing currentGameAction here means
            // CanEnterMovementOvertime sees no target.
            if (action.interactables.Count == 0)
                currentGameAction = null;
        }
    }

    private static bool IsActionImpossible(GameAction action)
    {
        // Impossible when the target is destroyed or disabled, or when it is busy (state not
        // Waiting) and does not accept several units. Because && binds tighter than ||, the busy
        // test applies only to single-user targets.
        return !action.interactable || !action.interactable.gameObject.activeSelf || action.interactable.state != InteractableState.Waiting && !action.interactable.allowMultipleInteraction;
    }

    private IEnumerator DropCarriedResourceAtPosition(GameAction action)
    {
        if (!action.tileToDropResource)
            yield break;

        // The drop tile's interactable must be an InteractableGhostResource; any other type makes
        // this cast throw.
        var interactable_ghost_resource = (InteractableGhostResource)action.tileToDropResource.interactable;
        
        unitMovements.SetDestination(action.tileToDropResource.interactablePosition);
        state = UnitState.Moving;

        // Waits for the tile centre rather than the destination. If overtime begins without carry
        // permission, the resource is dropped where the unit stands and delivery is abandoned.
        while (!unitMovements.hasReachedTileCenter)
        {
            if (_isInOvertime && !_canCarryInOvertime)
            {
                yield return TryDropCarriedItem();
                yield break;
            }

            yield return null;
        }

        interactable_ghost_resource.DropResource();
        RemoveCarriedResource();

        DroppedResourceOnFloorOrShip?.Invoke();
    }
    
    private void RemoveCarriedResource()
    {
        // Assumes the carried visual is the first child of carriedItemParent, as placed by
        // AddCarriedResource; calling this with no child throws. The event receives the removed
        // resource after the property is already null.
        Destroy(carriedItemParent.GetChild(0).gameObject);
        unitMovements.RemoveSpeedMultiplier(carriedResource);
        var resource_scriptable_object = carriedResource;
        carriedResource = null;
        CarriedResourceRemoved?.Invoke(resource_scriptable_object);
    }

    private void AddCarriedResource(Resource_ScriptableObject resource)
    {
        Instantiate(resource.resourceVisualsPrefab, carriedItemParent);
        carriedResource = resource;
        // The multiplier is keyed by the resource so that RemoveCarriedResource can remove the
        // same entry.
        unitMovements.AddSpeedMultiplier(resource, resource.carryingSpeedMultiplier);
        CarriedResourceAdded?.Invoke(resource);
    }

    private IEnumerator TryDropCarriedItem()
    {
        // Retries until the resource is gone. It tries the tile directly below first, then, once
        // the unit has stopped moving, the closest available tile, waiting tryDropItemPeriod
        // between rounds.
        while (carriedResource)
        {
            if (TryDropItemOnGround())
                yield break;
            if (TryDropItemOnClosestTile())
                yield break;

            yield return new WaitForSeconds(tryDropItemPeriod);
        }

        bool TryDropItemOnGround()
        {
            // Casts from 5 units above the unit straight down for 15 units, so it finds tile
            // colliders down to 10 units below the unit's position.
            if (Physics.Raycast(transform.position + Vector3.up * 5, Vector3.down, out RaycastHit hit, 15, Constants.tileLayerMask))
            {
                var possible_tile = hit.collider.GetComponentInParent<Tile>();
                if (possible_tile && possible_tile.canReceiveInteractable && !possible_tile.interactable)
                {
                    DropCarriedResource(possible_tile);
                    return true;
                }
            }

            return false;
        }

        bool TryDropItemOnClosestTile()
        {
            // The closest tile is used only once the unit has arrived, so a moving unit keeps
            // trying the ground under it as it walks.
            if (!unitMovements.hasReachedDestination)
                return false;

            DropCarriedResource(LevelManager.Instance.GetClosestTileAvailable(transform.position));
            return true;
        }
    }
    
    private void DropCarriedResource(Tile tile)
    {
        // With no tile available, the resource is discarded rather than kept, so the
        // TryDropCarriedItem loop still ends.
        if (!tile)
        {
            Debug.LogError("There is no available tile to drop a resource on.");
            RemoveCarriedResource();
            return;
        }
        
        if (!carriedResource)
            return;

        // The dropped resource becomes a new interactable parented to the tile.
        var drop_interactable = Instantiate(droppedResourcePrefab, tile.interactablePosition, Quaternion.identity, tile.transform);
        drop_interactable.AssignResourceSO(carriedResource, false);
        RemoveCarriedResource();
        DroppedResourceOnFloorOrShip?.Invoke();
    }

    private IEnumerator GoToShipAndDepositResource(bool is_last_destination = false)
    {
        state = UnitState.Moving;
        // The flag covers only the walk, so an overtime check during the walk grants the extra
        // ship allowance.
        _isGoingToShip = true;
        yield return unitMovements.GoToShip();
        _isGoingToShip = false;

        if (carriedResource)
        {
            // Delivery credits the resource's own amount to the game's stock.
            GameManager.Instance.AddResource(carriedResource, carriedResource.amount);
            RemoveCarriedResource();
            DroppedResourceOnFloorOrShip?.Invoke();
        }

        // The final trip registers the unit with the crew manager and marks it done.
        if (is_last_destination)
        {
            CrewManager.Instance.AddUnitToDoneList(this);
            state = UnitState.DoneForTheDay;
        }
    }

    public IEnumerator GoToSpawnPoint(bool is_last_destination = false)
    {
        state = UnitState.Moving;
        yield return unitMovements.GoToSpawnPoint();
        
        // Only the end-of-day trip marks the unit done; other calls just move it.
        if (!is_last_destination)
            yield break;
        
        CrewManager.Instance.AddUnitToDoneList(this);
        state = UnitState.DoneForTheDay;
    }

    public void ToggleSelected()
    {
        isSelected = !isSelected;

        // Queued actions are refreshed only when the unit is selected, not when it is deselected.
        if (isSelected)
            GameActionManager.Instance.RefreshQueuedActions(this);

        SelectionChanged?.Invoke(isSelected);
    }

    private void Awake()
    {
        // Caches sibling components and registers the unit with the crew manager before Start
        // registers it with the action manager.
        unitMovements = GetComponent<UnitMovements>();
        unitAttributes = GetComponent<UnitAttributes>();
        CrewManager.Instance.RegisterUnit(this);
    }

    private void OnEnable()
    {
        // The subscription is undone in OnDisable, so a disabled unit ignores phase changes.
        GameManager.Instance.PhaseChanged += GameManager_OnPhaseChanged;
    }

    private void OnDisable()
    {
        GameManager.Instance.PhaseChanged -= GameManager_OnPhaseChanged;
    }

    private void Start()
    {
        GameActionManager.Instance.RegisterUnit(this);
    }
    
    private IEnumerator DayPhase()
    {
        // Refreshes and locks every queued action before running any, then runs them in order
        // until the list ends or overtime begins.
        GameActionManager.Instance.RefreshQueuedActions(this);
        var queued_actions = GameActionManager.Instance.GetUnitQueuedActions(this);

        foreach (var action in queued_actions)
            action.isLocked = true;
        
        for (int i = 0; i < queued_actions.Count && !_isInOvertime; i++)
        {
            var action = queued_actions[i];

            currentGameAction = action;

            // An action runs when its target does not require a resource, can be used without one,
            // lists the carried resource as required, or when the unit carries any resource;
            // otherwise the action is skipped.
            if (action.interactable is not InteractableRequiringResource || action.interactable is InteractableRequiringResource { canInteractWithoutResource: true } || ((InteractableRequiringResource)action.interactable).requiredResource.Contains(carriedResource) || carriedResource)
                yield return GoToInteractable(action);
        }

        currentGameAction = null;
        Debug.Log($"{gameObject.name} is done with their tasks. overtime: {_isInOvertime}");
        // Dropping runs as a separate coroutine alongside the walk home, so the unit can set down
        // its resource while moving.
        StartCoroutine(TryDropCarriedItem());
        yield return GoToSpawnPoint(true);

        // Cleared so that a later StopDayPhase call finds nothing to stop.
        _dayPhaseCoroutine = null;
    }

    private void GameManager_OnPhaseChanged(GamePhase phase)
    {
        switch (phase)
        {
            case GamePhase.Day:
                // Hungry units skip the day entirely.
                if (state == UnitState.Hungry)
                    return;
                StartDayPhase();
                break;
            case GamePhase.UnitsReturning:
                // A unit granted overtime keeps its day coroutine running; other units are stopped
                // and sent home.
                if (CanEnterOvertime())
                    return;
                StopDayPhase();
                break;
            case GamePhase.Evening:
                // Evening discards any actions still queued and removes attributes that reset at
                // the end of the day.
                GameActionManager.Instance.GetUnitQueuedActions(this).Clear();
                unitAttributes.RemoveAttributesAtEndOfDay();
                break;
        }
    }

    private bool CanEnterOvertime()
    {
        // Returns true when the unit may keep working: hungry units, crew members allowed
        // overtime, units mid-interaction, and units moving on a short enough carry trip.
        // _isInOvertime stays set only for the last two cases. The overtime-capable path leaves it
        // false, so that unit continues its queue normally.
        if (state == UnitState.Hungry)
            return true;

        if (Singleton<CrewManager>.Instance.GetSOLinkedToUnit(this).canWorkOvertime)
            return true;
        
        // Set before the checks; the reset below undoes it when neither case applies.
        _isInOvertime = true;
        switch (state)
        {
            case UnitState.Moving:
                if (CanEnterMovementOvertime())
                    return true;
                break;
            case UnitState.Interacting:
                return true;
        }
        _isInOvertime = false;

        return false;
    }

    private bool CanEnterMovementOvertime()
    {
        // Only trips toward the ship, actions whose output is the ship, or targets of a listed
        // type qualify.
        var is_target_carry_resource_craft_plant = currentGameAction?.outputInteractable is InteractableShip || _movementOvertimeInteractables.Contains(currentGameAction?.interactable?.GetType());
        if (!_isGoingToShip && !is_target_carry_resource_craft_plant)
            return false;

        // A path that will not complete disqualifies the trip.
        if (!unitMovements.willPrimaryPathComplete)
            return false;
        
        var path_remaining = new List<Vector3>();
        unitMovements.aiPath.GetRemainingPath(path_remaining, out _);

        // The number of path points is compared against the crew member's threshold plus one, with
        // two more added for a ship trip. A threshold of 3 on a ship trip gives 6: 5 remaining
        // points (5 + 1 = 6) qualify, while 6 do not.
        var movement_overtime_threshold = Singleton<CrewManager>.Instance.GetSOLinkedToUnit(this).movementOvertimeThreshold + 1;

        if (_isGoingToShip)
            movement_overtime_threshold += 2;
        
        if (path_remaining.Count + 1 > movement_overtime_threshold)
            return false;

        // Lets the overtime checks in DoInteraction and DropCarriedResourceAtPosition pass, so the
        // carry can finish.
        _canCarryInOvertime = true;
        return true;
    }

    private void StopDayPhase()
    {
        // Stops the day coroutine and tells the current target its interaction was aborted, then
        // drops any carried resource and walks home in parallel. DoInteraction also calls this
        // from inside the day coroutine.
        if (_dayPhaseCoroutine == null)
            return;
        
        StopCoroutine(_dayPhaseCoroutine);
        _dayPhaseCoroutine = null;
        if (currentGameAction is not null && currentGameAction.interactable)
            currentGameAction.interactable.InteractionAborted();
        StartCoroutine(TryDropCarriedItem());
        StartCoroutine(GoToSpawnPoint(true));
    }

    private float GetInteractableSpeedModifier(Interactable_ScriptableObject target_scriptable_object)
    {
        // A linear scan over the keys. It returns 1, meaning an unchanged duration, when the
        // interactable has no entry.
        foreach (var scriptable_object in currentInteractableSpeedModifiers.Keys)
        {
            if (scriptable_object != target_scriptable_object)
                continue;
            
            return currentInteractableSpeedModifiers[scriptable_object];
        }

        return 1;
    }
}
