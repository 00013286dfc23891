/// <summary>
/// Where a unit button sits: crew list, ship or log book.
/// </summary>
public enum UnitButtonLocation
{
    CrewList,
    Ship,
    LogBook
}
