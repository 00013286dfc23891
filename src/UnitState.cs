/// <summary>
/// A unit's activity states; Unavailable is the default value.
/// </summary>
public enum UnitState
{
    Unavailable,
    WaitingForDay,
    Moving,
    WaitingForTaskAvailability,
    Interacting,
    DoneForTheDay,
    Hungry
}
