/*
 * Builds the food recap: morning stock, food gained, food eaten, current stock against the
 * maximum, and how many days the stock lasts. Gains are not tracked directly; they are derived
 * from the morning snapshot, the current stock and CrewManager's count of food consumed today. The
 * snapshot is taken at Start and on every Morning phase change.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class RecapFoodInterface : MonoBehaviour
{
    public TMP_Text previousDayFoodAmountText;
    public TMP_Text obtainedFoodAmountText;
    public LocalizedTMP obtainedFoodLabelText;
    public TMP_Text consumedFoodAmountText;
    public LocalizedTMP consumedFoodLabelText;
    public TMP_Text remainingFoodAmountText;
    public LocalizedTMP remainingFoodLabelText;

    public LocalizedTMP remainingDaysAvailable;
    /// <summary>
    /// Food at the last morning, or at Start before the first morning.
    /// </summary>
    private int _morningFoodAmount;

    private void UpdateInterface()
    {
        var food_amount = GameManager.Instance.resourceInventory.GetResourceAmount(ResourceType.Food);

        previousDayFoodAmountText.text = $"{_morningFoodAmount}";

        // Gains are reconstructed, not counted: current plus eaten minus morning. For example,
        // morning 10, eaten 4, now 9 gives 9 + 4 - 10 = 3 obtained.
        var obtainedValue = food_amount + CrewManager.Instance.foodConsumedToday - _morningFoodAmount;
        obtainedFoodAmountText.text = $"+{obtainedValue}";
        obtainedFoodLabelText.UpdateText(obtainedValue > 1 ? GenderAndNumber.FemininePlural : GenderAndNumber.FeminineSingular);

        consumedFoodAmountText.text = $"-{CrewManager.Instance.foodConsumedToday}";
        consumedFoodLabelText.UpdateText(CrewManager.Instance.foodConsumedToday > 1 ? GenderAndNumber.FemininePlural : GenderAndNumber.FeminineSingular);

        // Current stock is shown against the configured maxFood, e.g. "9/20".
        remainingFoodAmountText.text = $"{food_amount}/{GameManager.Instance.gameSettings.maxFood}";
        remainingFoodLabelText.UpdateText(food_amount > 1 ? GenderAndNumber.FemininePlural : GenderAndNumber.FeminineSingular);

        // With no available units the divisor is treated as 1, which avoids a division by zero and
        // shows the whole stock as days.
        var availableUnitCount = CrewManager.Instance.availableUnitCount == 0 ? 1 : CrewManager.Instance.availableUnitCount;
        // Integer division truncates, e.g. 7 food for 3 units gives 2 days.
        remainingDaysAvailable.UpdateText($"{food_amount / availableUnitCount}", food_amount/availableUnitCount > 1 ? GenderAndNumber.FemininePlural : GenderAndNumber.FeminineSingular);
    }

    private void GameManager_OnPhaseChanged(GamePhase phase)
    {
        if(phase == GamePhase.Morning)
            _morningFoodAmount = GameManager.Instance.resourceInventory.GetResourceAmount(ResourceType.Food);
    }

    private void LocalizationCustomManager_OnLanguageChanged()
    {
        UpdateInterface();
    }

    private void Start()
    {
        GameManager.Instance.PhaseChanged += GameManager_OnPhaseChanged;

        // Start seeds the snapshot so a recap before the first Morning event still has a baseline.
        _morningFoodAmount = GameManager.Instance.resourceInventory.GetResourceAmount(ResourceType.Food);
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
