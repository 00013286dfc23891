/*
 * Base for interactables whose state, given resource and pathfinding tag change at runtime. A unit
 * queues through ToggleQueuedByUnit and starts with StartInteracting, which sets UnitInteracting.
 * It then either aborts back to Waiting or finishes with FinishInteracting, which sets Done, hands
 * out the resource, reports discoveries and can make the tile walkable. Each state change raises
 * StateChanged for other components such as effects. GameManager phase changes reset state, queue
 * and pathfinding tags, and both phase and controller changes refresh the selection decal.
 */
using System.Collections.Generic;
using I2.Loc;
using Pathfinding;
using UnityEngine;
using UnityEngine.Rendering.Universal;

/// <summary>
/// Represents an interactable object whose values and behavior can change at runtime.
/// </summary>
public class InteractableDynamic : InteractableBase
{
    public delegate void StateHandler(InteractableState state);

    public Interactable_ScriptableObject interactableSO;
    [Tooltip("Assign only if translation needs dynamic information")]
    public LocalizationParamsManager localizationParamsManager;

    public event StateHandler StateChanged;
    [Space]
    public float duration;
    [Tooltip("The resource that will be given to the unit's hands once the interaction is completed.")]
    public Resource_ScriptableObject resourceGivenSO;

    [Tooltip("Assign this only if the interactable is an obstacle that will be removed.")]
    public GraphUpdateScene graphUpdateScene;

    public bool removeOnInteractionFinished = true;
    public bool setStateToWaitInTheMorning = false;
    public bool allowMultipleInteraction = false;
    
    public DecalProjector selectionDecalProjector;
    public Renderer selectionDecalRenderer;
    public List<UnitAttribute_ScriptableObject> neededAttributesForInteraction;

    #region Properties, Fields

    /// <summary>
    /// Builds a new one-element array on every access.
    /// </summary>
    public virtual IReadOnlyList<Interactable_ScriptableObject> interactablesSO => new[] { interactableSO };

    public virtual int interactionCount => 1;

    /// <summary>
    /// Written only through the state property so that listeners are notified.
    /// </summary>
    private InteractableState _stateBackingField;

    public InteractableState state
    {
        get => _stateBackingField;
        // Setting the state it already has notifies nobody, so listeners see each change once.
        protected set
        {
            if (value == _stateBackingField)
                return;

            _stateBackingField = value;
            StateChanged?.Invoke(value);
        }
    }

    /// <summary>
    /// Set by StartInteracting; subclasses read it to find which unit finished.
    /// </summary>
    public Unit lastUnitInteracting { get; set; }

    /// <summary>
    /// Public so that grouped interactables can add and remove units in each other's sets directly.
    /// </summary>
    public readonly HashSet<Unit> unitsQueueing = new HashSet<Unit>();
    
    #endregion

    #region Methods

    public virtual Resource_ScriptableObject GetResourceGivenSO()
    {
        return resourceGivenSO;
    }
    
    public void ToggleQueuedByUnit(Unit unit, Resource_ScriptableObject incomingResource)
    {
        // HashSet.Add returns false for a unit already queued, so a second call with the same unit
        // dequeues it.
        if (unitsQueueing.Add(unit))
            OnUnitQueuingAdded(unit, incomingResource);
        else
        {
            unitsQueueing.Remove(unit);
            OnUnitQueuingRemoved(unit);
        }

        // While units are still queued the obstacle gets the queued-for-removal tag, otherwise it
        // goes back to the plain obstacle tag.
        if (graphUpdateScene)
        {
            // set walkable state if there are no more units queued up to it
            graphUpdateScene.setTag = new PathfindingTag((uint)(CanChangePathfindingTagToQueuedForRemoval()
                ? Constants.obstacleQueuedForRemovalPathfindingTagIndex
                : Constants.obstaclePathfindingTagIndex));
        }
    }

    protected virtual void OnUnitQueuingAdded(Unit unit, Resource_ScriptableObject incomingResource)
    {
    }

    protected virtual void OnUnitQueuingRemoved(Unit unit)
    {
    }

    /// <summary>
    /// The unit will be queued up to this interactable only if it can interact immediately
    /// </summary>
    public virtual bool CanInteract()
    {
        return state == InteractableState.Waiting;
    }
    
    /// <summary>
    /// This means that the unit separating is queued up as the next unit to interact with this interactable.
    /// </summary>
    public virtual bool CanBeQueued()
    {
        return state == InteractableState.Waiting;
    }

    /// <summary>
    /// A queueing unit stays queued only if it can stay queued
    /// </summary>
    public virtual bool CanStayQueued()
    {
        return true;
    }

    /// <summary>
    /// Whether or not the Unit can change this interactable's graph update scene to walkable a.s.a.p
    /// </summary>
    public virtual bool CanBeWalkableOnceInteracted()
    {
        return true;
    }

    public virtual bool CanChangePathfindingTagToQueuedForRemoval()
    {
        // By default the queued-for-removal tag applies while at least one unit is queued.
        return unitsQueueing.Count > 0;
    }

    public virtual void StartInteracting(Unit unit)
    {
        lastUnitInteracting = unit;
        // Records the unit before the state change so StateChanged listeners can already read it.
        state = InteractableState.UnitInteracting;
    }

    public void InteractionAborted()
    {
        // A finished interactable stays Done; any other state returns to Waiting.
        if (state != InteractableState.Done)
            state = InteractableState.Waiting;
    }

    public virtual Resource_ScriptableObject FinishInteracting()
    {
        // A second call returns null, so the resource is handed out only once.
        if (state == InteractableState.Done)
            return null;

        // Done is set before deactivation so listeners see it even when the object is removed.
        state = InteractableState.Done;

        if (removeOnInteractionFinished)
            Deactivate();

        // Disable interaction controls
        selectionDecalProjector.gameObject.SetActive(false);
        
        if (selectionDecalRenderer)
            selectionDecalRenderer.material.SetColor("_DecalColor", Color.clear);

        // Both the given resource's interactable and this one's are marked discovered.
        Resource_ScriptableObject resourceSO = GetResourceGivenSO();

        if (resourceSO)
            Singleton<InteractableManager>.Instance.DiscoverInteractable(resourceSO.interactableSO);

        Singleton<InteractableManager>.Instance.DiscoverInteractable(interactableSO);
        Singleton<InteractableManager>.Instance.InteractableInteracted?.Invoke(this);

        // The walkable tag replaces any obstacle tag only when the subclass allows it.
        if (CanBeWalkableOnceInteracted() && graphUpdateScene)
            graphUpdateScene.setTag = new PathfindingTag((uint)Constants.walkablePathfindingTagIndex);
        
        return resourceSO;
    }

    private void BoardControllerManager_OnControllerStateChanged(ControllerPhaseState phase)
    {
        UpdateDecalProjector();
    }

    protected virtual bool CanSelectionDecalProjectorBeActive()
    {
        // The decal shows only when a unit could queue here and either a unit is selected or this
        // interactable is the selected one.
        return CanBeQueued() && (Singleton<BoardControllerManager>.Instance.controllerState == ControllerPhaseState.UnitSelected || Singleton<BoardControllerManager>.Instance.currentSelectedInteractable == this);
    }
    
    /// <summary>
    /// Events are called in this order: GameManager.StartMorning(), BoardControllerManager.ArmsRaised()
    /// </summary>
    protected virtual void GameManager_OnPhaseChanged(GamePhase phase)
    {
        switch (phase)
        {
            case GamePhase.Morning:
                if (setStateToWaitInTheMorning)
                    state = InteractableState.Waiting;
                
                // In the morning a leftover queued-for-removal tag reverts to the obstacle tag,
                // since the queue was cleared the evening before.
                if (graphUpdateScene &&
                    graphUpdateScene.setTag.Equals(new PathfindingTag((uint)Constants
                        .obstacleQueuedForRemovalPathfindingTagIndex)))
                    graphUpdateScene.setTag = new PathfindingTag((uint)Constants.obstaclePathfindingTagIndex);

                break;
            case GamePhase.Evening:
                if (state != InteractableState.Done)
                    state = InteractableState.Waiting;
                // Every queued unit is dropped, so queues never carry over to the next day.
                unitsQueueing.Clear();
                break;
            case GamePhase.Day:
                break;
            case GamePhase.UnitsReturning:
                break;
        }

        // Runs for every phase, including those without their own case.
        UpdateDecalProjector();
    }

    private void UpdateDecalProjector()
    {
        bool canSelectionDecalProjectorBeActive = CanSelectionDecalProjectorBeActive();

        selectionDecalProjector.gameObject.SetActive(canSelectionDecalProjectorBeActive);

        // The renderer colour follows the projector: white when shown, clear when hidden.
        if (selectionDecalRenderer)
            selectionDecalRenderer.material.SetColor("_DecalColor", canSelectionDecalProjectorBeActive? Color.white : Color.clear);
    }

    #endregion

    #region MonoBehaviour

    protected virtual void Start()
    {
        selectionDecalProjector.gameObject.SetActive(false);
        if (selectionDecalRenderer)
            selectionDecalRenderer.material.SetColor("_DecalColor", Color.clear);
        
        // Resource interactables and those without a given resource are not counted in the area
        // totals.
        if (this is InteractableResource || !resourceGivenSO)
            return;

        // Ship pieces and crew members are added to the GameManager lists for this area; other
        // resource types are ignored.
        switch (resourceGivenSO.resourceType)
        {
            case ResourceType.ShipPiece:
                Singleton<GameManager>.Instance.shipPiecesInThisArea.Add(resourceGivenSO);
                break;
            case ResourceType.UnitToSave:
                Singleton<GameManager>.Instance.missingCrewMembersInThisArea.Add(resourceGivenSO);
                break;
        }
    }

    protected void OnEnable()
    {
        // These subscriptions and the registration are undone in OnDisable, so a disabled
        // interactable gets no phase or controller events.
        Singleton<BoardControllerManager>.Instance.ControllerStateChanged +=
            BoardControllerManager_OnControllerStateChanged;
        Singleton<GameManager>.Instance.PhaseChanged += GameManager_OnPhaseChanged;
        Singleton<InteractableManager>.Instance.RegisterInteractable(this);
    }

    protected virtual void OnDisable()
    {
        // Clears the tile's link so the tile no longer points at a disabled interactable.
        if (tile)
            tile.interactable = null;

        Singleton<BoardControllerManager>.Instance.ControllerStateChanged -=
            BoardControllerManager_OnControllerStateChanged;
        Singleton<GameManager>.Instance.PhaseChanged -= GameManager_OnPhaseChanged;
        Singleton<InteractableManager>.Instance.UnregisterInteractable(this);
    }

    #endregion
}
