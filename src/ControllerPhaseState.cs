/// <summary>
/// Controller phases: idle, unit or interactable selected, awaiting follow-up.
/// </summary>
public enum ControllerPhaseState
{
    None,
    UnitSelected,
    InteractableSelected,
    WaitingForFollowUpTask
}
