/*
 * Turns a resource delivered by a unit into a crafted output over time. Each queued unit reserves
 * one ghost slot from ghostResources. The slot shows the expected output: the matching recipe's
 * output, or the input itself when no recipe matches. It is flagged when that recipe is not yet
 * discovered. Finishing the interaction returns the given resource at once and starts a coroutine
 * that keeps the plant in Processing, reports progress, then drops the slot's resource, records
 * the recipe and releases the slot. CanBeQueued and OnUnitQueuingAdded share one test for a free
 * slot: no linked unit and canBeQueued false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Represents an interactable craft plant, an object that the units can interact with to receive a resource/item.
/// <br/>Do not rename to "InteractableCraftingStation"
/// </summary>
public class InteractableCraftPlant : InteractableRequiringResource
{
    /// <summary>
    /// Each slot holds the crafted output for one queued unit, so the array length caps how many
    /// units can queue here at once.
    /// </summary>
    [Header("Craft plant specifics")]
    public InteractableGhostResource[] ghostResources;

    /// <summary>
    /// Base crafting time in seconds, measured with Time.time.
    /// </summary>
    public float craftingDuration = 5;
    /// <summary>
    /// Divides craftingDuration for the next craft only, because CraftCoroutine resets it to 1 when
    /// it ends; for example 5 / 2 gives 2.5 seconds.
    /// </summary>
    public float nextCraftingSpeedMultiplier { get; set; } = 1;

    /// <summary>
    /// Progress is passed as a fraction from 0 to 1, not from 0 to 100.
    /// </summary>
    public delegate void TransformationProgressHandler(float progressPercentage);

    public event TransformationProgressHandler TransformationProgressChanged;

    /// <summary>
    /// Maps every slot to the unit it is reserved for, or null when the slot is free; Start adds
    /// each slot with null.
    /// </summary>
    private readonly Dictionary<InteractableGhostResource, Unit>
        ghostResourcesLinkedToUnits = new Dictionary<InteractableGhostResource, Unit>();

    public override bool CanStayQueued()
    {
        return true;
    }

    protected override void OnUnitQueuingAdded(Unit unit, Resource_ScriptableObject incomingResource)
    {
        base.OnUnitQueuingAdded(unit, incomingResource);

        // When every slot is taken the unit still stays queued in the base class but gets no slot.
        InteractableGhostResource ghostResourceToAssign = GetFreeGhostResource();
        if (!ghostResourceToAssign)
            return;

        ghostResourcesLinkedToUnits[ghostResourceToAssign] = unit;

        ghostResourceToAssign.canBeQueued = true;

        // The input is read from the board controller's interactable waiting for follow-up, not
        // from incomingResource.
        Resource_ScriptableObject resourceSO = Singleton<BoardControllerManager>.Instance
            .currentInteractableWaitingForFollowUp.GetResourceGivenSO();
        CraftPlantRecipe_ScriptableObject recipe = GetRecipe(resourceSO);
        
        // The second argument is true while the recipe is not in the discovered list.
        ghostResourceToAssign
            .AssignResourceSO(recipe == null ? resourceSO : recipe.resourceOut, !Singleton<InteractableManager>.Instance
                .discoveredCraftPlantRecipes.Contains(recipe));
    }

    protected override void OnUnitQueuingRemoved(Unit unit)
    {
        base.OnUnitQueuingRemoved(unit);

        // FirstOrDefault yields a pair with a null Key when the unit has no slot, which the check
        // below catches.
        KeyValuePair<InteractableGhostResource, Unit> ghostResourceToModifyKvp =
            ghostResourcesLinkedToUnits.FirstOrDefault(pair => pair.Value == unit);
        if (ghostResourceToModifyKvp.Key == null)
            return;

        ghostResourceToModifyKvp.Key.canBeQueued = false;
        ghostResourcesLinkedToUnits[ghostResourceToModifyKvp.Key] = null;
    }

    private CraftPlantRecipe_ScriptableObject GetRecipe(Resource_ScriptableObject resourceIn)
    {
        // Recipes are tried in game settings order and the first one that accepts the input wins.
        foreach (CraftPlantRecipe_ScriptableObject recipe in Singleton<GameManager>.Instance.gameSettings.recipes)
        {
            if (recipe.CanGetResourceOut(resourceIn))
                return recipe;
        }

        return null;
    }

    private InteractableGhostResource GetFreeGhostResource()
    {
        foreach (var item in ghostResourcesLinkedToUnits)
        {
            if (!item.Value && !item.Key.canBeQueued)
                return item.Key;
        }

        return null;
    }

    protected override Resource_ScriptableObject FinishInteractingWithResource()
    {
        // The coroutine only starts here and owns the state from now on (Processing, then
        // Waiting), so the normal finish is not run.
        StartCoroutine(CraftCoroutine());

        selectionDecalProjector.gameObject.SetActive(false);

        Singleton<InteractableManager>.Instance.InteractableInteracted?.Invoke(this);
        Singleton<InteractableManager>.Instance.DiscoverInteractable(interactableSO);

        // The given resource is returned right away while crafting goes on in the coroutine.
        return GetResourceGivenSO();
    }

    private IEnumerator CraftCoroutine()
    {
        state = InteractableState.Processing;

        float startingTime = Time.time;

        TransformationProgressChanged?.Invoke(0);

        // Example: a duration of 5 with a multiplier of 2 gives 2.5 seconds.
        float currentCraftingDuration = craftingDuration / nextCraftingSpeedMultiplier;

        // The loop also ends early when the phase becomes EndOfDay; progress is still set to 1 and
        // the output still drops.
        while (Time.time < startingTime + currentCraftingDuration &&
               Singleton<GameManager>.Instance.currentPhase != GamePhase.EndOfDay)
        {
            yield return null;

            // Example: duration 2.5 s and 1 s elapsed gives 1 - 1.5 / 2.5 = 0.4.
            TransformationProgressChanged?.Invoke(
                1 - (startingTime + currentCraftingDuration - Time.time) / currentCraftingDuration);
        }

        TransformationProgressChanged?.Invoke(1);

        // The slot is found by lastUnitInteracting, and First requires that unit to still be
        // linked to a slot.
        KeyValuePair<InteractableGhostResource, Unit> ghostResourceToDropKvp =
            ghostResourcesLinkedToUnits.First(pair => pair.Value == lastUnitInteracting);

        ghostResourceToDropKvp.Key.DropResource();

        // The recipe is looked up again from the input recorded for that unit in
        // _incomingResourcePerUnit.
        CraftPlantRecipe_ScriptableObject associatedRecipe = GetRecipe(_incomingResourcePerUnit[ghostResourceToDropKvp.Value]);
        
        // Nothing is added when no recipe matched the input.
        if (associatedRecipe)
            Singleton<InteractableManager>.Instance.discoveredCraftPlantRecipes.Add(associatedRecipe);
        
        Singleton<InteractableManager>.Instance.DiscoverInteractable(ghostResourceToDropKvp.Key.GetResourceGivenSO()
            .interactableSO);

        // Releases the slot's link; canBeQueued is left as is.
        ghostResourcesLinkedToUnits[ghostResourceToDropKvp.Key] = null;

        nextCraftingSpeedMultiplier = 1;
        state = InteractableState.Waiting;
    }

    public override bool CanBeQueued()
    {
        // Besides a free slot, the number of units with recorded inputs must stay below the slot
        // count.
        return base.CanBeQueued() && GetFreeGhostResource() && _incomingResourcePerUnit.Count < ghostResources.Length;
    }

    protected override void Start()
    {
        base.Start();
        foreach (var ghostResource in ghostResources)
        {
            ghostResourcesLinkedToUnits.Add(ghostResource, null);
            ghostResource.canBeQueued = false;
        }
    }

    /// <summary>
    /// Events are called in this order: GameManager.StartMorning(), BoardControllerManager.ArmsRaised()
    /// </summary>
    protected override void GameManager_OnPhaseChanged(GamePhase phase)
    {
        base.GameManager_OnPhaseChanged(phase);

        switch (phase)
        {
            case GamePhase.Evening:
                // Loops over a copy because entries of the dictionary are overwritten inside the
                // loop.
                foreach (var item in new Dictionary<InteractableGhostResource, Unit>(ghostResourcesLinkedToUnits))
                {
                    // Slots whose crafted resource has already dropped keep their link; only
                    // pending reservations are released in the evening.
                    if (item.Key.isResourceDropped)
                        continue;
                    
                    item.Key.canBeQueued = false;
                    ghostResourcesLinkedToUnits[item.Key] = null;
                }

                break;
        }
    }
}
