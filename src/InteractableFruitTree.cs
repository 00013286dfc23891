/*
 * Tree that grows one fruit stage per evening and is harvested by interacting. growingFruits lists
 * the stages in order. The current index picks the resource given, the text parameters, the
 * interactable data and the visible model. Harvesting sets the index to -1, which shows the
 * need-water model and gives no resource. The next evening's growth, unless blocked by the
 * ecological penalty, brings it back to stage 0.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GrowingFruit
{
    /// <summary>
    /// Model shown while this stage is current.
    /// </summary>
    public GameObject model;
    public Resource_ScriptableObject associatedResource;
}

public class InteractableFruitTree : InteractableDynamic
{
    public GameObject normalModel;

    public GameObject needWaterModel;

    [Header("Fruit Tree")]
    public int growthStuckPenaltyLevel = -3;
    public int growthStopPenaltyLevel = -4;

    public List<GrowingFruit> growingFruits = new List<GrowingFruit>();

    /// <summary>
    /// -1 after a harvest, otherwise the index of the current stage.
    /// </summary>
    private int _currentFruitIndex;
    private Interactable_ScriptableObject _baseInteractableSO;

    public override Resource_ScriptableObject GetResourceGivenSO()
    {
        return resourceGivenSO;
    }

    private void UpdateValues()
    {
        // Only called with an index of 0 or more.
        resourceGivenSO = growingFruits[_currentFruitIndex].associatedResource;
        localizationParamsManager = growingFruits[_currentFruitIndex].associatedResource.localizationParamsManager;
        interactableSO = growingFruits[_currentFruitIndex].associatedResource.interactableSO;
    }

    private void UpdateVisual()
    {
        foreach (var growingFruit in growingFruits)
            growingFruit.model.SetActive(_currentFruitIndex >= 0 && growingFruit.model == growingFruits[_currentFruitIndex].model);

        normalModel.SetActive(_currentFruitIndex >= 0);
        needWaterModel.SetActive(_currentFruitIndex < 0);
    }

    private void GrowFruit()
    {
        int ecologicalPenaltyLevel = Singleton<ScoreManager>.Instance.GetEcologicalPenaltyLevel();
        if (ecologicalPenaltyLevel <= growthStopPenaltyLevel)
            return;

        // Example with defaults: penalty -3 at index 0 grows to 1, at index 1 it stays; penalty -4
        // never grows.
        if (ecologicalPenaltyLevel <= growthStuckPenaltyLevel && _currentFruitIndex >= 1)
            return;

        // The last stage is kept until harvest.
        if (_currentFruitIndex >= growingFruits.Count - 1)
            return;

        if (_currentFruitIndex < growingFruits.Count - 1)
            _currentFruitIndex++;

        UpdateValues();
        UpdateVisual();
    }

    public override Resource_ScriptableObject FinishInteracting()
    {
        // The base runs first so the returned resource is the ripe fruit, before the fields are
        // cleared.
        Resource_ScriptableObject result = base.FinishInteracting();

        _currentFruitIndex = -1;
        interactableSO = _baseInteractableSO;
        resourceGivenSO = null;
        localizationParamsManager = null;

        UpdateVisual();

        return result;
    }

    protected override void GameManager_OnPhaseChanged(GamePhase phase)
    {
        base.GameManager_OnPhaseChanged(phase);

        switch (phase)
        {
            case GamePhase.Morning:
                // Each morning the tree returns to Waiting, even after a harvest the day before.
                state = InteractableState.Waiting;
                break;
            case GamePhase.Evening:
                GrowFruit();
                break;
        }
    }

    protected override void Start()
    {
        base.Start();
        // Kept so interactableSO can be restored after each harvest.
        _baseInteractableSO = interactableSO;
        _currentFruitIndex = 0;

        UpdateValues();
        UpdateVisual();
    }
}
