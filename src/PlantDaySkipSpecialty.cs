/// <summary>
/// Once linked, each interaction the unit starts on fertile ground advances the planted seed's
/// currentCycle by one. It subscribes a single time, at link time.
/// </summary>
public class PlantDaySkipSpecialty : UnitSpecialty
{
    private void Unit_OnInteractionStarted(InteractableDynamic interactable)
    {
        if (interactable is not InteractableFertileGround fertile_ground) return;
        
        fertile_ground.GetPlantedSeed().currentCycle++;
    }
    
    protected override void ApplySpecialty(Unit unit)
    {
        unit.InteractionStarted += Unit_OnInteractionStarted;
    }
}
