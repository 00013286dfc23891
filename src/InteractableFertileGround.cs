/*
 * Ground that accepts only seed resources. When a unit queues carrying a seed, it spawns that
 * seed's planted interactable at the tile as a non-interactable ghost, hides its own colliders and
 * hands the tile over. Finishing the interaction makes the seed interactable and visible as a real
 * plant. Dequeuing, an unplanted seed in the evening, or the seed's own deactivation (watched from
 * the next morning) all lead to ResetFertileGround, which takes the tile back and returns to
 * Waiting.
 */
using UnityEngine;

/// <summary>
/// Represents a designated area on the ground where the seed plant gets planted.
/// </summary>
public class InteractableFertileGround : InteractableRequiringResource
{
    public GameObject plantedSeedParentGo;
    public Transform interactableParent;
    public GameObject collidersGo;

    /// <summary>
    /// Non-null while a seed is assigned; the decal and queuing checks read it.
    /// </summary>
    private Resource_ScriptableObject _currentSeed;
    private InteractablePlantedSeed _instantiatedInteractable;
    /// <summary>
    /// Set once the reset handler is subscribed to the seed's Deactivated, so later mornings do not
    /// subscribe again.
    /// </summary>
    private bool _reactivateOnInstantiatedInteractableDisabled;

    public InteractablePlantedSeed GetPlantedSeed()
    {
        return _instantiatedInteractable;
    }

    protected override bool CanSelectionDecalProjectorBeActive()
    {
        // prevent selecting fertile ground
        return base.CanSelectionDecalProjectorBeActive() && 
               Singleton<BoardControllerManager>.Instance.controllerState == ControllerPhaseState.WaitingForFollowUpTask &&
               _currentSeed == null;
    }
    
    public override bool CanBeQueued()
    {
        bool baseCanBeQueued = base.CanBeQueued();
        // Queuing is allowed when there is no seed, no spawned seed, or the spawned seed cannot be
        // interacted with yet.
        bool canInteract = !_currentSeed || !_instantiatedInteractable || !_instantiatedInteractable.canInteract;
        return baseCanBeQueued && canInteract;
    }
    
    public override bool IsResourceValid(Resource_ScriptableObject resource)
    {
        return resource is Seed_Resource_ScriptableObject;
    }
    
    protected override void OnUnitQueuingAdded(Unit unit, Resource_ScriptableObject incomingResource)
    {
        base.OnUnitQueuingAdded(unit, incomingResource);
        
        // Any other resource leaves the ground unchanged.
        if (incomingResource is not Seed_Resource_ScriptableObject seedResource)
            return;

        plantedSeedParentGo.SetActive(true);

        _instantiatedInteractable = Instantiate(seedResource.interactablePlantedSeed, interactableParent);
        _instantiatedInteractable.transform.position = tile.interactablePosition;

        // The seed stays non-interactable until FinishInteracting turns it on.
        _instantiatedInteractable.canInteract = false;
        Singleton<GameActionManager>.Instance.MakeInteractableDependOnLastAction(_instantiatedInteractable, false);

        _currentSeed = seedResource;

        interactableParent.gameObject.SetActive(true);
        collidersGo.SetActive(false);
        // The tile's link is cleared before the seed initializes from that tile, so the tile now
        // points at the seed.
        tile.interactable = null;

        _instantiatedInteractable.InitializeFromTile(tile);
    }

    protected override void OnUnitQueuingRemoved(Unit unit)
    {
        base.OnUnitQueuingRemoved(unit);

        if (!_instantiatedInteractable)
            return;
        
        _instantiatedInteractable.Deactivate();
        // Called directly to reset at once; the -= inside does nothing when the handler was never
        // added.
        InteractableBase_OnDeactivated(_instantiatedInteractable);
    }

    protected override void GameManager_OnPhaseChanged(GamePhase phase)
    {
        base.GameManager_OnPhaseChanged(phase);

        switch (phase)
        {
            case GamePhase.Morning:
                // The seed is only watched from the morning after planting, when its deactivation
                // resets the ground.
                if(_instantiatedInteractable && !_reactivateOnInstantiatedInteractableDisabled)
                {
                    _reactivateOnInstantiatedInteractableDisabled = true;
                    _instantiatedInteractable.Deactivated += InteractableBase_OnDeactivated;
                }
                break;
            case GamePhase.Evening:
                // There were no seeds planted in this fertile ground, so we reset it for tomorrow's interaction
                if (state == InteractableState.Waiting && _instantiatedInteractable)
                {
                    _instantiatedInteractable.Deactivate();
                    ResetFertileGround();
                }
                break;
        }
    }

    private void InteractableBase_OnDeactivated(InteractableBase interactable)
    {
        _instantiatedInteractable.Deactivated -= InteractableBase_OnDeactivated;
        
        ResetFertileGround();
    }

    private void ResetFertileGround()
    {
        _reactivateOnInstantiatedInteractableDisabled = false;
        _instantiatedInteractable = null;
        _currentSeed = null;
        interactableParent.gameObject.SetActive(false);
        collidersGo.SetActive(true);
        // Links the tile back to this ground and makes it plantable again.
        InitializeFromTile(tile);
        state = InteractableState.Waiting;
    }

    public override Resource_ScriptableObject FinishInteracting()
    {
        // The seed becomes usable before the base call marks this ground Done.
        if (_instantiatedInteractable)
        {
            _instantiatedInteractable.canInteract = true;
            _instantiatedInteractable.SetVisualsToNotGhost();
        }

        return base.FinishInteracting();
    }

    protected override void Start()
    {
        base.Start();
        // Starts with no subscription to any seed.
        _reactivateOnInstantiatedInteractableDisabled = false;
    }
}
