/// <summary>
/// Interactable states: waiting, unit interacting, processing and done.
/// </summary>
public enum InteractableState
{
    Waiting,
    UnitInteracting,
    Processing,
    Done
}
