/*
 * Back-turn road piece. It reports its type from the flip flag, a fixed radius and a perfect-point
 * transform. It rotates its enter and exit pieces when moved to the over-road layer and places the
 * high-score line relative to itself.
 */
using UnityEngine;


public class RoadBackTurn : RoadTurn
{
    [SerializeField] private Transform EnterRoad = default;
    [SerializeField] private Transform ExitRoad = default;

    [SerializeField] private Transform PerfectPoint;

    public override RoadTypes GetRoadType()
    {
        // A flipped piece maps to the left variant and an unflipped one to the right.
        return isFlipped ? RoadTypes.BackTurn_left : RoadTypes.BackTurn_right;
    }

    public override float GetBaseRadius()
    {
        // radius of road calculated by scale + road width;
        return 3.205f + .1f;
    }

    public override void ShowRubies(int count)
    {
    }

    public override Transform GetPerfectPoint()
    {
        return PerfectPoint;
    }

    public override void ChangeSortLayer(string sortingLayer)
    {
        if (sortingLayer == SortingLayerName.OverRoad)
        {
            // On the over-road layer the enter piece turns to 270° and the exit to 90°; any other
            // layer resets both to 0°.
            EnterRoad.localRotation = Quaternion.Euler(0, 0, 270);
            ExitRoad.localRotation = Quaternion.Euler(0, 0, 90);
        }
        else
        {
            EnterRoad.localRotation = Quaternion.Euler(0, 0, 0);
            ExitRoad.localRotation = Quaternion.Euler(0, 0, 0);
        }

        // The same name is looked up as a GameObject layer.
        gameObject.layer = LayerMask.NameToLayer(sortingLayer);
    }

    public override void ShowHighScoreLine(HighScoreLine line)
    {
        line.gameObject.SetActive(true);
        line.transform.rotation = transform.rotation;
        line.transform.position = transform.position + transform.up * 4.25f * 1.278f;
        // The line is offset along the piece's up axis, then swung 150° around the pivot: +150
        // when scale x is negative, otherwise -150.
        line.transform.RotateAround(GetPivotPoint().position, Vector3.forward, 150 * (transform.localScale.x < 0 ? 1 : -1));
    }
}
