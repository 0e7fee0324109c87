/// <summary>
/// Three throw grades, declared in order, so Good is value 0 and Perfect value 2.
/// </summary>
public enum ThrowComment
{
    Good,
    Great,
    Perfect
}
