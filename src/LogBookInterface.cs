/*
 * Controls the log book window and its encyclopedia, ecological impact and crew sub-panels. Its
 * visibility follows InGameUIManager: OpenInterface only sets the state to LogBook, and the
 * state-change handler then shows or hides the window. Button handlers open a sub-panel together
 * with a back button, and the back button hides every sub-panel again.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogBookInterface : MonoBehaviour
{
    public Button backButton;
    public EncyclopediaInterface encyclopediaInterface;
    public GameObject ecologicalImpactInterface;
    public CrewInterface crewInterface;
    
    // Start is called before the first frame update
    private void Start()
    {
        // Subscribed before the object deactivates itself, so the handler stays attached to the
        // singleton and can reactivate this window later.
        Singleton<InGameUIManager>.Instance.StateChanged += InGameUIManager_OnStateChanged;
        ecologicalImpactInterface.gameObject.SetActive(false);
        encyclopediaInterface.gameObject.SetActive(false);
        crewInterface.gameObject.SetActive(false);
        backButton.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    public void Button_OnEncyclopediaOpened()
    {
        encyclopediaInterface.gameObject.SetActive(true);
        backButton.gameObject.SetActive(true);
    }

    public void Button_OnEcologicalImpactClicked()
    {
        ecologicalImpactInterface.gameObject.SetActive(true);
        backButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Activates the window directly instead of going through the InGameUIManager state, then opens
    /// the crew panel on the given unit.
    /// </summary>
    public void OpenCrewList(Unit_ScriptableObject unit_so)
    {
        gameObject.SetActive(true);
        crewInterface.gameObject.SetActive(true);
        backButton.gameObject.SetActive(true);
        crewInterface.SetSelectedUnit(unit_so);
    }

    /// <summary>
    /// Returns to the main log book view: the sub-panels close while the window itself stays open.
    /// </summary>
    public void Button_OnGoBackClicked()
    {
        ecologicalImpactInterface.gameObject.SetActive(false);
        encyclopediaInterface.gameObject.SetActive(false);
        crewInterface.gameObject.SetActive(false);
        backButton.gameObject.SetActive(false);
    }

    public void OpenInterface()
    {
        Singleton<InGameUIManager>.Instance.state = InGameUIState.LogBook;
    }

    /// <summary>
    /// Closes every sub-panel so the next opening starts at the main view, then tells
    /// InGameUIManager the window was left.
    /// </summary>
    public void CloseInterface()
    {
        ecologicalImpactInterface.gameObject.SetActive(false);
        encyclopediaInterface.gameObject.SetActive(false);
        crewInterface.gameObject.SetActive(false);
        backButton.gameObject.SetActive(false);
        
        gameObject.SetActive(false);
        Singleton<InGameUIManager>.Instance.LeaveWindow();
    }
    private void InGameUIManager_OnStateChanged(InGameUIState current_state) => gameObject.SetActive(current_state == InGameUIState.LogBook);
}
