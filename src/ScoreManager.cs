/*
 * Tracks the ecological score, clamped to the range set in the game settings, and raises
 * EcologicalImpactChanged on every assignment. Four daily counters (trees cut, trees planted,
 * rocks destroyed, pollution cleaned) add their configured score for each increment. An
 * interaction is matched to a counter by comparing its interactable asset with the references in
 * the settings. On each level load the score is recorded for restarts, the zone's landing score is
 * added, and tile interactables are swapped according to the penalty level. The counters reset in
 * the late evening.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Manages ecological score and score that determine the overall efficiency rating of a player's colony.
/// </summary>
public class ScoreManager : Singleton<ScoreManager>
{
    public event EcologicalScoreHandler EcologicalImpactChanged;
    public delegate void EcologicalScoreHandler(int current_score);

    public GameSettings_ScriptableObject gameSettings;

    public int currentEcologicalScore
    {
        get => _currentEcologicalScore;
        // The value is clamped before listeners are told, so they only ever see scores inside the
        // range. The event fires even when the clamped value is unchanged; for example, with a
        // range of -75..30, adding 10 to 25 stores 30.
        private set
        {
            _currentEcologicalScore = value;

            if (_currentEcologicalScore < minimumEcologicalImpact)
            {
                _currentEcologicalScore = minimumEcologicalImpact;
            }
            else if (_currentEcologicalScore > maximumEcologicalImpact)
            {
                _currentEcologicalScore = maximumEcologicalImpact;
            }

            EcologicalImpactChanged?.Invoke(_currentEcologicalScore);
        }
    }
    private int _currentEcologicalScore = 0;
    public bool landedToday
    {
        get => _landedToday;
        // Assigning true adds the loaded zone's landing score again on every such assignment, even
        // if the flag was already true. Assigning false adds nothing.
        private set
        {
            _landedToday = value;

            if (value)
            {
                currentEcologicalScore += LevelManager.Instance.currentLoadedLevel.linkedZone.landingScore;
            }
        }
    }
    private bool _landedToday = false;
    public int treesCutDownTodayAmount
    {
        get => _treesCutDownTodayAmount;
        private set
        {
            // Only an increase changes the score, by the difference times the configured amount;
            // for example, going from 2 to 3 with -3 per tree subtracts 3. Lowering the value only
            // stores it. The other three counters follow the same rule.
            if (value > _treesCutDownTodayAmount)
            {
                currentEcologicalScore += (value - _treesCutDownTodayAmount) * gameSettings.treeCutDownScoreAmount;
            }

            _treesCutDownTodayAmount = value;
        }
    }
    private int _treesCutDownTodayAmount = 0;
    public int treesPlantedTodayAmount
    {
        get => _treesPlantedTodayAmount;
        private set
        {
            if (value > _treesPlantedTodayAmount)
            {
                currentEcologicalScore += (value - _treesPlantedTodayAmount) * gameSettings.treePlantedScoreAmount;
            }

            _treesPlantedTodayAmount = value;
        }
    }
    private int _treesPlantedTodayAmount = 0;
    public int rockDestroyedTodayAmount
    {
        get => _rockDestroyedTodayAmount;
        private set
        {
            if (value > _rockDestroyedTodayAmount)
            {
                currentEcologicalScore += (value - _rockDestroyedTodayAmount) * gameSettings.rockDestroyedScoreAmount;
            }

            _rockDestroyedTodayAmount = value;
        }
    }
    private int _rockDestroyedTodayAmount = 0;
    public int pollutionCleanedTodayAmount
    {
        get => _pollutionCleanedTodayAmount;
        private set
        {
            if (value > _pollutionCleanedTodayAmount)
            {
                currentEcologicalScore += (value - _pollutionCleanedTodayAmount) * gameSettings.pollutionCleanedScoreAmount;
            }

            _pollutionCleanedTodayAmount = value;
        }
    }
    private int _pollutionCleanedTodayAmount = 0;

    private int minimumEcologicalImpact => gameSettings.minimumEcologicalImpact;
    private int maximumEcologicalImpact => gameSettings.maximumEcologicalImpact;

    int _ecologicalScoreAtStartOfLevel = 0;

    public void AddEcologicalScore(int amount)
    {
        currentEcologicalScore += amount;
    }

    /// <summary>
    /// Scale from 0 to 3 (best)
    /// </summary>
    public int GetEcologicalRating()
    {
        // Returns the index of the first step that the score is below, or the number of steps if
        // it is below none. With steps {-20, 0, 15}, a score of 5 gives 2 and a score of 20 gives
        // 3.
        for (int i = 0; i < gameSettings.ecologicalImpactRatingSteps.Length; i++)
        {
            if (currentEcologicalScore < gameSettings.ecologicalImpactRatingSteps[i])
            {
                return i;
            }
        }

        return gameSettings.ecologicalImpactRatingSteps.Length;
    }

    public void SetEcologicalScore(int amount)
    {
        currentEcologicalScore = amount;
    }

    /// <summary>
    /// Returns the score's bracket minus the bracket that a score of 1 falls in. The result is 0 in
    /// that bracket, negative below it and positive above it.
    /// </summary>
    public int GetEcologicalPenaltyLevel()
    {
        // Returns -1 if score is below the first bucket.
        int GetBracket(int score)
        {
            int[] ratings = gameSettings.ecologicalImpactRatingSteps;

            // An empty steps array throws an exception at this index.
            if (score < ratings[0]) return -1;
            if (score >= ratings[ratings.Length - 1]) return ratings.Length - 1;

            // Find the right bucket
            for (int i = 0; i < ratings.Length - 1; i++)
            {
                // Both bounds are inclusive, so a score lying exactly on an inner step goes to the
                // lower bracket. With {-20, 0, 15}, a score of 0 gives 0 while a score of 1 gives
                // 1. So for these steps, -30 gives level -2, 0 gives -1 and 20 gives 1.
                if (score >= ratings[i] && score <= ratings[i + 1])
                {
                    return i;
                }
            }

            return ratings.Length - 1;
        }

        return GetBracket(_currentEcologicalScore) - GetBracket(1);
    }

    /// <summary>
    /// Scale from 0 to 3 (best)
    /// </summary>
    public int GetEfficiencyRating()
    {
        // Uses the same scheme as GetEcologicalRating, but against the crew's average activity
        // rate, which is fetched again on every pass of the loop.
        for (int i = 0; i < gameSettings.efficiencyRatingSteps.Length; i++)
        {
            if (CrewManager.Instance.GetAverageActivityRate() < gameSettings.efficiencyRatingSteps[i])
            {
                return i;
            }
        }

        return gameSettings.efficiencyRatingSteps.Length;
    }

    public void ResetEcologicalImpactToStartOfLevel()
    {
        // The bonus is added to the stored start value itself, so repeated restarts stack it: with
        // a start of 10 and a bonus of 2, the first restart gives 12 and the second gives 14. The
        // result still passes through the clamp.
        _ecologicalScoreAtStartOfLevel += GameManager.Instance.bonusEcologicalScoreWhenRestartingLevel;
        currentEcologicalScore = _ecologicalScoreAtStartOfLevel;
    }

    void ResetAllImpacts()
    {
        // Because the counter setters only score increases and a false landedToday adds nothing,
        // this reset leaves the score unchanged.
        landedToday = false;
        treesCutDownTodayAmount = 0;
        treesPlantedTodayAmount = 0;
        rockDestroyedTodayAmount = 0;
        pollutionCleanedTodayAmount = 0;
    }

    void GameManager_OnPhaseChanged(GamePhase phase)
    {
        if (phase == GamePhase.LateEvening)
        {
            ResetAllImpacts();
        }
    }

    void ReplaceInteractableResources()
    {
        void TryReplaceInteractable(Tile tile, InteractableAffectedByEcology resource_affected_by_ecology)
        {
            // Skips null tiles and any interactable that is not dynamic. The pattern also binds
            // the typed reference used below.
            if (tile?.interactable is not InteractableDynamic interactableToCheck) return;

            // Finds if a prefab exists for the current interactable and resource type
            int index = resource_affected_by_ecology.interactables.FindIndex(interactableDynamic =>
            {
                if (!interactableDynamic) return false;

                return interactableDynamic.interactableSO == interactableToCheck.interactableSO
                    && interactableDynamic.resourceGivenSO == interactableToCheck.resourceGivenSO;
            });

            // If nothing matches, or the match is the last entry, there is no next entry to swap
            // in.
            if (index == -1 || index == resource_affected_by_ecology.interactables.Count - 1) return;

            InteractableDynamic resourcePrefabToUse = resource_affected_by_ecology.interactables[index + 1];

            // Deactivates previous interactable giving resources before replacing it
            tile.interactable.Deactivate();

            // A null next entry still deactivates the current interactable, so that slot removes
            // it without spawning a replacement.
            if (!resourcePrefabToUse) return;

            // The replacement is parented to the tile at the tile's interactable position and then
            // initialized from that tile.
            InteractableDynamic interactable = Instantiate(resourcePrefabToUse, tile.interactablePosition, Quaternion.identity, tile.transform);
            interactable.InitializeFromTile(tile);
        }

        // Computed once and shared by every rule in this pass.
        int penalty_level = GetEcologicalPenaltyLevel();

        void ReplaceResources(InteractableAffectedByEcology resource_affected_by_ecology)
        {
            // The rule applies only at or below its threshold: a level of -2 with a threshold of
            // -1 applies, while a level of 0 does not.
            if (penalty_level > resource_affected_by_ecology.startingPenaltyLevel) return;

            // Loops through the tiles
            Tile[,] tiles = LevelManager.Instance.tiles;
            int maxRows = tiles.GetUpperBound(0);
            int maxColumns = tiles.GetUpperBound(1);

            for (int row = tiles.GetLowerBound(0); row <= maxRows; row++)
            {
                for (int column = tiles.GetLowerBound(1); column <= maxColumns; column++)
                {
                    TryReplaceInteractable(tiles[row, column], resource_affected_by_ecology);
                }
            }
        }

        foreach (InteractableAffectedByEcology resourceAffectedByEcology in gameSettings.resourcesAffectedByEcology)
        {
            ReplaceResources(resourceAffectedByEcology);
        }
    }

    void LevelManager_OnLevelLoaded(Level_ScriptableObject level_scriptable)
    {
        // The snapshot is taken before landedToday adds the landing score, so a restart returns to
        // the value without it.
        _ecologicalScoreAtStartOfLevel = currentEcologicalScore;
        landedToday = true;

        // Runs after the landing score is added, so the penalty level already includes it.
        ReplaceInteractableResources();
    }

    void InteractableManager_OnInteractableInteracted(InteractableDynamic interactable)
    {
        // Checked in order, so each interaction raises at most one counter. The comparison uses
        // the Equals of the interactable asset type.
        if (interactable.interactableSO.Equals(gameSettings.interactableTreeSO))
        {
            treesCutDownTodayAmount++;
        }
        else if (interactable.interactableSO.Equals(gameSettings.interactablePollutionSO))
        {
            pollutionCleanedTodayAmount++;
        }
        else if (interactable.interactableSO.Equals(gameSettings.interactableFertileGroundSO))
        {
            treesPlantedTodayAmount++;
        }
        else if (interactable.interactableSO.Equals(gameSettings.interactableBreakableWallSO))
        {
            rockDestroyedTodayAmount++;
        }
    }

    void Start()
    {
        GameManager.Instance.PhaseChanged += GameManager_OnPhaseChanged;
        LevelManager.Instance.LevelLoaded += LevelManager_OnLevelLoaded;
        InteractableManager.Instance.InteractableInteracted += InteractableManager_OnInteractableInteracted;

        // Writes the backing field directly, so the starting score is not clamped and raises no
        // event.
        _currentEcologicalScore = gameSettings.ecologicalScoreAtStart;
    }
}
