/*
 * Drives one AI race car along a course of right-angle corners that alternate between heading +x
 * and heading -z. A MapCreater or GameController calls GameReady (or ContinueGame after a death),
 * then CarStart, after which FixedUpdate runs the state machine in CarDrift each physics step.
 * CarDrift moves the car along curMoveDir, keeps it on the road surface, limits tilt and checks
 * for death. Between steps, the corner logic in FixedUpdate picks a randomized drift point per
 * corner from CalDriftAI and switches between Move, DriftLeft, DriftRight and Fly. Collision
 * callbacks switch between Fly and a drift state, trigger finishing, hits and death, and DOTween
 * tweens animate the body, the turns and the speed boosts.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System;

public class CarControllerAI : MonoBehaviour
{
    /// <summary>
    /// Degrees per second used by RotateCurDir; GameReady overwrites it from the car item's ID.
    /// </summary>
    public float rotateSpeed = 150f;

    [HideInInspector]
    public int continueTimes = 2;

    /// <summary>
    /// Source of the speed and ID that GameReady turns into this car's speed, handling and AI skill
    /// values.
    /// </summary>
    public CarItem carItem;
    public string aiName;
    public MapCreater mapCreater;
    public CarChallengeControl carChallenge;

    private bool isCanMove = false;

    public Vector3 curMoveDir = Vector3.zero;
    /// <summary>
    /// Position recorded in OnCollisionExit at the moment the car loses all contacts and becomes
    /// airborne.
    /// </summary>
    public Vector3 lastLeavePos; //继续的时候的飞出去位置
    public Vector3 continuePos = Vector3.zero; //继续时较高处的位置
    [HideInInspector]
    public Rigidbody rigid;

    #region 车的速度和行驶方向
    private Tweener turnTweener;
    /// <summary>
    /// Duration of the yaw tween built in StartCarTurn.
    /// </summary>
    public float turnTime = 0f;
    public float curMoveSpeed = 40f;//前后车轮转动速度
    /// <summary>
    /// Turn-radius factor for the drift arc: CarDriftState uses a radius of curMoveSpeed *
    /// carContrl, so a smaller value turns faster.
    /// </summary>
    public float carContrl = 0.6f; //方向控制力
    /// <summary>
    /// Last per-step rotation in radians computed by CarDriftState; positive for DriftLeft,
    /// negative for DriftRight.
    /// </summary>
    public float carRadian = 0;

    /// <summary>
    /// When true, drifting steers by RotateCurDir's angle tween instead of the arc in
    /// CarDriftState, and EndDrift is not consulted.
    /// </summary>
    public bool IsDirftModelRot;
    /// <summary>
    /// Enables the ground-following raycast in DriftOnRoadFace and the tighter pitch clamp in
    /// CarFlyState.
    /// </summary>
    public bool IsDriftOnRoadFace = false;
	/// <summary>
	/// Gate for DriftOnRoadFace snapping; cleared when the downward ray misses the road, set again
	/// on any collision or by JudgeDie while moving.
	/// </summary>
	private bool IsOnRoadFly = false;

	public CarState carState = CarState.Invalid;
    private CarState lastState = CarState.Invalid;
    #endregion

    /// <summary>
    /// Number of colliders the car currently touches, counted up in OnCollisionEnter and down in
    /// OnCollisionExit; reaching zero means airborne.
    /// </summary>
    public int roadNum = 0;
    public CarWheel[] carWheels;
    public bool isDie = false;
    public bool isFinish = false;
    private bool isStart = false;

    public ParticleSystem[] smokePs;
    public TrailRenderer[] trails;

    public float roadMaxSpeed = 40f; //最大速度
    public float driftEndSpeed = 120f;//漂移结束后的速度
    /// <summary>
    /// Yaw reference for the finish animation: 180 makes the car slide along -z after finishing,
    /// any other value along +x.
    /// </summary>
    public float finishAngle = 180; //根据终点所在的位置完成终点时的偏转方向

    #region 重生用到的变量
    [HideInInspector]
    public Vector3 originPos;
    #endregion
    //游戏类型
    public GameModel gameModel;

    /// <summary>
    /// Corner list shared from the map; FixedUpdate reads both roadCornerIndex and the entry before
    /// it, so the index starts at 1.
    /// </summary>
    public List<RoadCorner> roadCornerList;
    public int roadCornerIndex = 0;

    private RoadCorner roadCorner;
    #region ai
    //ai
    private float AISpeed;
    public char AILevel;
    private float AIYValue;
    /// <summary>
    /// Distance before a corner's inside point where the AI starts drifting, before random spread;
    /// half of it bounds the spread in CalDriftAI.
    /// </summary>
    private float saftDriftDis;
    private float halfSaftDirftDis;
    #endregion
    //名次
    [HideInInspector]
    public int rank = 4;

    private Transform textMeshTrans;
    public Transform carFBXRoot;

    /// <summary>
    /// Rest local rotation of carFBXRoot; a zero value selects yaw-based lean in CarBoxOffset, any
    /// other value selects roll-based lean.
    /// </summary>
    public Vector3 startRotate;

    public GameObject DriftTrailRoot;

    private TrailRenderer[] currentTrailRenderer;

    private bool canPlayDriftTail;

    private bool AiSuperStart;

    #region AI模块
    /// <summary>
    /// Drift-mark copies already detached from the car; they stay in the scene until
    /// ClearDriftTrail destroys them.
    /// </summary>
    List<GameObject> needToDestoryTrailRenderers = new List<GameObject>();
    /// <summary>
    /// Cached drift trigger coordinates from CalDriftAI, valid for the corner whose index is stored
    /// in driftCornerIndex.
    /// </summary>
    private float cornerX;//拐点
    private float cornerZ;
    /// <summary>
    /// Starts at -1 so the first corner always gets a fresh CalDriftAI value; once it equals
    /// roadCornerIndex the cached point is reused instead of re-rolling every step.
    /// </summary>
    private int driftCornerIndex = -1;//拐点所属的路口
    #endregion
    /// <summary>
    /// Tween that eases roadMaxSpeed back down after a boost; kept so a new boost can kill it
    /// first.
    /// </summary>
    Tweener reduceSpeed;
    Vector3 tempRoadFaceRot;
    float timerCarContrl = 0;
    public float angleTarget;
    public float stateTargetAngle;

    float angleDelta = 0f;
    float stateAngleDelta = 0f;
    Vector3 stateAngle;

    Vector3 flyAngle;

    /// <summary>
    /// Seconds the car may go without road beneath it before JudgeDie reports death; reset to 1.5
    /// on a road hit and to 2 on any collision.
    /// </summary>
    public float dieWaitTime = 1.5f;

    /// <summary>
    /// Sideways push from GetHit, added to curMoveDir in UpdateSpeed and tweened back to zero.
    /// </summary>
    Vector3 hitOffset;
    #region 车头灯
    public Transform frontLight1Parent;
    public Transform frontLight2Parent;
    public Transform light1;
    public Transform light2;
    public GameObject lightPrefab;
    //预加速特效
    private ParticleSystem[] carPreSmokes;

    public Transform carBox;
    /// <summary>
    /// True while the landing bounce in CarBoxReachGround runs, so CarBoxGetBack leaves the body's
    /// position tweens alone.
    /// </summary>
    public bool isShaking = false;
    #endregion

    private void Awake()
    {
        // The rigidbody is cached here because Start and every physics step use it.
        rigid = GetComponent<Rigidbody>();
        // Ground snapping starts enabled exactly when the car is configured to follow the road
        // surface.
        IsOnRoadFly = IsDriftOnRoadFace;

    }

    /// <summary>
    /// Lazily creates the floating name label from the "NameTxt" resource on first call and reuses
    /// it after that, so repeated calls only update the text.
    /// </summary>
    public void ChangePeople()
    {
        TextMesh tx;
        if (textMeshTrans == null)
        {
            tx = GameObject.Instantiate(Resources.Load<GameObject>("NameTxt")).GetComponent<TextMesh>();
            textMeshTrans = tx.transform;
        }
        else
        {
            tx = textMeshTrans.GetComponent<TextMesh>();
        }
        tx.text = aiName;
        // Parenting without keeping world position lets the label ride 4 units above the car's
        // local origin.
        tx.transform.SetParent(transform,false);
        tx.transform.localPosition = new Vector3(0, 4, 0);
    }


    /// <summary>
    /// 播放达到漂移边缘时的粒子效果
    /// </summary>
    public void PlaySmokePS()
    {
        if (smokePs != null)
        {
            for (int i = 0; i < smokePs.Length; i++)
            {
                // Looping is switched on before Play and switched off 0.01 s later by StopSmokePS,
                // so each system emits one cycle (0.5 s as set in GameReady) and then stops on its
                // own.
                smokePs[i].loop = true;
                smokePs[i].startColor = new Color(255f, 255f, 255f);
                smokePs[i].Play();
            }
        }

        StartCoroutine(StopSmokePS());
    }

    IEnumerator StopSmokePS()
    {
        yield return new WaitForSeconds(0.01f);
        if (smokePs != null)
        {
            for (int i = 0; i < smokePs.Length; i++)
            {
                smokePs[i].loop = false;
            }
        }
    }

    /// <summary>
    /// 轮胎痕迹
    /// </summary>
    public void PlayDriftTrail()
    {
        // Any previous set of marks is detached first, so each drift starts fresh copies instead
        // of extending the old ones.
        StopDriftTrail();
        if (trails != null && canPlayDriftTail)
        {
            currentTrailRenderer = new TrailRenderer[trails.Length];
            for (int i = 0; i < trails.Length; i++)
            {
                // Each wheel trail is cloned into a standalone object under DriftTrailRoot with a
                // very long lifetime, so the tyre marks stay on the road after the car moves on.
                currentTrailRenderer[i] = Instantiate(trails[i].gameObject).GetComponent<TrailRenderer>();
                currentTrailRenderer[i].transform.SetParent(DriftTrailRoot.transform, false);
                currentTrailRenderer[i].transform.position = trails[i].transform.position;
                currentTrailRenderer[i].time = 9999;
                currentTrailRenderer[i].enabled = true;
            }
        }
    }

    public void StopDriftTrail()
    {
        if (currentTrailRenderer != null && currentTrailRenderer.Length > 0)
        {
            for (int i = 0; i < currentTrailRenderer.Length; i++)
            {
                // Copies may already be destroyed by ClearDriftTrail, hence the null check before
                // detaching and queueing them for later cleanup.
                if (currentTrailRenderer[i] != null)
                {
                    currentTrailRenderer[i].transform.SetParent(null);
                    needToDestoryTrailRenderers.Add(currentTrailRenderer[i].gameObject);
                }
            }
        }
    }

    public void PlayTrail()
    {
        // Only the flag matters here: it lets the next PlayDriftTrail create marks.
        canPlayDriftTail = true;
        if (trails != null)
        {
            for (int i = 0; i < trails.Length; i++)
            {
            }
        }
    }

    public void StopTrail()
    {
        // Blocks new drift marks and hides the live wheel trails, used once the car loses contact
        // with everything.
        canPlayDriftTail = false;
        if (trails != null)
        {
            for (int i = 0; i < trails.Length; i++)
            {
                trails[i].enabled = false;
            }
        }
    }

    #region 原本代码
    void Start()
    {
        curMoveDir = transform.forward;
        // Yaw is never driven by physics; the script sets it directly through transform angles and
        // tweens.
        rigid.constraints = RigidbodyConstraints.FreezeRotationY;
        // A low, slightly forward centre of mass keeps the body from tipping when it lands or is
        // pushed.
        rigid.centerOfMass = new Vector3(0, 0.3f, 0.25f);
        stateTargetAngle = transform.eulerAngles.y;
    }

    /// <summary>
    /// Resets the car for a race and derives its tuning; must run before CarStart. Example for item
    /// ID 5, Speed 50, level 10: roadMaxSpeed = 35 + 0.2 = 35.2, rotateSpeed = 88, carContrl =
    /// 0.57, AISpeed ≈ 0.537, saftDriftDis ≈ 17.0 and its half ≈ 8.5.
    /// </summary>
    public void GameReady()
    {
        roadCornerList = GameController.Instance.mapCreater.roadCornerList;
        roadCornerIndex = 1;
        roadCorner = roadCornerList[roadCornerIndex];
        // If the state is already Invalid, SetState returns early and TurnInvalidState does not
        // run, which is why speed is also zeroed explicitly below.
        SetState(CarState.Invalid);
        if (GameData.Instance.currentLevelID < 15)
        {
            roadMaxSpeed = carItem.Speed * 0.7f + GameData.Instance.currentLevelID * 0.02f;
        }
        else
        {
            roadMaxSpeed = carItem.Speed;
        }
        rotateSpeed = carItem.ID * 1.6f + 80f;
        carContrl = 0.6f - carItem.ID * 0.006f;
        AISpeed = 0.56f - (carItem.ID - 1) * 0.0057142857f;
        saftDriftDis = AISpeed * roadMaxSpeed * 0.9f;
        halfSaftDirftDis = saftDriftDis / 2f;
        driftEndSpeed = roadMaxSpeed;
        // Higher levels get a larger AIYValue, which shrinks the random offset CalDriftAI adds to
        // each drift point, so S cars drift closest to the ideal spot.
        switch (AILevel)
        {
            case 'S':
                AIYValue = 95.25f;
                break;
            case 'A':
                AIYValue = 81;
                break;
            case 'B':
                AIYValue = 64;
                break;
            case 'C':
                AIYValue = 49;
                break;
            case 'D':
                AIYValue = 36;
                break;
        }

        curMoveSpeed = 0;
        roadNum = 0;
        isCanMove = false;

        transform.eulerAngles = new Vector3(0f, 90f, 0f);
        isDie = false;
        isFinish = false;
        stateTargetAngle = transform.eulerAngles.y;
        curMoveDir = transform.forward;
        // Wheels, smoke systems and trails are collected from the current children here, so later
        // methods that loop over these arrays rely on GameReady having run.
        carWheels = transform.GetComponentsInChildren<CarWheel>();
        smokePs = transform.GetComponentsInChildren<ParticleSystem>();
        trails = transform.GetComponentsInChildren<TrailRenderer>();
        StopWheels();
        canPlayDriftTail = false;
        for (int i = 0; i < trails.Length; i++)
        {
            trails[i].gameObject.layer = 0;
            // Zero trail time hides the trails until CarStart gives them a length.
            trails[i].time = 0;
            trails[i].enabled = false;
        }
        for (int i = 0; i < smokePs.Length; i++)
        {
            smokePs[i].gameObject.layer = 0;
            var main = smokePs[i].main;
            main.duration = 0.5f;
            smokePs[i].startLifetime = 0.5f;
        }
        //预加速2
        PreviewSmokeInit();
        #region super级AI
        // From level 14 on, S cars always and A cars with a 1-in-2 chance get a super start: smoke
        // plays 0.5 to 1.2 s after setup and CarStart immediately runs the speed boost.
        if (GameData.Instance.currentLevelID > 13)
        {
            if (AILevel.Equals('S'))
            {
                AiSuperStart = true;
            }
            if (AILevel.Equals('A') && Random.Range(0, 2) == 0)
            {
                AiSuperStart = true;
            }
            if (AiSuperStart)
            {
                TimerManager.AddDelayTimer("AiSuperStart", Random.Range(0.5f, 1.2f), (object[] args) =>
                {
                    PlaySmokePS();
                });
            }
        }
        #endregion
    }

    //重新开始之前先计算位置
    public void ContinueGame()
    {
        // Picks the last corner in list order whose inside point lies at a smaller x than the car;
        // if none does, it falls back to corner 0.
        int cornerIndex = 0;
        for (int i = 0; i < roadCornerList.Count; i++)
        {
            float currentXZ = transform.position.x;
            RoadCorner currentCorner = roadCornerList[i];
            if (currentXZ > currentCorner.insidePoint.x)
            {
                cornerIndex = i;
                continue;
            }

        }
        roadCornerIndex = cornerIndex;
        roadCorner = roadCornerList[roadCornerIndex];
        // Speed is set to full only after this call, since a state change to Invalid would zero
        // it.
        SetState(CarState.Invalid);
        curMoveSpeed = roadMaxSpeed;
        roadNum = 0;
        isCanMove = false;

        transform.eulerAngles = new Vector3(0f, 90f, 0f);
        isDie = false;
        isFinish = false;
        stateTargetAngle = transform.eulerAngles.y;
        curMoveDir = transform.forward;

        // Reuses the arrays filled by GameReady, so ContinueGame assumes GameReady ran earlier for
        // this car.
        StopWheels();
        canPlayDriftTail = false;
        for (int i = 0; i < trails.Length; i++)
        {
            trails[i].gameObject.layer = 0;
            trails[i].time = 0;
            trails[i].enabled = false;
        }
        for (int i = 0; i < smokePs.Length; i++)
        {
            smokePs[i].gameObject.layer = 0;
            var main = smokePs[i].main;
            main.duration = 0.5f;
            smokePs[i].startLifetime = 0.5f;
        }
    }

    /// <summary>
    /// Sets isStart, which is the gate that lets FixedUpdate start moving and steering the car.
    /// </summary>
    public void CarStart()
    {
        isCanMove = true;
        curMoveDir = transform.forward;
        carState = CarState.Move;
        StartWheels();
        UpdateWheelSpeed(roadMaxSpeed);
        isStart = true;
        canPlayDriftTail = true;
        for (int i = 0; i < trails.Length; i++)
        {
            trails[i].time = 0.3f;
        }
        if (AiSuperStart)
        {
            // Started by name so OnTriggerEnter can stop and restart the same coroutine.
            StartCoroutine("EndDriftAddSpeed");
        }
    }
    #endregion

    void Update()
    {
        if (textMeshTrans != null)
        {
            // Copying the camera's rotation each frame keeps the name label facing the camera.
            textMeshTrans.eulerAngles = ColorHelper.Instance.m_camera.transform.eulerAngles;
        }
    }

    /// <summary>
    /// Starts the turn from heading +x to heading -z; the resulting state is named DriftLeft and
    /// stateTargetAngle 180 is the yaw that faces -z.
    /// </summary>
    private void TurnRightAI()
    {
        if (!isStart)
        {
            return;
        }
        if (carState == CarState.Finish || carState == CarState.Die)
        {
            return;
        }
        if (carState == CarState.Fly)
        {
            Debug.Log("-----------------------------Right AI" + this.name);
            // An airborne car cannot enter a drift state, so only its yaw is tweened toward -z.
            StartCarTurn(Vector3.right, Vector3.back);
        }
        else
        {
            SetState(CarState.DriftLeft);
        }
        // Sets the start value for RotateCurDir: facing +x (yaw 90) gives 90, which the DriftLeft
        // branch counts down to 0.
        angleTarget = 180f - transform.eulerAngles.y;
        stateTargetAngle = 180f;
        PlaySmokePS();

        if (carState == CarState.DriftLeft || carState == CarState.DriftRight)
        {
            SoundControl.Instance.PlaySoundGO(gameObject, "Drift01", 1.0f);
        }
    }

    /// <summary>
    /// Mirror of TurnRightAI for the turn from -z back to +x; stateTargetAngle 90 is the yaw facing
    /// +x.
    /// </summary>
    private void TurnLeftAI()
    {
        if (!isStart)
        {
            return;
        }
        if (carState == CarState.Finish || carState == CarState.Die)
        {
            return;
        }
        if (carState == CarState.Fly)
        {
            Debug.Log("-----------------------------Left AI" + this.name);
            StartCarTurn(Vector3.back, Vector3.right);
        }
        else
        {
            SetState(CarState.DriftRight);
        }
        angleTarget = 180f - transform.eulerAngles.y;
        stateTargetAngle = 90f;
        PlaySmokePS();

        if (carState == CarState.DriftLeft || carState == CarState.DriftRight)
        {
            SoundControl.Instance.PlaySoundGO(gameObject, "Drift01", 1.0f);
        }
    }

    /// <summary>
    /// Time.deltaTime inside FixedUpdate is the fixed step, so all per-step movement below advances
    /// at the physics rate.
    /// </summary>
    void FixedUpdate()
    {
        if (!isStart)
        {
            return;
        }

        CarDrift(Time.deltaTime);

        //AI控制转弯
        if (isStart)
        {
            // Once the index passes the last corner, steering stops and the car keeps its current
            // state.
            if (roadCornerIndex <= roadCornerList.Count - 1)
            {
                // Type 0 corners are approached along +x and trigger a right-hand turn; other
                // types are approached along -z.
                if (roadCorner.turnCornerType == 0)
                {
                    // A car still drifting from the previous corner turns at the midpoint between
                    // the previous and current inside points, since there is no straight on which
                    // to use a planned drift point.
                    if (carState == CarState.DriftLeft || carState == CarState.DriftRight)
                    {
                        float rightCornerX = transform.position.x;
                        float rightCheckCornerX = roadCorner.insidePoint.x;
                        RoadCorner lastCorner = roadCornerList[roadCornerIndex - 1];
                        float lastCornerz = lastCorner.insidePoint.x;
                        if (rightCornerX >= (rightCheckCornerX + lastCornerz) / 2)
                        {
                            roadCornerIndex++;
                            if (roadCornerIndex <= roadCornerList.Count - 1)
                            {
                                roadCorner = roadCornerList[roadCornerIndex];
                            }
                            TurnRightAI();
                        }
                    }
                    else
                    {
                        // Otherwise a random drift point is rolled once per corner and the turn
                        // starts as soon as the car passes it.
                        if (driftCornerIndex != roadCornerIndex)
                        {
                            driftCornerIndex = roadCornerIndex;
                            cornerX = CalDriftAI(0);
                        }
                        if (transform.position.x > cornerX)
                        {
                            roadCornerIndex++;
                            if (roadCornerIndex <= roadCornerList.Count - 1)
                            {
                                roadCorner = roadCornerList[roadCornerIndex];
                            }
                            TurnRightAI();
                        }
                    }
                }
                else
                {
                    //超过折线点进行转弯
                    if (carState == CarState.DriftLeft || carState == CarState.DriftRight)
                    {
                        // Same scheme along z, with the comparisons flipped because the car
                        // travels toward smaller z.
                        float leftCornerz = transform.position.z;
                        float leftCheckCornerz = roadCorner.insidePoint.z;
                        RoadCorner lastCorner = roadCornerList[roadCornerIndex - 1];
                        float lastCornerz = lastCorner.insidePoint.z;
                        if (leftCornerz <= (leftCheckCornerz + lastCornerz)/2)
                        {
                            roadCornerIndex++;
                            if (roadCornerIndex <= roadCornerList.Count - 1)
                            {
                                roadCorner = roadCornerList[roadCornerIndex];
                            }
                            TurnLeftAI();
                        }
                    }
                    else
                    {
                        if (driftCornerIndex != roadCornerIndex)
                        {
                            driftCornerIndex = roadCornerIndex;
                            cornerZ = CalDriftAI(1);
                        }
                        if (transform.position.z < cornerZ)
                        {
                            roadCornerIndex++;
                            if (roadCornerIndex <= roadCornerList.Count - 1)
                            {
                                roadCorner = roadCornerList[roadCornerIndex];
                            }
                            TurnLeftAI();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// AI计算漂移点
    /// </summary>
    /// <param name="driftDir">0=右侧漂,1=左侧漂</param>
    /// <returns></returns>
    private float CalDriftAI(int driftDir)
    {
        // Returns the coordinate at which to start drifting for the current corner. Example,
        // driftDir 0: inside x 100, saftDriftDis 17, road width 10 gives standard point 100 - (17
        // - 5) = 88. A squared roll of 25 with AIYValue 36 gives addDir = 25/36 * 8.5 ≈ 5.9, so
        // the result is 82.1 or 93.9. With AIYValue 95.25 the same roll gives only ≈ 2.2.
        saftDriftDis = AISpeed * roadMaxSpeed * 0.9f;
        halfSaftDirftDis = saftDriftDis / 2f;
        float standardCorner = driftDir == 0 ? roadCorner.insidePoint.x - (saftDriftDis - 0.5f * roadCorner.roadWidth) : roadCorner.insidePoint.z + (saftDriftDis - 0.5f * roadCorner.roadWidth);
        // Random.Range(0, 2) returns 0 or 1, choosing whether the offset makes the drift start
        // early or late.
        int plusOrMunium = Random.Range(0, 2);
        float random = Random.Range(0f, 10f);
        // Squaring a uniform value in 0..10 spreads it over 0..100 with small values more likely;
        // values up to AIYValue map to an offset under half the safe distance, and larger ones to
        // between half and the full distance.
        random = random * random;
        float addDir;
        if (random <= AIYValue)
        {
            addDir = (random / AIYValue) * halfSaftDirftDis;
        }
        else
        {
            addDir = halfSaftDirftDis + (((random - AIYValue) / (100 - AIYValue)) * (halfSaftDirftDis));
        }
        if (plusOrMunium == 0)
        {
            return driftDir == 0 ? standardCorner - addDir : standardCorner + addDir;
        }
        else
        {
            return driftDir == 0 ? standardCorner + addDir : standardCorner - addDir;
        }
    }

    /// <summary>
    /// Speed boost sequence: raises the cap to 1.5 × driftEndSpeed (35.2 becomes 52.8), recoils the
    /// body, eases it back after 0.5 s, then after a further 1.5 s tweens the cap back down over
    /// 0.5 s.
    /// </summary>
    IEnumerator EndDriftAddSpeed()
    {
        SoundControl.Instance.PlaySoundGO(gameObject, "SpeedUp2", 1.0f);
        PlayAddSpeedEffect();


        // An earlier boost's decay tween is killed so it cannot pull roadMaxSpeed down in the
        // middle of this boost.
        if (reduceSpeed != null)
            reduceSpeed.Kill();
        roadMaxSpeed = driftEndSpeed + driftEndSpeed * 0.5f;
        CarBoxAddSpeed();
        yield return new WaitForSeconds(0.5f);
        carBox.DOLocalMove(new Vector3(0f, 0, 0), 1f);
        yield return new WaitForSeconds(1.5f);
        reduceSpeed = DOTween.To(() => roadMaxSpeed, x => roadMaxSpeed = x, driftEndSpeed, 0.5f).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Per-step pipeline: the state-specific handler first, then movement, ground following, tilt
    /// limits and the death check, which run in every state.
    /// </summary>
    private void CarDrift(float timedelta)
    {
        switch (carState)
        {
            case CarState.Invalid:
                break;
            case CarState.Move:
                CarMoveState(timedelta);
                break;
            case CarState.DriftLeft:
                CarDriftState(timedelta);
                break;
            case CarState.DriftRight:
                CarDriftState(timedelta);
                break;
            case CarState.Fly:
                CarFlyState(timedelta);
                break;
            case CarState.Die:
                break;
            case CarState.Finish:
                break;
        }
        UpdateSpeed();
        DriftOnRoadFace();
        SureRotation();
        CheckDie();
    }

    /// <summary>
    /// 可落地的悬空滑行
    /// </summary>
    void DriftOnRoadFace()
    {
        // Skipped once the car is dead, finished or not yet started, since isCanMove is false
        // then.
        if (!isCanMove)
            return;

        if (IsDriftOnRoadFace && IsOnRoadFly)
        {
            Vector3 rayCast = new Vector3(transform.position.x, transform.position.y + 1, transform.position.z);
            Ray ray = new Ray(rayCast, Vector3.down);
            RaycastHit hit;
            // The ray starts 1 unit above the car so it still hits road the car has sunk slightly
            // into; it only sees the Road layer.
            if (Physics.Raycast(ray, out hit, 500.0f, LayerMask.GetMask("Road")))
            {
                transform.position = new Vector3(transform.position.x, hit.point.y, transform.position.z);
            }
            else
            {
                IsOnRoadFly = false;
            }
        }
    }

    /// <summary>
    /// 漂移状态
    /// </summary>
    /// <param name="timedelta"></param>
    private void CarDriftState(float timedelta)
    {
        // A stopped car cannot follow an arc, since the radius would be zero, so it drops back to
        // Move.
        if (curMoveSpeed == 0)
        {
            carState = CarState.Move;
            return;
        }

        float moveDis = curMoveSpeed * timedelta;
        float radiu = curMoveSpeed * carContrl;
        // Speed cancels out, so the step angle is dt / carContrl: with dt 0.02 and carContrl 0.57
        // it is ≈ 0.035 rad, and a 90° turn takes about π/2 × 0.57 ≈ 0.9 s.
        float rad = ((carState == CarState.DriftLeft) ? 1 : -1) * moveDis / radiu;
        carRadian = rad;
        if (!IsDirftModelRot)
        {
            curMoveDir = RotateByY2(curMoveDir, rad);
            //转弯结束判断
            EndDrift();
        }
        else
        {
            RotateCurDir();
        }
    }
    /// <summary>
    /// Rotates dir about the Y axis by rad in the XZ plane. A positive angle turns +x toward -z
    /// (1,0,0 becomes x = cos, z = -sin), and a negative angle turns -z toward +x.
    /// </summary>
    private static Vector3 RotateByY2(Vector3 dir, float rad)
    {
        float cos = (float)Math.Cos(rad);
        float sin = (float)Math.Sin(rad);
        float z = dir.z;
        dir.z = dir.z * cos - dir.x * sin;
        dir.x = z * sin + dir.x * cos;
        return dir;
    }

    private void CarMoveState(float timedelta)
    {
        // Move direction follows the body's facing, so turn tweens and the yaw easing below both
        // steer the car.
        curMoveDir = transform.forward;
        if (carState == CarState.Move)
        {
            // Eases the yaw toward the target at 20° per second without overshooting: from 175 to
            // 180 takes 0.25 s.
            if (transform.eulerAngles.y != stateTargetAngle)
            {
                stateAngle = transform.eulerAngles;
                if (stateAngle.y > stateTargetAngle)
                {
                    stateAngle.y -= 20f * timedelta;
                    if (stateAngle.y < stateTargetAngle)
                    {
                        stateAngle.y = stateTargetAngle;
                    }
                }
                else
                {
                    stateAngle.y += 20f * timedelta;
                    if (stateAngle.y > stateTargetAngle)
                    {
                        stateAngle.y = stateTargetAngle;
                    }
                }
                transform.eulerAngles = stateAngle;
            }
        }
        AddMoveSpeed(timedelta);
    }

    private void AddMoveSpeed(float timedelta)
    {
        if (curMoveSpeed < roadMaxSpeed)
        {
            // Accelerates at 1.5 × roadMaxSpeed per second, reaching full speed from rest in 2/3
            // s; the clamp also pulls speed down when a boost's cap decays.
            curMoveSpeed += ((roadMaxSpeed / (2f / 3f)) * timedelta);
        }
        if (curMoveSpeed > roadMaxSpeed)
        {
            curMoveSpeed = roadMaxSpeed;
        }
    }

    private void CarFlyState(float timedelta)
    {
        // In flight the nose is raised pitch (negative x) and is brought down faster the steeper
        // it is: at -30° the rate is 50° per second, and it is bounded to 30..450° per second.
        flyAngle = MyExtension.ClampAngle180(transform.eulerAngles);
        if (carState == CarState.Fly && flyAngle.x < 0)
        {
            flyAngle.x += (Mathf.Clamp((-flyAngle.x / 60f) * 100f, 30f, 450f)) * timedelta;
            flyAngle.x = Mathf.Clamp(flyAngle.x, -60, 25);
            transform.eulerAngles = flyAngle;
        }
        flyAngle.z = 0;
        // Cars that follow the road surface get a tighter nose-down limit of 5° while airborne.
        if (carState == CarState.Fly && IsDriftOnRoadFace)
        {
            flyAngle.x = Mathf.Clamp(flyAngle.x, -60, 5);
            transform.eulerAngles = flyAngle;
        }
    }

    /// <summary>
    /// Angle-driven steering: curMoveDir = (sin a, ·, -cos a), so a = 0 points along -z and a = 90
    /// along +x. DriftLeft counts a down to 0 and DriftRight counts it up to 90, switching to Move
    /// at the end; at 88° per second a 90° turn takes about 1 s.
    /// </summary>
    private void RotateCurDir()
    {
        if (carState == CarState.DriftLeft)
        {
            angleTarget -= (rotateSpeed) * Time.deltaTime;
            if (angleTarget <= 0)
            {
                angleTarget = 0;
                carState = CarState.Move;
            }
            curMoveDir.z = -(float)Math.Cos(Math.PI * angleTarget / 180.0f);
            curMoveDir.x = (float)Math.Sin(Math.PI * angleTarget / 180.0f);
        }
        if (carState == CarState.DriftRight)
        {
            angleTarget += (rotateSpeed) * Time.deltaTime;
            if (angleTarget >= 90)
            {
                angleTarget = 90;
                carState = CarState.Move;
            }
            curMoveDir.z = -(float)Math.Cos(Math.PI * angleTarget / 180.0f);
            curMoveDir.x = (float)Math.Sin(Math.PI * angleTarget / 180.0f);
        }
    }

    /// <summary>
    /// 判断漂移是否结束
    /// </summary>
    private bool EndDrift()
    {
        // Ends a DriftLeft once the direction has no +x left, and a DriftRight once it has no -z
        // left; the state is set directly, so ApplyState does not run, and the body lean is
        // released.
        float target = 0;
        if (carState == CarState.DriftLeft)
        {
            if (curMoveDir.x > target)
            {
                return (curMoveDir.x - target) < 0.05f;
            }
            else
            {
                carState = CarState.Move;
                CarBoxGetBack(false);
            }
        }
        if (carState == CarState.DriftRight)
        {
            if (curMoveDir.z < target)
            {
                return (target - curMoveDir.z) < 0.05f;
            }
            else
            {
                carState = CarState.Move;
                CarBoxGetBack(false);
            }
        }

        return true;
    }

    private void SetState(CarState carstate, bool iscollider = false)
    {
        // Re-entering the current state is ignored, and Finish can only be set by Finish().
        if (carState == carstate || carstate == CarState.Finish)
        {
            return;
        }

        // Entering a drift from a landing skips the body lean, since CarBoxReachGround plays its
        // own landing animation.
        if (!iscollider)
        {
            if (carstate == CarState.DriftLeft)
            {
                CarBoxOffset(true);
            }
            else if (carstate == CarState.DriftRight)
            {
                CarBoxOffset(false);
            }
        }

        // Leaving a drift kills any yaw tween still running so it cannot fight the new state.
        if (carState == CarState.DriftLeft || carState == CarState.DriftRight)
        {
            StopCarTurn();
        }
        lastState = carState;
        carState = carstate;
        ApplyState();
    }

    private void ApplyState()
    {
        switch (carState)
        {
            case CarState.Invalid:
                TurnInvalidState();
                break;
            case CarState.Move:
                TurnMoveState();
                break;
            case CarState.DriftLeft:
                TurnDriftLeftState();
                break;
            case CarState.DriftRight:
                TurnDriftRightState();
                break;
            case CarState.Fly:
                TurnFlyState();
                break;
            case CarState.Die:
                TurnDieState();
                break;
            case CarState.Finish:
                TurnFinishState();
                break;
        }
    }

    private void TurnMoveState()
    {
        SureRotateY();
    }

    private void TurnDriftLeftState()
    {
        StartCarTurn(Vector3.right, Vector3.back);
    }

    private void TurnDriftRightState()
    {
        StartCarTurn(Vector3.back, Vector3.right);
    }

    private void TurnFlyState()
    {
        curMoveDir.y = 0;
    }

    private void TurnDieState()
    {
        isCanMove = false;
    }

    private void TurnFinishState()
    {
        isCanMove = false;
    }

    private void TurnInvalidState()
    {
        curMoveSpeed = 0;
    }

    /// <summary>
    /// Snaps yaw to one of the two course headings: 90 when the forward's projection on +x is
    /// smaller than on -z, otherwise 180.
    /// </summary>
    private void SureRotateY()
    {
        Debug.Log("++++");

        float forward = Vector3.Dot(transform.forward, Vector3.right);
        float forward2 = Vector3.Dot(transform.forward, Vector3.back);
        Vector3 angle = transform.eulerAngles;

        if (forward < forward2)//right
        {
            angle.y = 90;
        }
        else
        {
            angle.y = 180;
        }

        Debug.Log(forward + "-" + forward2);

        transform.eulerAngles = angle;
    }

    private void UpdateSpeed()
    {
        if (isCanMove)
        {
            // Dividing by the cosine of the pitch lengthens the step on slopes (30° gives ×1.155);
            // velocity is zeroed so physics adds nothing to the scripted move.
            float dis = curMoveSpeed * Time.deltaTime;
            // While flying or finished, the car is left to the rigidbody velocity or to the finish
            // tween instead.
            if (carState != CarState.Fly && carState != CarState.Finish)
            {
                dis = dis / Mathf.Cos(Mathf.PI * transform.eulerAngles.x / 180.0f);
                rigid.velocity = Vector3.zero;
                transform.Translate((curMoveDir + hitOffset) * dis, Space.World);
            }
        }
    }

    /// <summary>
    /// 确保漂移时前面不下凹，限制转弯
    /// </summary>
    private void SureRotation()
    {
        // Limits pitch to -85..40 and roll to -45..45 by rotating back by exactly the overshoot; a
        // pitch of 50 rotates by -10.
        Vector3 rota = MyExtension.ClampAngle180(transform.eulerAngles);
        float xAdjust = 0;
        float zAdjust = 0;
        if (rota.x > 40)
        {
            xAdjust = 40 - rota.x;
        }
        else if (rota.x < -85)
        {
            xAdjust = -85 - rota.x;
        }
        if (rota.z > 45)
        {
            zAdjust = 45 - rota.z;
        }
        else if (rota.z < -45)
        {
            zAdjust = -45 - rota.z;
        }
        if (xAdjust != 0 || zAdjust != 0)
        {
            transform.Rotate(xAdjust, 0, zAdjust);
        }
    }

    private void StartWheels()
    {
        for (int i = 0; i < carWheels.Length; i++)
        {
            carWheels[i].StartTurn();
        }
    }
    private void StopWheels()
    {
        for (int i = 0; i < carWheels.Length; i++)
        {
           carWheels[i].StopTurn();
        }
    }

    private void UpdateWheelSpeed(float speed)
    {
        for (int i = 0; i < carWheels.Length; i++)
        {
            carWheels[i].UpdateSpeed(speed);
        }
    }

    private void StartCarTurn(Vector3 fromDir, Vector3 targetDir)
    {
        StopCarTurn();
        // Tweens a copy of the current yaw to the heading of targetDir with an OutBack overshoot;
        // the update writes the yaw and zeroes roll each frame unless the car has finished.
        float startRot = transform.eulerAngles.y;
        if (startRot == MyExtension.ForwardToAngle(targetDir).y)
            return;
        turnTweener = DOTween.To(() => startRot, (v) => { startRot = v; },
            MyExtension.ForwardToAngle(targetDir).y, turnTime).SetEase(Ease.OutBack, 1.7f)
            .OnUpdate(() =>
            {
                if (carState != CarState.Finish)
                {
                    Vector3 vc = transform.eulerAngles;
                    vc.y = startRot;
                    vc.z = 0;
                    transform.eulerAngles = vc;
                }
            });
    }
    public void StopCarTurn()
    {
        if (turnTweener != null)
            turnTweener.Kill();
    }

    private void OnCollisionExit(Collision collision)
    {
        // Only when the last contact leaves does the car count as airborne; the counter is clamped
        // at zero.
        roadNum--;
        if (roadNum <= 0)
        {
            roadNum = 0;
            StopCarTurn();
            if (carState != CarState.Die && !isFinish)
            {
                SetState(CarState.Fly);
                //有些车是腾空直接掉下去的
                StopDriftTrail();
                lastLeavePos = transform.position;
            }
            curMoveDir.y = 0;
            // Forward momentum is handed to the rigidbody so the car keeps flying after
            // UpdateSpeed stops translating it.
            rigid.velocity = transform.forward * curMoveSpeed;
            StopTrail();
        }
    }

    private void OnCollisionEnter(Collision collision)
    {

        // Any landing cancels a pending "CheckDie" timer registered elsewhere.
        TimerManager.Destroy("CheckDie");
        IsOnRoadFly = true;
        // On the first contact after being airborne, the drift state is chosen from the last
        // planned heading: stateTargetAngle 180 means heading -z, so DriftLeft.
        if (roadNum <= 0)
        {
            curMoveDir = transform.forward;
            StopCarTurn();
            //判断进入哪个状态
            if (stateTargetAngle == 180)
            {
                SetState(CarState.DriftLeft, true);
            }
            else
            {
                SetState(CarState.DriftRight, true);
            }
            PlayTrail();
            CarBoxReachGround();
        }
        roadNum++;
        rigid.velocity = Vector3.zero;
        dieWaitTime = 2;
        if (collision.gameObject.GetComponent<EndPoint>() != null)
        {
            // The end point counts only when the car reaches it at or above height 0.
            if (transform.position.y >= 0)
            {
                Finish();
            }
        }
        if (collision.gameObject.GetComponent<Hinder>() != null)
        {
            // Obstacles only bump the car above speed 10, and then hard: push strength 2 and speed
            // dropped to 4.
            if (curMoveSpeed > 10)
            {
                GetHit(collision.contacts[0].point, 2, true);
            }
        }
        if (collision.gameObject.GetComponent<CarControllerAI>())
        {
            GetHit(collision.contacts[0].point);
        }
        if (collision.gameObject.GetComponent<CarController>())
        {
            GetHit(collision.contacts[0].point);
        }
        // Hitting the end plane kills the car at once with the same sequence CheckDie uses,
        // including handing it to MapCreater.MultiAIContinue.
        if (collision.gameObject.GetComponent<PlaneEnd>() != null)
        {
            SetState(CarState.Die);
            isStart = false;
            isDie = true;
            
            Debug.Log("失败，死亡");
            
            #region 进度条功能
            canPlayDriftTail = false;
            for (int i = 0; i < trails.Length; i++)
            {
                trails[i].time = 0;
                trails[i].enabled = false;
            }
            this.gameObject.SetActive(false);
            if (mapCreater != null)
            {
                mapCreater.MultiAIContinue(this);
            }
            #endregion
        }
    }

    /// <summary>
    /// 碰撞到物体震动
    /// </summary>
    public void GetHit(Vector3 hitPoint, float hitSpeed = 0.2f, bool reduceSpeed = false)
    {
        // The push points from the hit point toward the car, scaled by hitSpeed, and is added to
        // the per-distance direction in UpdateSpeed.
        Vector3 temphitOffset = (transform.position - hitPoint).normalized * hitSpeed;
        // The timer key includes the instance ID, so each car keeps at most one pending hit and a
        // newer hit replaces it.
        TimerManager.Destroy("delayReduceSpeed" + this.gameObject.GetInstanceID());
        TimerManager.AddDelayTimer("delayReduceSpeed" + this.gameObject.GetInstanceID(), 0.02f, (object[] args) =>
        {
            // The callback can fire after the car is destroyed; Unity's overloaded comparison
            // makes this false then.
            if (this != null)
            {
                hitOffset = temphitOffset;
                DOTween.To(() => hitOffset, x => hitOffset = x, Vector3.zero, 1.0f).SetEase(Ease.OutQuad);
                if (reduceSpeed)
                {
                    curMoveSpeed = 4;
                }
            }
        });
    }

    void OnTriggerEnter(Collider other)
    {
        if (gameModel == GameModel.Infinite)
        {
            // 氪金币，钻石
            if (other.gameObject.GetComponent<CoinInScene>() != null)
            {
                SoundControl.Instance.PlaySound("CoinGet", 1.0f);
                other.gameObject.GetComponent<CoinInScene>().Eat();
                EndLessMapCreater.Instance.getCoin += 50 * GameData.Instance.coinSpeed;
            }
            if (other.gameObject.GetComponent<DiamondInScene>() != null)
            {
                SoundControl.Instance.PlaySound("DiamondGet", 1.0f);
                other.gameObject.GetComponent<DiamondInScene>().Eat();
                EndLessMapCreater.Instance.getDiamond++;
            }
            GameController.EventDispatcher.DispatchEvent<double>("event_updatecoin", GameData.Instance.coinNum);
        }
        // Any trigger whose name contains "SS" restarts the boost from its beginning instead of
        // stacking a second copy.
        if (other.name.Contains("SS"))
        {
            StopCoroutine("EndDriftAddSpeed");
            StartCoroutine("EndDriftAddSpeed");
        }
    }

    public bool JudgeDie()
    {
        // Road below resets the grace time; with none, dieWaitTime counts down and death is
        // reported once it reaches zero (75 fixed steps of 0.02 s from 1.5).
        Vector3 rayCast = new Vector3(transform.position.x, transform.position.y + 1, transform.position.z);
        Ray ray = new Ray(rayCast, Vector3.down);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 500.0f, LayerMask.GetMask("Road")))
        {
            dieWaitTime = 1.5f;
            if (carState == CarState.Move)
            {
                IsOnRoadFly = true;
            }
            return false;
        }
        else
        {
            dieWaitTime -= Time.deltaTime;
            if (dieWaitTime <= 0)
            {
                return true;
            }
        }

        return false;
    }

    public void CheckDie()
    {
        // Dead or finished cars are never re-checked; dying deactivates the object and passes the
        // car to MapCreater.MultiAIContinue.
        if (!isDie && !isFinish && JudgeDie())
        {
            SetState(CarState.Die);
            isStart = false;
            isDie = true;
            
            Debug.Log("失败，死亡");
            #region 进度条功能
            canPlayDriftTail = false;
            for (int i = 0; i < trails.Length; i++)
            {
                trails[i].time = 0;
                trails[i].enabled = false;
            }
            this.gameObject.SetActive(false);
            if (mapCreater != null)
            {
                mapCreater.MultiAIContinue(this);
            }
            #endregion
        }
    }

    public void Finish()
    {
        // The guard keeps a second end-point contact from claiming another rank.
        if (!isFinish)
        {
            isStart = false;
            isFinish = true;
            isCanMove = false;
            carState = CarState.Finish;
            FinishAnim();
        }
    }

    private void FinishAnim()
    {
        Vector3 backDir;
        if (finishAngle == 180)
        {
            backDir = Vector3.back * Random.Range(7f, 10f);
        }
        else
        {
            backDir = Vector3.right * Random.Range(7f, 10f);
        }
        // Takes the shared MultiRank counter as this car's place, then advances it for the next
        // car to finish.
        this.rank = GameController.Instance.MultiRank;
        GameController.Instance.MultiRank++;
        GameController.Instance.rankNameList.Add(this.aiName);
        if (GameController.Instance.isDiaplayResult)
            (UIManager.Instance.GetPanel(PanelType.MultiResultPanel) as MultiResultPanel).DisplayAIRank(this.rank, this.aiName);
        
        // The car spins to face opposite finishAngle and slides 7 to 10 units, then stops its
        // wheels and trails.
        transform.DORotate(new Vector3(transform.eulerAngles.x, finishAngle + 180, transform.eulerAngles.z), 0.5f, RotateMode.Fast).SetEase(Ease.OutBack);
        CarBoxGetBack(false);
        transform.DOMove(transform.position + backDir, 1f).OnComplete(() =>
        {
            rigid.velocity = Vector3.zero;
            StopWheels();
            for (int i = 0; i < trails.Length; i++)
            {
                trails[i].time = 0;
            }
        });
    }

    void OnDisable()
    {
        // The contact counter is cleared because a disabled object receives no collision exit
        // events.
        roadNum = 0;
    }

    /// <summary>
    /// Rebuilds the two headlight instances under the model's CarLight child and moves them up
    /// beside it, hidden.
    /// </summary>
    public void InitLight()
    {
        Transform light = transform.GetChild(0).Find("CarLight");
        if (light1 != null)
        {
            // DestroyImmediate removes the old instances at once, so a repeated call leaves no
            // duplicates even within one frame.
            DestroyImmediate(light1.gameObject);
        }
        if (light2 != null)
        {
            DestroyImmediate(light2.gameObject);
        }

        frontLight1Parent = light.Find("Front1");
        frontLight2Parent = light.Find("Front2");

        light1 = GameObject.Instantiate(lightPrefab, frontLight1Parent, false).transform;
        light2 = GameObject.Instantiate(lightPrefab, frontLight2Parent, false).transform;
        light1.SetParent(light.parent);
        light2.SetParent(light.parent);

        light1.gameObject.SetActive(false);
        light2.gameObject.SetActive(false);
    }

    public void SetLightStateByAnim(bool lightstate)
    {
        
        int floatValue = 0;
        // The dummy 0→1 int tween only serves as a one-second delay before the lights are
        // switched.
        DOTween.To(() => floatValue, x => floatValue = x, 1, 1f).OnComplete(() =>
        {
            // Both lights are created together in InitLight, so checking light1 covers light2.
            if (light1 != null)
            {
                light1.gameObject.SetActive(lightstate);
                light2.gameObject.SetActive(lightstate);
            } 
        });

    }

    public void SetLightStateNoAnim(bool lightstate)
    {
        if (light1 != null)
        {
            light1.gameObject.SetActive(lightstate);
            light2.gameObject.SetActive(lightstate);
        }
    }

    #region 预加速
    /// <summary>
    /// 预加速初始化
    /// </summary>
    private void PreviewSmokeInit()
    {
        // Moves the pre-boost particle systems out from under CarLight to its parent at double
        // scale; without a CarLight child, carPreSmokes stays unset.
        if(transform.GetChild(0).Find("CarLight") != null)
        {
            Transform light = transform.GetChild(0).Find("CarLight");
            carPreSmokes = light.GetComponentsInChildren<ParticleSystem>();

            for (int i = 0; i < carPreSmokes.Length; i++)
            {
                carPreSmokes[i].transform.parent = light.parent;
                carPreSmokes[i].transform.localScale = Vector3.one * 2;
            }
        }
    }
    /// <summary>
    /// 播放3S预加速特效
    /// </summary>
    private void PlayAddSpeedEffect()
    {
        // The pending stop is cancelled and restarted, so a boost during an active effect keeps it
        // running for a full 1.5 s from now.
        StopCoroutine("StopAddSpeedEffect");
        for (int i = 0; i < carPreSmokes.Length; i++)
        {
            carPreSmokes[i].Stop();
            carPreSmokes[i].loop = true;
            carPreSmokes[i].Play();
        }
        StartCoroutine("StopAddSpeedEffect");
    }

    IEnumerator StopAddSpeedEffect()
    {
        yield return new WaitForSeconds(1.5f);
        for (int i = 0; i < carPreSmokes.Length; i++)
        {
            carPreSmokes[i].loop = false;
            carPreSmokes[i].Stop();
        }
    }
    #endregion
    #region 车身震动接口
    /// <summary>
    /// 车身进弯震动
    /// </summary>
    /// <param name="isRight"></param>
    public void CarBoxOffset(bool isRight)
    {

        // Entering a drift also starts fresh tyre marks; DriftLeft passes true and DriftRight
        // false.
        PlayDriftTrail();
        //车偏移动画
        carBox.DOKill();
        carFBXRoot.DOKill();
        if (isRight)
        {
            carBox.DOLocalRotate(new Vector3(-10f, 10f, -10f), 1f);
            // A model with zero rest rotation leans by yaw; one with a rest rotation leans by
            // roll, ±50° on top of that rest rotation.
            if (startRotate.Equals(Vector3.zero))
            {
                carFBXRoot.DOLocalRotate(new Vector3(0f, 50f, 0f) + startRotate, 0.3f);
            }
            else
            {
                carFBXRoot.DOLocalRotate(new Vector3(0f, 0f, 50f) + startRotate, 0.3f);
            }
            
            
        }
        else
        {
            if (startRotate.Equals(Vector3.zero))
            {
                carFBXRoot.DOLocalRotate(new Vector3(0f, -50f, 0f) + startRotate, 0.3f);
            }
            else
            {
                carFBXRoot.DOLocalRotate(new Vector3(0f, 0f, -50f) + startRotate, 0.3f);
            }
            carBox.DOLocalRotate(new Vector3(-10f, -10f, 10f), 1f);
        }
    }

    /// <summary>
    /// 加速震动
    /// </summary>
    public void CarBoxAddSpeed()
    {
        // Resets lean and marks before the recoil, then pulls the body back 0.12 units;
        // EndDriftAddSpeed eases it forward again after 0.5 s.
        CarBoxGetBack(true);
        carBox.DOKill();

        carBox.DOLocalMove(new Vector3(0f, 0f, -0.12f), 0.2f);
        carBox.DOLocalRotate(new Vector3(0, 0, 0), 1f);
    }

    /// <summary>
    /// 起飞的震动结束
    /// </summary>
    public void CarBoxReachGround()
    {
        // Landing bounce: back 0.12, forward 0.12, back 0.06, then rest, 0.1 s each.
        carBox.DOKill();
        isShaking = true;
        carBox.DOLocalMove(new Vector3(0f, 0f, -0.12f), 0.1f).OnComplete(() =>
        {
            carBox.DOLocalMove(new Vector3(0f, 0f, 0.12f), 0.1f).OnComplete(() =>
            {
                carBox.DOLocalMove(new Vector3(0f, 0f, -0.06f), 0.1f).OnComplete(() =>
                {
                    carBox.DOLocalMove(new Vector3(0f, 0f, 0f), 0.1f);
                    isShaking = false;
                });
            });
        });
    }

    /// <summary>
    /// car回归本位
    /// </summary>
    public void CarBoxGetBack(bool imedly)
    {
        // Releasing the lean also ends the current tyre marks.
        StopDriftTrail();
        // During the landing bounce the position chain is left running and only the rotations are
        // reset.
        if (!isShaking)
        {
            carBox.DOKill();
        }
        carFBXRoot.DOKill();
        if (!isShaking)
        {
            carBox.DOLocalMove(new Vector3(0f, 0f, 0f), 0.5f);
        }
        carBox.DOLocalRotate(new Vector3(0, 0, 0), 0.5f);
        carFBXRoot.DOLocalRotate(startRotate, 1f);
    }
    /// <summary>
    /// 清除车留下的多余残影
    /// </summary>
    public void ClearDriftTrail()
    {
        // Detaches any active marks first so they are destroyed along with the older ones.
        StopDriftTrail();
        if (needToDestoryTrailRenderers != null && needToDestoryTrailRenderers.Count > 0)
        {
            foreach (GameObject go in needToDestoryTrailRenderers)
            {
                Destroy(go);
            }
            needToDestoryTrailRenderers.Clear();
        }
    }
    #endregion
}
