/*
 * Drives a player car with a Rigidbody2D (rigidbody2d and spriteRenderer come from the base
 * class). While the screen is held, the car ropes onto RoadFactory's active pin and swings around
 * it. On release it scores the turn, nudges its velocity toward the road's exit and calls
 * UpdateActivePin. Update handles input, rotation, the rope and drift visuals, while FixedUpdate
 * sets velocity: it steers around the pin, or follows a line along the new road between
 * TransitionStart and TransitionEnd. Trigger contacts score index points, start the tutorial
 * coroutine and crash the car on walls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GarnoNo;

public class Car : GarnoNo.RGMonoBehaviour
{
    [SerializeField]
    private Transform leftWheelPosition;
    [SerializeField]
    private Transform rightWeelPosition;
    [SerializeField]
    private Rope rope;
    [SerializeField]
    private SpriteRenderer shadow;

    [SerializeField]
    private ParticleSystem smokeParticle;
    [SerializeField]
    private ParticleSystem perfectSmokeParticle;
    [SerializeField]
    private ParticleSystem perfectParticle;
    [SerializeField]
    private ParticleSystem dustParticle;
    [SerializeField]
    private ParticleSystem burningSmokeParticle;
    [SerializeField]
    private ParticleSystem burningParticle;

    /// <summary>
    /// Wheel trail pair taken from the object pool while a drift runs. leftActiveTrail being
    /// non-null serves as the flag for both, since the two are always set and cleared together.
    /// </summary>
    private WheelTrail leftActiveTrail;
    private WheelTrail rightActiveTrail;

    /// <summary>
    /// Set by HandlePushback after a release, and cleared when the rope takes hold again, on
    /// TransitionStart and on ReviveCar. While it is true, Update turns the car so its velocity
    /// heads toward driftCorrectionDirection.
    /// </summary>
    public bool IsDrifting;
    private Vector2 driftCorrectionDirection;

    /// <summary>
    /// Rate factor for the velocity Lerps in FixedUpdate. With a 0.02 s fixed step and the default
    /// 5, velocity closes 10% of the gap to its target each step.
    /// </summary>
    [SerializeField]
    private float turnValue = 5;
    [SerializeField]
    private float defaultVelocity = 5;
    [SerializeField]
    private float rotationSpeed = 50;
    /// <summary>
    /// True from the first frame a held input finds a pin until release, PinChanged or
    /// TransitionStart. Update relies on it to run the release handling once per hold.
    /// </summary>
    public bool HasActiveRopeConnection
    {
        get;
        set;
    }
    /// <summary>
    /// Last road trigger entered. The tutorial's release check and the transition steering both
    /// read it.
    /// </summary>
    private RoadObject currentRoad;
    /// <summary>
    /// Changed only by the transition methods: additionalVelocity is 4 from TransitionStart to
    /// TransitionMid, and additionalTurn is 2 from TransitionMid to TransitionEnd. Otherwise both
    /// stay 1.
    /// </summary>
    private float additionalVelocity = 1;
    private float additionalTurn = 1;
    /// <summary>
    /// Set to Lerp(1, 1.4, GlobalDifficulty) at each index point, so difficulty 0.5 gives 1.2. The
    /// transition steering does not use it.
    /// </summary>
    private float gameMultiplier = 1;

    public Color CurrentTrailColor;
    [SerializeField]
    private TrailRenderer carTrail;

    private Sprite carSprite;
    private Sprite carPerfectSprite;

    private bool isTutorialInProgress = false;
    private bool isTutorialReleaseTime = false;

    /// <summary>
    /// While true, FixedUpdate follows transitionDirection instead of the rope.
    /// </summary>
    private bool isInTransition = false;

    /// <summary>
    /// Set once the rope actually turns the car. ControlWithRope steers toward the pin only while
    /// it is true.
    /// </summary>
    private bool IsRotationStarted;

    private Ray transitionDirection;

    // Use this for initialization
    void Start()
    {
    }

    public virtual void ChangeTrailColors(Color color)
    {
        leftActiveTrail.ChangeTrailColor(color);
        rightActiveTrail.ChangeTrailColor(color);
    }

    public void SetNormalCar()
    {
        spriteRenderer.sprite = carSprite;
    }

    public void SetPerfectCar()
    {
        spriteRenderer.sprite = carPerfectSprite;
    }

    protected void Update()
    {
        // Nothing runs before the game starts or after it finishes.
        if (!GarnoNo.MonoSingleton<GameManager>.Instance.IsStarted || GarnoNo.MonoSingleton<GameManager>.Instance.IsFinished)
        {
            return;
        }
        UpdateShadow();
        // During the tutorial, the release prompt is armed once the car comes within
        // PerfectEndPointDistance of the current road's end point.
        if (isTutorialInProgress)
        {
            if ((transform.position - currentRoad.GetEndPoint().position).xy().magnitude < GarnoNo.MonoSingleton<GameManager>.Instance.GameSettings.PerfectEndPointDistance)
            {
                isTutorialReleaseTime = true;
            }
        }
        // During the tutorial the rope stays held even without a touch, so the car cannot release
        // until TutorialSequence clears isTutorialInProgress.
        if (GarnoNo.InputManager.ScreenTouching || isTutorialInProgress)
        {
            Pin pin = GarnoNo.MonoSingleton<RoadFactory>.Instance.GetActivePin();
            if (pin != null)
            {
                Transform currentRoadTransform = GarnoNo.MonoSingleton<RoadFactory>.Instance.GetActiveRoad().transform;
                // inverse is 1 when the road is mirrored on x, and the pin direction is then
                // turned by 180 degrees.
                int inverse = currentRoadTransform.localScale.x < 0 ? 1 : 0;
                var diff = GarnoNo.Helper.AngleBetweenVector2(transform.position, pin.transform.position);
                var currentFrameDirection = 180 * inverse + diff;

                var roadRot = Mathf.Round(currentRoadTransform.localRotation.eulerAngles.z);
                var canTurn = false;

                // The swing is allowed only when the pin direction lies in a 180-degree range
                // ending at the road's rotation. Unmirrored example: a road at 270 becomes -90, so
                // directions from -270 to -90 pass. Mirrored example: with a road at 270, a diff
                // of -100 becomes 100, which lies inside 90 to 270.
                if (currentRoadTransform.localScale.x < 0)
                {
                    if (roadRot > 180)
                    {
                        diff = System.Math.Abs(diff);
                    }
                    canTurn = diff > roadRot - 180 && diff < roadRot;
                }
                else
                {
                    if (roadRot > 180)
                    {
                        roadRot = roadRot - 360;
                    }
                    canTurn = currentFrameDirection <= roadRot && currentFrameDirection >= roadRot - 180;
                }
                if (canTurn)
                {
                    // Fever mode swaps which smoke system emits, so only one of the two is active.
                    if (GarnoNo.MonoSingleton<GameManager>.Instance.IsFeverMode)
                    {
                        var emission = perfectSmokeParticle.emission;
                        emission.rateOverDistance = 2.5f;
                        emission = smokeParticle.emission;
                        emission.rateOverDistance = 0;
                    }
                    else
                    {
                        var emission = smokeParticle.emission;
                        emission.rateOverDistance = 2.5f;
                        emission = perfectSmokeParticle.emission;
                        emission.rateOverDistance = 0;
                    }
                    StartDriftTrails();

                    IsRotationStarted = true;

                    // Gives an offset of -30 degrees on normal roads and +30 on mirrored ones. The
                    // rotation then eases toward the pin direction plus this offset at 5 times
                    // DeltaTime.
                    float angle = 30 * inverse;
                    angle = angle == 0 ? -30 : 30;
                    transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, 0, currentFrameDirection + angle), GarnoNo.TimeManager.DeltaTime * 5f);
                    
                    pin.AttachToJoint(rigidbody2d);
                    IsDrifting = false;
                }
                // The second argument is true only on the first frame of a hold, because
                // HasActiveRopeConnection is set just after this call.
                rope.CalculateForPin(pin, !HasActiveRopeConnection);
                HasActiveRopeConnection = true;
            }
        }
        else
        {
            // Release handling runs once per hold. The perfect check and pushback run while the
            // rope is still attached; then the pin is detached, the rope hidden and
            // UpdateActivePin called.
            if (HasActiveRopeConnection)
            {
                CheckForPerfect();
                HandlePushback();

                Pin activePin = GarnoNo.MonoSingleton<RoadFactory>.Instance.GetActivePin();
                activePin.DetachFromJoint();
                rope.Hide();

                GarnoNo.MonoSingleton<RoadFactory>.Instance.UpdateActivePin();
            }
            FinalizeDriftTrails();
            HasActiveRopeConnection = false;
            IsRotationStarted = false;
        }
        // Rotates the car by the angle between its velocity direction and
        // driftCorrectionDirection, easing at 8 times DeltaTime. This continues every frame until
        // IsDrifting is cleared.
        if (IsDrifting)
        {
            Vector2 rigVel = rigidbody2d.velocity.normalized;
            Vector2 driftVel = driftCorrectionDirection;

            float rotAngle = rigVel.AngleTo(driftVel);
            transform.rotation = Quaternion.Slerp(transform.rotation, transform.rotation * Quaternion.Euler(0, 0, rotAngle), GarnoNo.TimeManager.DeltaTime * 8);
        }
        else if (!HasActiveRopeConnection)
        {
            // Trails end when the car is neither drifting nor roped.
            FinalizeDriftTrails();
        }
    }

    private void UpdateShadow()
    {
        shadow.transform.position = this.transform.position + Vector3.down * 0.17f;
    }

    /// <summary>
    /// Spawns trails only when none are active, so a hold lasting many frames keeps the same pair.
    /// </summary>
    private void StartDriftTrails()
    {
        if (leftActiveTrail == null)
        {
            SpawnTrails();
        }
    }

    /// <summary>
    /// Removes the trails and silences both smoke systems. With no active trails it does nothing,
    /// so repeated calls each frame have no extra effect.
    /// </summary>
    private void FinalizeDriftTrails()
    {
        if (leftActiveTrail != null)
        {
            RemoveTrails();
            var emit = smokeParticle.emission;
            emit.rateOverDistance = 0;
            emit = perfectSmokeParticle.emission;
            emit.rateOverDistance = 0;
        }
    }

    /// <summary>
    /// A turn is perfect when the car is within GetPerfectEndPointDistance of the road's perfect
    /// point and its distance from the pivot passes Between against the inner and outer perfect
    /// radii. With no active road, neither success nor failure is reported.
    /// </summary>
    private void CheckForPerfect()
    {
        RoadObject activeRoad = GarnoNo.MonoSingleton<RoadFactory>.Instance.GetActiveRoad();

        if (activeRoad == null)
        {
            return;
        }

        Transform pivotPoint = activeRoad.GetPivotPoint();
        Transform perfectPoint = activeRoad.GetPerfectPoint();
        var distance = (perfectPoint.position - transform.position).magnitude;

        float dist = (transform.position - pivotPoint.position).magnitude;

        if (distance < activeRoad.GetPerfectEndPointDistance() && dist.Between(activeRoad.GetInnerPerfectRadius(), activeRoad.GetOuterPerfectRadius()))
        {
            GarnoNo.MonoSingleton<GameManager>.Instance.PerfectSuccess();
        }
        else
        {
            GarnoNo.MonoSingleton<GameManager>.Instance.PerfectFail();
        }
    }

    /// <summary>
    /// Compares the heading of the road's end with the car's velocity heading. The sign is flipped
    /// on mirrored roads so that left and right pushes match the mirrored layout.
    /// </summary>
    private void HandlePushback()
    {
        Transform endPoint = GarnoNo.MonoSingleton<RoadFactory>.Instance.GetActiveRoad().GetEndPoint();

        float roadRot = GarnoNo.Helper.DirectionToDegree(endPoint.up.xy());
        float currRot = GarnoNo.Helper.DirectionToDegree(rigidbody2d.velocity.normalized);

        float diff = roadRot - currRot;

        diff *= GarnoNo.MonoSingleton<RoadFactory>.Instance.GetActiveRoad().transform.localScale.x < 0 ? -1 : 1;

        // Wraps diff into -180..180: a road at 350 and a car at 10 give 340, which becomes -20.
        if (diff < -180)
        {
            diff += 360;
        }
        else if (diff > 180)
        {
            diff -= 360;
        }

        // No push is applied when the car is too far off. The limit goes from 45 degrees at
        // difficulty 0 to 40 at difficulty 1, which is 42.5 at difficulty 0.5.
        if (Mathf.Abs(diff) > Mathf.Lerp(45, 40, GarnoNo.MonoSingleton<GameManager>.Instance.GlobalDifficulty))
        {
            return;
        }

        float dead = 0;

        Vector2 force = Vector2.zero;
        if (diff < -dead)
        {
            float a = Mathf.InverseLerp(-dead, -40, diff);
            force = Mathf.Lerp(0.1f, 0.1f, a) * Vector2.left;
        }
        else if (diff > dead)
        {
            float a = Mathf.InverseLerp(dead, 40, diff);
            force = Mathf.Lerp(0.1f, 0.1f, a) * Vector2.right;
        }

        // The push grows with difficulty, scaled by 0.15 at difficulty 0 up to 0.25 at difficulty
        // 1.
        force *= Mathf.Lerp(0.15f, 0.25f, GarnoNo.MonoSingleton<GameManager>.Instance.GlobalDifficulty);

        // Drift correction starts after any release within the limit, even when diff is 0 and the
        // force is zero. It aims at the up direction of the road's end.
        IsDrifting = true;
        driftCorrectionDirection = endPoint.up.xy();
        // The left or right push is in the car's local frame. Rotating it by the car's rotation
        // makes it sideways relative to the car's heading before it is added to velocity.
        Matrix4x4 rotMatrix = default(Matrix4x4);
        rotMatrix.SetTRS(Vector3.zero, transform.rotation, Vector3.one);
        force = rotMatrix * force;
        rigidbody2d.velocity += force;
    }

    /// <summary>
    /// Recolors only while trails exist; newly spawned trails take CurrentTrailColor.
    /// </summary>
    public void UpdateTireTrailColors(Color color)
    {
        if (leftActiveTrail != null)
        {
            leftActiveTrail.ChangeTrailColor(color);
            rightActiveTrail.ChangeTrailColor(color);
        }
    }

    public void UpdateCarTrailColor(Color color)
    {
        carTrail.startColor = color;
        carTrail.endColor = color.ChangeAlpha(0);
    }

    public void UpdateCarTrailLength(float val)
    {
        carTrail.time = val;
    }

    protected void FixedUpdate()
    {
        if (!GarnoNo.MonoSingleton<GameManager>.Instance.IsStarted || GarnoNo.MonoSingleton<GameManager>.Instance.IsFinished)
        {
            return;
        }
        // Velocity first eases toward the car's facing at defaultVelocity times additionalVelocity
        // (5 × 4 = 20 with the defaults after TransitionStart). It then eases toward the nearest
        // point on the line through the road's position along its up axis.
        if (isInTransition)
        {
            if (currentRoad)
            {
                Vector3 correction = transform.position.NearestPointOnLine(transitionDirection) - transform.position;

                rigidbody2d.velocity = Vector2.Lerp(rigidbody2d.velocity, transform.up * defaultVelocity * additionalVelocity, Time.fixedDeltaTime * turnValue * additionalTurn);

                rigidbody2d.velocity = Vector2.Lerp(rigidbody2d.velocity, rigidbody2d.velocity + correction.xy(), GarnoNo.TimeManager.DeltaTime * GarnoNo.MonoSingleton<GameManager>.Instance.GameSettings.LevelUpTransitionCorrectionSpeed);
            }
        }
        else
        {
            ControlWithRope();
        }
    }
    /// <summary>
    /// Without IsRotationStarted, the car keeps heading along its own facing. When roped, the
    /// target heading points toward the pin, turned 180 degrees on mirrored roads. Speed grows with
    /// rope length: a 3-unit distance maps to 0.5, giving 1.25 times speed, with a floor of 1 at
    /// 1.5 units or less and a ceiling of 1.5 at 4.5 units or more.
    /// </summary>
    protected void ControlWithRope()
    {
        if (IsRotationStarted)
        {
            Vector3 steeringVector = transform.up;

            Pin pin = GarnoNo.MonoSingleton<RoadFactory>.Instance.GetActivePin();
            if (pin != null)
            {
                Transform currentRoadTransform = GarnoNo.MonoSingleton<RoadFactory>.Instance.GetActiveRoad().transform;
                if (currentRoadTransform == null)
                {
                    return;
                }
                int inverse = currentRoadTransform.localScale.x < 0 ? 1 : 0;

                var diff = GarnoNo.Helper.AngleBetweenVector2(transform.position, pin.transform.position);

                var currentFrameDirection = 180 * inverse + diff;

                Matrix4x4 rotMatrix = default(Matrix4x4);
                rotMatrix.SetTRS(Vector3.zero, Quaternion.Euler(0, 0, currentFrameDirection), Vector3.one);
                steeringVector = (rotMatrix * Vector3.up);
            }

            // With no pin the distance is 0, which gives the minimum speed along the car's own
            // facing.
            float distanceToPin = pin != null ? (pin.transform.position - transform.position).xy().magnitude : 0;
            float distanceModifier = Mathf.InverseLerp(1.5f, 4.5f, distanceToPin);
            float resultSpeed = Mathf.Lerp(1f, 1.5f, distanceModifier);

            rigidbody2d.velocity = Vector2.Lerp(rigidbody2d.velocity, steeringVector * defaultVelocity * gameMultiplier * resultSpeed, Time.fixedDeltaTime * turnValue);
        }
        else
        {
            rigidbody2d.velocity = Vector2.Lerp(rigidbody2d.velocity, transform.up * defaultVelocity * gameMultiplier, Time.fixedDeltaTime * turnValue);
        }
    }

    /// <summary>
    /// Pooled trails are parented to the car at the wheel points and put on the car's current
    /// sorting layer. The tire screech starts together with the pair.
    /// </summary>
    private void SpawnTrails()
    {
        leftActiveTrail = GarnoNo.MonoSingleton<GarnoNo.ObjectPooler>.Instance.GetPooledObject<WheelTrail>();
        leftActiveTrail.transform.position = leftWheelPosition.position;
        leftActiveTrail.transform.SetParent(this.gameObject.transform);
        leftActiveTrail.ChangeTrailColor(CurrentTrailColor);
        rightActiveTrail = GarnoNo.MonoSingleton<GarnoNo.ObjectPooler>.Instance.GetPooledObject<WheelTrail>();
        rightActiveTrail.transform.position = rightWeelPosition.position;
        rightActiveTrail.transform.SetParent(this.gameObject.transform);
        rightActiveTrail.ChangeTrailColor(CurrentTrailColor);

        leftActiveTrail.ChangeSortingLayer(spriteRenderer.sortingLayerName);
        rightActiveTrail.ChangeSortingLayer(spriteRenderer.sortingLayerName);

        SoundManager.PlayTireScreech(0.2f);
    }

    /// <summary>
    /// Fading trails move to the car's parent so they stop following the car. The fields are
    /// cleared so the next drift takes a fresh pair from the pool.
    /// </summary>
    private void RemoveTrails()
    {
        leftActiveTrail.Fadeout();
        rightActiveTrail.Fadeout();
        leftActiveTrail.transform.SetParent(transform.parent);
        rightActiveTrail.transform.SetParent(transform.parent);
        leftActiveTrail = null;
        rightActiveTrail = null;
        SoundManager.StopTireScreech(0.1f);
    }

    /// <summary>
    /// Index points light their label, report a score mission event, set Score to the label's Index
    /// (assigned, not added) and refresh gameMultiplier. Sort changers swap the car between the Car
    /// and OverCar layers.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("IndexPoint"))
        {
            PointCollider pointCollider = other.GetComponent<PointCollider>();
            PointIndexText text = pointCollider.PointIndex;
            text.LightText();
            GarnoNo.MonoSingleton<MissionsManager>.Instance.EventReport(MissionsType.Score, 1);
            GarnoNo.MonoSingleton<GameManager>.Instance.Score = text.Index;
            float difficulty = GarnoNo.MonoSingleton<GameManager>.Instance.GlobalDifficulty;
            gameMultiplier = Mathf.Lerp(1f, 1.4f, difficulty);

            if (pointCollider.IsSortChanger)
            {
                ChangeSortingLayerOfCar(spriteRenderer.sortingLayerName == "Car" ? "OverCar" : "Car");
            }
        }
        else if (other.gameObject.CompareTag("Road"))
        {
            // Every road entered becomes currentRoad. Straight roads with HasForce push the car
            // along its facing, and any other road starts the tutorial while CarUserDataManager
            // reports it has not been shown.
            currentRoad = other.GetComponent<RoadObject>();
            if (currentRoad is RoadStraight)
            {
                RoadStraight roadStraight = currentRoad as RoadStraight;
                if (roadStraight.HasForce)
                {
                    rigidbody2d.AddForce(transform.up * roadStraight.Force);
                }
            }
            else
            {
                if (!CarUserDataManager.Instance.IsTutorialShown)
                {
                    StartCoroutine(TutorialSequence());
                }
            }
        }
        else if (other.gameObject.CompareTag("RoadWall"))
        {
            // Wall hits after the game has finished are ignored.
            if (GarnoNo.MonoSingleton<GameManager>.Instance.IsFinished)
            {
            }
            else
            {
                KillCar();
            }
        }
    }

    /// <summary>
    /// Halves the physics step for the tutorial and doubles it back at the end, so every exit path
    /// must reach the final lines. Time freezes (timeScale 0) until the first touch. After that,
    /// time runs only while the screen is held, and the hold prompt shows whenever it is not.
    /// </summary>
    private IEnumerator TutorialSequence()
    {
        // Slowmo
        Time.fixedDeltaTime *= 0.5f;

        float slowMoTime = 0.15f;

        // WaitForSeconds counts scaled time, so this wait finishes before timeScale is set to 0.
        yield return new WaitForSeconds(slowMoTime);

        // Tap & Hold
        float time = 0;
        float wait_to_resume = 0f;
        bool isHoldTutorialShown = false;
        Time.timeScale = 0;
        isTutorialInProgress = true;
        ShowTapAndHoldTutorial();
        while (true)
        {
            if (GarnoNo.InputManager.ScreenTouching)
            {
                HideTapAndHoldTutorial();
                isHoldTutorialShown = false;
                break;
            }
            yield return null;
        }

        while (true)
        {
            // A crash ends the tutorial here, so time runs again on the end screen.
            if (GarnoNo.MonoSingleton<GameManager>.Instance.IsFinished)
            {
                HideHoldTutorial();
                isTutorialInProgress = false;
                break;
            }
            // Once Update arms the release, time freezes until the touch is lifted and the
            // tutorial is marked as shown. timeScale then ramps from 0 to 1 over 0.5 unscaled
            // seconds, reaching 0.5 after 0.25 s.
            if (isTutorialReleaseTime)
            {
                Time.timeScale = 0;
                ShowReleaseTutorial();
                while (true)
                {
                    if (!GarnoNo.InputManager.ScreenTouching)
                    {
                        break;
                    }
                    yield return null;
                }

                HideReleaseTutorial();
                isTutorialInProgress = false;
                CarUserDataManager.Instance.IsTutorialShown = true;
                time = 0;
                wait_to_resume = 0.5f;
                while (time < wait_to_resume)
                {
                    time += Time.unscaledDeltaTime;
                    Time.timeScale = Mathf.Lerp(0, 1, (time) / wait_to_resume);
                    yield return null;
                }
                break;
            }
            if (!GarnoNo.InputManager.ScreenTouching)
            {
                Time.timeScale = 0;
                if (!isHoldTutorialShown)
                {
                    ShowHoldTutorial();
                    isHoldTutorialShown = true;
                }
            }
            else
            {
                Time.timeScale = 1;
                if (isHoldTutorialShown)
                {
                    HideHoldTutorial();
                    isHoldTutorialShown = false;
                }
            }
            yield return null;
        }

        Time.timeScale = 1;
        // Set fixed update time to default
        Time.fixedDeltaTime *= 2;
    }

    private void ShowTapAndHoldTutorial()
    {
        GarnoNo.MonoSingleton<GameManager>.Instance.Tutorial.ShowTapAndHold();
    }

    private void HideTapAndHoldTutorial()
    {
        GarnoNo.MonoSingleton<GameManager>.Instance.Tutorial.Hide();
    }

    private void ShowHoldTutorial()
    {
        GarnoNo.MonoSingleton<GameManager>.Instance.Tutorial.ShowHold();
    }

    private void HideHoldTutorial()
    {
        GarnoNo.MonoSingleton<GameManager>.Instance.Tutorial.Hide();
    }

    private void ShowReleaseTutorial()
    {
        GarnoNo.MonoSingleton<GameManager>.Instance.Tutorial.ShowRelease();
    }

    private void HideReleaseTutorial()
    {
        GarnoNo.MonoSingleton<GameManager>.Instance.Tutorial.Hide();
    }

    /// <summary>
    /// Stops the car and ends any drift trails, reports the crash mission event, then starts the
    /// burning effects. AddNewScore's result tells CompleteEndGame whether the score is a record.
    /// </summary>
    public void KillCar()
    {
        SoundManager.PlaySound(AudioTypes.Explosion);
        rigidbody2d.velocity = Vector2.zero;
        if(leftActiveTrail != null)
        {
            RemoveTrails();
        }
        GarnoNo.MonoSingleton<MissionsManager>.Instance.EventReport(MissionsType.Crashes, 1);
        burningSmokeParticle.Play();
        burningParticle.Play();
        spriteRenderer.color = Color.black;
        bool isRecord = CarUserDataManager.Instance.AddNewScore(GarnoNo.MonoSingleton<GameManager>.Instance.Score);
        GarnoNo.MonoSingleton<GameManager>.Instance.CompleteEndGame(isRecord);
    }

    /// <summary>
    /// Places the car on the next straight road with that road's rotation, clears the burning and
    /// smoke effects and restores the sprite color. It also drops the rope and picks OverCar when
    /// the road is on OverRoad, otherwise Car.
    /// </summary>
    public void ReviveCar()
    {
        RoadObject roadPos = GarnoNo.MonoSingleton<RoadFactory>.Instance.GetNextStraightRoad();
        transform.position = roadPos.transform.position;
        transform.rotation = roadPos.transform.rotation;
        burningSmokeParticle.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        burningParticle.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        var emit = smokeParticle.emission;
        emit.rateOverDistance = 0;
        emit = perfectSmokeParticle.emission;
        emit.rateOverDistance = 0;
        spriteRenderer.color = Color.white;

        IsDrifting = false;
        rope.Hide();
        ChangeSortingLayerOfCar(roadPos.GetSortingLayerName() == "OverRoad" ? "OverCar" : "Car");
        GarnoNo.MonoSingleton<RoadFactory>.Instance.UpdateActivePin();
        UpdateShadow();
    }

    /// <summary>
    /// Returns the configured base speed, not the rigidbody's current velocity.
    /// </summary>
    public float GetSpeed()
    {
        return defaultVelocity;
    }

    /// <summary>
    /// Starts the level-up sequence, followed by TransitionMid and then TransitionEnd. It drops any
    /// rope, clears drift state, aligns the body and transform with the road and sets the line that
    /// FixedUpdate follows.
    /// </summary>
    public void TransitionStart(RoadObject road)
    {
        var emit = perfectSmokeParticle.emission;
        emit.rateOverDistance = 0;
        emit = smokeParticle.emission;
        emit.rateOverDistance = 0;

        transitionDirection = new Ray(road.transform.position, road.transform.up);
        if (HasActiveRopeConnection)
        {
            Pin activePin = GarnoNo.MonoSingleton<RoadFactory>.Instance.GetActivePin();
            activePin.DetachFromJoint();
            rope.Hide();

            GarnoNo.MonoSingleton<RoadFactory>.Instance.UpdateActivePin();

        }
        HasActiveRopeConnection = false;
        IsRotationStarted = false;
        IsDrifting = false;
        perfectParticle.Play();
        dustParticle.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        SoundManager.PlaySound(AudioTypes.LevelUp);
        additionalVelocity = 4;
        isInTransition = true;
        rigidbody2d.rotation = road.transform.rotation.eulerAngles.z;
        transform.rotation = road.transform.rotation;
        // Velocity is redirected along the road's heading (z + 90 through DegreeToDirection) and
        // scaled by the size of its old y part. For example, a velocity of (3, 4) gives that
        // direction times 4.
        rigidbody2d.velocity = GarnoNo.Helper.DegreeToDirection(road.transform.rotation.eulerAngles.z + 90) * Mathf.Abs(rigidbody2d.velocity.y);
        if (leftActiveTrail != null)
        {
            RemoveTrails();
        }
    }

    /// <summary>
    /// Dust replaces the perfect particles, speed returns to normal and the turning rate doubles
    /// until TransitionEnd.
    /// </summary>
    public void TransitionMid()
    {
        dustParticle.Play();
        perfectParticle.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        additionalVelocity = 1;
        additionalTurn = 2;
    }

    /// <summary>
    /// Hands velocity control back to ControlWithRope in FixedUpdate.
    /// </summary>
    public void TransitionEnd()
    {
        additionalTurn = 1;
        isInTransition = false;
    }

    /// <summary>
    /// Moves the car, shadow, every particle renderer, car trail, rope and any active wheel trails
    /// to one sorting layer. gameObject.layer is set from the same name, so this relies on a
    /// physics layer with that name.
    /// </summary>
    public virtual void ChangeSortingLayerOfCar(string sortingLayer)
    {
        if (spriteRenderer.sortingLayerName == sortingLayer)
        {
            return;
        }
    
        gameObject.layer = LayerMask.NameToLayer(sortingLayer);
        spriteRenderer.sortingLayerName = sortingLayer;
        shadow.sortingLayerName = sortingLayer;
        smokeParticle.GetComponent<Renderer>().sortingLayerName = sortingLayer;  
        perfectSmokeParticle.GetComponent<Renderer>().sortingLayerName = sortingLayer;
        burningSmokeParticle.GetComponent<Renderer>().sortingLayerName = sortingLayer;  
        burningParticle.GetComponent<Renderer>().sortingLayerName = sortingLayer;
        perfectParticle.GetComponent<Renderer>().sortingLayerName = sortingLayer;
        dustParticle.GetComponent<Renderer>().sortingLayerName = sortingLayer;
        carTrail.GetComponent<Renderer>().sortingLayerName = sortingLayer;

        rope.ChangeSortingLayer(sortingLayer);
        if (leftActiveTrail != null)
        {
            leftActiveTrail.ChangeSortingLayer(sortingLayer);
            rightActiveTrail.ChangeSortingLayer(sortingLayer);
        }
    }

    /// <summary>
    /// Drops the rope like a release, but without the perfect check, pushback or UpdateActivePin.
    /// It tolerates a missing pin or rope.
    /// </summary>
    public void PinChanged()
    {
        if (HasActiveRopeConnection)
        {
            Pin activePin = GarnoNo.MonoSingleton<RoadFactory>.Instance.GetActivePin();
            if (activePin != null)
            {
                activePin.DetachFromJoint();
            }

            if (rope != null)
            {
                rope.Hide();
            }
            HasActiveRopeConnection = false;
            IsRotationStarted = false;
        }
    }

    /// <summary>
    /// The shadow takes the normal image even while the perfect sprite is shown.
    /// </summary>
    public void ChangeSelectedCar(CarSetup carDetails)
    {
        carSprite = carDetails.Image;
        carPerfectSprite = carDetails.PerfectImage;
        spriteRenderer.sprite = carSprite;
        shadow.sprite = carDetails.Image;
    }
}
