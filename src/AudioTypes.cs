/// <summary>
/// Keys SoundManager.Clips; a value with no listed clip plays nothing.
/// </summary>
public enum AudioTypes
{
    Popup,
    Error,
    UnlockCar,
    RubyCollect,
    Tick,
    Tock,
    HappySuccess,
    Explosion,
    LevelUp,
    DailyClaim,
    DailyCarUnlock,
    VIPActivate
}
