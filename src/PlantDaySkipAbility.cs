/// <summary>
/// While enabled, each interaction the unit starts on fertile ground that holds a planted seed
/// advances that seed's currentCycle by one. Other interactables and empty ground are ignored.
/// </summary>
public class PlantDaySkipAbility : UnitAbility
{
    private void Unit_OnInteractionStarted(InteractableDynamic interactable)
    {
        if (interactable is not InteractableFertileGround fertile_ground || !fertile_ground.GetPlantedSeed()) return;
        
        fertile_ground.GetPlantedSeed().currentCycle++;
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
