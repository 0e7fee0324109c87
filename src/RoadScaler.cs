/// <summary>
/// Straight-typed piece without rubies or high-score line, marking where pieces start shrinking.
/// </summary>
public class RoadScaler : RoadObject
{
    public override RoadTypes GetRoadType()
    {
        return RoadTypes.Straight;
    }

    public override void ShowHighScoreLine(HighScoreLine line)
    {
     
    }

    public override void ShowRubies(int count)
    {
    }
}
