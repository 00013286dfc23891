/*
 * While enabled on a unit, gives every craft plant that unit starts interacting with this
 * ability's speed multiplier for its next crafting.
 */
using UnityEngine;

public class CraftPlantDurationAbility : UnitAbility
{
    [Tooltip("2 will go 2x faster")]
    public float speedMultiplier = 2;

    private void Unit_OnInteractionStarted(InteractableDynamic interactable)
    {
        // Other interactable types are ignored.
        if (interactable is not InteractableCraftPlant craft_plant) return;
        
        craft_plant.nextCraftingSpeedMultiplier = speedMultiplier;
    }
    
    protected override void EnableAbility(Unit unit)
    {
        unit.InteractionStarted += Unit_OnInteractionStarted;
    }

    protected override void DisableAbility(Unit unit)
    {
        unit.InteractionStarted -= Unit_OnInteractionStarted;
    }
}
