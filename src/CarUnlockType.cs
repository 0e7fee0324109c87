/// <summary>
/// Ways a car can become unlocked, with Default as value 0.
/// </summary>
public enum CarUnlockType
{
    Default,
    WithRubies,
    VideoWatch,
    DailyReward,
    LikeSocial,
    VIP
}
