/*
 * The game's conductor on "Scripts". At start it opens the main panel, builds the player's car,
 * starts the first-run guides once the terms are accepted (or opens the check-in), and routes the
 * events of EventDispatcher: coins to the open panels, output speed to the main panel, experience
 * to the player level (level-up reward and new slots), missions to the task panel, failures to the
 * trial-car offer. It also holds the race state (mode, ranks, names, trial car), the income boosts
 * and the calls that lead from a race's end to its result panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A single component on "Scripts". Awake resets the static flags and registers its listeners on a
/// new dispatcher. Start restores the saved car and starts the guides. The car, boost and result
/// methods are called from panels and race code.
/// </summary>
public class GameController : MonoBehaviour
{
    #region 静态
    private static GameController _instance;
    public static GameController Instance
    {
        get
        {
            if (_instance == null)
            {
                // This is a fallback for callers that run before Awake sets the field; it searches
                // for "Scripts" once.
                _instance = GameObject.Find("Scripts").GetComponent<GameController>();
            }
            return _instance;
        }
    }

    /// <summary> 全局事件 </summary>
    public static EventDispatcher EventDispatcher = new EventDispatcher();

    /// <summary> 一键合成进行中 </summary>
    public static bool isAutoCompose = false;
    /// <summary> 一键合成暂停（true时可以手动拖车） </summary>
    public static bool isAutoCopmosePause = true;
    /// <summary> 暂停一键合成的弹窗数 </summary>
    public static int isAutoCompPausePanelNum = 0;
    /// <summary> 一次自动合成动画进行中 </summary>
    public static bool isAutoComposing = false;
    /// <summary> 比赛进行中 </summary>
    public static bool isGaming = false;
    #endregion

    #region 场景引用
    public MapCreater mapCreater;
    public ColorHelper colorHelper;
    public GuidePanel guidePanel;
    public GuidePanelB guidePanelB;
    /// <summary> 签到面板（MrQianDao.qiandaoPanel） </summary>
    public Transform qianDaoPanel;
    /// <summary> 主界面的赛车预览（可不设） </summary>
    public PreviewCam previewCam;
    /// <summary> 用户协议面板：首次启动时引导等它关闭后再开始（可不设） </summary>
    public FirstStart firstStart;
    #endregion

    public GameModel gameModel = GameModel.normal;
    public PackageType packageType = PackageType.正常包;
    /// <summary> 0：合成引导未完成 </summary>
    public int isGuide;
    public float GameTimer;
    public bool isDiaplayResult;
    public string playName = "";
    public List<string> aiNames = new List<string>();
    public List<string> rankNameList = new List<string>();
    public int MultiRank = 1;
    /// <summary> 还要放进车位的免费车宝箱数 </summary>
    public int freeCarCount;
    /// <summary> 试用车剩余次数 </summary>
    public int normalTryTimes;
    /// <summary> 连续失败次数（不在试用时） </summary>
    public int normalFailTimes;
    /// <summary> 连续失败这么多次后推荐试用车 </summary>
    public int tryCarFailTimes = 2;
    public CarItem normalTryCarItem;
    public CarItem currentCarItem;

    /// <summary>
    /// The boost keys hold an end time as a tick string. Each purchase adds 300 seconds, capped at
    /// 1800 seconds from now.
    /// </summary>
    private const string Up2Key = "up2RateSpeedTarget";
    private const string Up5Key = "up5RateSpeedTarget";
    private const string CurrentCarKey = "CurrentCarID";
    private const int BoostAddSeconds = 300;
    private const int BoostMaxSeconds = 1800;

    /// <summary> 比赛中换的车，赛后再换 </summary>
    private CarItem pendingCarItem;
    /// <summary>
    /// One model per car root, in the order BuildCar collects the roots.
    /// </summary>
    private List<GameObject> gameCarModels = new List<GameObject>();
    private EndLessMapCreater endLessMapCreater;
    private GameObject previewCarModel;
    /// <summary>
    /// The car ID the models were last built for. Building the same ID again only updates carItem.
    /// </summary>
    private int builtCarId;

    /// <summary> 双倍收益进行中 </summary>
    public bool up2RateSpeed
    {
        get { return IsBoostRunning(Up2Key); }
    }

    /// <summary> 五倍收益进行中 </summary>
    public bool up5RateSpeed
    {
        get { return IsBoostRunning(Up5Key); }
    }

    /// <summary>
    /// The statics outlive a scene, and Scene.Load runs again on a level load, so each load starts
    /// them from their first values.
    /// </summary>
    void Awake()
    {
        _instance = this;
        // 新的一局：静态状态回到初值
        isAutoCompose = false;
        isAutoCopmosePause = true;
        isAutoCompPausePanelNum = 0;
        isAutoComposing = false;
        isGaming = false;
        SlotPanel.hasInited = false;

        isGuide = PlayerPrefs.GetInt("IsGuide", 0);
        playName = PlayerPrefs.GetString("PlayerName", playName);

        // Replacing the dispatcher drops every listener on the old one. Anything that registers
        // before this Awake runs is lost.
        EventDispatcher = new EventDispatcher();
        // Listeners are typed. An int coin value that is dispatched is converted to double by
        // EventDispatcher.
        EventDispatcher.AddEventListener<double>(GameEvent.event_updatecoin, UpdateCoin);
        EventDispatcher.AddEventListener<decimal>(GameEvent.event_outputspeed, UpdateOutputSpeed);
        EventDispatcher.AddEventListener<int>(GameEvent.event_getexp, GetExp);
        EventDispatcher.AddEventListener<int>(GameEvent.event_updatemission, UpdateMission);
        EventDispatcher.AddEventListener(GameEvent.event_triggertrycar, TriggerTryCar);
    }

    void Start()
    {
        int maxCar = GameData.Instance.maxCarLevel;
        // A saved 0 becomes 1. A missing key gives maxCar. A saved 12 with maxCar 8 becomes 8.
        // GameData.Instance loads the save if it has not been loaded yet.
        int carId = Mathf.Clamp(PlayerPrefs.GetInt(CurrentCarKey, maxCar), 1, maxCar);
        currentCarItem = SlotManager.Instance.GetCarItemById(carId);

        UIManager.Instance.GetPanel(PanelType.MainPanel).OnEnter();
        // Passing false also writes the chosen ID back to CurrentCarKey.
        UpdataCarPreView(currentCarItem, false);
        StartCoroutine(StartGuide());
    }

    /// <summary> 首次启动先看用户协议，然后是驾驶引导（第1关）或合成引导，否则自动弹出签到 </summary>
    IEnumerator StartGuide()
    {
        // The loop waits frame by frame only while the terms are unaccepted and the panel is
        // showing. With no panel, or an inactive one, it moves on at once.
        while (PlayerPrefs.GetInt("FirstStart", 0) == 0 && firstStart != null && firstStart.gameObject.activeInHierarchy)
        {
            yield return null;
        }
        // Exactly one of these runs, in this priority: the driving guide on level 1, then the
        // compose guide while isGuide is 0, then the check-in.
        if (GameData.Instance.currentLevelID == 1 && guidePanel != null)
        {
            guidePanel.FirstGuideAnim();
        }
        else if (isGuide == 0 && guidePanelB != null)
        {
            guidePanelB.PlayGuideBAnim();
        }
        else if (MrAdManager.Instance != null && MrAdManager.Instance.qiandaoScript != null)
        {
            MrAdManager.Instance.qiandaoScript.GuideActiveQianDao();
        }
    }

    #region 事件
    private void UpdateCoin(double coin)
    {
        foreach (PanelType type in Enum.GetValues(typeof(PanelType)))
        {
            // For each PanelType, IsGetPanel is checked before GetPanel is called.
            if (UIManager.Instance.IsGetPanel(type))
            {
                BasePanel panel = UIManager.Instance.GetPanel(type);
                if (panel != null)
                {
                    panel.UpdateCoin(coin);
                }
            }
        }
    }

    private void UpdateOutputSpeed(decimal speed)
    {
        if (UIManager.Instance.IsGetPanel(PanelType.MainPanel))
        {
            ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).UpdateOutputSpeed(speed);
        }
    }

    /// <summary> 获得经验，满了升级：新车位、升级奖励 </summary>
    private void GetExp(int exp)
    {
        GameData gameData = GameData.Instance;
        // The experience is added in memory first. If there is no level data, the method returns
        // without saving.
        gameData.currentUserHadExp += exp;
        LevelData data = gameData.GetUserData();
        if (data == null)
        {
            return;
        }
        LevelData next = SlotManager.Instance.GetLevelDataById(gameData.currentUserLevel + 1);
        // At most one level is gained per call. With levelup_exp 100, 90 held and 250 gained, 340
        // drops to 240 and the level rises by one. The 240 stays until the next experience event.
        // At the last level, next is null and experience just accumulates.
        if (gameData.currentUserHadExp >= data.levelup_exp && next != null)
        {
            gameData.currentUserHadExp -= data.levelup_exp;
            gameData.currentUserLevel++;
            // The new slot count is the difference in max_slot between the two levels, for example
            // 6 − 4 = 2. A drop is treated as 0.
            int addSlots = Mathf.Max(0, next.max_slot - data.max_slot);
            for (int i = 0; i < addSlots; i++)
            {
                SlotPanel.Instance.SpawnNewSlotProFinal();
            }
            LevelUpPanel levelUpPanel = (LevelUpPanel)UIManager.Instance.GetPanel(PanelType.LevelUpPanel);
            levelUpPanel.OnEnter();
            // The reward uses the coin and diamond values of the level just completed.
            levelUpPanel.GetReward(addSlots, data.levelup_coin, data.levelup_diamond);
            // The main panel is then shown the new level and its threshold.
            data = next;
        }
        if (UIManager.Instance.IsGetPanel(PanelType.MainPanel))
        {
            ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).UpdateUserInfo(data.user_level, gameData.currentUserHadExp, data.levelup_exp);
        }
        gameData.SaveData();
    }

    private void UpdateMission(int missionType)
    {
        if (UIManager.Instance.IsGetPanel(PanelType.TaskPanel))
        {
            ((TaskPanel)UIManager.Instance.GetPanel(PanelType.TaskPanel)).UpdateMissionState(missionType);
        }
    }

    /// <summary> 连续失败后推荐试用车 </summary>
    private void TriggerTryCar()
    {
        // The offer appears only when no trial runs are left and the failure streak has reached
        // tryCarFailTimes, which is 2 by default.
        if (normalTryTimes == 0 && normalFailTimes >= tryCarFailTimes)
        {
            ((TryCarPanel)UIManager.Instance.GetPanel(PanelType.TryCarPanel)).TriggerTryCar();
        }
    }
    #endregion

    #region 广告按钮
    /// <summary> 是否可以显示看广告的按钮和红点 </summary>
    public bool GetAdBtnState()
    {
        // When the config flag is on, the button always shows. Otherwise it shows only for the
        // channel names listed below.
        if (TJCfg.adOpen)
        {
            return true;
        }
        switch (TJApp.channel)
        {
            case "jinli":
            case "baidu":
            case "oppo":
            case "lenovo":
            case "xiaomi":
            case "4399":
            case "meizu":
            case "jiuyou":
            case "uc":
                return true;
        }
        return false;
    }

    /// <summary> 按广告状态显示或隐藏按钮，返回显示状态 </summary>
    public bool AdObjActive(GameObject go)
    {
        bool state = GetAdBtnState();
        go.SetActive(state);
        return state;
    }

    /// <summary> 只在OPPO渠道显示 </summary>
    public void OPPONativeAdObj(GameObject go)
    {
        go.SetActive(TJApp.channel == "oppo");
    }

    /// <summary> 先隐藏，delay秒后再显示 </summary>
    public void DelayActive(GameObject go, float delay)
    {
        // Held back by an invisible, untappable group, so a panel may still hide it meanwhile.
        string key = "DelayActive" + go.GetInstanceID();
        // The key includes the instance ID, so each object has its own timer. Destroying the timer
        // first means a repeated call restarts the delay instead of adding a second one.
        CanvasGroup group = go.GetOrAddComponent<CanvasGroup>();
        go.SetActive(true);
        group.alpha = 0;
        group.blocksRaycasts = false;
        TimerManager.Destroy(key);
        TimerManager.AddDelayTimer(key, delay, args =>
        {
            // A destroyed component compares equal to null in Unity, so an object removed during
            // the delay is left alone.
            if (group != null)
            {
                group.alpha = 1;
                group.blocksRaycasts = true;
            }
        });
    }
    #endregion

    #region 赛车
    /// <summary> 换玩家的赛车（比赛中先记下，赛后再换）；试用车不改变当前车 </summary>
    public void UpdataCarPreView(CarItem item, bool isTryCar)
    {
        if (item == null)
        {
            return;
        }
        // A trial car is neither remembered nor saved as the player's car.
        if (!isTryCar)
        {
            currentCarItem = item;
            PlayerPrefs.SetInt(CurrentCarKey, item.ID);
        }
        // During a race only the latest choice is kept. UpdateGameCar applies it once isGaming is
        // false.
        if (isGaming)
        {
            pendingCarItem = item;
            return;
        }
        // Clearing this stops an older pending choice from replacing the car built now.
        pendingCarItem = null;
        BuildCar(item);
    }

    /// <summary> 比赛中换的车在赛后生效 </summary>
    public void UpdateGameCar()
    {
        // This does nothing during a race. The caller has to clear isGaming first.
        if (pendingCarItem != null && !isGaming)
        {
            CarItem item = pendingCarItem;
            pendingCarItem = null;
            BuildCar(item);
        }
    }

    private void BuildCar(CarItem item)
    {
        List<GameObject> roots = new List<GameObject>();
        // The car roots of the normal map and the endless map are collected, with duplicates
        // removed. Both get the same car.
        if (mapCreater != null && mapCreater.carRoot != null)
        {
            roots.Add(mapCreater.carRoot);
        }
        if (EndLess != null && EndLess.carRoot != null && !roots.Contains(EndLess.carRoot))
        {
            roots.Add(EndLess.carRoot);
        }
        // A rebuild happens only when there are no models, the first model was destroyed, or the
        // car ID changed. Otherwise only carItem is updated below.
        if (gameCarModels.Count == 0 || gameCarModels[0] == null || builtCarId != item.ID)
        {
            // The prefab has to sit at Cars/<car_path>/<car_path>.
            GameObject prefab = Resources.Load<GameObject>("Cars/" + item.car_path + "/" + item.car_path);
            if (prefab == null)
            {
                Debug.LogError("没有车模：" + item.car_path);
                // On a missing prefab, the old models and carItem stay as they were.
                return;
            }
            foreach (GameObject old in gameCarModels)
            {
                RemoveModel(old);
            }
            gameCarModels.Clear();
            foreach (GameObject root in roots)
            {
                GameObject model = Instantiate(prefab);
                model.transform.SetParent(root.transform, false);
                // The model becomes the root's first child, at the root's origin and on the root's
                // layer.
                model.transform.SetSiblingIndex(0);
                model.transform.localPosition = Vector3.zero;
                UtilTools.SetLayer(model, root.layer);
                gameCarModels.Add(model);
                SetUpCar(root.GetComponent<CarController>(), model);
            }
            builtCarId = item.ID;
            // The preview is rebuilt only together with the race models.
            UpdatePreview(item, prefab);
        }
        foreach (GameObject root in roots)
        {
            CarController car = root.GetComponent<CarController>();
            if (car != null)
            {
                car.carItem = item;
            }
        }
    }

    /// <summary> 无尽模式的地图（它会被隐藏，所以第一次找到后记住） </summary>
    private EndLessMapCreater EndLess
    {
        get
        {
            // A null result is not stored, so each access searches again until the object has been
            // found once. GameObject.Find only sees active objects.
            if (endLessMapCreater == null)
            {
                GameObject go = GameObject.Find("EndLessMapCreater");
                if (go != null)
                {
                    endLessMapCreater = go.GetComponent<EndLessMapCreater>();
                }
            }
            return endLessMapCreater;
        }
    }

    private void SetUpCar(CarController car, GameObject model)
    {
        if (car == null)
        {
            return;
        }
        car.carFBXRoot = model.transform;
        // carBox is the first MeshRenderer under the first BoxCollider, inactive ones included. It
        // falls back to the model itself.
        BoxCollider box = model.GetComponentInChildren<BoxCollider>(true);
        MeshRenderer mesh = box != null ? box.GetComponentInChildren<MeshRenderer>(true) : null;
        car.carBox = mesh != null ? mesh.transform : model.transform;
        // Every model that is set up gets its own new trail root.
        GameObject driftTrailRoot = new GameObject("DriftTrailRoot");
        driftTrailRoot.transform.SetParent(model.transform, false);
        car.DriftTrailRoot = driftTrailRoot;
        car.startRotate = model.transform.localEulerAngles;
    }

    /// <summary> 主界面预览的车 </summary>
    private void UpdatePreview(CarItem item, GameObject prefab)
    {
        // Without a preview camera or its previewAI, no preview model is made, and the old one is
        // kept.
        if (previewCam == null || previewCam.previewAI == null)
        {
            return;
        }
        RemoveModel(previewCarModel);
        previewCarModel = Instantiate(prefab);
        previewCam.Init(item, previewCarModel.transform);
        previewCarModel.transform.SetSiblingIndex(0);
        Transform carLight = previewCarModel.transform.Find("CarLight");
        if (carLight != null)
        {
            previewCam.Init(carLight);
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame. Detaching and deactivating first removes the
    /// model from lookups and rendering straight away.
    /// </summary>
    private static void RemoveModel(GameObject model)
    {
        if (model != null)
        {
            model.transform.SetParent(null);
            model.SetActive(false);
            Destroy(model);
        }
    }
    #endregion

    #region 奖励
    /// <summary> 往空车位里放count个boxType宝箱 </summary>
    public void AddFreeCar(int count, int boxType)
    {
        // Counts accumulate. Cancelling "CheckADCar" before restarting means only one check runs
        // at a time.
        freeCarCount += count;
        TimerManager.Destroy("CheckADCar");
        SlotPanel.Instance.StartCheckADCar(boxType);
    }

    /// <summary> 双倍收益加5分钟（最多30分钟） </summary>
    public void AddupSpeedTime()
    {
        AddBoostTime(Up2Key);
        // The boost state is read from the save, so syncing right after the write shows the new
        // income rate.
        BuyCarManager.Instance.SyncSpeed();
    }

    /// <summary> 五倍收益加5分钟（最多30分钟） </summary>
    public void Addup5SpeedTime()
    {
        AddBoostTime(Up5Key);
        BuyCarManager.Instance.SyncSpeed();
    }

    /// <summary>
    /// With no saved value, the end time is tick 0, which lies in the past, so it starts from now
    /// plus 300 seconds. With 28 minutes left, 28 + 5 gives 33 minutes, which is capped to 30
    /// minutes from now. Times are in local time.
    /// </summary>
    private static void AddBoostTime(string key)
    {
        DateTime now = DateTime.Now;
        DateTime end = new DateTime(UtilTools.LongParse(PlayerPrefs.GetString(key, ""), 0));
        if (end < now)
        {
            end = now;
        }
        end = end.AddSeconds(BoostAddSeconds);
        DateTime max = now.AddSeconds(BoostMaxSeconds);
        if (end > max)
        {
            end = max;
        }
        PlayerPrefs.SetString(key, end.Ticks.ToString());
    }

    private static bool IsBoostRunning(string key)
    {
        // A missing or unreadable value gives 0, so the boost counts as not running.
        long ticks = UtilTools.LongParse(PlayerPrefs.GetString(key, ""), 0);
        return ticks > DateTime.Now.Ticks;
    }
    #endregion

    #region 比赛结果
    /// <summary> 普通关卡通关（GameCameraFllow在终点动画后调用） </summary>
    public void GameSuccess()
    {
        // A success raises its own count and resets the failure count. GameOver does the reverse,
        // so at most one of the two counts is ever nonzero.
        PlayerPrefs.SetInt("SuccessCount", PlayerPrefs.GetInt("SuccessCount", 0) + 1);
        PlayerPrefs.SetInt("FailCount", 0);
        ((ResultPanel)UIManager.Instance.GetPanel(PanelType.ResultPanel)).ChallengeSuccess();
    }

    /// <summary> 普通关卡失败 </summary>
    public void GameOver()
    {
        PlayerPrefs.SetInt("FailCount", PlayerPrefs.GetInt("FailCount", 0) + 1);
        PlayerPrefs.SetInt("SuccessCount", 0);
        ((ResultPanel)UIManager.Instance.GetPanel(PanelType.ResultPanel)).ChallengeFail();
    }

    /// <summary> 无尽模式结束 </summary>
    public void ChallengeGameOver()
    {
        ((ClgResultPanel)UIManager.Instance.GetPanel(PanelType.ClgResultPanel)).ChallengeEnd();
    }

    /// <summary> 对战到达终点 </summary>
    public void MultiplayerSuccess(int rank)
    {
        ((MultiResultPanel)UIManager.Instance.GetPanel(PanelType.MultiResultPanel)).ChallengeSuccess(rank);
    }

    /// <summary> 没有复活时结束比赛（复活倒计时结束时任何模式都会调用） </summary>
    public void MultiplayerGameOver()
    {
        // Normal mode goes to GameOver and Infinite to ChallengeGameOver. Every other mode gets
        // the multiplayer failure result.
        switch (gameModel)
        {
            case GameModel.normal:
                GameOver();
                break;
            case GameModel.Infinite:
                ChallengeGameOver();
                break;
            default:
                ((MultiResultPanel)UIManager.Instance.GetPanel(PanelType.MultiResultPanel)).ChallengeFail();
                break;
        }
    }

    /// <summary> 显示复活面板 </summary>
    public void DiaplayContinuePanel()
    {
        ((GamePanel)UIManager.Instance.GetPanel(PanelType.GamePanel)).DisplayContinuePanel();
    }

    /// <summary> 到达终点的镜头动画 </summary>
    public void FinishCamAnim(Vector3 endPos)
    {
        GameCameraFllow cam = null;
        // The camera is chosen by mode. If the matching map or camera is missing, no animation
        // plays and no error is raised.
        if (gameModel == GameModel.Infinite)
        {
            if (EndLess != null)
            {
                cam = EndLess.carCam;
            }
        }
        else if (mapCreater != null)
        {
            cam = mapCreater.carCam;
        }
        if (cam != null)
        {
            cam.FinishCamAnim(endPos);
        }
    }
    #endregion
}
