/// <summary>
/// Open/close cycle in four steps: closed, opening, opened, closing.
/// </summary>
public enum NewEntryTransitionState
{
    Closed,
    Opening,
    Opened,
    Closing
}
