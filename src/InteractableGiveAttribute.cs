using System.Collections.Generic;

/// <summary>
/// Gives attributes (e.g. water) to the unit that interacts with it.
/// </summary>
public class InteractableGiveAttribute : InteractableDynamic
{
    public List<UnitAttribute_ScriptableObject> attributesToAdd = new();

    public override Resource_ScriptableObject FinishInteracting()
    {
        Resource_ScriptableObject resource = base.FinishInteracting();

        foreach (UnitAttribute_ScriptableObject attribute in attributesToAdd)
            lastUnitInteracting.unitAttributes.AddAttribute(attribute);

        return resource;
    }
}
