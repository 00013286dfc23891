/// <summary>
/// A water crossing. Built with a valid resource it becomes a walkable bridge; without one the unit
/// goes through the water.
/// </summary>
public class InteractableBuilderBridge : InteractableRequiringResource
{
    private bool _isBuilt;

    public bool WillUnitInteractWithResource(Unit unit)
    {
        return Singleton<GameActionManager>.Instance.IsIncomingResourceValid(unit, this);
    }

    public override bool CanBeWalkableOnceInteracted()
    {
        return _isBuilt;
    }

    /// <summary>
    /// The built bridge is initialized again on its tile, so it counts as created today.
    /// </summary>
    protected override Resource_ScriptableObject FinishInteractingWithResource()
    {
        _isBuilt = true;
        Resource_ScriptableObject resource = base.FinishInteractingWithResource();
        InitializeFromTile(tile);
        return resource;
    }
}
