/*
 * Serializable rule that lists interactable prefabs in the order they replace one another. It
 * applies when the ecological penalty level is at or below its threshold.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class InteractableAffectedByEcology
{
    [Tooltip("Will apply if penalty level is equal or below")]
    public int startingPenaltyLevel = -1;

    [Tooltip("Will replace the corresponding interactable with the one at the next index")]
    public List<InteractableDynamic> interactables = new List<InteractableDynamic>();
}
