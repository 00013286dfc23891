using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The preview of a resource to come: on a drop tile, or in a craft plant's slot. It can be queued
/// before the resource exists and is picked up once DropResource made it real.
/// </summary>
public class InteractableGhostResource : InteractableResource
{
    public GameObject ghostVisuals;
    [Tooltip("Whether a unit may queue up to it. Craft plants turn it on for their reserved slots.")]
    public bool canBeQueued = true;

    /// <summary>
    /// Ghosts planned from this one's resource, removed along with it.
    /// </summary>
    public readonly List<InteractableGhostResource> linkedGhostResourcesToRemove = new();

    public bool isResourceDropped { get; private set; }

    public void DropResource()
    {
        isResourceDropped = true;
        ghostVisuals.SetActive(false);
        state = InteractableState.Waiting;
    }

    /// <summary>
    /// Keeps the ghost that this unit carries the resource to.
    /// </summary>
    public void RemoveLinkedGhostResourceFromUnit(Unit unit)
    {
        if (unit.currentGameAction?.tileToDropResource)
            linkedGhostResourcesToRemove.Remove(
                unit.currentGameAction.tileToDropResource.interactable as InteractableGhostResource);
    }

    public override bool CanInteract()
    {
        return isResourceDropped && base.CanInteract();
    }

    public override bool CanBeQueued()
    {
        return canBeQueued && base.CanBeQueued();
    }

    /// <summary>
    /// A ghost that is not removed on pick-up (a craft plant's slot) becomes an empty slot again.
    /// </summary>
    public override Resource_ScriptableObject FinishInteracting()
    {
        Resource_ScriptableObject resource = base.FinishInteracting();
        isResourceDropped = canBeQueued = false;

        if (!removeOnInteractionFinished)
        {
            state = InteractableState.Waiting;
            ghostVisuals.SetActive(true);
            visualsParent.gameObject.SetActive(false);
        }

        return resource;
    }

    public override void Deactivate()
    {
        base.Deactivate();

        foreach (InteractableGhostResource ghost_resource in linkedGhostResourcesToRemove)
            ghost_resource.Deactivate();
    }

    /// <summary>
    /// A drop planned on a tile ends with the day's queues if it did not happen.
    /// </summary>
    protected override void GameManager_OnPhaseChanged(GamePhase phase)
    {
        base.GameManager_OnPhaseChanged(phase);

        if (phase == GamePhase.Evening && !isResourceDropped && IsLinkedToTile)
            Deactivate();
    }
}
