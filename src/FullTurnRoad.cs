/// <summary>
/// A turn road whose prefab geometry turns further than a half turn; flipping makes it turn left.
/// </summary>
public class FullTurnRoad : RoadTurn
{
    public override RoadTypes GetRoadType()
    {
        return (!this.isFlipped) ? RoadTypes.RightFullTurn : RoadTypes.LeftFullTurn;
    }
}
