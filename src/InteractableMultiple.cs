using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A piece offering several tasks, its child interactables; the chosen one is queued.
/// </summary>
public class InteractableMultiple : InteractableDynamic
{
    public List<InteractableDynamic> interactables = new();

    public override bool CanBeQueued()
    {
        return interactables.Any(interactable => interactable.CanBeQueued());
    }
}
