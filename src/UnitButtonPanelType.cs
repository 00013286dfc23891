/// <summary>
/// What a unit button shows: portrait, in-ship or empty panel.
/// </summary>
public enum UnitButtonPanelType
{
    Portrait,
    InShip,
    Empty
}
