using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A piece offering several tasks, its child interactables; the chosen one is queued.
/// </summary>
public class InteractableMultiple : InteractableDynamic
{
    public List<InteractableDynamic> interactables = new();

    public override IReadOnlyList<Interactable_ScriptableObject> interactablesSO =>
        interactables.Select(interactable => interactable.interactableSO).ToList();

    public override int interactionCount => interactables.Count;

    public override bool CanBeQueued()
    {
        return interactables.Any(interactable => interactable.CanBeQueued());
    }

    /// <summary>
    /// A task that removes itself removes the whole piece with its other tasks.
    /// </summary>
    private void Interactable_OnDeactivated(InteractableBase interactable)
    {
        if (!gameObject.activeSelf)
            return;

        Deactivate();

        foreach (InteractableDynamic other_interactable in interactables)
            if (other_interactable.gameObject.activeSelf)
                other_interactable.Deactivate();
    }

    protected override void Start()
    {
        base.Start();

        foreach (InteractableDynamic interactable in interactables)
            interactable.Deactivated += Interactable_OnDeactivated;
    }
}
