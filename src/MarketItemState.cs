/// <summary>
/// A market item's state; Default is its only value.
/// </summary>
public enum MarketItemState
{
    Default
}
