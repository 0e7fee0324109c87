/// <summary>
/// Passed to MissionsManager.EventReport, which feeds only an active mission of the same type.
/// </summary>
public enum MissionsType
{
    Score,
    Crashes,
    TotalPerfects,
    ConsecInitialPerfects,
    MaxConsecPerfectCount,
    TimesEnteredFever,
    ReachScoreWOPerfects
}
