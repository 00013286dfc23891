/*
 * While enabled, each time the unit picks up a resource whose carryingSpeedMultiplier is at most
 * 1, a speed multiplier of 1 is registered on the unit's movement under that resource. An empty
 * affectedResources list covers every resource; otherwise only listed ones count.
 */
using System.Collections.Generic;
using UnityEngine;

public class NoResourceWeightAbility : UnitAbility
{
    [Tooltip("If empty, will affect all resources")]
    public List<Resource_ScriptableObject> affectedResources = new();
    
    public bool IsResourceAffected(Resource_ScriptableObject resource)
    {
        // Unlike the pickup handler, this returns false for every resource when the list is empty.
        return affectedResources.Contains(resource);
    }

    private void Unit_OnCarriedResourceAdded(Resource_ScriptableObject resource_scriptable_object)
    {
        // Resources that speed the carrier up are left alone.
        if (resource_scriptable_object.carryingSpeedMultiplier > 1f) return;

        if (affectedResources.Count == 0 || affectedResources.Contains(resource_scriptable_object))
        {
            _unit.unitMovements.AddSpeedMultiplier(resource_scriptable_object, 1);
        }
    }
    
    protected override void EnableAbility(Unit unit)
    {
        unit.CarriedResourceAdded += Unit_OnCarriedResourceAdded;
    }

    protected override void DisableAbility(Unit unit)
    {
        unit.CarriedResourceAdded -= Unit_OnCarriedResourceAdded;
    }
}
