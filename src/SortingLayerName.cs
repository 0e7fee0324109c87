/// <summary>
/// Sorting layer names as string constants, as passed to Rope.ChangeSortingLayer.
/// </summary>
public static class SortingLayerName
{
    public const string OverRoad = "OverRoad";
}
