/*
 * Base for every pooled road piece. Init clears the transition flags, creates the ruby list and
 * applies the fever-dial crossfade; CleanUp restores the entry collider, walls, layer, scale,
 * rubies and transform. When a collider tagged "Car" enters the trigger, the piece disables its
 * entry collider, raises its walls and invokes OnCarEntered. Perfect-zone radii are the base
 * radius plus or minus a GameSettings threshold, multiplied by localScale.z. Subclasses provide
 * the road type, ruby layout and high-score line, and may override radius, end point and sorting.
 */
using GarnoNo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public abstract class RoadObject : PoolableObject
{
    #region Serialized Fields
    [SerializeField]
    private Transform EndPoint;
    /// <summary>
    /// May be null; ActivatePin and DeactivatePin return early in that case.
    /// </summary>
    public Pin Pin;
    [SerializeField]
    private Transform PivotPoint;
    [SerializeField]
    private List<GameObject> Walls;
    [SerializeField]
    private List<SpriteRenderer> normalRoads;
    [SerializeField]
    private List<SpriteRenderer> perfectRoads;
    [SerializeField]
    private BoxCollider2D enterCollider;
    #endregion

    #region Events
    /// <summary>
    /// Invoked with this piece and the Car component of the entering collider.
    /// </summary>
    public UnityAction<RoadObject, Car> OnCarEntered;
    #endregion

    #region Private Fields
    /// <summary>
    /// Created in Init, so SpawnRuby and CleanUp's ruby loop rely on Init having run.
    /// </summary>
    private List<RubyItem> activeRubies;

    #endregion

    #region Properties
    public bool IsLevelChangerEnd { get; set; }
    public bool IsLevelChangerMid { get; set; }
    public bool IsLevelChangerBegin { get; set; }
    #endregion

    #region Private Methods

    /// <summary>
    /// Editor drawing: blue for the inner perfect radius, red for the outer, yellow for the
    /// end-point distance around the perfect point.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (PivotPoint != null)
        {
            Gizmos.color = Color.blue.ChangeAlpha(0.5f);
            float innerPerfectRadius = GetInnerPerfectRadius();
            Gizmos.DrawWireSphere(PivotPoint.position, innerPerfectRadius);
            Gizmos.color = Color.red.ChangeAlpha(0.5f);
            float outerPerfectRadius = GetOuterPerfectRadius();
            Gizmos.DrawWireSphere(PivotPoint.position, outerPerfectRadius);
            Gizmos.color = Color.yellow.ChangeAlpha(0.5f);
            Gizmos.DrawWireSphere(GetPerfectPoint().position, GetPerfectEndPointDistance());

        }
    }

    public override void CleanUp()
    {
        enterCollider.enabled = true;
        foreach (GameObject wall in Walls)
        {
            wall.SetActive(false);
        }
        // Resets the layer that OnCarExit or ChangeSortLayer may have changed.
        this.gameObject.layer = LayerMask.NameToLayer("Road");
        ScaleNormal();
        if(activeRubies != null)
        {
            foreach (RubyItem activeRuby in activeRubies)
            {
                // Only rubies still parented to this piece are deactivated; the rest are just
                // dropped from the list.
                if (activeRuby.transform.parent == this.transform)
                {
                    activeRuby.Deactivate();
                }
            }
            activeRubies.Clear();
        }
        SetPosition(Vector3.zero);
        SetRotation(Quaternion.identity);
    }


    public abstract RoadTypes GetRoadType();
    public virtual Transform GetEndPoint()
    {
        return this.EndPoint;
    }
    public virtual Transform GetPerfectPoint()
    {
        return this.EndPoint;
    }

    public Transform GetPivotPoint()
    {
        return this.PivotPoint;
    }

    /// <summary>
    /// Zero here, so perfect radii reduce to the threshold alone; RoadTurn supplies a real radius.
    /// </summary>
    public virtual float GetBaseRadius()
    {
        return 0.0f;
    }

    public virtual void ScaleDown() {
        this.gameObject.transform.localScale = Vector3.one * 0.75f;
    }

    public virtual void ScaleNormal()
    {
        this.gameObject.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Example with base 4.575, threshold t and ScaleDown applied: inner is (4.575 - t) * 0.75,
    /// outer (4.575 + t) * 0.75.
    /// </summary>
    public float GetInnerPerfectRadius()
    {
        float rad = GetBaseRadius() - MonoSingleton<GameManager>.Instance.GameSettings.PerfectDistanceThreshold;
        return rad *this.transform.localScale.z;
    }
    public float GetOuterPerfectRadius()
    {
        float rad = GetBaseRadius() + MonoSingleton<GameManager>.Instance.GameSettings.PerfectDistanceThreshold;
        return rad * this.transform.localScale.z;
    }

    public float GetPerfectEndPointDistance()
    {
        return MonoSingleton<GameManager>.Instance.GameSettings.PerfectEndPointDistance * this.transform.localScale.z;
    }

    public virtual void SetPointIndex(int index, Color textColor)
    {
    }

    public override void Init()
    {
        this.IsLevelChangerEnd = false;
        this.IsLevelChangerBegin = false;
        this.IsLevelChangerMid = false;
        this.activeRubies = new List<RubyItem>();
        HandlePerfectRoad();
    }

    /// <summary>
    /// Crossfades the two sprite sets by FeverDial: at 0.3 perfect sprites get alpha 0.3 and normal
    /// ones 0.7; sprites whose alpha is 0.01 or lower are disabled, so at 1 the normal sprites are
    /// hidden.
    /// </summary>
    public virtual void HandlePerfectRoad()
    {
        foreach(SpriteRenderer sp in perfectRoads)
        {
            sp.color = sp.color.ChangeAlpha(MonoSingleton<GameManager>.Instance.FeverDial);
            sp.enabled = sp.color.a > 0.01f; 
        }

        foreach (SpriteRenderer sp in normalRoads)
        {
            sp.color = sp.color.ChangeAlpha(1- MonoSingleton<GameManager>.Instance.FeverDial);
            sp.enabled = sp.color.a > 0.01f;
        }
    }
    public virtual void SetPosition(Vector3 position)
    {
        this.transform.position = position;
    }

    public virtual void SetRotation(Quaternion quaternion)
    {
        this.transform.rotation = quaternion;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Car"))
        {
            // Disabling the entry collider keeps the same piece from firing again while it stays
            // active; CleanUp enables it again.
            enterCollider.enabled = false;
            foreach (GameObject wall in Walls)
            {
                wall.SetActive(true);
            }
            if (OnCarEntered != null)
            {
                OnCarEntered.Invoke(this, other.GetComponent<Car>());
            }
        }
    }

    public void ActivatePin()
    {
        if (this.Pin == null)
        {
            return;
        }
        this.Pin.Enable();
    }

    public void DeactivatePin()
    {
        if (this.Pin == null)
        {
            return;
        }
        this.Pin.Disable();
    }

    public RubyItem SpawnRuby(Vector3 position)
    {
        RubyItem pooledObject = MonoSingleton<ObjectPooler>.Instance.GetPooledObject<RubyItem>();

        pooledObject.transform.SetParent(this.transform);
        pooledObject.transform.localPosition = position;
        pooledObject.transform.rotation = Quaternion.identity;
        this.activeRubies.Add(pooledObject);
        return pooledObject;
    }

    private Vector3 RandomPointInBox(Vector2 center, Vector2 size)
    {
        // x spreads evenly around center.x over the width, while y runs from center.y up to the
        // full height rather than around it.
        return center + new Vector2((UnityEngine.Random.value - 0.5f) * size.x, UnityEngine.Random.value * size.y);
    }

    public virtual void OnCarExit()
    {
        this.gameObject.layer = LayerMask.NameToLayer("DeactiveRoad");
    }

    public virtual void ChangeSortLayer(string sortingLayer)
    {
        foreach (SpriteRenderer sp in perfectRoads)
        {
            sp.sortingLayerName = sortingLayer;
        }
        foreach (SpriteRenderer sp in normalRoads)
        {
            sp.sortingLayerName = sortingLayer;
        }

        // The physics layer is set from the same name as the sorting layer.
        this.gameObject.layer = LayerMask.NameToLayer(sortingLayer);
    }


    public string GetSortingLayerName()
    {
        return spriteRenderer.sortingLayerName;
    }

    public abstract void ShowRubies(int count);
    public abstract void ShowHighScoreLine(HighScoreLine line);
    #endregion
}
