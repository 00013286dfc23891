using Pathfinding;
using UnityEngine;

/// <summary>
/// Represents a dropped resource, an object that the units can interact with to receive a resource/item.
/// </summary>
public class InteractableDroppedResource : InteractableResource
{
    protected override void Start()
    {
        Resource_ScriptableObject associatedResourceSO = GetResourceGivenSO();
        
        // Assigned before base.Start so the resource is set when the base initialisation runs.
        if(associatedResourceSO != null)
            AssignResourceSO(associatedResourceSO, false);
        
        base.Start();
    }
}
