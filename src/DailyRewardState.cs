/// <summary>
/// DailyRewardButton passes the value to its Animator's "State" integer.
/// </summary>
public enum DailyRewardState
{
    Waiting = 0,
    Ready = 1,
    Claimed = 2
}
