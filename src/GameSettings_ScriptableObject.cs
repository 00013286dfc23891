/*
 * Central tuning asset for the day cycle, transition timings, pathfinding penalties, ecological
 * scoring and crew limits. It also holds the lists of interactables and recipes that other systems
 * walk through. Its one computation turns a speed multiplier into a pathfinding penalty measured
 * against basePenalty.
 */
using NaughtyAttributes;
using UnityEngine;

[CreateAssetMenu(fileName = "GameSettings", menuName = "Drone Explorers/Game Settings")]
public class GameSettings_ScriptableObject : ScriptableObject_Base
{
    [Header("Day Night Cycle")]
    public float dawnTime;
    public float duskTime;
    public float fastForwardDuration;

    [Header("Game Flow")]
    public Transition defaultTransition;
    public Transition skipCinematicTransition;
    public Transition shipToObjectivesTransition;
    [Tooltip("The wait duration is the minimum amount of time the loading lasts for.")]
    public Transition newLevelTransition;

    [Header("Settings")]
    public float timerElapsedTimeScale = 3f;
    public float pollutionSpeedMultiplier = 0.25f;

    [Header("Pathfinding")]
    [Tooltip("The base penalty every node has.")]
    public uint basePenalty = 5000;
    public float penaltyMultiplier = 2f;

    [Space]
    [Header("Ecological Impact - References")]
    public Interactable_ScriptableObject interactableTreeSO;
    public Interactable_ScriptableObject interactablePollutionSO;
    public Interactable_ScriptableObject interactableFertileGroundSO;
    public Interactable_ScriptableObject interactableBreakableWallSO;

    [Header("Ecological Impact - Settings")]
    [Range(0, 1)]
    [Tooltip("Having 3 steps means there are 4 levels because it takes into account the first level before reaching the first step.")]
    public float[] efficiencyRatingSteps;
    [Tooltip("Having 3 steps means there are 4 levels because it takes into account the first level before reaching the first step.")]
    public int[] ecologicalImpactRatingSteps;

    [Tooltip("Interactables that should get replaced depending on ecological impact, checked in order")]
    public InteractableAffectedByEcology[] resourcesAffectedByEcology;

    [Space]
    [Header("Crew Management")]
    public int maxFood = 25;
    public int minimumEcologicalImpact = -75;
    public int maximumEcologicalImpact = 30;
    [Tooltip("When tweaking, take into account the unavoidable score decrease during tutorial")]
    public int ecologicalScoreAtStart = 20;
    public int treeCutDownScoreAmount = -3;
    public int treePlantedScoreAmount = 2;
    public int rockDestroyedScoreAmount = -1;
    public int pollutionCleanedScoreAmount = 1;

    [Space]
    [Header("References")]
    public Interactable_ScriptableObject[] interactables;
    public CraftPlantRecipe_ScriptableObject[] recipes;

    /// <summary>
    /// With the defaults, a multiplier of 0.25 gives 35000.
    /// </summary>
    public int GetPollutionPenalty() => GetPenalty(pollutionSpeedMultiplier);

    public int GetPenalty(float multiplier)
    {
        // When the multiplier is below 1, basePenalty / multiplier is scaled up by
        // penaltyMultiplier; otherwise it is scaled down by it, and then basePenalty is
        // subtracted. With the defaults: multiplier 0.25 gives 5000/0.25*2-5000 = 35000,
        // multiplier 2 gives 2500*0.5-5000 = -3750, and multiplier 1 gives -2500. The cast to int
        // drops the fraction, rounding toward zero.
        return (int) (basePenalty / multiplier * (multiplier < 1 ? penaltyMultiplier : 1/penaltyMultiplier) - basePenalty);
    }
}
