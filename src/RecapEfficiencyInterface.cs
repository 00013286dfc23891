/*
 * Shows crew size, tasks done since morning, average activity rate and the efficiency rating
 * whenever the panel is enabled or the language changes. The task counter is fed by interaction
 * events and reset by the Morning phase. Those subscriptions are made in Start and never removed,
 * so counting continues while the panel is hidden.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RecapEfficiencyInterface : MonoBehaviour
{
    public TMP_Text crewCountText;
    public LocalizedTMP crewCountLabelText;

    [Space]
    public TMP_Text tasksCompletedCountText;
    public LocalizedTMP tasksCompletedCountLabelText;

    [Space]
    public TMP_Text activityRateText;

    [Space]
    public RatingPanelInterface ratingPanel;

    /// <summary>
    /// Counts every interaction since the last morning; it is reset then and never
    /// decremented.
    /// </summary>
    private int tasksCompletedCount;

    private void UpdateInterface()
    {
        crewCountText.text = $"{CrewManager.Instance.availableUnitCount}";
        // The plural label form is chosen only for counts above 1.
        crewCountLabelText.UpdateText(CrewManager.Instance.availableUnitCount > 1 ? GenderAndNumber.FemininePlural : GenderAndNumber.FeminineSingular);

        tasksCompletedCountText.text = $"{tasksCompletedCount}";
        tasksCompletedCountLabelText.UpdateText(tasksCompletedCount > 1 ? GenderAndNumber.FemininePlural : GenderAndNumber.FeminineSingular);

        // The rate is scaled to a percentage and rounded by the "0" format, e.g. 0.756 becomes
        // "76%".
        activityRateText.text = $"{CrewManager.Instance.GetAverageActivityRate() * 100f:0}%";

        // ratingPanel is used without a null check here, so it must be assigned.
        ratingPanel.UpdateInterface(ScoreManager.Instance.GetEfficiencyRating());
    }

    private void GameManager_OnPhaseChanged(GamePhase phase)
    {
        // Only Morning resets the counter; every other phase leaves it accumulating.
        if(phase == GamePhase.Morning)
            tasksCompletedCount = 0;
    }

    private void InteractableManager_OnInteractableInteracted(InteractableDynamic interactable)
    {
        tasksCompletedCount++;
    }

    private void LocalizationCustomManager_OnLanguageChanged()
    {
        UpdateInterface();
    }

    private void Start()
    {
        GameManager.Instance.PhaseChanged += GameManager_OnPhaseChanged;
        InteractableManager.Instance.InteractableInteracted += InteractableManager_OnInteractableInteracted;
    }
    private void OnEnable()
    {
        UpdateInterface();

        LocalizationCustomManager.Instance.LanguageChanged += LocalizationCustomManager_OnLanguageChanged;
    }
    private void OnDisable()
    {
        LocalizationCustomManager.Instance.LanguageChanged -= LocalizationCustomManager_OnLanguageChanged;
    }
}
