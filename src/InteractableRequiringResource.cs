using System.Collections.Generic;

/// <summary>
/// An interactable that takes a resource brought by the unit.
/// </summary>
public class InteractableRequiringResource : InteractableDynamic
{
    public List<Resource_ScriptableObject> requiredResource = new();
    public bool canInteractWithoutResource;

    /// <summary>
    /// The valid resource each queued unit is bringing.
    /// </summary>
    protected readonly Dictionary<Unit, Resource_ScriptableObject> _incomingResourcePerUnit = new();

    private Resource_ScriptableObject _broughtResource;

    public virtual bool IsResourceValid(Resource_ScriptableObject resource)
    {
        return requiredResource.Contains(resource);
    }

    protected override void OnUnitQueuingAdded(Unit unit, Resource_ScriptableObject incomingResource)
    {
        base.OnUnitQueuingAdded(unit, incomingResource);

        if (IsResourceValid(incomingResource))
            _incomingResourcePerUnit[unit] = incomingResource;
    }

    protected override void OnUnitQueuingRemoved(Unit unit)
    {
        base.OnUnitQueuingRemoved(unit);
        _incomingResourcePerUnit.Remove(unit);
    }

    /// <summary>
    /// The unit's hands are emptied before FinishInteracting, so what it carried is kept here.
    /// </summary>
    public override void StartInteracting(Unit unit)
    {
        _broughtResource = unit.carriedResource;
        base.StartInteracting(unit);
    }

    /// <summary>
    /// Goes by the resource the unit brought: a valid one finishes with it; without one the
    /// interaction finishes only if allowed, else it is given up.
    /// </summary>
    public override Resource_ScriptableObject FinishInteracting()
    {
        if (IsResourceValid(_broughtResource))
            return FinishInteractingWithResource();

        if (canInteractWithoutResource)
            return base.FinishInteracting();

        InteractionAborted();
        return null;
    }

    protected virtual Resource_ScriptableObject FinishInteractingWithResource()
    {
        return base.FinishInteracting();
    }

    protected override void GameManager_OnPhaseChanged(GamePhase phase)
    {
        base.GameManager_OnPhaseChanged(phase);

        if (phase == GamePhase.Evening)
            _incomingResourcePerUnit.Clear();
    }
}
