/// <summary>
/// Once linked, registers a speed multiplier of 1 under each resource with carryingSpeedMultiplier
/// at most 1 that the unit picks up. It subscribes at link time and never unsubscribes.
/// </summary>
public class NoResourceWeightSpecialty : UnitSpecialty
{
    private void Unit_OnCarriedResourceAdded(Resource_ScriptableObject resource_scriptable_object)
    {
        if (resource_scriptable_object.carryingSpeedMultiplier > 1f) return;
        
        _unit.unitMovements.AddSpeedMultiplier(resource_scriptable_object, 1);
    }
    
    protected override void ApplySpecialty(Unit unit)
    {
        _unit.CarriedResourceAdded += Unit_OnCarriedResourceAdded;
    }
}
