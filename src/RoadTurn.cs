/*
 * Half-turn road piece mirrored for left turns by negating its x scale, with the flip deciding
 * which turn type it reports. Rubies sit on an arc of the same 4.575 radius that GetBaseRadius
 * gives the perfect zones, and a PointIndexText shows the piece's number. The high-score line is
 * swung 35 degrees around the pivot, toward the turn side.
 */
using GarnoNo;
using System;
using UnityEngine;
using UnityEngine.Serialization;

public class RoadTurn : RoadObject
{
    #region Serialized Fields
    [SerializeField, ReadOnly]
    protected bool isFlipped;
    [SerializeField]
    private PointIndexText RoadIndexText;
    #endregion


    #region Private Methods
    public override void CleanUp()
    {
        // The index text is reset before base cleanup.
        this.RoadIndexText.Reset();
        base.CleanUp();
    }

    public override RoadTypes GetRoadType()
    {
        return (!this.isFlipped) ? RoadTypes.RightHalfTurn : RoadTypes.LeftHalfTurn;
    }

    /// <summary>
    /// Taking absolute values first keeps repeated calls stable and keeps the 0.75 from ScaleDown,
    /// which SetupRoad applies before this runs; only x is negated.
    /// </summary>
    public void SetFlip(bool isFlipped)
    {
        this.isFlipped = isFlipped;
        Vector3 localScale = this.transform.localScale;
        localScale.x = Mathf.Abs(localScale.x);
        localScale.y = Mathf.Abs(localScale.y);
        localScale.z = Mathf.Abs(localScale.z);
        this.transform.localScale = new Vector3(((!isFlipped) ? localScale.x : (-localScale.x)), localScale.y, localScale.z);

    }

    public override void ShowHighScoreLine(HighScoreLine line)
    {
        line.gameObject.SetActive(true);
        line.transform.rotation = this.transform.rotation;
        line.transform.position = this.transform.position;
        // Rotates by -35 degrees when unflipped and +35 when mirrored.
        line.transform.RotateAround(GetPivotPoint().position, Vector3.forward, 35 * ((!(this.transform.localScale.x < 0f)) ? -1 : 1));
    }

    public override void ShowRubies(int count)
    {
        float stepAnlge = 10f;
        float stepPoint = 4.575f;
        // The start angle lies between (count - 1) * 10 and 80, at least 5, and each ruby steps 10
        // degrees lower, so the last angle is never below 0. Example count 4 starting at 50:
        // angles 50, 40, 30, 20 on a circle of radius 4.575 centred at local x 4.575.
        float angle = Mathf.Max(UnityEngine.Random.Range((count - 1) * stepAnlge, 80f), 5f);
        for (int i = 0; i < count; i++)
        {
            float x = 4.575f - stepPoint * Mathf.Sin(Mathf.Deg2Rad * angle);
            float y = stepPoint * Mathf.Cos(Mathf.Deg2Rad * angle);
            base.SpawnRuby(new Vector3(x, y, 0f));
            angle += -stepAnlge;
        }
    }

    /// <summary>
    /// The text's rotation is reset to upright in world space, its scale copied from the piece, and
    /// its colour drawn at alpha 0.3.
    /// </summary>
    public override void SetPointIndex(int index, Color textColor)
    {
        RoadIndexText.Index = index;
        RoadIndexText.transform.rotation = Quaternion.identity;
        RoadIndexText.transform.localScale = this.transform.localScale;
        RoadIndexText.SetColor(textColor.ChangeAlpha(0.3f));
      
    }

    public override float GetBaseRadius()
    {
        return 4.575f;
    }


    public override void ChangeSortLayer(string sortingLayer)
    {
        base.ChangeSortLayer(sortingLayer);
        RoadIndexText.ChangeSortingLayer(sortingLayer);
    }
    #endregion
}
