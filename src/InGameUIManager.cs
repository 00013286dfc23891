/*
 * Tracks which screen mode the in-game UI is in and raises StateChanged on every assignment of
 * that mode. It listens to the game manager's phase changes, the board controller's state changes
 * and dialogue starts, and turns each into an InGameUIState. Morning and MorningCinematic also
 * fade the shared panel group in or hide it. Start subscribes to all three sources and leaves the
 * panels invisible and not blocking raycasts until the first Morning.
 */
using UnityEngine;

public enum InGameUIState
{
	Cinematic,
	WaitingForCrewMemberSelection,
	ResolutionPhase,
	UnitSelected,
	InteractableSelected,
	WaitingForFollowUpTask,
	Recapitulation,
	Pause,
	Ending,
	Dialogue,
	LogBook
}

public class InGameUIManager : Singleton<InGameUIManager>
{
    public LogBookInterface logBook;
    public CanvasGroup allPanelsCanvasGroup;
    public PauseMenuInterface pauseMenuInterface;
    public EndingInterface endingInterface;
    public ConfirmationPopUpInterface confirmationPopUpInterface;

    [Space]
    public float uiFadeInDuration = 1.0f;

    /// <summary>
    /// Backing field for the current state of the UI
    /// </summary>
    private InGameUIState _state;
    /// <summary>
    /// The setter fires StateChanged even when the new value equals the old one, so listeners can
    /// receive repeats.
    /// </summary>
    public InGameUIState state { get => _state;
        set { _state = value; StateChanged?.Invoke(_state); } }
    
    public delegate void StateHandler(InGameUIState current_state);
    public event StateHandler StateChanged;

    /// <summary>
    /// Display the UI with a fade in
    /// </summary>
    private void DisplayUI() {
	    // Alpha is forced to zero before the tween, so the fade always starts from transparent,
	    // even if the panels were already visible.
	    allPanelsCanvasGroup.blocksRaycasts = true;
	    allPanelsCanvasGroup.alpha = 0.0f;
	    DoTweenHelpers.AlphaTo(allPanelsCanvasGroup, 1.0f, uiFadeInDuration);
    }

    /// <summary>
    /// Hide the UI immediately
    /// </summary>
    private void HideUI()
    {
	    // Raycasts go off too, so hidden panels do not catch clicks until DisplayUI.
	    allPanelsCanvasGroup.alpha = 0.0f;
	    allPanelsCanvasGroup.blocksRaycasts = false;
    }

    public void LeaveWindow()
    {
	    // Returns to the base state of the current phase. Any other phase, such as EndOfDay or
	    // Waiting, reassigns the current state, which still fires StateChanged.
	    state = Singleton<GameManager>.Instance.currentPhase switch
	    {
		    GamePhase.Day => InGameUIState.ResolutionPhase,
		    GamePhase.Morning => InGameUIState.WaitingForCrewMemberSelection,
		    GamePhase.Evening => InGameUIState.Recapitulation,
		    _ => state
	    };
    }

    #region CALLBACKS

    private void GameManager_OnPhaseChanged(GamePhase phase) {
        switch(phase)
	        {
            case GamePhase.Morning:
	            state = InGameUIState.WaitingForCrewMemberSelection;
	            DisplayUI();
	            break;
            case GamePhase.Day:
	            state = InGameUIState.ResolutionPhase;
	            break;
            case GamePhase.Evening:
	            state = InGameUIState.Recapitulation;
	            break;
            // NewEntries shares ResolutionPhase with Day. Phases not listed here, such as Waiting,
            // EndOfDay or UnitsReturning, leave the UI state untouched.
            case GamePhase.NewEntries:
	            state = InGameUIState.ResolutionPhase;
	            break;
            case GamePhase.MorningCinematic:
	            state = InGameUIState.Cinematic;
	            HideUI();
	            break;
        }
    }

    private void BoardControllerManager_OnControllerStateChanged(ControllerPhaseState controller_phase_state)
    {
	    // This local shadows the property, so the final write goes through this.state.
	    InGameUIState state;

	    switch (controller_phase_state)
	    {
		    case ControllerPhaseState.None:
			    // Deselecting falls back to the phase's base state like LeaveWindow, but Evening
			    // is not mapped here and keeps the current state.
			    state = Singleton<GameManager>.Instance.currentPhase switch
			    {
				    GamePhase.Morning => InGameUIState.WaitingForCrewMemberSelection,
				    GamePhase.Day => InGameUIState.ResolutionPhase,
				    _ => this.state
			    };
			    break;
		    case ControllerPhaseState.UnitSelected:
			    state = InGameUIState.UnitSelected;
			    break;
		    case ControllerPhaseState.InteractableSelected:
			    state = InGameUIState.InteractableSelected;
			    break;
		    case ControllerPhaseState.WaitingForFollowUpTask:
			    state = InGameUIState.WaitingForFollowUpTask;
			    break;
		    // Unlisted controller states return before the assignment, so StateChanged is not
		    // raised for them.
		    default:
			    return;
	    }

	    this.state = state;
    }
    
    private void DialogueManager_OnDialogueStarted()
    {
	    state = InGameUIState.Dialogue;
    }

    #endregion
    
    #region UNITY's

    private void Start()
    {
        Singleton<GameManager>.Instance.PhaseChanged += GameManager_OnPhaseChanged;
        Singleton<BoardControllerManager>.Instance.ControllerStateChanged += BoardControllerManager_OnControllerStateChanged;
        Singleton<DialogueManager>.Instance.DialogueStarted += DialogueManager_OnDialogueStarted;

        // Same effect as HideUI; the panels first appear when a Morning phase calls DisplayUI.
        allPanelsCanvasGroup.alpha = 0.0f;
        allPanelsCanvasGroup.blocksRaycasts = false;
        pauseMenuInterface.gameObject.SetActive(false);
    }
    
    #endregion
}
