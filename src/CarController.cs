/*
 * Moves a player car along a drift track and reacts to its contacts, pickups, boosts and death.
 * Pressing space or the mouse button aims the car at 180° yaw in the DriftLeft state, and
 * releasing aims it at 90° in the DriftRight state. Each physics step, CarDrift runs the step for
 * the current state, then translates the car, snaps it to the road, limits tilt and checks for
 * death. Collision enter and exit keep a count of road contacts: at zero the car switches to Fly
 * under physics velocity, and the next contact lands it in a drift. GameReady, InfiniteGameReady
 * or ContinueGame resets the car before CarStart sets isStart, which gates both FixedUpdate and
 * gameplay input. DOTween tweens on carBox and carFBXRoot add the visual lean, jolt and boost
 * pull-back.
 */
using DG.Tweening;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarController : MonoBehaviour
{
    public CarItem carItem;
    public MapCreater mapCreater;
    public CarChallengeControl carChallenge;
    private GameCameraFllow gameCamFollow;
    public Transform heartTrans;
    /// <summary>
    /// Gates the translation in UpdateSpeed and the road snapping. It becomes true only in CarStart
    /// and is cleared by the ready methods and by the Die and Finish states.
    /// </summary>
    private bool isCanMove;//是否可以移动
    /// <summary>
    /// A world-space heading that UpdateSpeed moves the car along each step. Drift steering
    /// rewrites it, and readying or landing resets it to transform.forward.
    /// </summary>
    public Vector3 curMoveDir;//当前方向

    //车上一次离开的位置
    public Vector3 lastLeavePos;
    public Vector3 continuePos;

    [HideInInspector]public Vector3 originPos;
    [HideInInspector]
    public Rigidbody rigid;
    /// <summary>
    /// The yaw tween created by StartCarTurn. StopCarTurn kills it before a new turn starts, so two
    /// turn tweens never write yaw at once.
    /// </summary>
    private Tweener turnTweener = null;
    public float turnTime;
    /// <summary>
    /// Degrees per second used by RotateCurDir. The ready methods overwrite it with ID*1.6+80, so
    /// car ID 10 gives 96.
    /// </summary>
    public float rotateSpeed = 150;

    public float curMoveSpeed;//当前速度
    /// <summary>
    /// Sets the turn radius in CarDriftState, where a smaller value turns faster. The ready methods
    /// set it to 0.6-ID*0.006, so ID 10 gives 0.54.
    /// </summary>
    public float carContrl;   //车控
    public float carRadian;
    /// <summary>
    /// When false, drift steering rotates curMoveDir by a radian step and EndDrift ends the drift.
    /// When true, RotateCurDir steps an angle instead.
    /// </summary>
    public bool IsDirftModelRot;

    public bool IsDriftOnRoadFace = false;//是否需要在漂移状态下锁定道路面
    /// <summary>
    /// Starts as a copy of IsDriftOnRoadFace. It is cleared when the downward ray misses the road,
    /// and set again by any collision or by JudgeDie finding road while in Move.
    /// </summary>
    bool IsOnRoadFly = false;

    public CarState carState=CarState.Invalid;
    /// <summary>
    /// Holds the state that SetState replaced.
    /// </summary>
    private CarState lastState=CarState.Invalid;
    /// <summary>
    /// Counts current collision contacts: OnCollisionEnter adds one, OnCollisionExit subtracts one,
    /// and the value never goes below 0. Zero means the car is airborne, and OnDisable also resets
    /// it to zero.
    /// </summary>
    public int roadNum=0; //检测车身拌到第几块路面

    public CarWheel[] carWheels;
    public bool isDie = false;
    public bool isFinish = false;
    private bool isStart = false;

    public ParticleSystem[] smokePs;
    public TrailRenderer[] trails;

    List<RoadCorner> roadCornerList;
    /// <summary>
    /// The ready methods pick the last corner whose insidePoint.x lies below the car's x, or index
    /// 0 if none does.
    /// </summary>
    public int roadCornerIndex;//调整转弯的index
    RoadCorner roadCorner;//当前调整漂移的路口
    /// <summary>
    /// The speed cap that AddMoveSpeed accelerates toward. Boosts raise it temporarily.
    /// </summary>
    public float roadMaxSpeed;
    /// <summary>
    /// The base cap that a boost returns roadMaxSpeed to afterwards.
    /// </summary>
    public float driftEndSpeed;
    bool isDriftEndSpeed = false;

    public float finishAngle;

    public GameModel gameModel = GameModel.normal;
    [HideInInspector]
    public int rank;
    [HideInInspector]
    public int bgIndex;//5个不同的背景，随机出现

    /// <summary>
    /// Baseline particle start speed captured in GameReady. It comes from the last particle system
    /// in the child list.
    /// </summary>
    private float smokeSpeed;

    #region 车身漂移角度旋转
    public Transform carFBXRoot;//车模的根节点
    /// <summary>
    /// The rest local rotation of carFBXRoot. Whether it is zero decides whether drift lean is
    /// applied as yaw or as roll.
    /// </summary>
    public Vector3 startRotate;
    [HideInInspector]
	public int continueTimes = 2;
	#endregion
	public GameObject DriftTrailRoot;//漂移Trailroot
    TrailRenderer[] currentTrailRenderer = null;//当前持续播放的trail
    bool canPlayDriftTail;
    bool isready;
    /// <summary>
    /// True for 0.5 s after CarStart. Releasing the input inside this window triggers a boost.
    /// </summary>
    bool canSuperStart = false;
    public bool IsOnRoad;
    private Vector3 tempRoadFaceRot;
    private float timerCarContrl;
    /// <summary>
    /// Drift trail clones that have been detached from the car. They stay in the scene until the
    /// next GameReady destroys them.
    /// </summary>
    List<GameObject> needToDestoryTrailRenderers = new List<GameObject>();//需要销毁播放完毕的trail
	/// <summary>
	/// Seconds left without road below before JudgeDie reports death. It is reset to 1.5 when road
	/// is found and set to 2 on every collision.
	/// </summary>
	public float dieWaitTime = 1.5f;//死亡检测

	private void Awake()
	{
		rigid = GetComponent<Rigidbody>();
		// carChallenge must be assigned before Awake, since the camera follower is read from its
		// GameObject.
		gameCamFollow = carChallenge.GetComponent<GameCameraFllow>();
        IsOnRoadFly = IsDriftOnRoadFace;
	}

    #region 经过底盘的粒子效果和武器效果

    /// <summary>
    /// Switches each car particle system to looping and plays it, then StopSmokePS turns looping
    /// off after 0.01 s. Each call therefore gives roughly one emission cycle instead of a
    /// continuous stream.
    /// </summary>
    public void PlaySmokePS(bool isAddSpeed = false)
    {
        if (smokePs != null)
        {
            for (int i = 0; i < smokePs.Length; i++)
            {
                smokePs[i].loop = true;
                if (isAddSpeed)
                {
                    // Boost smoke is red and leaves at one tenth of the baseline speed.
                    smokePs[i].startSpeed = smokeSpeed * 0.1f;
                    smokePs[i].startColor = new Color32(255, 000, 000, 255);
                }
                else
                {
                    smokePs[i].startSpeed = smokeSpeed;
                    smokePs[i].startColor = new Color32(255, 255, 255, 255);
                }
                smokePs[i].Play();
            }
        }
        StartCoroutine(StopSmokePS());
    }

    private IEnumerator StopSmokePS()
    {
        yield return new WaitForSeconds(0.01f);
        if(smokePs != null)
        {
            for (int i = 0; i < smokePs.Length; i++)
            {
                smokePs[i].loop = false;
            }
        }
    }

    /// <summary>
    /// Detaches any current drift trail first, then clones every template trail under
    /// DriftTrailRoot at the template's world position. A time of 9999 keeps the trail points so
    /// the drift line stays drawn on the road. Nothing is cloned unless canPlayDriftTail is set.
    /// </summary>
    public void PlayDriftTrail()
    {
        StopDriftTrail();
        if (trails != null && canPlayDriftTail)
        {
            currentTrailRenderer = new TrailRenderer[trails.Length];
            for (int i = 0; i < trails.Length; i++)
            {
                currentTrailRenderer[i] = Instantiate(trails[i].gameObject).GetComponent<TrailRenderer>();
                // Parenting with worldPositionStays false, followed by an explicit position, keeps
                // the clone exactly at the template's world spot.
                currentTrailRenderer[i].transform.SetParent(DriftTrailRoot.transform, false);
                currentTrailRenderer[i].transform.position = trails[i].transform.position;
                currentTrailRenderer[i].time = 9999;
                currentTrailRenderer[i].enabled = true;
            }
        }
    }


    /// <summary>
    /// Unparents the clones so they stop following the car, and queues them for destruction at the
    /// next GameReady.
    /// </summary>
    public void StopDriftTrail()
    {
        if (currentTrailRenderer != null && currentTrailRenderer.Length > 0)
        {
            for (int i = 0; i < currentTrailRenderer.Length; i++)
            {
                if (currentTrailRenderer[i] != null)
                {
                    currentTrailRenderer[i].transform.SetParent(null);
                    needToDestoryTrailRenderers.Add(currentTrailRenderer[i].gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Only sets the flag. The clones themselves are made by the next PlayDriftTrail.
    /// </summary>
    public void PlayTrail()
    {
        canPlayDriftTail = true;//可以播放漂移路线
    }


    /// <summary>
    /// Besides blocking new drift trails, this also hides the template trails attached to the car.
    /// </summary>
    public void StopTrail()
    {
        canPlayDriftTail = false;//不可以播放漂移路线
        if (trails != null)
        {
            for (int i = 0; i < trails.Length; i++)
            {
                trails[i].enabled = false;
            }
        }
    }
    #endregion

    void Start()
    {
        curMoveDir = transform.forward; //初始化 方向
        // Freezing Y rotation keeps physics from yawing the car, so heading changes come only from
        // the scripted tweens.
        rigid.constraints = RigidbodyConstraints.FreezeRotationY;
        // Fixes the centre of mass 0.3 units up and 0.25 forward in the car's local space.
        rigid.centerOfMass = new Vector3(0, 0.3f, 0.25f);

        stateTargetAngle = transform.eulerAngles.y;
    }

    /// <summary>
    /// Prepares the car for a normal or multiplayer run. It destroys leftover trail clones, picks
    /// the starting corner, sets handling and speed from the car ID and the level table, resets
    /// flags and pose to yaw 90, and gathers wheels, particles and trails from the current
    /// children.
    /// </summary>
    public void GameReady(GameModel gamemodel = GameModel.normal)
    {
        isready = true;
        //清空上次冲顶分享中没有被销毁的trailRenderer
        if (needToDestoryTrailRenderers != null && needToDestoryTrailRenderers.Count > 0)
        {
            foreach (var item in needToDestoryTrailRenderers)
            {
                Destroy(item);
            }
            needToDestoryTrailRenderers.Clear();
        }

        gameModel = gamemodel;
        roadCornerList = GameController.Instance.mapCreater.roadCornerList;
        int index = 0;
        // Scans every corner and keeps the last one the car is already past on x. Indexing
        // afterwards requires roadCornerList to be non-empty.
        for (int i = 0; i < roadCornerList.Count; i++)
        {
            if (transform.position.x > roadCornerList[i].insidePoint.x)
            {
                index = i;
            }
        }
        roadCornerIndex = index;
        roadCorner = roadCornerList[roadCornerIndex];

        heartTrans.gameObject.SetActive(gamemodel == GameModel.Multiplayer ? true : false);
        SetState(CarState.Invalid);
        // Example for car ID 20: rotateSpeed becomes 112 and carContrl becomes 0.48.
        rotateSpeed = carItem.ID * 1.6f + 80;
        carContrl = 0.6f - carItem.ID * 0.006f;

        // Normal mode looks up currentLevelID and the other modes look up currentMultLevelID.
        roadData chapterdata = Table<roadData>.Find(gamemodel == GameModel.normal ? GameData.Instance.currentLevelID : GameData.Instance.currentMultLevelID);
        Debug.Log(GameData.Instance.currentLevelID + "++++" +chapterdata?.speedmax);

        if (chapterdata != null)
        {
            // Normal mode takes its cap from the table, while multiplayer uses the car's own
            // Speed. If no row is found, the previous caps stay unchanged.
            roadMaxSpeed = gamemodel == GameModel.normal ? chapterdata.speedmax : carItem.Speed;
            driftEndSpeed = roadMaxSpeed;
        }
        curMoveSpeed = 0;
        roadNum = 0;
        isCanMove = false;
        // The starting yaw of 90 matches the heading that releasing the input aims for.
        transform.eulerAngles = new Vector3(0, 90, 0);
        isDie = false;
        isFinish = false;
        stateTargetAngle = transform.eulerAngles.y;

        curMoveDir = transform.forward;
        //车轮和粒子
        carWheels = transform.GetComponentsInChildren<CarWheel>();
        smokePs = transform.GetComponentsInChildren<ParticleSystem>();
        trails = transform.GetComponentsInChildren<TrailRenderer>();
        StopWheels();
        canPlayDriftTail = false;
        for (int i = 0; i < trails.Length; i++)
        {
            trails[i].gameObject.layer = LayerMask.NameToLayer("Default");
            trails[i].time = 0f;
            trails[i].enabled = false;
        }
        for (int i = 0; i < smokePs.Length; i++)
        {
            smokePs[i].gameObject.layer = LayerMask.NameToLayer("Default");
            var main = smokePs[i].main;
            // Duration is changed only when the system is not playing, because Unity rejects
            // setting it on a playing particle system.
            if (!smokePs[i].isPlaying)
                main.duration = 0.5f;
            smokePs[i].startLifetime = 0.5f;
            smokeSpeed = smokePs[i].startSpeed;
        }
        if (transform.GetChild(0).Find("CarLight") != null)
        {
            carChallenge.InitLight(transform.GetChild(0).Find("CarLight"));
        }
    }

    /// <summary>
    /// Repeats GameReady's reset after a continue. It keeps gameModel, the speed caps, the handling
    /// values and the cached components, reselects the corner from the current position, and passes
    /// true to InitLight.
    /// </summary>
    public void ContinueGame()
    {
        int index = 0;
        for (int i = 0; i < roadCornerList.Count; i++)
        {
            if (transform.position.x > roadCornerList[i].insidePoint.x)
            {
                index = i;
            }
        }
        roadCornerIndex = index;
        roadCorner = roadCornerList[roadCornerIndex];
        SetState(CarState.Invalid);
        curMoveSpeed = 0;
        roadNum = 0;
        isCanMove = false;
        transform.eulerAngles = new Vector3(0, 90, 0);
        isDie = false;
        isFinish = false;
        stateTargetAngle = transform.eulerAngles.y;
        curMoveDir = transform.forward;

        canPlayDriftTail = false;
        StopWheels();
        for (int i = 0; i < trails.Length; i++)
        {
            trails[i].gameObject.layer = LayerMask.NameToLayer("Default");
            trails[i].time = 0;
            trails[i].enabled = false;
        }
        for (int i = 0; i < smokePs.Length; i++)
        {
            smokePs[i].gameObject.layer = LayerMask.NameToLayer("Default");
            var main = smokePs[i].main;
            main.duration = 0.5f;
            smokePs[i].startLifetime = 0.5f;
        }
        if (transform.GetChild(0).Find("CarLight") != null)
        {
            carChallenge.InitLight(transform.GetChild(0).Find("CarLight"),true);
        }
    }

    /// <summary>
    /// Prepares the car for endless mode. Unlike GameReady, the car starts at its own Speed clamped
    /// to the cap instead of 0, and bgIndex is drawn from 1 to 5 because the integer Random.Range
    /// excludes its upper bound.
    /// </summary>
    public void InfiniteGameReady(roadData roaddata)
    {
        int bgindex = Random.Range(1, 6);
        bgIndex = bgindex;
        gameModel = GameModel.Infinite;
        mapCreater.isCrown = false;
        SetState(CarState.Invalid);
        curMoveSpeed = SlotManager.Instance.GetCarItemById(carItem.ID).Speed;
        Debug.Log("控制性--------：" + SlotManager.Instance.GetCarItemById(carItem.ID).driftcontrol);
        rotateSpeed = carItem.ID * 1.6f + 80;
        carContrl = 0.6f - (carItem.ID * 0.006f);
        Debug.Log(roaddata?.speedmax);

        if (roaddata != null)
        {
            roadMaxSpeed = roaddata.speedmax;
            // Example: a car Speed of 30 with a speedmax of 20 starts at 20.
            curMoveSpeed = Mathf.Clamp(curMoveSpeed, 0, roadMaxSpeed);
        }
        roadNum = 0;
        isCanMove = false;
        transform.eulerAngles = new Vector3(0, 90, 0);
        isDie = false;
        isFinish = false;
        stateTargetAngle = transform.eulerAngles.y;

        curMoveDir = transform.forward;
        //车轮和粒子
        carWheels = transform.GetComponentsInChildren<CarWheel>();
        smokePs = transform.GetComponentsInChildren<ParticleSystem>();
        trails = transform.GetComponentsInChildren<TrailRenderer>();

        canPlayDriftTail = false;
        StopWheels();
        for (int i = 0; i < trails.Length; i++)
        {
            trails[i].gameObject.layer = LayerMask.NameToLayer("Default");
            trails[i].time = 0;
            trails[i].enabled = false;
        }
        for (int i = 0; i < smokePs.Length; i++)
        {
            smokePs[i].gameObject.layer = LayerMask.NameToLayer("Default");
            var main = smokePs[i].main;
            main.duration = 0.5f;
            smokePs[i].startLifetime = 0.5f;
        }
        if(transform.GetChild(0).Find("CarLight") != null)
        {
            carChallenge.InitLight(transform.GetChild(0).Find("CarLight"));
        }
    }

    /// <summary>
    /// Begins the run. Timer names include the instance ID so that several cars do not share one
    /// timer. carState is assigned directly, which skips SetState and its Move entry action.
    /// </summary>
    public void CarStart()
    {
        //最后0.5秒贴地轮胎火花
        canSuperStart = true;
        TimerManager.AddDelayTimer("CanSuperStart" + gameObject.GetInstanceID(), 0.5f, (t) =>
        {
            canSuperStart = false;
        });
        isCanMove = true;
        curMoveDir = transform.forward;
        carState = CarState.Move;
        StartWheels();
        UpdateWheelSpeed(roadMaxSpeed);
        isStart = true;//判断游戏开始
        if (gameModel == GameModel.Multiplayer)
        {
            mapCreater.isCrown = true;
        }
        else
        {
            mapCreater.isCrown = false;
        }

        heartTrans.gameObject.SetActive(gameModel == GameModel.Multiplayer?true:false);

        // Background music starts only if none is already playing.
        if(!SoundControl.Instance.IsBGPlaying())
        {
            SoundControl.Instance.PlaySoundBG("Car1");
        }
        for (int i = 0; i < trails.Length; i++)
        {
            // Template trails get a short 0.3 s tail for normal driving.
            trails[i].time = 0.3f;
        }
        canPlayDriftTail = true;//可以播放漂移路线

    }

    /// <summary>
    /// A press aims the car at 180° (DriftLeft) and a release aims it at 90° (DriftRight). Before
    /// the start, and only when readied, press and release just spin the wheels and puff smoke.
    /// While flying, only the yaw tween runs, and landing later picks the drift from
    /// stateTargetAngle.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0))
        {
            if (!isStart)
            {
                if (isready)
                {
                    StartWheels();
                    PlaySmokePS();            
                }
                return;
            }

            if (carState == CarState.Finish || carState == CarState.Die)
            {
                return;
            }

            if (carState == CarState.Fly)
            {
                StartCarTurn(Vector3.right, Vector3.back);
            }
            else
            {
                SetState(CarState.DriftLeft);
                CarBoxOffset(true);
            }
            // Converts yaw into the angle RotateCurDir works with. For example, yaw 90 gives 90,
            // which DriftLeft then counts down to 0.
            angleTarget = 180 - transform.eulerAngles.y;
            stateTargetAngle = 180;
            PlaySmokePS();
            if (carState == CarState.DriftLeft || carState == CarState.DriftRight)
            {
                SoundControl.Instance.PlaySoundGO(gameObject,"Drift01");


            }
            driftPos = transform.position;
        }
        if (Input.GetKeyUp(KeyCode.Space) || Input.GetMouseButtonUp(0))
        {
            if (!isStart)
            {
                if (isready)
                {
                    StopWheels();
                    StopSmokePS();
                }
                return;
            }

            if (carState == CarState.Finish || carState == CarState.Die)
            {
                return;
            }

            // Releasing within 0.5 s of CarStart grants the start boost.
            if(canSuperStart)
            {
                StartCoroutine("EndDriftAddSpeed");
            }
            if (carState == CarState.Fly)
            {
                StartCarTurn(Vector3.back, Vector3.right);
            }
            else
            {
                SetState(CarState.DriftRight);
                CarBoxOffset(false);
            }
            // Yaw 180 gives 0 here, which DriftRight counts up to 90.
            angleTarget = 180 - transform.eulerAngles.y;
            stateTargetAngle = 90;
            PlaySmokePS();
            if (carState == CarState.DriftLeft || carState == CarState.DriftRight)
            {
                SoundControl.Instance.PlaySoundGO(gameObject, "Drift01");

            }
            driftPos = transform.position;
        }
        if(gameModel == GameModel.Multiplayer && heartTrans.gameObject.activeInHierarchy)
        {
            // Keeps the multiplayer heart marker 2 units above the car.
            heartTrans.position = transform.position + Vector3.up * 2;
        }
    }
    /// <summary>
    /// Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so CarDrift advances by one
    /// physics step.
    /// </summary>
    private void FixedUpdate()
    {
        if (!isStart)
            return;
        CarDrift(Time.deltaTime);
    }

    public float angleTarget;
    public float stateTargetAngle;
    float angleDelta;
    Vector3 driftPos;
    float stateAngleDelta;
    Vector3 stateAngle;
    /// <summary>
    /// After the state step, the shared steps run in a fixed order: translate, snap height to the
    /// road, limit tilt, then test for death, so each test sees the position after that step's
    /// move.
    /// </summary>
    private void CarDrift(float timedelta)
    {
        switch (carState)
        {
            case CarState.Invalid:
                //在出发点
                break;
            case CarState.Move:
                {
                    //加载过程中的状态，只修改y
                    CarMoveState(timedelta);
                }
                break;
            case CarState.DriftLeft:
            case CarState.DriftRight:
                CarDriftState(timedelta);
                break;
            case CarState.Fly:
                {
                    CarFlyState(timedelta);

                }
                break;
            case CarState.Die:
                break;
            case CarState.Finish:
                break;
            default:
                break;
        }
        UpdateSpeed();
        DriftOnRoadFace();
        SureRotation();
        CheckDie();
    }
    /// <summary>
    /// Casts down from 1 unit above the car, up to 500 units, against the Road layer. A hit sets
    /// the car's height to the road surface. A miss turns snapping off and marks the car as
    /// off-road, which makes UpdateSpeed push it downward.
    /// </summary>
    void DriftOnRoadFace()
    {
        if (isCanMove)
        {
            if (IsDriftOnRoadFace && IsOnRoadFly)
            {
                Vector3 originPos = new Vector3(transform.position.x, transform.position.y + 1, transform.position.z);
                Ray ray = new Ray(originPos, Vector3.down);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, 500, LayerMask.GetMask("Road")))
                {
                    transform.position = new Vector3(transform.position.x, hit.point.y, transform.position.z);
                    IsOnRoad = true;
                }else
                {
                    IsOnRoadFly = false;
                    IsOnRoad = false;
                }
            }
        }
    }

    /// <summary>
    /// A speed of zero falls back to Move. Otherwise the step angle is ±(v·dt)/(v·carContrl), and
    /// the speed cancels out. For example, dt 0.02 with carContrl 0.5 gives 0.04 rad per step,
    /// about 2 rad/s at any speed; the angle is positive for DriftLeft.
    /// </summary>
    void CarDriftState(float timedelta)
    {    
        if (curMoveSpeed == 0)
        {
            carState = CarState.Move;
            return;
        }
        float timewarp = curMoveSpeed * timedelta;
        float movedist = curMoveSpeed * carContrl;
        float radian = ((carState == CarState.DriftLeft ? 1 : -1) * timewarp) / movedist;

        carRadian = radian;
        if (!IsDirftModelRot)
        {
            curMoveDir = RotateByY2(curMoveDir, radian);

            // EndDrift is called for its state change, and its return value is not used here.
            EndDrift();
        }
        else
        {
            RotateCurDir();
        }

    }

    /// <summary>
    /// Rotates dir about Y. A positive rad turns +x toward -z: (1,0,0) at rad 0.1 becomes about
    /// (0.995,0,-0.0998), the direction a left drift heads.
    /// </summary>
    static Vector3 RotateByY2(Vector3 dir, float rad)
    {
        float cos = (float)System.Math.Cos(rad);
        float sin = (float)System.Math.Sin(rad);
        float z = dir.z;
        dir.z = dir.z * cos -  dir.x * sin;
        dir.x = z * sin + dir.x * cos;
        return dir;
    }

    /// <summary>
    /// Eases yaw toward stateTargetAngle at 20°/s without passing it. For example, 170 toward 180
    /// with dt 0.02 becomes 170.4. Speed then builds toward the cap.
    /// </summary>
    void CarMoveState(float timedelta)
    {
        curMoveDir = transform.forward;
        //车状态改变制造旋转角度
        if (carState == CarState.Move)
        {
            if (transform.eulerAngles.y != stateTargetAngle)
            {
                stateAngle = transform.eulerAngles;
                if (stateAngle.y > stateTargetAngle)
                {
                    stateAngle.y -= 20 * timedelta;
                    if(stateAngle.y < stateTargetAngle)
                    {
                        stateAngle.y = stateTargetAngle;
                    }
                }
                else
                {
                    stateAngle.y += 20 * timedelta;
                    if (stateAngle.y > stateTargetAngle)
                    {
                        stateAngle.y = stateTargetAngle;
                    }
                }
                transform.eulerAngles = stateAngle;

            }
        }
        //速度
        AddMoveSpeed(timedelta);
    }

    /// <summary>
    /// Adds 1.5×roadMaxSpeed per second, so the car goes from rest to the cap in 2/3 s. For
    /// example, a cap of 30 with dt 0.02 adds 0.9 per step. Speed above the cap, as happens after a
    /// boost ends, is cut to the cap.
    /// </summary>
    void AddMoveSpeed(float timedelta)
    {
        if (curMoveSpeed < roadMaxSpeed)
        {
            curMoveSpeed += roadMaxSpeed / (2f / 3f) * timedelta;
        }
        if (curMoveSpeed > roadMaxSpeed)
        {
            curMoveSpeed = roadMaxSpeed;
        }
    }

    Vector3 flyAngle;
    /// <summary>
    /// While the car flies nose-up (negative pitch), pitch rises toward level at |x|/60*100 degrees
    /// per second, kept between 30 and 450. For example, -30 rises at 50°/s. Pitch then stays
    /// within -60 to 25, or within -60 to 5 with road snapping on.
    /// </summary>
    void CarFlyState(float timedelta)
    {
        flyAngle = MyExtension.ClampAngle180(transform.eulerAngles);
        if (carState == CarState.Fly && flyAngle.x < 0)
        {
            flyAngle.x += Mathf.Clamp(-flyAngle.x / 60 * 100,30, 450) * timedelta;
            flyAngle.x = Mathf.Clamp(flyAngle.x, -60,25);
            transform.eulerAngles = flyAngle;
        }

        flyAngle.z = 0;
        if(carState == CarState.Fly && IsDriftOnRoadFace)
        {
            flyAngle.x = Mathf.Clamp(flyAngle.x, -60, 5);
            transform.eulerAngles = flyAngle;
        }

    }

    /// <summary>
    /// Builds the heading as (sin a, 0, -cos a): a=90 is +x and a=0 is -z. DriftLeft counts a down
    /// to 0 and DriftRight counts it up to 90, and either one switches straight to Move at its end.
    /// </summary>
    void RotateCurDir()
    {

        if (carState == CarState.DriftLeft)
        {
            angleTarget -= rotateSpeed * Time.deltaTime;
            if (angleTarget <= 0)
            {
                angleTarget = 0;
                carState = CarState.Move;
            }
            curMoveDir.z = ((float)-System.Math.Cos(System.Math.PI * angleTarget / 180));
            curMoveDir.x = (float)System.Math.Sin(System.Math.PI * angleTarget / 180);
        }
        if (carState == CarState.DriftRight)
        {
            angleTarget += rotateSpeed * Time.deltaTime;
            if (angleTarget >= 90)
            {
                angleTarget = 90;
                carState = CarState.Move;
            }
            curMoveDir.z = ((float)-System.Math.Cos(System.Math.PI * angleTarget / 180));
            curMoveDir.x = (float)System.Math.Sin(System.Math.PI * angleTarget / 180);
        }
    }

	/// <summary>
	/// Ends a left drift once the heading's x stops being positive, and a right drift once its z
	/// stops being negative. It then sets Move directly, without SetState, and eases the body back.
	/// While the drift continues, it reports whether the heading is within 0.05 of that axis.
	/// </summary>
	bool EndDrift()
	{
        float curangle = 0f;

        if (carState == CarState.DriftLeft)
        {
            if (curMoveDir.x > curangle)
                return (curMoveDir.x - curangle) < 0.05f;
            else
            {
                carState = CarState.Move;
                CarBoxGetBack(false);
            }
        }
		if (carState == CarState.DriftRight)
		{
			if (curMoveDir.z < curangle)
				return (curangle - curMoveDir.z) < 0.05f;
			else
            {
                carState = CarState.Move;
                CarBoxGetBack(false);
            }
		}
		return true;
	}

    //判断是否是过关点 加速
    void IsAddSpeed(int drifttype)
    {
        if(drifttype == 0)
        {
            if (transform.position.x > roadCorner.insidePoint.x)
            {
                roadCornerIndex++;
                if (roadCornerIndex <= roadCornerList.Count - 1)
                {
                    roadCorner = roadCornerList[roadCornerIndex];
                    if (IsEndAddSpeed())
                    {
                        Debug.Log("----------------成功漂移：------------------");
                        StartCoroutine("EndDriftAddSpeed");
                    }
                }
            }
        }else
        {
            if (transform.position.z < roadCorner.insidePoint.z)
            {
                roadCornerIndex++;
                if (roadCornerIndex <= roadCornerList.Count - 1)
                {
                    roadCorner = roadCornerList[roadCornerIndex];
                    if (IsEndAddSpeed())
                    {
                        Debug.Log("----------------成功漂移：------------------");
                        StartCoroutine("EndDriftAddSpeed");
                    }
                }
            }
        }
        
    }

    /// <summary>
    /// Compares x for turnCornerType 0 and z otherwise, and counts a distance of exactly 3 as a
    /// hit.
    /// </summary>
    bool IsEndAddSpeed()
    {
        if(roadCorner.turnCornerType == 0)
        {
            float dis = Mathf.Abs(transform.position.x - roadCorner.insidePoint.x);
            Debug.Log("+++++++++++边缘距离：+++++++++++" + dis);
            if (dis <= 3)
                return true;               
            else
                return false;
        }else
        {
            float dis = Mathf.Abs(transform.position.z - roadCorner.insidePoint.z);
            Debug.Log("+++++++++++边缘距离：+++++++++++" + dis);
            if (dis <= 3)
                return true;
            else
                return false;
        }

    }
    /// <summary>
    /// 判断加速中
    /// </summary>
    /// <returns></returns>
    IEnumerator EndDriftAddSpeed()
    {
        SoundControl.Instance.PlaySoundGO(this.gameObject, "SpeedUp2");
        gameCamFollow.AddSpeedCam();
        carChallenge.PlayAddSpeedEffect();        
        if(reduceSpeed!=null)
        {
            Debug.Log("stop add speed");
            reduceSpeed.Kill();
            reduceSpeed = null;
        }
        roadMaxSpeed = driftEndSpeed + driftEndSpeed * 0.5f;
        CarBoxAddSpeed();
        yield return new WaitForSeconds(0.5f);
        carBox.DOLocalMove(new Vector3(0, 0, 0), 1);
        yield return new WaitForSeconds(1.5f);
        isAddSpeed = false;
        reduceSpeed = DOTween.To(() => roadMaxSpeed, x => roadMaxSpeed = x, driftEndSpeed, 0.5f).SetEase(Ease.Linear);
    }

    Tweener reduceSpeed;
    Sequence addSpeedSequence;
    public Vector3 hitOffset;
    private bool isAddSpeed;
    public Transform carBox;
    //判断加速中
    void EndDriftAdddSpeed()
    {
        SoundControl.Instance.PlaySoundGO(this.gameObject, "SpeedUp2");
        gameCamFollow.AddSpeedCam();
        carChallenge.PlayAddSpeedEffect();
        roadMaxSpeed = driftEndSpeed + driftEndSpeed * 0.5f;
        if(addSpeedSequence != null)
        {
            addSpeedSequence.Restart();
        }
        if (addSpeedSequence == null)
        {
            addSpeedSequence = DOTween.Sequence();
            addSpeedSequence.AppendInterval(2f);
            addSpeedSequence.Append(DOTween.To(() => roadMaxSpeed, x => roadMaxSpeed = x, driftEndSpeed, 0.5f).SetEase(Ease.Linear));
        }
    }

    /// <summary>
    /// Ignores a request for the current state and any request for Finish, which only Finish()
    /// assigns. Leaving either drift state kills the yaw tween before the entry action of the new
    /// state runs.
    /// </summary>
    void SetState(CarState carstate)
    {
        if (carState == carstate || carstate == CarState.Finish)
        {
            return;
        }

        if (carState == CarState.DriftLeft || carState == CarState.DriftRight)
        {
            StopCarTurn();
        }

        if (carstate == CarState.Move)
        {
            Debug.Log("----------------------------------------");
        }
        lastState = carState;
        carState = carstate;
        ApplyState();
    }

    void ApplyState()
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
            default:
                break;
        }
    }

    //----------------
    void TurnMoveState()
    {
        // Snaps yaw to one of the two track headings when Move starts.
        SureRotateY();
    }


    void TurnDriftLeftState()
    {
        // The left drift tweens yaw toward the Vector3.back heading and the right drift toward
        // Vector3.right.
        StartCarTurn(Vector3.right, Vector3.back);
    }
    void TurnDriftRightState()
    {
        StartCarTurn(Vector3.back, Vector3.right);
    }

    void TurnFlyState()
    {
        // Removes the vertical part of the heading while airborne.
        curMoveDir.y = 0;
    }

    void TurnDieState()
    {
        isCanMove = false;
    }

    void TurnFinishState()
    {
        //锁定位置
        isCanMove = false;
    }
    void TurnInvalidState()
    {
        // Entering Invalid sets the speed to zero.
        curMoveSpeed = 0;
    }


    /// <summary>
    /// Chooses yaw 90 or 180 from how forward compares with +x and -z.
    /// </summary>
    void SureRotateY()
    {
        Debug.Log("++++");
        float d1 = Vector3.Dot(transform.forward, Vector3.right);
        float d2 = Vector3.Dot(transform.forward, Vector3.back);
        Vector3 euler = transform.eulerAngles;
        if (d1 < d2)
        {
            euler.y = 90;
        }
        else
        {
            euler.y = 180;
        }
        Debug.Log(d1 + "-" + d2);
        transform.eulerAngles = euler;
    }

    /// <summary>
    /// Step length is v·dt divided by cos(pitch), so a 30° slope lengthens the step by about 1.155.
    /// Rigidbody velocity is zeroed so physics adds no motion of its own, except in Fly, where
    /// physics moves the car, and in Finish. hitOffset is added to the heading as a knockback.
    /// </summary>
    void UpdateSpeed()
    {
        if (isCanMove)
        {
            float timeWarp = curMoveSpeed * Time.deltaTime;
            if (carState != CarState.Fly && carState != CarState.Finish)
            {
                timeWarp /= Mathf.Cos(Mathf.PI * transform.eulerAngles.x / 180.0f);
                rigid.velocity = Vector3.zero;
                if (!IsOnRoad)
                {
                    // Off the road the heading gains a downward component, which stays until
                    // something resets curMoveDir.
                    curMoveDir.y = -0.2f;
                }
                transform.Translate((curMoveDir + hitOffset) * timeWarp, Space.World);
                
            }
        }
    }

    float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360F)
        {
            angle += 360F;
        }
        if (angle > 360F)
        {
            angle -= 360F;
        }
        if (angle > max)
        {
            angle -= 360f;
        }
        return Mathf.Clamp(angle, min, max);
    }


    /// <summary>
    /// Rotates back exactly the excess once pitch leaves -85 to 40 or roll leaves ±45. For example,
    /// a roll of 50 gives Rotate(0,0,-5).
    /// </summary>
    void SureRotation()
    {
        Vector3 rota = MyExtension.ClampAngle180(transform.eulerAngles);
        //限制前倾翻
        float rotax = 0, rotaz = 0;
        if (rota.x > 40)
        {
            rotax = 40 - rota.x;
        }else if(rota.x < -85)
        {
            rotax = -85 - rota.x;
        }

        //角度最大45
        if (rota.z > 45)
        {
            rotaz = 45 - rota.z;
        }else if (rota.z < -45)
        {
            rotaz = -45 - rota.z;
        }

        if(rotax !=0 || rotaz !=0)
        {
            transform.Rotate(rotax, 0, rotaz);
        }
    }

    void UpdatePosition(float deltaTime)
    {
        if (!isCanMove)
        {
            return;
        }
    }

    void StartWheels()
    {
        for (int i = 0; i < carWheels.Length; ++i)
        {
            carWheels[i].StartTurn();
        }
    }

    void StopWheels()
    {
        for (int i = 0; i < carWheels.Length; ++i)
        {
            carWheels[i].StopTurn();
        }
    }

    void UpdateWheelSpeed(float speed)
    {
        for (int i = 0; i < carWheels.Length; ++i)
        {
            carWheels[i].UpdateSpeed(speed);
        }
    }

    /// <summary>
    /// Tweens a copy of the yaw to the target heading over turnTime with OutBack easing (overshoot
    /// 1.7), writing it back each update and zeroing roll. It returns early if the car already
    /// faces the target. Writes stop in Finish so they do not override the finish rotation.
    /// </summary>
    void StartCarTurn(Vector3 fromDir, Vector3 targetDir)
    {
        StopCarTurn();
        float from = transform.eulerAngles.y;
        if(from == MyExtension.ForwardToAngle(targetDir).y)
        {
            return;
        }
        turnTweener = DOTween.To(() => from, v => from = v, MyExtension.ForwardToAngle(targetDir).y, turnTime)
         .SetEase(Ease.OutBack,1.7f).OnUpdate(() =>
         {
             if(carState != CarState.Finish)
             {
                 Vector3 angle = transform.eulerAngles;
                 angle.y = from;
                 angle.z = 0;
                 transform.eulerAngles = angle;
             }
         });
    }

    void StopCarTurn()
    {
        if (turnTweener != null)
        {
            turnTweener.Kill();
        }
    }

    /// <summary>
    /// When the last contact ends, the car flies unless it is dead or finished. It drops the drift
    /// trail, stores its position, and is thrown forward at curMoveSpeed+2.05, because UpdateSpeed
    /// does not move a flying car.
    /// </summary>
    private void OnCollisionExit(Collision collision)
    {
        roadNum--;
        if (roadNum <= 0)
        {
            roadNum = 0;
            StopCarTurn();
            if (carState != CarState.Die && !isFinish)
            {
                SetState(CarState.Fly);
                StopDriftTrail();
                lastLeavePos = transform.position;
            }
            curMoveDir.y = 0;
            rigid.velocity = transform.forward * (curMoveSpeed + 2.05f);
            StopTrail();
        }
    }

    /// <summary>
    /// On the first contact after being airborne the car lands: the heading is reset and the drift
    /// is chosen from the last input, so a held input (target 180) gives DriftLeft and anything
    /// else gives DriftRight. Every contact counts toward roadNum, including obstacles and AI cars.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        TimerManager.Destroy("CheckDie");
        IsOnRoadFly = true;
        if (roadNum <= 0)
        {
            curMoveDir = transform.forward;
            if (stateTargetAngle == 180)
            {
                SetState(CarState.DriftLeft);
            }
            else
            {
                SetState(CarState.DriftRight);
            }
            PlayTrail();
            CarBoxReachGround();

        }

        roadNum++;
        rigid.velocity = Vector3.zero;
        dieWaitTime = 2f;
        if (collision.gameObject.GetComponent<EndPoint>() != null)
        {
            // An end-point contact finishes the race only when the car is at or above height 0.
            if (transform.position.y >= 0f)
                Finish();


        }
        if (collision.gameObject.GetComponent<Hinder>() != null)
        {
            // Obstacles knock the car back with strength 4 and cut its speed to 2, but only when
            // it is going faster than 4.
            if (curMoveSpeed > 4)
            {
                GetHit(collision.contacts[0].point,4, true);
            }
        }

        if (collision.gameObject.GetComponent<CarControllerAI>() != null)
        {
            GetHit(collision.contacts[0].point);
        }

        if (collision.gameObject.GetComponent<PlaneEnd>() != null)
        {
            if(!isDie && !isFinish)
            {
                GameOver();
                Resurrection();
            }
           
        }

        if (!isDie &&!isFinish)
        {
            if (transform.position.y < -3.5f)//limit的z轴是-2.9998
            {
                GameOver();
                Resurrection();
            }
        }

    }

    /// <summary>
    /// Sets hitOffset to a push away from the hit point with length hitSpeed, which decays to zero
    /// over 1 s. For example, a car at (10,0,0) hit from (9,0,0) with strength 4 gets an offset of
    /// (4,0,0).
    /// </summary>
    public void GetHit(Vector3 hitPoint,float hitSpeed = 0.2f, bool reduceSpeed = false)
    {
        Vector3 hitDir = (transform.position - hitPoint).normalized * hitSpeed;
        if (this != null)
        {
            hitOffset = hitDir;
            DOTween.To(() => hitOffset, x => hitOffset = x, Vector3.zero, 1f).SetEase(Ease.OutQuad);
            if(reduceSpeed)
                curMoveSpeed = 2;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // In endless mode a coin adds 50×coinSpeed and a diamond adds 1. The coin event is sent
        // for every trigger in this mode, not only for pickups.
        if(gameModel == GameModel.Infinite)
        {
            if (other.gameObject.GetComponent<CoinInScene>() != null)
            {
                SoundControl.Instance.PlaySound("CoinGet");
                other.gameObject.GetComponent<CoinInScene>().Eat();
                EndLessMapCreater.Instance.getCoin += 50 * GameData.Instance.coinSpeed;
            }
            if (other.gameObject.GetComponent<DiamondInScene>() != null)
            {
                SoundControl.Instance.PlaySound("DiamondGet");
                other.gameObject.GetComponent<DiamondInScene>().Eat();
                EndLessMapCreater.Instance.getDiamond += 1;
            }
            GameController.EventDispatcher.DispatchEvent<double>(GameEvent.event_updatecoin, GameData.Instance.coinNum);
        }

        //得到加速
        if (other.name.Contains("SS"))
        {
            // Stopping the boost by name before starting it again makes a second boost pad restart
            // the timing instead of running two boosts.
            StopCoroutine("EndDriftAddSpeed");
            StartCoroutine("EndDriftAddSpeed");
        }

        // Guide triggers respond only on levels 1 and 2.
        if(GameData.Instance.currentLevelID <= 2)
        {
            if (other.GetComponent<GuideTrigger>() != null)
            {
                other.GetComponent<GuideTrigger>().CheckGuide();
            }
        }

    }


    /// <summary>
    /// Uses the same downward ray as the road snapping. Finding road refills the countdown to 1.5 s
    /// and, in Move, turns snapping back on. Otherwise the countdown shrinks by one physics step
    /// per call, so about 1.5 s without road means death.
    /// </summary>
    public bool JudgeDie()
    {
        Vector3 originPos = new Vector3(transform.position.x, transform.position.y + 1, transform.position.z);
        Ray ray = new Ray(originPos, Vector3.down);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 500, LayerMask.GetMask("Road")))
        {
            dieWaitTime = 1.5f;
			if(carState == CarState.Move)
			{
				IsOnRoadFly = true;
			}

            return false;
        }else
        {
            dieWaitTime -= Time.deltaTime;
            if(dieWaitTime <= 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }


    /// <summary>
    /// 死亡检测
    /// </summary>
    public void CheckDie()
    {        
        if (!isDie && !isFinish)
        {
            if (JudgeDie())
            {
                GameOver();
                Resurrection();
            }
        }
    }

    /// <summary>
    /// 复活
    /// </summary>
    void Resurrection()
    {
		if (gameModel == GameModel.normal)
		{
            if(GameData.Instance.currentLevelID == 1)
            {
                Debug.Log("新手引导");
                GameController.Instance.guidePanel.GameFail();
            }else
            {
                if (GameController.Instance.packageType == PackageType.评测包)
                {
                    GameController.Instance.GameOver();
                }
                else if (TJCfg.adOpen == true)
                {
                    if (continueTimes > 0)
                    {
                        continueTimes--;
                        GameController.Instance.DiaplayContinuePanel();
                    }
                    else
                    {
                        GameController.Instance.GameOver();
                    }

                }
                else if (TJAds.tags.Contains(TJAds.Tag.channel))
                {
                    if (continueTimes > 0)
                    {
                        continueTimes--;
                        GameController.Instance.DiaplayContinuePanel();
                    }
                    else
                    {
                        GameController.Instance.GameOver();
                    }
                }
                else
                {
                    GameController.Instance.GameOver();
                }
            }
        }
        else if (gameModel == GameModel.Infinite)
        {
            GameController.Instance.ChallengeGameOver();
        }
		       
        else
        {
            if(GameData.Instance.currentLevelID<=5)
            {
                MultiContinueGame();
            }else
            {
                if (GameController.Instance.packageType == PackageType.评测包)
                {
                    GameController.Instance.MultiplayerGameOver();
                }
                else if (TJCfg.adOpen == true)
                {
                    if (continueTimes > 0)
                    {
                        continueTimes--;
                        GameController.Instance.DiaplayContinuePanel();
                    }
                    else
                    {
                        GameController.Instance.MultiplayerGameOver();
                    }
                }
                else if (TJAds.tags.Contains(TJAds.Tag.channel))
                {
                    if (continueTimes > 0)
                    {
                        continueTimes--;
                        GameController.Instance.DiaplayContinuePanel();
                    }
                    else
                    {
                        GameController.Instance.MultiplayerGameOver();
                    }
                }
                else
                {
                    GameController.Instance.MultiplayerGameOver();
                }
            }       
        }
    }
    
    /// <summary>
    /// 死亡游戏结束
    /// </summary>
    public void GameOver()
    {
        SetState(CarState.Die);
        mapCreater.isCrown = false;
        isStart = false;
        isready = false;
        isDie = true;
        Debug.Log("失败，死亡");
        for (int i = 0; i < trails.Length; i++)
        {
            trails[i].time = 0;
            trails[i].enabled = false;
        }
        gameObject.SetActive(false);
        heartTrans.gameObject.SetActive(false);
        
    }

    void MultiContinueGame()
    {
        mapCreater.MultiContinueGame();
    }

    /// <summary>
    /// 终点
    /// </summary>
    public void Finish()
    {
        if (!isFinish)
        {
            isStart = false;
            isready = false;
            isFinish = true;
            isCanMove = false;
            mapCreater.isCrown = true;
            carState = CarState.Finish;

            GameController.Instance.guidePanel.GameSuccess();
            FinishAnim();
        }
    }

    /// <summary>
    /// Slides the car 7 units along the final straight, back for a finishAngle of 180 and right
    /// otherwise, while turning it to finishAngle+180. In multiplayer the car takes the next rank
    /// from MultiRank and raises it. After the 1 s slide, motion, wheels, music and trails stop.
    /// </summary>
    void FinishAnim()
    {
        Vector3 flyPos;
        if (finishAngle == 180)
        {
            flyPos = Vector3.back * 7;
        }
        else
            flyPos = Vector3.right * 7;

        if (gameModel == GameModel.Multiplayer)
        {
            mapCreater.isCrown = false;
            rank = GameController.Instance.MultiRank;
            GameController.Instance.MultiRank++;
            GameController.Instance.rankNameList.Add(GameController.Instance.playName);
            ((GamePanel)UIManager.Instance.GetPanel(PanelType.GamePanel, null)).ClearAll();           
        }
        Debug.Log("车角度：" + transform.eulerAngles.y + "终点角度：" + finishAngle);
        transform.DORotate(new Vector3(transform.eulerAngles.x, finishAngle + 180, transform.eulerAngles.z), 0.5f, RotateMode.Fast)
        .SetEase(Ease.OutBack);

        GameController.Instance.FinishCamAnim(transform.position + flyPos);
        CarBoxGetBack(false);
        transform.DOMove(transform.position + flyPos, 1).OnComplete(() =>
        {
            rigid.velocity = Vector3.zero;
            StopWheels();
            SoundControl.Instance.StopBG();
            for (int i = 0; i < trails.Length; i++)
                trails[i].time = 0;
        });

    }

    void OnDisable()
    {
        // Zeroing the count means the first contact after reactivation is treated as a landing.
        roadNum = 0;
    }

    /// <summary>
    /// 车身漂移角度Tween
    /// </summary>
    /// <param name="isRight"></param>
    public void CarBoxOffset(bool isRight)
    {
        PlayDriftTrail();
        carBox.DOKill();
        carFBXRoot.DOKill();
        if (isRight)
        {
            carBox.DOLocalRotate(new Vector3(-10, 10, -10), 1);
            if (startRotate.Equals(Vector3.zero))
            {//左倾
                carFBXRoot.DOLocalRotate(new Vector3(0, 50, 0) + startRotate, 0.3f, RotateMode.Fast);
            }
            else
            {//右倾
                carFBXRoot.DOLocalRotate(new Vector3(0, 0, 50) + startRotate, 0.3f, RotateMode.Fast);
            }
        }
        else
        {
            if (startRotate.Equals(Vector3.zero))
            {
                carFBXRoot.DOLocalRotate(new Vector3(0, -50, 0) + startRotate, 0.3f, RotateMode.Fast);
            }
            else
            {
                carFBXRoot.DOLocalRotate(new Vector3(0, 0, -50) + startRotate, 0.3f, RotateMode.Fast);
            }
            carBox.DOLocalRotate(new Vector3(-10, -10, 10), 1);
        }
    }

    public void CarBoxAddSpeed()
    {
        // Resets the lean first. The DOKill that follows then cancels the position tween that
        // reset started, leaving only the 0.12 pull-back and levelling.
        CarBoxGetBack(true);

        carBox.DOKill();
        carBox.DOLocalMove(new Vector3(0, 0, -0.12f), 0.2f);
        carBox.DOLocalRotate(new Vector3(0, 0, 0), 0.2f, RotateMode.Fast);
    }

    /// <summary>
    /// Bounces carBox along z through -0.12, +0.12, -0.06 and back to 0, 0.1 s per step. isShaking
    /// stays true until the last step begins, so CarBoxGetBack cannot cut the bounce short.
    /// </summary>
    public void CarBoxReachGround()
    {
        carBox.DOKill();
        isShaking = true;
        carBox.DOLocalMove(new Vector3(0, 0, -0.12f), 0.1f).OnComplete(() =>
        {
            carBox.DOLocalMove(new Vector3(0, 0, 0.12f), 0.1f).OnComplete(() =>
            {
                carBox.DOLocalMove(new Vector3(0, 0, -0.06f), 0.1f).OnComplete(() =>
                {
                    carBox.DOLocalMove(new Vector3(0, 0, 0f), 0.1f);
                    isShaking = false;
                });
            });
        });
    }
    public bool isShaking = false;
    /// <summary>
    /// Drops the drift trail and eases carBox back to level over 0.5 s, and carFBXRoot back to
    /// startRotate over 1 s. While a landing bounce is running, carBox's tweens are not killed and
    /// its position is left alone.
    /// </summary>
    public void CarBoxGetBack(bool imedly)
    {
        StopDriftTrail();
        if (!isShaking)
        {
            carBox.DOKill();
        }
        carFBXRoot.DOKill();
        if (!isShaking)
        {
            carBox.DOLocalMove(new Vector3(0, 0, 0), 0.5f);
        }
        carBox.DOLocalRotate(new Vector3(0, 0, 0), 0.5f, RotateMode.Fast);
        carFBXRoot.DOLocalRotate(startRotate, 1, RotateMode.Fast);
    }
}
