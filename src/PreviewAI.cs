/*
 * Runs a self-driving preview car through a track of right-angle corners. GameReady builds the
 * corner list once from paired inside/outside markers. It then resets the pose and the per-car
 * tuning from carItem, gathers wheels, smoke and trails, and calls CarStart to enter Move. The
 * collision callbacks count road contacts in roadNum: losing the last contact switches to Fly, and
 * touching down starts a drift toward stateTargetAngle. CarDrift advances one step of the current
 * state, then moves, snaps, clamps and checks for death. CheckDie respawns the car through
 * GameReady.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PreviewAI : MonoBehaviour
{

	public CarItem carItem;
	public Transform[] cornerInside;
    public Transform[] cornerOutside;
    public Vector3 startPos;
    /// <summary>
    /// Gates the translation in UpdateSpeed and the road snapping. CarStart sets it; the Die and
    /// Finish states clear it.
    /// </summary>
    private bool isCanMove;
    /// <summary>
    /// The world direction that UpdateSpeed translates along. During a drift it is rotated on its
    /// own, separately from the body yaw, which a tween drives.
    /// </summary>
    public Vector3 curMoveDir;
    public Vector3 lastLeavePos;
    public Vector3 continuePos;

    [HideInInspector]
    public Rigidbody rigid;

    /// <summary>
    /// Only one yaw tween lives at a time, because StartCarTurn kills the previous one first.
    /// </summary>
    private Tweener turnTweener;   //车身转向
    public float turnTime;       //转弯时间

    public float curMoveSpeed;  //当前移动速度
    /// <summary>
    /// Drift radius factor: the radius is curMoveSpeed * carContrl. GameReady sets it to 0.6 -
    /// 0.006 * ID, so ID 10 gives 0.54.
    /// </summary>
    public float carContrl;    //控制方向值
    public float carRadian;

    /// <summary>
    /// 是否漂移方向的弧度，传到ctr中求出偏移角度
    /// </summary>
    public bool IsDirftModelRot;

    /// <summary>
    /// 漂移时贴地面
    /// </summary>
    public bool IsDriftOnRoadFace;

    /// <summary>
    /// Whether road snapping is still on. A cast that misses the road clears it; a collision, or a
    /// grounded Move frame in JudgeDie, sets it again.
    /// </summary>
    private bool IsOnRoadFly;

    public CarState carState;
    private CarState lastState;

    /// <summary>
    /// Goes up on each collision enter and down on each exit, clamped at zero. Zero means the car
    /// is airborne.
    /// </summary>
    public int roadNum;      //车子碰撞层数

    public CarWheel[] carWheels;

    public bool isDie;
    public bool isFinish;
    /// <summary>
    /// The turn methods do nothing unless this is set. CarStart sets it, and death or finishing
    /// clears it.
    /// </summary>
    private bool isStart;

    [HideInInspector]
    public int continueTimes = 2;

    public ParticleSystem[] smokePs;
    public TrailRenderer[] trails;

    public float roadMaxSpeed;
    public float finishAngle;

    //排名相关
    //game模式
    public GameModel gameModel;

    //AI相关
    public List<RoadCorner> roadCornerList;
    public int roadCornerIndex;
    private RoadCorner roadCorner;

    /// <summary>
    /// Selects AIYValue in GameReady. Any other letter leaves AIYValue at its earlier value, which
    /// is 0 on the first run.
    /// </summary>
    public char AILevel = 'S';
    private float AISpeed;   //AI速度，1 左右对应具体值
    private float AIYValue;    //AI甩弯的精度
    /// <summary>
    /// Derived in GameReady as AISpeed * roadMaxSpeed * 0.9.
    /// </summary>
    private float saftDriftDis;  //安全漂移距离
    private float halfSaftDirftDis;  //安全二分之一漂移距离
    [HideInInspector]
    public int rank;

    /// <summary>
    /// Degrees per second for the linear sweep in RotateCurDir. GameReady overwrites it with ID *
    /// 1.6 + 80.
    /// </summary>
    public float rotateSpeed = 150;

    private float cornerX;
    private float cornerZ;

    private Vector3 tempRoadFaceRot;

    private float timerCarContrl;

    public float angleTarget;
    /// <summary>
    /// The yaw the body eases toward while in Move. It is 90 or 180 after a turn, and on touchdown
    /// it picks the drift direction.
    /// </summary>
    public float stateTargetAngle;
    private float angleDelta;
    private float stateAngleDelta;

    private Vector3 stateAngle;
    private Vector3 flyAngle;

    //车灯
    public Transform frontLight1Parent;
    public Transform frontLight2Parent;
    public Transform light1;
    public Transform light2;
    public GameObject lightPrefab;

    /// <summary>
    /// Seconds allowed with no road below before death. JudgeDie counts it down and refills it to
    /// 1.5 over road; a collision sets it to 2.
    /// </summary>
    public float dieWaitTime = 1.5f;

    void Awake()
    {
    }

    /// <summary>
    /// Turns looping on and plays every smoke system, then the coroutine turns looping off 0.01 s
    /// later. Each system therefore finishes its current 0.5 s cycle, as GameReady sets, and stops,
    /// which gives one puff.
    /// </summary>
    public void PlaySmokePS()
    {
        if (smokePs != null)
        {
            for (int i = 0; i < smokePs.Length; i++)
            {
                smokePs[i].loop = true;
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

    public void PlayTrail()
    {
        if (trails != null)
        {
            for (int i = 0; i < trails.Length; i++)
            {
                trails[i].enabled = true;
            }
        }
    }

    /// <summary>
    /// Called when the last road contact ends; PlayTrail shows the trails again on touchdown.
    /// </summary>
    public void StopTrail()
    {
        if (trails != null)
        {
            for (int i = 0; i < trails.Length; i++)
            {
                trails[i].enabled = false;
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        curMoveDir = this.transform.forward;
        // Freezing rigidbody yaw keeps physics from turning the car, so heading changes only
        // through transform writes and tweens.
        rigid.constraints = RigidbodyConstraints.FreezeRotationY;
        rigid.centerOfMass = new Vector3(0, 0.3f, 0.25f);

        stateTargetAngle = this.transform.eulerAngles.y;
    }

    public void GameReady()
    {
        // Runs only on the first call, so later calls (such as the respawn in CheckDie) reuse the
        // corners and the rigidbody.
        if (roadCornerList == null)
        {
            rigid = GetComponent<Rigidbody>();

            IsOnRoadFly = IsDriftOnRoadFace;

            roadCornerList = new List<RoadCorner>();

            for (int i = 0; i < cornerInside.Length; i++)
            {
                // Type 0 when the outside marker has equal or greater Z than the inside one, else
                // 1; for example, inside z 10 and outside z 22 give 0. cornerOutside must be at
                // least as long as cornerInside.
                int type = cornerOutside[i].position.z >= cornerInside[i].position.z ? 0 : 1;//0 Z轴 1 X
                roadCornerList.Add(new RoadCorner() { insidePoint = cornerInside[i].position, outsidePoint = cornerOutside[i].position, roadWidth = 12, turnCornerType = type });
            }
        }

        this.gameObject.SetActive(true);
        this.transform.position = startPos;
        this.transform.eulerAngles = new Vector3(0, 90, 0);
        roadCornerIndex = 0;
        // Needs at least one corner, or this index throws.
        roadCorner = roadCornerList[roadCornerIndex];
        // Invalid zeros the speed through TurnInvalidState, unless the car is already Invalid;
        // leaving a drift also stops the yaw tween.
        SetState(CarState.Invalid);
        roadMaxSpeed = carItem.Speed;
        // Worked for ID 10 with Speed 30: rotateSpeed 96, carContrl 0.54, AISpeed about 0.5086,
        // saftDriftDis about 13.73 and half about 6.87.
        rotateSpeed = carItem.ID * 1.6f + 80;
        carContrl = 0.6f - carItem.ID * 0.006f;
        AISpeed = 0.56f - ((carItem.ID - 1) * 0.0057142857f);
        saftDriftDis = AISpeed * roadMaxSpeed * 0.9f;
        halfSaftDirftDis = saftDriftDis * 0.5f;


        // AIYValue is a threshold on a squared roll of 0 to 100 in CalDriftAI; the higher the
        // value, the more rolls land in the smaller half of the jitter.
        switch (AILevel)
        {
            case 'S':
                AIYValue = 95.25f;
                break;
            case 'A':
                AIYValue = 81f;
                break;
            case 'B':
                AIYValue = 64f;
                break;
            case 'C':
                AIYValue = 49f;
                break;
            case 'D':
                AIYValue = 36f;
                break;
            default: break;

        }

        curMoveSpeed = 0;
        roadNum = 0;
        isCanMove = false;
        this.transform.eulerAngles = new Vector3(0, 90, 0);
        isDie = false;
        isFinish = false;

        stateTargetAngle = transform.eulerAngles.y;
        curMoveDir = this.transform.forward;

        // Collected again on every call. By default GetComponentsInChildren skips inactive
        // children.
        carWheels = transform.GetComponentsInChildren<CarWheel>();
        smokePs = transform.GetComponentsInChildren<ParticleSystem>();
        trails = transform.GetComponentsInChildren<TrailRenderer>();
        StopWheels();
        for (int i = 0; i < trails.Length; i++)
        {
            trails[i].gameObject.layer = 0;
            // Zero trail time clears the old streak, so the jump back to startPos draws nothing;
            // CarStart restores 0.3.
            trails[i].time = 0;
            trails[i].enabled = false;
        }

        for (int i = 0; i < smokePs.Length; i++)
        {
            smokePs[i].gameObject.layer = 0;

            ParticleSystem.MainModule main = smokePs[i].main;
            main.duration = 0.5f;
            smokePs[i].startLifetime = 0.5f;
        }
        CarStart();
    }

    /// <summary>
    /// Sets Move directly rather than through SetState, so SureRotateY does not run and lastState
    /// keeps its value.
    /// </summary>
    public void CarStart()
    {
        isCanMove = true;
        curMoveDir = this.transform.forward;
        carState = CarState.Move;
        StartWheels();

        // The wheels spin at 54 × roadMaxSpeed degrees per second.
        UpdateWheelSpeed(roadMaxSpeed);
        isStart = true;

		for (int i = 0; i < trails.Length; i++)
		{
			trails[i].time = 0.3f;
			trails[i].enabled = true;
		}
    }

    /// <summary>
    /// In the air this only tweens the body yaw; on the ground a right turn enters DriftLeft.
    /// angleTarget = 180 - yaw, so from yaw 90 it starts at 90, and RotateCurDir counts it down to
    /// 0, which is the -Z heading.
    /// </summary>
    private void TurnRightAI()//向右转弯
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
            StartCarTurn(Vector3.right, -Vector3.forward);
        }
        else
        {
            SetState(CarState.DriftLeft);
        }

        angleTarget = 180f - this.transform.eulerAngles.y;
        stateTargetAngle = 180f;
        PlaySmokePS();
    }

    /// <summary>
    /// Mirror of TurnRightAI: a left turn enters DriftRight with target yaw 90. From yaw 180,
    /// angleTarget starts at 0 and counts up to 90, which is the +X heading.
    /// </summary>
    private void TurnLeftAI()  //向左转弯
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
            StartCarTurn(-Vector3.forward, Vector3.right);
        }
        else
        {
            SetState(CarState.DriftRight);
        }

        angleTarget = 180f - this.transform.eulerAngles.y;
        stateTargetAngle = 90f;
        PlaySmokePS();
    }

    void FixedUpdate()
	{
    }
    /// <summary>
    /// Picks a drift trigger coordinate for the current corner: the inside point's X (driftDir 0)
    /// or Z (driftDir 1), offset by saftDriftDis minus half the road width, then jittered. A 0 to
    /// 10 roll is squared to 0 to 100. Squares up to AIYValue map linearly onto 0 to half the safe
    /// distance, and the rest onto half to the full distance. With an S level and a half of 6.87,
    /// roll 5 gives 25, which gives 1.80; roll 9.9 gives 98.01, which gives about 10.86.
    /// </summary>
    private float CalDriftAI(int driftDir)
    {
        float DriftNum;
        if(driftDir == 0)
        {
            DriftNum = roadCorner.insidePoint.x - (saftDriftDis - 0.5f * roadCorner.roadWidth);
        }
        else
        {
            DriftNum = roadCorner.insidePoint.z + (saftDriftDis - 0.5f * roadCorner.roadWidth);
        }

        // The integer Range excludes its maximum, so this is 0 or 1 and picks the side of the
        // jitter.
        int yOffsetDir = UnityEngine.Random.Range(0, 2);//左右
        float yOffset1 = UnityEngine.Random.Range(0f, 10f);
        yOffset1 *= yOffset1;
        float angleDelta;
        if (yOffset1 <= AIYValue)
        {
            angleDelta = yOffset1 / AIYValue * halfSaftDirftDis;
        }
        else
        {
            angleDelta = halfSaftDirftDis + (yOffset1 - AIYValue) / (100f - AIYValue) * halfSaftDirftDis;
        }
        if (yOffsetDir == 0)
        {
            return driftDir == 0 ? DriftNum - angleDelta : DriftNum + angleDelta;
        }
        else
        {
            return driftDir == 0 ? DriftNum + angleDelta : DriftNum - angleDelta;

        }
    }

    /// <summary>
    /// Runs one simulation step. The state-specific update comes first; Invalid, Die and Finish
    /// skip it but still run the move, road snap, rotation clamp and death check below.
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
            default: break;
        }

        UpdateSpeed();
        DriftOnRoadFace();
        SureRotation();  //限制汽车旋转范围
        CheckDie();
    }

    /// <summary>
    /// 漂移时长在路面上
    /// </summary>
    private void DriftOnRoadFace()
    {
        if (!isCanMove)
            return;

        // Casts down from 1 unit above the car, up to 500 units, on the Road layer, and copies the
        // hit height to the car. After one miss, snapping stays off until IsOnRoadFly is set
        // again.
        if (IsDriftOnRoadFace && IsOnRoadFly)
        {
            Vector3 from = new Vector3(transform.position.x, transform.position.y + 1, transform.position.z);
            Ray ray = new Ray(from, Vector3.down);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 500f, LayerMask.GetMask("Road")))
            {
                this.transform.position = new Vector3(transform.position.x, hit.point.y, transform.position.z);
            }
            else
            {
                IsOnRoadFly = false;
            }
        }
    }

    /// <summary>
    /// 汽车漂移状态
    /// </summary>
    private void CarDriftState(float timedelta)
    {
        // With zero speed the radius below would be zero and the angle 0/0, so the drift is
        // dropped back to Move.
        if (curMoveSpeed == 0)
        {
            carState = CarState.Move;
            return;
        }

        float speed = curMoveSpeed * timedelta;//距离

        // Arc length over radius gives the step angle. Speed cancels out, leaving timedelta /
        // carContrl; for example, 0.02 / 0.54 is about 0.037 rad. DriftLeft is positive and
        // DriftRight negative.
        float carR = curMoveSpeed * carContrl;

        float rad = (carState == CarState.DriftLeft ? 1 : -1) * speed / carR;  //以弧度为单位
        carRadian = rad;
        // When false, the heading follows the physical arc and EndDrift checks whether it has
        // crossed the axis; when true, RotateCurDir sweeps it linearly.
        if (!IsDirftModelRot)
        {
            curMoveDir = RotateByY2(curMoveDir, rad);
            EndDrift();
        }
        else
        {
            RotateCurDir();
        }
    }

    /// <summary>
    /// Rotates dir in the XZ plane and keeps y. Positive rad turns +Z toward +X and +X toward -Z,
    /// the same sense as a positive Unity yaw. The original z is saved because dir.z is overwritten
    /// before x uses it.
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

    /// <summary>
    /// 汽车移动状态
    /// </summary>
    private void CarMoveState(float timedelta)
    {
        // Takes the heading from the body, then eases yaw toward stateTargetAngle at 20 degrees
        // per second without overshoot. For example, yaw 170 with target 180 and timedelta 0.1
        // gives 172.
        curMoveDir = this.transform.forward;
        if(carState == CarState.Move)
        {
            if (this.transform.eulerAngles.y != this.stateTargetAngle)
            {
                stateAngle = this.transform.eulerAngles;
                if (stateAngle.y > this.stateTargetAngle)
                {
                    stateAngle.y -= 20f * timedelta;
                    if (stateAngle.y < this.stateTargetAngle)
                    {
                        stateAngle.y = this.stateTargetAngle;
                    }
                }
                else
                {
                    stateAngle.y += 20f * timedelta;
                    if (stateAngle.y > this.stateTargetAngle)
                    {
                        stateAngle.y = this.stateTargetAngle;
                    }
                }

                this.transform.eulerAngles = stateAngle;
            }
        }
        AddMoveSpeed(timedelta);
    }

    /// <summary>
    /// Adds 1.5 × roadMaxSpeed per second, so top speed is reached 2/3 s after a standstill, then
    /// clamps. With a max of 30 and a step of 0.02, each step adds 0.9.
    /// </summary>
    private void AddMoveSpeed(float timedelta)
    {
        if (curMoveSpeed < roadMaxSpeed)
        {
            curMoveSpeed += (roadMaxSpeed / (2f / 3f) * timedelta);
        }
        if (curMoveSpeed > roadMaxSpeed)
        {
            curMoveSpeed = roadMaxSpeed;
        }
    }

    /// <summary>
    /// 汽车飞行状态
    /// </summary>
    private void CarFlyState(float timedelta)
    {
        // While the nose is up (negative x after ClampAngle180), pitch moves back toward level at
        // (-x / 60) × 100 degrees per second, held to 30–450. For example, x -30 gives 50 degrees
        // per second. The result is then clamped to -60..25.
        flyAngle = MyExtension.ClampAngle180(this.transform.eulerAngles);
        if (carState == CarState.Fly)
        {
            if (flyAngle.x < 0)
            {
                flyAngle.x += Mathf.Clamp(-flyAngle.x / 60f * 100f, 30f, 450f) * timedelta;
                flyAngle.x = Mathf.Clamp(flyAngle.x, -60f, 25f);

                this.transform.eulerAngles = flyAngle;
            }
        }

        flyAngle.z = 0;

        // Roll was zeroed above, and this write is what applies it. With IsDriftOnRoadFace on,
        // pitch is also held to -60..5.
        if (carState == CarState.Fly && IsDriftOnRoadFace)
        {
            flyAngle.x = Mathf.Clamp(flyAngle.x, -60f, 5f);
            this.transform.eulerAngles = flyAngle;
        }
    }

    /// <summary>
    /// Sweeps angleTarget at rotateSpeed degrees per second and sets the heading to (sin a,
    /// unchanged y, -cos a), so 0 is -Z and 90 is +X. Reaching the end switches to Move without
    /// going through SetState, so SureRotateY does not run. It uses Time.deltaTime, not the
    /// caller's timedelta.
    /// </summary>
    private void RotateCurDir()
    {
        if (carState == CarState.DriftLeft)  //向左漂移
        {
            angleTarget -= rotateSpeed * Time.deltaTime;
            if (angleTarget <= 0)
            {
                angleTarget = 0;
                carState = CarState.Move;
            }
            curMoveDir.z = -(float)(Math.Cos(Math.PI * angleTarget / 180));
            curMoveDir.x = (float)(Math.Sin(Math.PI * angleTarget / 180));
        }
        if (carState == CarState.DriftRight)//向右漂移
        {
            angleTarget += rotateSpeed * Time.deltaTime;
            if (angleTarget >= 90f)
            {
                angleTarget = 90f;
                carState = CarState.Move;
            }
            curMoveDir.z = -(float)(Math.Cos(Math.PI * angleTarget / 180));
            curMoveDir.x = (float)(Math.Sin(Math.PI * angleTarget / 180));
        }
    }

    /// <summary>
    /// 结束漂移（左，右）
    /// </summary>
    /// <returns></returns>
    private bool EndDrift()
    {
        // DriftLeft ends once the heading's x falls to 0 or below, and DriftRight once z rises to
        // 0 or above; either case switches to Move. The result is true when the heading is within
        // 0.05 of the axis or the car is no longer drifting.
        float cosvalue = 0f;
        if (carState == CarState.DriftLeft)
        {
            if (curMoveDir.x > cosvalue)
            {
                return (curMoveDir.x - cosvalue) < 0.05f;
            }
            else
            {
                carState = CarState.Move;
            }
        }
        if (carState == CarState.DriftRight)
        {
            if (curMoveDir.z < cosvalue)
            {
                return (cosvalue - curMoveDir.z) < 0.05f;
            }
            else
            {
                carState = CarState.Move;
            }
        }
        return true;
    }



    private void SetState(CarState carstate)
    {
        // Repeats and any request for Finish are ignored; Finish() sets that state itself. Leaving
        // a drift kills the yaw tween before the new state's entry action runs.
        if (carState == carstate || carstate == CarState.Finish)
        {
            return;
        }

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
            default: break;
        }
    }

    private void TurnMoveState()
    {
        SureRotateY();
    }

    private void TurnDriftLeftState()
    {
        StartCarTurn(Vector3.right, -Vector3.forward);
    }

    private void TurnDriftRightState()
    {
        StartCarTurn(-Vector3.forward, Vector3.right);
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

    private void SureRotateY()
    {
        // dot1 measures how far the car faces +X and dot2 how far it faces -Z. When dot1 is
        // smaller, yaw becomes 90, otherwise 180; for example, yaw 120 gives dot1 0.87 and dot2
        // 0.5, so the yaw becomes 180.
        float dot1 = Vector3.Dot(transform.forward, Vector3.right);
        float dot2 = Vector3.Dot(transform.forward, -Vector3.forward);
        Vector3 eulerAngle = transform.eulerAngles;
        if (dot1 < dot2)
        {
            eulerAngle.y = 90;
        }
        else
        {
            eulerAngle.y = 180;
        }
        Debug.Log(dot1 + "-" + dot2);
        transform.eulerAngles = eulerAngle;
    }

    private void UpdateSpeed()
    {
        // Moves the transform itself: physics velocity is zeroed and the step is taken along
        // curMoveDir. Fly and Finish are skipped, so there the rigidbody or the tweens move the
        // car.
        if (isCanMove)
        {
            float speed = curMoveSpeed * Time.deltaTime;//距离
            if (carState != CarState.Fly && carState != CarState.Finish)
            {
                // The step grows by 1 / cos(pitch); for example, 30° gives × 1.155. SureRotation
                // keeps pitch within -85..40, so the factor stays below about 11.5.
                speed = speed / Mathf.Cos(Mathf.PI * this.transform.eulerAngles.x / 180f);
                rigid.velocity = Vector3.zero;
                transform.Translate(curMoveDir * speed, Space.World);//平移
            }
        }
    }

    /// <summary>
    /// 这里是处理汽车旋转范围问题
    /// </summary>
    private void SureRotation()  //安全角度
    {
        // Rotates back only the overshoot of pitch past -85..40 and of roll past ±45; for example,
        // pitch 50 gives Rotate(-10, 0, 0).
        Vector3 euler = MyExtension.ClampAngle180(transform.eulerAngles);
        float rotx = 0;
        float rotz = 0;
        if (euler.x > 40f)
        {
            rotx = 40f - euler.x;
        }
        else if (euler.x < -85f)
        {
            rotx = -85f - euler.x;
        }

        if (euler.z > 45f)
        {
            rotz = 45f - euler.z;
        }
        else if (euler.z < -45f)
        {
            rotz = -45f - euler.z;
        }

        if (rotx != 0 || rotz != 0)
        {
            transform.Rotate(rotx, 0, rotz);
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

    /// <summary>
    /// Tweens only the body yaw from its current value to targetDir's yaw over turnTime, with
    /// OutBack overshoot 1.7. Each update writes yaw and zeroes roll unless the car has finished.
    /// If the yaw already matches, no tween is created.
    /// </summary>
    private void StartCarTurn(Vector3 fromDir, Vector3 targetDir)
    {
        StopCarTurn();

        float tempY = transform.eulerAngles.y;      

        if (tempY == MyExtension.ForwardToAngle(targetDir).y)
            return;


        turnTweener = DOTween.To(
                        () => { return tempY; },
                        (v) => { tempY = v; },
                        MyExtension.ForwardToAngle(targetDir).y, turnTime)
                         .SetEase(Ease.OutBack, 1.7f)
                         .OnUpdate(() =>
                         {
                             if (carState != CarState.Finish)
                             {
                                 Vector3 tempTr = transform.eulerAngles;
                                 tempTr.y = tempY;
                                 tempTr.z = 0;
                                 transform.eulerAngles = tempTr;
                             }
                         });
    }

    public void StopCarTurn()
    {
        if (turnTweener != null)
        {
            // Kill(false) leaves yaw where the tween stopped instead of jumping to the target.
            turnTweener.Kill(false);
        }
    }

    void OnCollisionExit(Collision collision)//暂时更改
    {
        // Losing the last contact hands the car to physics. Fly disables UpdateSpeed, so the
        // rigidbody carries the car forward at curMoveSpeed until it touches down.
        roadNum--;
        if (roadNum <= 0)
        {
            roadNum = 0;
            StopCarTurn();
            if (carState != CarState.Die && !isFinish)      //脱离地面时
            {
                SetState(CarState.Fly);
                lastLeavePos = this.transform.position;
            }

            curMoveDir.y = 0;
            rigid.velocity = this.transform.forward * curMoveSpeed;
            StopTrail();
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        TimerManager.Destroy("CheckDie");
        IsOnRoadFly = true;
        // The first contact after being airborne starts a drift toward the stored target: 180
        // gives DriftLeft, anything else DriftRight. The count is checked before it is increased.
        if (roadNum <= 0)
        {
            curMoveDir = this.transform.forward;
            StopCarTurn();

            if (stateTargetAngle == 180f)
            {
                SetState(CarState.DriftLeft);
            }
            else
            {
                SetState(CarState.DriftRight);
            }
            PlayTrail();

        }
        roadNum++;
        // Zeroed because UpdateSpeed moves the car on the ground. The car also gets a 2 s grace
        // period before death.
        rigid.velocity = Vector3.zero;
        dieWaitTime = 2f;
    }

    private void OnTriggerEnter(Collider other)
    {
        Debug.Log("赛车触发器：" + other.gameObject.name);
        // Pickups count only in Infinite mode: each coin adds 50 × coinSpeed and each diamond adds
        // 1. Any trigger in that mode also sends the current coin count.
        if (gameModel == GameModel.Infinite)
        {
            if (other.gameObject.GetComponent<CoinInScene>() != null)
            {
                SoundControl.Instance.PlaySound("CoinGet", 1);
                other.gameObject.GetComponent<CoinInScene>().Eat();
                EndLessMapCreater.Instance.getCoin += 50 * GameData.Instance.coinSpeed;
            }
            if (other.gameObject.GetComponent<DiamondInScene>() != null)
            {
                SoundControl.Instance.PlaySound("DiamondGet", 1);
                other.gameObject.GetComponent<DiamondInScene>().Eat();
                EndLessMapCreater.Instance.getDiamond += 1;
            }
            GameController.EventDispatcher.DispatchEvent("event_updatecoin", GameData.Instance.coinNum);
        }
    }

    /// <summary>
    /// Must run once per frame for the countdown to mean seconds: 1.5 s off the road is about 90
    /// frames at 60 fps. The ray matches the one in DriftOnRoadFace.
    /// </summary>
    public bool JudgeDie()
    {
        Vector3 from = new Vector3(transform.position.x, transform.position.y + 1, transform.position.z);
        Ray ray = new Ray(from, Vector3.down);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 500f, LayerMask.GetMask("Road")))
        {
            dieWaitTime = 1.5f;//每帧赋值一次

            if (carState == CarState.Move)
            {
                IsOnRoadFly = true;//探测路面
            }
            return false;
        }
        else
        {
            dieWaitTime -= Time.deltaTime;//每帧减少时间
            if (dieWaitTime <= 0)//如果减到0了，挂了
            {
                return true;
            }
            return false;//否则，没死
        }
    }

    public void CheckDie()
    {
        // A death is a respawn. Deactivating fires OnDisable, which zeros roadNum, and GameReady
        // then reactivates the car at startPos and restarts it.
        if (!isDie && !isFinish && JudgeDie())   //暂时如此处理
        {
            SetState(CarState.Die);
            isStart = false;
            isDie = true;
            Debug.Log("失败，死亡");

            for (int i = 0; i < trails.Length; i++)
            {
                trails[i].time = 0;
                trails[i].enabled = false;
            }
            this.gameObject.SetActive(false);
            GameReady();
        }
    }

    //完成比赛
    public void Finish()
    {
        // Sets Finish directly because SetState ignores that state. The isFinish guard makes
        // repeat calls do nothing.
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
        Vector3 temp;
        if (finishAngle == 180f)
        {
            temp = -Vector3.forward * UnityEngine.Random.Range(7f, 10f);
        }
        else
        {
            temp = Vector3.right * UnityEngine.Random.Range(7f, 10f);
        }

        // Takes the next shared rank and then increases it, so cars are ranked in the order they
        // finish.
        rank = GameController.Instance.MultiRank;
        GameController.Instance.MultiRank += 1;
        Debug.Log("车角度：" + this.transform.eulerAngles.y + "终点角度：" + finishAngle);

        // Turns to finishAngle + 180 over 0.5 s (finishAngle 90 gives 270) while sliding 7 to 10
        // units over 1 s: along -Z when finishAngle is 180, otherwise along +X.
        transform.DORotate(new Vector3(transform.eulerAngles.x, finishAngle + 180f, transform.eulerAngles.z), 0.5f).SetEase(Ease.OutBack);
        transform.DOMove(transform.position + (temp), 1).OnComplete(() =>
        {
            rigid.velocity = Vector3.zero;
            StopWheels();
            for (int i = 0; i < trails.Length; i++)
            {
                trails[i].time = 0;
                
            }
        });
    }

    private void OnDisable()
    {
        // Zeroing here makes the next contact count as a landing from the air.
        roadNum = 0;
    }

    public void InitLight()
    {
        // Requires the first child to have CarLight with Front1 and Front2. Old lights are
        // destroyed; new ones start at each mount, move to CarLight's parent while keeping their
        // world pose, and start hidden.
        Transform lightBattery = this.transform.GetChild(0).Find("CarLight");
        if (light1 != null) { GameObject.DestroyImmediate( light1.gameObject); }
        if (light2 != null) { GameObject.DestroyImmediate( light2.gameObject); }
        frontLight1Parent = lightBattery.Find("Front1");
        frontLight2Parent = lightBattery.Find("Front2");
        light1 = GameObject.Instantiate(lightPrefab, frontLight1Parent, false).transform;
        light2 = GameObject.Instantiate(lightPrefab, frontLight2Parent, false).transform;
        light1.SetParent(lightBattery.parent);
        light2.SetParent(lightBattery.parent);
        light1.gameObject.SetActive(false);
        light2.gameObject.SetActive(false);
    }

    public void SetLightStateByAnim(bool lightstate)
    {
        int t = 0;
        // The int tween only acts as a 1 s delay. Only light1 is checked, so light2 must exist
        // whenever light1 does, as InitLight creates both.
        DOTween.To(()=> t, x=>t=x , 1, 1f).OnComplete(() =>
        {
            if(light1 != null)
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
}
