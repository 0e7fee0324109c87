/*
 * Straight road piece that can carry a force shown with arrows, lay a ruby row centred along its
 * length, and place the high-score line at a random offset along its up axis. Init clears the
 * force and hides the arrows; ChangeSortLayer also moves the arrow sprites.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class RoadStraight : RoadObject
{
    #region Serialized Fields
    [SerializeField]
    private GameObject arrows;
    [SerializeField]
    private List<SpriteRenderer> arrowSprites;
    #endregion

    #region Properties 
    public bool HasForce { get; set; }
    public float Force { get; set; }
    #endregion


    #region Private Methods
    public override RoadTypes GetRoadType()
    {
        return RoadTypes.Straight;
    }

    public override void Init()
    {
        base.Init();
        this.HasForce = false;
        this.arrows.SetActive(false);
    }

    /// <summary>
    /// The factory calls this with 0 for transition pieces, so their arrows show while Force stays
    /// 0.
    /// </summary>
    public void AddForce(float force = 0f)
    {
        this.Force = force;
        this.HasForce = true;
        this.arrows.SetActive(true);
    }

    public override void ShowHighScoreLine(HighScoreLine line)
    {
        line.gameObject.SetActive(true);
        line.transform.rotation = this.transform.rotation;
        line.transform.position = this.transform.position;
        // Integer Random.Range excludes 425, so the offset is 0 to 4.24 units in 0.01 steps.
        line.transform.position += line.transform.up.normalized *UnityEngine.Random.Range(0,425)/100f;
    }

    public override void ShowRubies(int count)
    {

        float spacing = 0.65f;
        float rightPointer = 0f;
        // Centres the row: the middle ruby always sits at y 2.2. Example count 3: downPointer is
        // 0.45 + (350 - 130) / 200 = 1.55, giving 1.55, 2.2 and 2.85.
        float downPointer = 0.45f + (350f - (count - 1) * spacing * 100f) / 200;
        for (int i = 0; i < count; i++)
        {
            float y = downPointer + i * spacing;
            base.SpawnRuby(new Vector3(rightPointer, y, 0f));
        }
    }

    public override void ChangeSortLayer(string sortingLayer)
    {
        base.ChangeSortLayer(sortingLayer);
        foreach (SpriteRenderer sp in arrowSprites)
        {
            sp.sortingLayerName = sortingLayer;
        }
    }

    #endregion
}
