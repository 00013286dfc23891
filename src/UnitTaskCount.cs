using TMPro;
using UnityEngine;

/// <summary>
/// Task counter above a unit, visible only in the Morning phase and only for units that are not
/// hungry.
/// </summary>
public class UnitTaskCount : MonoBehaviour
{
    public TMP_Text taskAmountText;
    public UnityEngine.UI.Image clipboardBackground;

    private Unit _linkedUnit;

    private void GameActionManager_OnUnitQueuedActionsUpdated(Unit unit, GameAction game_action, bool is_added)
    {
        taskAmountText.text = $"{GameActionManager.Instance.GetUnitQueuedActions(unit).Count}";
    }

    private void GameManager_OnPhaseChanged(GamePhase phase)
    {
        if (phase == GamePhase.Morning)
        {
            gameObject.SetActive(_linkedUnit.state != UnitState.Hungry);
            // The count resets to zero at the start of each morning.
            taskAmountText.text = "0";
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void Start()
    {
        _linkedUnit = GetComponentInParent<Unit>();
        clipboardBackground.color = CrewManager.Instance.GetSOLinkedToUnit(_linkedUnit).color;
        taskAmountText.text = "0";
        GameActionManager.Instance.GetUnitQueuedActionsUpdated(_linkedUnit) += GameActionManager_OnUnitQueuedActionsUpdated;
        
        GameManager.Instance.PhaseChanged += GameManager_OnPhaseChanged;
        // Subscribing before hiding keeps phase changes reaching this counter while it is
        // inactive.
        if (GameManager.Instance.currentPhase != GamePhase.Morning)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        GameActionManager.Instance.GetUnitQueuedActionsUpdated(_linkedUnit) -= GameActionManager_OnUnitQueuedActionsUpdated;
        GameManager.Instance.PhaseChanged -= GameManager_OnPhaseChanged;
    }
}
