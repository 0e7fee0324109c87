/*
 * Builds and maintains a chain of pooled road pieces ahead of the car, each placed at the previous
 * piece's end point. Start lays four straights and a random half turn, then fills toward poolCount
 * through PickARandomRoad, which picks a type and hands it to SpawnWithType. SetupRoad subscribes
 * CarEntered on each piece; when the car enters one, the handler plays level-change effects, moves
 * the active pin forward and recycles the oldest piece by spawning a replacement. SpawnWithType
 * also numbers turn pieces into PointCount, and once PointCount passes the next level's
 * PointToChange it emits a run of straight pieces flagged begin, mid and end, after which
 * currentRoadLevel advances.
 */
using GarnoNo;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RoadFactory : MonoSingleton<RoadFactory>
{
    #region Serialized Fields
    [SerializeField]
    private LevelChangerUIHandler levelUIHandler;

    [SerializeField]
    private SpeedParticle speedParticle;

    [SerializeField]
    private BackgroundHandler camBackground;

    [SerializeField]
    private ReorderableListLevel roadLevels;

    [SerializeField]
    private Transform roadsParent;

    /// <summary>
    /// Target size for the startup fill: Start calls PickARandomRoad until this many pieces were
    /// requested beyond the opening five.
    /// </summary>
    [SerializeField]
    private int poolCount;

    /// <summary>
    /// When currentRoadLevel reaches this value at the end of a transition, a RoadScaler is
    /// spawned, and SetupRoad shrinks every piece placed after it.
    /// </summary>
    [SerializeField]
    private int scaleDownLevel = 3;

    [SerializeField]
    private HighScoreLine highScoreLine;
    #endregion

    #region Private Fields
    private List<RoadObject> activeRoads;
    private Transform lastRoad;
    private RoadObject lastActivePinRoad;

    /// <summary>
    /// Advances when the transition run is spawned, ahead of the car; currentColorLevel only
    /// advances when the car reaches the mid piece, so the background changes where the player is.
    /// </summary>
    public int currentRoadLevel = 0;
    private int currentColorLevel = 0;

    private bool isScaleDecreased;

    /// <summary>
    /// True while the straight run of a level change is being spawned; PickARandomRoad then
    /// requests only straights.
    /// </summary>
    private bool isInTransition;
    public int transitionRoadCount = 10;
    /// <summary>
    /// spawnedAfterTransitionStart counts pieces of the current run up to transitionRoadCount;
    /// spawnedAfterTransitionEnd counts pieces spawned outside a run and must exceed 5 before
    /// another run can start.
    /// </summary>
    private int spawnedAfterTransitionStart;
    private int spawnedAfterTransitionEnd;

    /// <summary>
    /// Set to 1 after every turn or scaler so the next random pick is a straight; straight and
    /// scaler spawns decrement it, it can go negative, and PickARandomRoad only checks for greater
    /// than 0.
    /// </summary>
    private int forceToSpawnStraightCount;
    /// <summary>
    /// reverseTurnCount grows with left turns and turnCount with right turns; IncreaseAddedCount
    /// clamps both to 0..2, and PickARandomRoad stops offering a direction once its counter is
    /// high.
    /// </summary>
    private int reverseTurnCount;
    private int turnCount;
    private int straightCount;
    private bool canAddBackTurn;


    /// <summary>
    /// Toggled by each back turn; SetupRoad puts later pieces on "OverRoad" instead of "Road", for
    /// both sorting and physics layer.
    /// </summary>
    private bool isRoadHigh;

    private Car currentCar
    {
        get
        {
            return GameManager.Instance.CurrentCar;
        }
    }
    #endregion

    #region Properties
    public RoadObject LastEnteredRoad { get; private set; }
    public int SpawnedRoadCount { get; set; }
    public int PointCount { get; set; }
    #endregion

    #region Private Methods
    private void Awake()
    {
        Debug.Log(this.roadLevels.List.Count.ToString());
        foreach (RoadLevelDetails level in this.roadLevels.List)
        {
            Debug.Log(level.BackgroundColor.ToString ("F5"));
            Debug.Log(level.TextColor.ToString("F5"));
            Debug.Log(level.PointToChange.ToString());
            
        }

        // The inspector colours are replaced by this fixed array; levels beyond its length reuse
        // the last entry, and background and text get the same colour.
        Color[] gameColors = new Color[] {
            new Color (0.039f, 0.043f, 0.07f),
            new Color (0.035f, 0.082f, 0.035f),
            new Color (0.082f, 0.027f, 0.054f),
            new Color (0.086f, 0.043f, 0.09f),
            new Color (0.066f, 0.09f, 0.109f),
        };

        
        for (int i = 0; i < this.roadLevels.List.Count; i++)
        {
            int colorIndex = i;
            if (i >= gameColors.Length)
            {
                colorIndex = gameColors.Length - 1;
            }
            RoadLevelDetails levelDetails = roadLevels.List.ElementAt(i);
            levelDetails.BackgroundColor = gameColors[colorIndex];
            levelDetails.TextColor = gameColors[colorIndex];

            // The modified details are written back at index i, which is needed if
            // RoadLevelDetails is a value type, since changing the local copy alone would leave
            // the list unchanged.
            roadLevels.List[i] = levelDetails;
        }
        
        SetBackgroundColor();
        
    }

    public void SetBackgroundColor()
    {
        this.camBackground.ChangeBackgroundColor(this.roadLevels.List.ElementAt(this.currentColorLevel).BackgroundColor, false);
    }

    public Color GetCurrentLevelColor()
    {
        return this.roadLevels.List.ElementAt(this.currentColorLevel).BackgroundColor;
    }

    private void Start()
    {
        this.isRoadHigh = false;
        this.activeRoads = new List<RoadObject>();
        this.SpawnWithType(RoadTypes.Straight);
        this.SpawnWithType(RoadTypes.Straight);
        this.SpawnWithType(RoadTypes.Straight);
        this.SpawnWithType(RoadTypes.Straight);
        // Integer Random.Range excludes its upper bound, so this picks 0 or 1 and each direction
        // has an even chance.
        this.SpawnWithType((UnityEngine.Random.Range(0, 2) == 1) ? RoadTypes.LeftHalfTurn : RoadTypes.RightHalfTurn);
        int spawnedCount = this.activeRoads.Count;
        for (int i = 0; i < this.poolCount - spawnedCount; i++)
        {
            this.PickARandomRoad();
        }
        // The car is treated as standing on the third piece, so pin and recycling lookups start
        // from index 2.
        this.LastEnteredRoad = this.activeRoads.ElementAt(2);
        
    }

    public void HandlePerfectRoads()
    {
        if (this.activeRoads != null)
        {
            foreach (RoadObject roadObject in this.activeRoads)
            {
                roadObject.HandlePerfectRoad();
            }
        }
    }

    private void PickARandomRoad()
    {
        if (this.isInTransition || this.forceToSpawnStraightCount > 0)
        {
            this.SpawnWithType(RoadTypes.Straight);
            return;
        }

        List<RoadTypes> list = new List<RoadTypes>();

        // Back turns are considered on one pick in three, only after a half turn or back turn and
        // never on the first level. Example after a left half turn and its forced straight
        // (reverseTurnCount 1, turnCount 0, straightCount 1): LeftBackTurn may be added,
        // RightBackTurn is not, and the list also gets LeftHalfTurn, RightHalfTurn, RightFullTurn
        // and Straight.
        if (this.canAddBackTurn && this.currentRoadLevel > 0 && UnityEngine.Random.Range(0, 3) == 1)
        {
            if (this.reverseTurnCount < 1)
            {
                list.Add(RoadTypes.RightBackTurn);
            }
            if (this.turnCount < 1)
            {
                list.Add(RoadTypes.LeftBackTurn);
            }
        }
        if (this.reverseTurnCount < 2)
        {
            list.Add(RoadTypes.LeftHalfTurn);
            if (this.reverseTurnCount < 1)
            {
                list.Add(RoadTypes.LeftFullTurn);
            }
        }
        if (this.turnCount < 2)
        {
            list.Add(RoadTypes.RightHalfTurn);
            if (this.turnCount < 1)
            {
                list.Add(RoadTypes.RightFullTurn);
            }
        }
        // Straight is left out after three straights in a row unless nothing else qualified, so
        // the list is never empty when an element is drawn.
        if (this.straightCount < 3 || list.Count == 0)
        {
            list.Add(RoadTypes.Straight);
        }
        this.SpawnWithType(list.ElementAt(UnityEngine.Random.Range(0, list.Count)));
    }


    private void SpawnWithType(RoadTypes type)
    {
        RoadObject roadObject;
        // While a run is in progress the requested type is ignored and a straight is placed
        // instead.
        if (this.isInTransition && this.spawnedAfterTransitionStart < this.transitionRoadCount)
        {
            // The first piece of a run gets an extra uncounted straight before it, so the begin
            // flag lands on the second piece placed.
            if (this.spawnedAfterTransitionStart == 0)
            {
                this.SpawnStraightRoad();
            }
            this.spawnedAfterTransitionStart++;
            roadObject = this.SpawnStraightRoad();
            if (this.spawnedAfterTransitionStart == 1)
            {
                roadObject.IsLevelChangerBegin = true;
            }
            // All counted pieces except the last two get arrows and a ruby row: 3 rubies on level
            // 0, one more per level, capped at 6. With transitionRoadCount 10 the counted pieces 1
            // to 8 get rubies, piece 1 is begin, 7 is mid and 10 is end.
            if (this.spawnedAfterTransitionStart < this.transitionRoadCount - 1)
            {
                (roadObject as RoadStraight).AddForce(0f);
                roadObject.ShowRubies(Mathf.Min(3 + this.currentRoadLevel, 6));
            }
        }
        else if (type == RoadTypes.LeftHalfTurn)
        {
            roadObject = this.SpawnTurnRoad(true);
            this.forceToSpawnStraightCount = 1;
        }
        else if (type == RoadTypes.RightHalfTurn)
        {
            roadObject = this.SpawnTurnRoad(false);
            this.forceToSpawnStraightCount = 1;
        }
        else if (type == RoadTypes.LeftFullTurn)
        {
            roadObject = this.SpawnFullTurnRoad(true);
            this.forceToSpawnStraightCount = 1;
        }
        else if (type == RoadTypes.RightFullTurn)
        {
            roadObject = this.SpawnFullTurnRoad(false);
            this.forceToSpawnStraightCount = 1;
        }
        else if (type == RoadTypes.LeftBackTurn)
        {
            roadObject = this.SpawnBackRoad(true);
            this.SwitchRoadLevel();
            this.forceToSpawnStraightCount = 1;
        }
        else if (type == RoadTypes.ScalerRoad)
        {
            roadObject = this.SpawnScalerRoad();
            this.forceToSpawnStraightCount = 1;
        }
        else if (type == RoadTypes.RightBackTurn)
        {
            roadObject = this.SpawnBackRoad(false);
            this.SwitchRoadLevel();
            this.forceToSpawnStraightCount = 1;
        }
        else
        {
            roadObject = this.SpawnStraightRoad();
        }
        if (!this.isInTransition)
        {
            this.spawnedAfterTransitionEnd++;
        }
        // Only turns and back turns placed outside a run are numbered; the number shown is the
        // running PointCount.
        if (!this.isInTransition && type != RoadTypes.Straight && type != RoadTypes.ScalerRoad)
        {
            this.PointCount++;
            roadObject.SetPointIndex(this.PointCount, this.roadLevels.List.ElementAt(this.currentRoadLevel).TextColor);



            // The high-score line goes on the piece numbered one past the saved high score, and
            // only once that score is above the default.
            if(CarUserDataManager.Instance.HighScore > CarUserDataManager.Instance.DefaultHighscore)
            {
                if (this.PointCount == (int)CarUserDataManager.Instance.HighScore + 1)
                {
                    roadObject.ShowHighScoreLine(highScoreLine);
                }
            }
        }
        // The current piece is placed normally; setting the flag here makes the run start with the
        // next spawn.
        if (this.spawnedAfterTransitionEnd > 5 && !this.isInTransition && this.currentRoadLevel < this.roadLevels.List.Count - 1 && this.PointCount > this.roadLevels.List.ElementAt(currentRoadLevel + 1).PointToChange)
        {
            this.spawnedAfterTransitionEnd = 0;
            this.isInTransition = true;
            this.spawnedAfterTransitionStart = 0;
        }
        if (this.spawnedAfterTransitionStart == this.transitionRoadCount - 3)
        {
            roadObject.IsLevelChangerMid = true;
        }
        // Ending the run bumps the level; at scaleDownLevel the scaler is spawned through a
        // recursive call, which takes the ScalerRoad branch because isInTransition is already
        // false, and runs before this call's IncreaseAddedCount.
        if (this.isInTransition && this.spawnedAfterTransitionStart >= this.transitionRoadCount)
        {
            roadObject.IsLevelChangerEnd = true;
            this.isInTransition = false;
            this.currentRoadLevel++;
            if (this.currentRoadLevel == scaleDownLevel)
            {
                this.SpawnWithType(RoadTypes.ScalerRoad);
            }
        }
        this.IncreaseAddedCount(type);
    }

    /// <summary>
    /// Updates the direction counters that PickARandomRoad reads. After either back turn both
    /// counters are at least 1, so no back turn or full turn is offered until opposite half turns
    /// or long straight stretches lower them.
    /// </summary>
    private void IncreaseAddedCount(RoadTypes type)
    {
        if (type == RoadTypes.LeftHalfTurn)
        {
            this.canAddBackTurn = true;
            this.reverseTurnCount++;
            this.straightCount = 0;
            this.turnCount--;
        }
        else if (type == RoadTypes.RightHalfTurn)
        {
            this.canAddBackTurn = true;
            this.reverseTurnCount--;
            this.straightCount = 0;
            this.turnCount++;
        }
        else if (type == RoadTypes.LeftFullTurn)
        {
            this.reverseTurnCount += 2;
            this.straightCount = 0;
            this.turnCount -= 2;
            this.canAddBackTurn = false;
        }
        else if (type == RoadTypes.RightFullTurn)
        {
            this.reverseTurnCount -= 2;
            this.straightCount = 0;
            this.turnCount += 2;
            this.canAddBackTurn = false;
        }
        else if (type == RoadTypes.RightBackTurn)
        {
            this.canAddBackTurn = true;
            this.reverseTurnCount++;
            this.straightCount = 0;
            this.turnCount = 1;
        }
        else if (type == RoadTypes.LeftBackTurn)
        {
            this.canAddBackTurn = true;
            this.reverseTurnCount = 1;
            this.straightCount = 0;
            this.turnCount++;
        }
        else
        {
            // Straights, scalers and transition pieces land here; from the fourth consecutive one,
            // each lowers both counters by one.
            this.straightCount++;
            if (this.straightCount > 3)
            {
                this.reverseTurnCount--;
                this.turnCount--;
            }
        }
        this.reverseTurnCount = Mathf.Min(Mathf.Max(this.reverseTurnCount, 0), 2);
        this.turnCount = Mathf.Min(Mathf.Max(this.turnCount, 0), 2);
    }

    private RoadObject SpawnStraightRoad()
    {
        RoadStraight pooledObject = MonoSingleton<ObjectPooler>.Instance.GetPooledObject<RoadStraight>();
        this.SetupRoad(pooledObject);
        // Pays down the forced straight; turn spawns leave the counter alone.
        this.forceToSpawnStraightCount--;
        return pooledObject;
    }

    private RoadObject SpawnScalerRoad()
    {
        RoadScaler pooledObject = MonoSingleton<ObjectPooler>.Instance.GetPooledObject<RoadScaler>();
        this.SetupRoad(pooledObject);
        this.forceToSpawnStraightCount--;
        return pooledObject;
    }

    private RoadObject SpawnTurnRoad(bool isLeft)
    {
        RoadTurn pooledObject = MonoSingleton<ObjectPooler>.Instance.GetPooledObject<RoadTurn>();
        this.SetupRoad(pooledObject);
        pooledObject.SetFlip(isLeft);
        return pooledObject;
    }

    private RoadObject SpawnFullTurnRoad(bool isLeft)
    {
        FullTurnRoad pooledObject = MonoSingleton<ObjectPooler>.Instance.GetPooledObject<FullTurnRoad>();
        this.SetupRoad(pooledObject);
        pooledObject.SetFlip(isLeft);
        return pooledObject;
    }

    private RoadObject SpawnBackRoad(bool isLeft)
    {
        RoadBackTurn pooledObject = MonoSingleton<ObjectPooler>.Instance.GetPooledObject<RoadBackTurn>();
        this.SetupRoad(pooledObject);
        pooledObject.SetFlip(isLeft);
        return pooledObject;
    }

    /// <summary>
    /// Chains the piece onto the previous end point, copying its position and rotation; the first
    /// piece goes to a fixed start position.
    /// </summary>
    private void SetupRoad(RoadObject road)
    {
        if (this.lastRoad != null)
        {
            road.SetPosition(this.lastRoad.position);
            road.SetRotation(this.lastRoad.rotation);
        }
        else
        {
            road.SetPosition(new Vector3(0f, -8.5f, 0f));
        }
        road.transform.SetParent(this.roadsParent);

        if (isRoadHigh)
        {
            road.ChangeSortLayer("OverRoad");
        }
        else
        {
            road.ChangeSortLayer("Road");
        }

        // The flag is read before the RoadScaler sets it, so the scaler keeps normal size and only
        // pieces after it shrink.
        if (this.isScaleDecreased)
        {
            road.ScaleDown();
        }
        if (road is RoadScaler)
        {
            this.isScaleDecreased = true;
        }
        // CarEntered removes this subscription after the first entry.
        road.OnCarEntered += this.CarEntered;
        this.lastRoad = road.GetEndPoint();
        this.activeRoads.Add(road);
        this.SpawnedRoadCount++;
    }

    private void CarEntered(RoadObject road, Car car)
    {
        if (road == null)
        {
            return;
        }
        // The flags are checked in an else-if chain, so one piece triggers at most one stage of
        // the level-change effects.
        if (road.IsLevelChangerBegin)
        {
            if (this.speedParticle != null)
            {
                this.speedParticle.StartEmitting(road.transform);
            }

            car.TransitionStart(road);

            this.levelUIHandler.TransitionStart();
        }
        else if (road.IsLevelChangerMid)
        {
            this.currentColorLevel++;
            if (this.speedParticle != null)
            {
                this.speedParticle.StopEmitting();
            }
            car.TransitionMid();

            this.camBackground.ChangeBackgroundColor(this.GetCurrentLevelColor(), true);
        }
        else if (road.IsLevelChangerEnd)
        {
            car.TransitionEnd();
            this.levelUIHandler.TransitionEnd();
        }
        // The previous piece is moved to the "DeactiveRoad" physics layer before the new one
        // becomes current.
        if (this.LastEnteredRoad != null)
        {
            this.LastEnteredRoad.OnCarExit();
        }
        this.LastEnteredRoad = road;
        // The pin moves on when the car has no rope attached, or when the current pin belongs to a
        // back turn.
        if (!car.HasActiveRopeConnection || this.lastActivePinRoad is RoadBackTurn)
        {
            this.UpdateActivePin();
        }
        // Recycling happens when the entered piece is among the last nine; with 20 pieces,
        // entering index 11 or higher removes index 0 and requests a new piece, shifting all
        // indices down by one.
        if (this.activeRoads.IndexOf(road) > this.activeRoads.Count - 10)
        {
            RoadObject roadObject = this.activeRoads.FirstOrDefault<RoadObject>();
            if (roadObject != null)
            {
                this.activeRoads.RemoveAt(0);
                roadObject.Deactivate();
                this.PickARandomRoad();
                
            }
        }
        // Unsubscribing here means a later trigger on the same piece no longer reaches the
        // factory.
        road.OnCarEntered -= this.CarEntered;
    }

    /// <summary>
    /// Moves the pin only forward: it acts when the pin piece's index is below the last entered
    /// index, including -1 when no pin piece is in the list. It notifies the car, disables the old
    /// pin, then activates the first pin found on the entered piece or the one after it.
    /// </summary>
    public void UpdateActivePin()
    {
        int lastEnteredIndex = this.activeRoads.IndexOf(this.LastEnteredRoad);
        int activePinIndex = this.activeRoads.IndexOf(this.lastActivePinRoad);
        if (activePinIndex < lastEnteredIndex)
        {
            this.currentCar.PinChanged();
            if (activePinIndex > -1)
            {
                this.lastActivePinRoad.DeactivatePin();
                this.lastActivePinRoad = null;
            }
            for (int i = lastEnteredIndex; i < Mathf.Min(lastEnteredIndex + 2, this.activeRoads.Count); i++)
            {
                RoadObject roadObject = this.activeRoads.ElementAt(i);
                if (roadObject.Pin != null)
                {
                    roadObject.ActivatePin();
                    this.lastActivePinRoad = roadObject;
                    break;
                }
            }
        }
    }

    public Pin GetActivePin()
    {
        if (this.lastActivePinRoad != null)
        {
            return this.lastActivePinRoad.Pin;
        }
        return null;
    }

    /// <summary>
    /// Returns the piece that holds the active pin, or null.
    /// </summary>
    public RoadObject GetActiveRoad()
    {
        if (this.lastActivePinRoad != null)
        {
            return this.lastActivePinRoad;
        }
        return null;
    }

    /// <summary>
    /// Returns the first piece at or after the last entered one whose type is Straight, which
    /// includes RoadScaler; falls back to the last entered piece when none is found.
    /// </summary>
    public RoadObject GetNextStraightRoad()
    {
        RoadObject result = this.LastEnteredRoad;
        int lastEnteredIndex = this.activeRoads.IndexOf(this.LastEnteredRoad);
        for (int i = lastEnteredIndex; i < this.activeRoads.Count; i++)
        {
            RoadObject roadObject = this.activeRoads[i];
            if (roadObject != null && roadObject.GetRoadType() == RoadTypes.Straight)
            {
                result = roadObject;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Each piece is deactivated and unsubscribed before the list is emptied.
    /// </summary>
    public void CleanAllRoads()
    {
        foreach (RoadObject roadObject in this.activeRoads)
        {
            roadObject.Deactivate();
            roadObject.OnCarEntered -= this.CarEntered;
        }
        this.activeRoads.Clear();
    }


    void SwitchRoadLevel()
    {
        isRoadHigh = !isRoadHigh;
    }
    #endregion
}
