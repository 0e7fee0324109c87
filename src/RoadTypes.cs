/// <summary>
/// What a road piece returns from GetRoadType; FullTurnRoad picks its full turn by flip state.
/// </summary>
public enum RoadTypes
{
    Straight,
    LeftHalfTurn,
    RightHalfTurn,
    LeftFullTurn,
    RightFullTurn,
    LeftBackTurn,
    RightBackTurn,
    BackTurn_left,
    BackTurn_right,
    ScalerRoad
}
