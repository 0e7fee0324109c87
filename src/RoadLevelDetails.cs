using System;
using UnityEngine;

/// <summary>
/// One level of the road: its colours and the point count past which the next level begins.
/// </summary>
[Serializable]
public struct RoadLevelDetails
{
    public Color BackgroundColor;
    public Color TextColor;
    public int PointToChange;
}
