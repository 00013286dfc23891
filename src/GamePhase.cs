/// <summary>
/// Game phases, from Waiting and PreOps through Day and Evening to EarlyMorning.
/// </summary>
public enum GamePhase
{
    Waiting,
    PreOps,
    MorningCinematic,
    Morning,
    Day,
    UnitsReturning,
    EndOfDay,
    NewEntries,
    Evening,
    LateEvening,
    EarlyMorning
}
