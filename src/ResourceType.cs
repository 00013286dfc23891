/// <summary>
/// Kinds of resource; None is the default value.
/// </summary>
public enum ResourceType
{
    None,
    Food,
    ShipPiece,
    UnitToSave
}
