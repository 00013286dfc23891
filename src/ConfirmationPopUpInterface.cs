/*
 * Stores the requested action type and its unit in Display. Confirming runs that action and hides
 * the pop-up, and cancelling only hides it. Awake subscribes both buttons, so they must be
 * assigned first.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks before an action on a unit; kept inactive until displayed.
/// </summary>
public class ConfirmationPopUpInterface : MonoBehaviour
{
    public enum PopUpType
    {
        CancelAllTasks
    }

    public Button confirmButton;
    public Button cancelButton;

    private PopUpType _popUpType;
    private Unit _unit;

    public void Display(PopUpType pop_up_type, Unit unit)
    {
        _popUpType = pop_up_type;
        _unit = unit;
        gameObject.SetActive(true);
    }

    private void ConfirmButton_OnClick()
    {
        switch (_popUpType)
        {
            case PopUpType.CancelAllTasks:
                // Clears the whole action queue of the unit passed to Display.
                Singleton<GameActionManager>.Instance.DequeueAllGameActionsFromUnit(_unit);
                break;
        }

        gameObject.SetActive(false);
    }

    private void CancelButton_OnClick()
    {
        gameObject.SetActive(false);
    }

    private void Awake()
    {
        confirmButton.onClick.AddListener(ConfirmButton_OnClick);
        cancelButton.onClick.AddListener(CancelButton_OnClick);
    }
}
