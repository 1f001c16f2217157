/*
 * Runs the main menu screen: it shows coin, diamond, level, speed and try-car figures, buys the
 * current quick car into the slot grid, opens side panels, and starts normal, challenge and
 * multiplayer runs. Awake caches child Text and Image components, and Start then wires the buttons
 * and starts the repeating timers, the pop-up airbag cycle and, on one channel only, the purchase
 * query. Other systems push new values in through the public Update methods. Most state lives in
 * the GameData and GameController singletons. HideMainPanel and ShowMainPanel keep the object
 * active, so Update keeps driving the timed reward button and the auto-merge countdown during a
 * run.
 */
using System;
using System.Collections.Generic;
using System.NumericalUtil;
using DG.Tweening;
using Newtonsoft.Json;
using VELMENEX;
using VELMENEX.DevKit;
using VELMENEX.IAP;
using UnityEngine;
using UnityEngine.UI;

public class MainPanel : BasePanel
{
    /// <summary>
    /// Backing field for GameContrl, filled on first access rather than in Awake.
    /// </summary>
    private GameController gameController;
    public Text coinBgTxt;
    Text coinTxt;  //主ui身价文本，在主ui的awake方法中初始化，两string赋值项一定一样//彩弹文本
    public Text coinSpeedTxt;//身价速度文本
    public Text userLevelTxt;//玩家等级文本
    public Text userCurrencyTxt;//货币文本
    public Text userDiamondTxt;//钻石文本
    public Image userExpSlider;//玩家经验条
    public Button userCurrencyAddBtn;//货币添加按钮
    public Button startBtn;//开始游戏按钮
    public Button timePropBtn;//钟表道具
    public Button luckyBtn;//幸运抽奖按钮
    public Button settingBtn;//设置按钮
    public Button qianDaoBtn;//签到按钮
    public Button taskBtn;//任务按钮
    public Button shopBtn;//商店按钮
    public Button fastSpeedBtn;//快速加速按钮
    /// <summary>
    /// Quick-buy button; it is enabled only while the coin balance covers quickCarNeedCoin.
    /// </summary>
    public Button buyCatrItem;
    public Button redeemBtn;//兑换按钮
    public Image buyCarImage;
    public Text buyCarText;
    /// <summary>
    /// Car ID that the quick-buy button currently sells, as chosen by BuyCarManager in
    /// RefreshQuickCar.
    /// </summary>
    private int quickCar;
    /// <summary>
    /// Price of quickCar. It stays 0 until RefreshQuickCar first runs, and UpdateCoin treats 0 as
    /// "not set yet".
    /// </summary>
    private double quickCarNeedCoin;
    /// <summary>
    /// Last coin value shown by UpdateCoin, so the pulse animation plays only when the value
    /// actually changes.
    /// </summary>
    private double coin;
    public CanvasGroup mainCG;//用于控制主ui隐藏（开始游戏之后主ui隐藏）
    public Text challengDistanceTxt;
    public GameObject levelCurrentObj;
    public GameObject levelLeftObj;
    public GameObject levelRightObj;
    public Text speedText;
    public Text speedTime;
    private Text levelCurrentTxt;
    private Text levelLeftTxt;
    private Text levelRightTxt;
    /// <summary>
    /// Reusable pulse tween built once in Start and replayed with Restart on each coin change.
    /// </summary>
    Tweener coinTxtTweener;
    public CurrencyEffect coinCurrencyEffect;
    public CurrencyEffect diamondCurrencyEffect;

    public GameObject[] rewardTexts;
    public GameObject[] rewardGos;
    public GameObject EffectRoot;
    /// <summary>
    /// Gift that CheckShowAwardRoot should display next. It is reset to none after each display, so
    /// every gift is shown once.
    /// </summary>
    public LotteryPanel.LotteryGift lotteryGift;

    public GameObject Speed5Eff;
    public Transform airBag;
    public Transform airBagStart;
    public Transform airBagEnd;
    public Transform challengBtnObj;
    public Transform multiBtnObj;
    public GameObject taskUnlockTipImg;//任务解锁提示图片
    public Image qianDaoTipImg;
    
    Text startTryTxt;
    Image startTryImg;

    public Transform CritGlodTrans;//暴击
    public Image critRateImg;
    public Text critTimes;
    
    public RectTransform previewRecttrans;
    /// <summary>
    /// Shared countdown for the timed reward button. It counts the 15 seconds the button is
    /// visible, then is reused for the 45 seconds it stays hidden.
    /// </summary>
    private float threeRewardTime = 15f;//三倍奖励
    //界面节点
    [Header("界面节点")]
    public RectTransform panelParent;
    public Transform shopPanel;
    public Transform luckyPanel;
    public Transform qianDaoPanel;
    
    [Header("---------------8.29--------------")]
    public RectTransform threeRewardTrans;//仅剩15秒
    public Image threeRewardTimerImg;//仅剩15秒
    public Text threeRewardTxt;//三倍奖励
    [Header("---------------自动合成----------------")]
    public Button autoComposeBtn;
    public Text autoComposeTimer;
    public Button moreExcitBtn;
    public GameObject awardPanel;

    public GameObject freeLotteryObj;
    public GameObject freeShop;

    /// <summary>
    /// Flips on every ActiveThreeRewardBtn call, so consecutive offers pass alternating values to
    /// RewardPanel.Display.
    /// </summary>
    private bool threeRewardtoIncome;
    /// <summary>
    /// True while the button is visible and its 15-second countdown runs. It is never true together
    /// with isThreeRewardHideTimer.
    /// </summary>
    private bool isThreeRewardTimer;
    /// <summary>
    /// True while the button is hidden and waiting out its 45-second gap.
    /// </summary>
    private bool isThreeRewardHideTimer;

    /// <summary>
    /// Lazily resolves GameController.Instance and then reuses the cached reference.
    /// </summary>
    public GameController GameContrl
    {
        get
        {
            if (gameController == null)
            {
                gameController = GameController.Instance;
            }

            return gameController;
        }
    }
    
    private void Awake()
    {
        //立即初始化ui上需要的的 自带Text 不要在start 中初始化，否则ui刷新时会报错，或导致其他脚本引用这个文本时 瞎报错
        coinTxt = coinBgTxt.transform.Find("CoinTxt").GetComponent<Text>();
        // Each level badge object holds one Text, and the first one found in its children is used.
        levelCurrentTxt = levelCurrentObj.transform.GetComponentInChildren<Text>();
        levelLeftTxt = levelLeftObj.transform.GetComponentInChildren<Text>();
        levelRightTxt = levelRightObj.transform.GetComponentInChildren<Text>();
        // The start button's second child is the try-car view; it holds the label and the car
        // image used by UpdateTryCarState.
        startTryTxt = startBtn.transform.GetChild(1).GetComponent<Text>();
        startTryImg = startBtn.transform.GetChild(1).GetComponentInChildren<Image>();
        // The lookup needs an object named exactly "Canvas" with a RectTransform in the scene, or
        // the call fails here.
        RectTransform recttrans = GameObject.Find("Canvas").GetComponent<RectTransform>();
        // After 0.02 seconds the preview becomes a square whose side is the canvas height; for
        // example, a canvas of 1080x1920 gives a 1920x1920 preview.
        TimerManager.AddDelayTimer("111",0.02f,args =>
        {
            previewRecttrans.sizeDelta = new Vector2(recttrans.sizeDelta.y,recttrans.sizeDelta.y);
        });
    }

    private void Start()
    {
        // Scales the coin text up to 1.3 over 0.1 s, then back to 1 over 0.1 s, for a 0.2 s pulse.
        coinTxtTweener = coinTxt.transform.DOScale(1.3f, 0.1f).OnComplete(() =>
        {           
            coinTxt.transform.DOScale(1f, 0.1f);
        });
        // Auto-kill is off and the tween starts paused, so it survives its first completion and
        // UpdateCoin can replay it any number of times with Restart.
        coinTxtTweener.SetAutoKill(false);
        coinTxtTweener.Pause();
        // Init fills the user, currency and mode views before any button can be pressed.
        Init();
        
        timePropBtn.onClick.AddListener(TimePropBtnClick);//钟表道具点击事件监听     
        luckyBtn.onClick.AddListener(LuckyBtnClick);//幸运抽奖按钮            
        settingBtn.onClick.AddListener(SettingBtnClick);//设置按钮点击事件监听
        qianDaoBtn.onClick.AddListener(QianDaoBtnClick);//签到按钮点击事件监听
        taskBtn.onClick.AddListener(TaskBtnClick);//任务按钮点击事件监听
        shopBtn.onClick.AddListener(ShopBtnClick);//商店按钮点击事件监听
        userCurrencyAddBtn.onClick.AddListener(AddCurrencyBtnClick);//货币添加按钮点击事件监听
        fastSpeedBtn.onClick.AddListener(UpSpeedPanel);//快速加速按钮点击事件监听
        autoComposeBtn.onClick.AddListener(AutoComposeBtnClick);
        redeemBtn.onClick.AddListener(MrAdManager.Instance.RedeemOpenBtnClick);
        startBtn.onClick.AddListener(StartGame);//开始游戏按钮添加事件监听          
        Speed5Eff.gameObject.SetActive(false);
        // Speed is synced before the coin event below, so listeners see up-to-date multipliers.
        BuyCarManager.Instance.SyncSpeed();
        GameController.EventDispatcher.DispatchEvent<double>("event_updatecoin", GameData.Instance.coinNum);
        // The button starts disabled; RefreshQuickCar on the next line sets its real state from
        // the price.
        buyCatrItem.interactable = false;
        RefreshQuickCar();
        // Clears any repeat timer already registered under this key before adding a new one, so
        // only one one-second SyncTime tick runs.
        TimerManager.Destroy("MainPanelShowTime");
        TimerManager.AddTimerRepeat("MainPanelShowTime",1,SyncTime);
        // Called once right away so the speed label is correct before the first tick fires.
        SyncTime(null);
        lotteryGift = LotteryPanel.LotteryGift.none;
        // The first airbag appears 60 seconds after Start; AddAirBag and ClickAirBag then schedule
        // each following one.
        TimerManager.AddDelayTimer("waitAirBag",60,args =>
        {
            AddAirBag();
        });
        if (GameData.Instance.maxCarLevel >= 10)
        {
            UnlockTimeProp();
        }
        AddLotteryPoint();
        AddShopPoint();
        ((TaskPanel)UIManager.Instance.GetPanel(PanelType.TaskPanel)).InitMission();

        // Purchases are queried and granted only when the app channel equals the string checked
        // here.
        if (TJApp.channel.Equals("huawei"))
        {
            Pay();
        }
    }

    private void Update()
    {
        // Runs every frame, including while the panel is hidden during a run, because hiding only
        // changes the CanvasGroup.
        ThreeRewardTimer();
    }

    /// <summary>
    /// Once per second, refreshes the x2 speed-boost label and the x5 effect from the target time
    /// stored under "up2RateSpeedTarget". An empty key shows the plain "x2" label. A target in the
    /// past also shows "x2" and re-dispatches the output speed. A future target shows the remaining
    /// time; for example, a target 90 seconds ahead gives chajv = 90, formatted without hours.
    /// </summary>
    private void SyncTime(object[] args)
    {
        string s = PlayerPrefs.GetString("up2RateSpeedTarget");
        if (string.IsNullOrEmpty(s))
        {
            speedTime.text = "x2";
            // Every branch of this method sets the x5 effect the same way. When x5 is off, it also
            // resyncs BuyCarManager's speed.
            if (GameController.Instance.up5RateSpeed)
            {
                Speed5Eff.gameObject.SetActive(true);
            }
            else
            {
                Speed5Eff.gameObject.SetActive(false);
                BuyCarManager.Instance.SyncSpeed();
            }
            return;
        }
    
        // The stored string holds DateTime ticks, not a formatted date.
        long d = UtilTools.LongParse(s);
        DateTime time = new DateTime(d);
        // Truncating to int drops fractions of a second, so a target 0.5 s ahead gives 0 and still
        // counts as running.
        int chajv = (int)(time - DateTime.Now).TotalSeconds;
        if (chajv<0)
        {
            if (GameController.Instance.up5RateSpeed)
            {
                Speed5Eff.gameObject.SetActive(true);
            }
            else
            {
                Speed5Eff.gameObject.SetActive(false);
                BuyCarManager.Instance.SyncSpeed();
            }
            speedTime.text = "x2";
            // This runs on every one-second tick for which the stored target lies in the past.
            GameController.EventDispatcher.DispatchEvent<decimal>("event_outputspeed", SlotPanel.Instance.UpdateOutccputSpeed());
        }
        else
        {
            if (GameController.Instance.up5RateSpeed)
            {
                Speed5Eff.gameObject.SetActive(true);
            }
            else
            {
                Speed5Eff.gameObject.SetActive(false);
                BuyCarManager.Instance.SyncSpeed();
            }
            speedTime.text = UtilTools.TimeFormatWithoutHour(chajv);
        }
    }

    public void UpdateSpeedText()
    {
        // Turns the speed multiplier into a percentage and adds 1 when it is not a multiple of 5.
        // For example, 1.23 gives 123, then 124, and the label reads "收益x124%"; 2.0 gives 200
        // unchanged.
        int i = (int)(BuyCarManager.Instance.coinSpeed * 100);
        if (i % 5 != 0)
        {
            i++;
        }
        speedText.text = UtilTools.StringBuilder("收益x"+ i +"%");
    }
    
    public void RefreshQuickCar()
    {
        // Asks BuyCarManager which car to offer. The slot manager must have a CarItem for that ID,
        // because its sprite path is read directly.
        quickCar = BuyCarManager.Instance.GetQuickCarID();
        
        CarItem item = SlotManager.Instance.GetCarItemById(quickCar);
        buyCarImage.sprite = Resources.Load<Sprite>(item.SpritePath);
        buyCarImage.SetNativeSize();
        
        
        // The price is stored as double and converted to decimal only for formatting with 2
        // decimals.
        quickCarNeedCoin = BuyCarManager.Instance.getCarCoinPrice(quickCar);
        buyCarText.text =MyExtension.FormatNum((decimal)quickCarNeedCoin, 2);
        buyCatrItem.interactable = quickCarNeedCoin <= GameData.Instance.coinNum;
    }

    /// <summary>
    /// Buys the quick car for coins. Coins, the per-car purchase count (PlayerPrefs key
    /// "CarBuyCount" plus the car ID) and the save change only when SlotPanel actually places the
    /// car. If CheckUpgradeCar returns anything other than -1, the upgrade panel opens with that
    /// value. Otherwise, cars with IDs above 2 raise the mission event.
    /// </summary>
    public void Buy()
    {
        // CreateCarItemByID returning false, for example when no slot is free, leaves coins and
        // counts untouched.
        if (SlotPanel.Instance.CreateCarItemByID(quickCar))
        {
            GameData.Instance.coinNum -= quickCarNeedCoin;
            int tmpBuyCount = PlayerPrefs.GetInt("CarBuyCount" + quickCar, 0);
            tmpBuyCount++;
            PlayerPrefs.SetInt("CarBuyCount" + quickCar, tmpBuyCount);
            int checkResult = BuyCarManager.Instance.CheckUpgradeCar(quickCar);
            if (checkResult != -1)
            {
                ((UpgradeCarPanel) UIManager.Instance.GetPanel(PanelType.UpgradeCarPanel))
                    .SetCar(quickCar, checkResult);
            }
            else
            {
                if(quickCar>2)GameController.EventDispatcher.DispatchEvent<int>("event_updatemission", quickCar);    
            }
            // Refreshed after the deduction, so the button shows the next offer and whether the
            // lower balance can still afford it.
            RefreshQuickCar();  
            SoundControl.Instance.PlaySoundUI("BuyCar");

            // Saves right away, so a purchase survives if the app closes.
            GameData.Instance.SaveData();
        }
    }

    /// <summary>
    /// Tutorial version of Buy. It charges coins and counts the purchase, but skips the upgrade
    /// check, the mission event and the save.
    /// </summary>
    public void GuideBuy()
    {
        if (SlotPanel.Instance.CreateCarItemGuide(quickCar))
        {
            GameData.Instance.coinNum -= quickCarNeedCoin;
            int tmpBuyCount = PlayerPrefs.GetInt("CarBuyCount" + quickCar, 0);
            tmpBuyCount++;
            PlayerPrefs.SetInt("CarBuyCount" + quickCar, tmpBuyCount);
            RefreshQuickCar();
            SoundControl.Instance.PlaySoundUI("BuyCar");
        }
    }

    /// <summary>
    /// 显示主ui的方法
    /// </summary>
    public override void OnEnter()
    {
        SoundControl.Instance.PlaySoundBG("bensound-dance");
        gameObject.SetActive(true);
        // Passes the more-games button to GameController, which decides whether that ad object is
        // shown.
        GameContrl.OPPONativeAdObj(moreExcitBtn.gameObject);
        UpdateLevelTxt();
        // AdObjActive is called only inside this log line, so its effect on the auto-merge button
        // happens here.
        Debug.Log(GameContrl.AdObjActive(autoComposeBtn.gameObject) + "[-------------------]");
    }

    /// <summary>
    /// 更新金币信息
    /// </summary>
    /// <param name="coinnum">金币数量</param>
    public override void UpdateCoin(double coinnum)
    {
        // The coin string is formatted once and written to both coin texts.
        string str = MyExtension.FormatNum((decimal)coinnum);
        //两个更新方式 一样
        coinBgTxt.text = str;
        coinTxt.text = str;
        // Diamonds are refreshed here too, so any coin update also corrects the diamond label.
        userDiamondTxt.text = MyExtension.FormatNum(GameData.Instance.diamondsNum, 2);
        //主界面身价文字要有个跳动效果的
        if (coin != coinnum)
        {
            // Replays the paused pulse only when the value changed. The field starts at 0, so the
            // first non-zero update pulses.
            coinTxtTweener.Restart();
            coin = coinnum;
        }

        // Skipped until RefreshQuickCar has set a price, so an early coin event cannot enable the
        // button against a price of 0.
        if (quickCarNeedCoin != 0)
        {
            buyCatrItem.interactable = quickCarNeedCoin <= GameData.Instance.coinNum;
        }
    }

    /// <summary>
    /// 更新关卡显示，设置左右两侧的关卡
    /// </summary>
    public void UpdateLevelTxt()
    {
        levelCurrentObj.SetActive(true);
        levelCurrentTxt.text = GameData.Instance.currentLevelID.ToString();
        // Level 1 hides the left neighbour and level 3000 hides the right one. For example, level
        // 57 shows 56 and 58 on either side.
        if (GameData.Instance.currentLevelID==1)
        {
            levelLeftObj.SetActive(false);
            levelRightObj.SetActive(true);
            levelRightTxt.text = (GameData.Instance.currentLevelID+1).ToString();
        }
        else if(GameData.Instance.currentLevelID==3000)
        {
            levelRightObj.SetActive(false);   
            levelLeftObj.SetActive(true);
            levelLeftTxt.text =  (GameData.Instance.currentLevelID-1).ToString();
        }
        else
        {
            levelRightObj.SetActive(true);
            levelLeftObj.SetActive(true);
            levelLeftTxt.text = (GameData.Instance.currentLevelID-1).ToString();
            levelRightTxt.text = (GameData.Instance.currentLevelID+1).ToString();
        }
        
        // UpdateLevelTxt also refreshes the multiplayer and challenge buttons, because both unlock
        // by level.
        UpdateMultiplayer();
        UpdateChallenge();
    }
    
    /// <summary>
    /// 更新赛车身价增加效率
    /// </summary>
    /// <param name="outputspeed"></param>
    public void UpdateOutputSpeed(decimal outputspeed)
    {
        // Applies BuyCarManager's multiplier through double and stores the result in GameData. For
        // example, 100 with a multiplier of 2 stores 200 and shows it formatted with "/秒".
        outputspeed = (decimal) ((double) outputspeed * BuyCarManager.Instance.coinSpeed);
        GameData.Instance.coinSpeed = outputspeed;
        UpdateSpeedText();
        string str = MyExtension.FormatNum(outputspeed);
        coinSpeedTxt.text = str + "/秒";
    }

    /// <summary>
    /// 更新玩家等级
    /// </summary>
    /// <param name="userLevel">玩家等级ID</param>
    /// <param name="exp">玩家当前经验</param> <param name="maxExp">玩家当前等级下最大经验</param>
    public void UpdateUserInfo(int userLevel, int exp, int maxExp)
    {
        userLevelTxt.text = userLevel.ToString();
        // The cast to float avoids integer division; for example, exp 30 of maxExp 120 fills the
        // bar to 0.25.
        float currentLevelExpRatio = exp / (float)maxExp;
        userExpSlider.fillAmount = currentLevelExpRatio;
        userDiamondTxt.text=MyExtension.FormatNum(GameData.Instance.diamondsNum,2);
    }

    /// <summary>
    /// 初始化ui界面，每次创建调用
    /// </summary>
    void Init()
    {
        // Level data comes from GameData and supplies both the displayed level and the experience
        // cap for the bar.
        LevelData levelData = GameData.Instance.GetUserData();
        UpdateUserInfo(levelData.user_level,GameData.Instance.currentUserHadExp,levelData.levelup_exp);
        userCurrencyTxt.text = MyExtension.FormatNum(GameData.Instance.currencyNum,2);
        userDiamondTxt.text = MyExtension.FormatNum(GameData.Instance.diamondsNum,2);
        UpdateChallenge();
        UpdateMultiplayer();
    }
    
    /// <summary>
    /// 刷新挑战按钮UI
    /// </summary>
    public void UpdateChallenge()
    {
        Debug.Log("更新挑战按钮" + GameData.Instance.currentLevelID);
        // Challenge mode unlocks at level 30. Child 0 of the button is the unlocked view and child
        // 1 the locked one.
        if (GameData.Instance.currentLevelID >= 30)
        {
            //挑战ui状态切换
            challengBtnObj.GetChild(0).gameObject.SetActive(true);
            challengBtnObj.GetChild(1).gameObject.SetActive(false);
            // On a new day, the remaining challenge count resets to 3 before it is shown next to
            // the best distance stored under "ChallengDistance".
            if (GameData.Instance.IsSecondDay())
            {
                GameData.Instance.challengTimes = 3;
                challengDistanceTxt.text = MyExtension.DistanceToString(PlayerPrefs.GetFloat("ChallengDistance")) + "(" + 3 + ")";
            }
            else
            {
                challengDistanceTxt.text = MyExtension.DistanceToString(PlayerPrefs.GetFloat("ChallengDistance")) + "(" +
                                           GameData.Instance.challengTimes + ")";
            }

            // Today's date, as year, month and day joined by commas without zero padding, is
            // written to GameData and PlayerPrefs on every call while the mode is unlocked.
            GameData.Instance.challengTimeStr = DateTime.Now.Year + "," + DateTime.Now.Month + "," +  DateTime.Now.Day;
            PlayerPrefs.SetString("ChallengDayTime", GameData.Instance.challengTimeStr);
        }
        else
        {
            challengBtnObj.GetChild(0).gameObject.SetActive(false);
            challengBtnObj.GetChild(1).gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// 刷新双人比赛UI
    /// </summary>
    public void UpdateMultiplayer()
    {
        // Uses the same level-30 threshold as the challenge button. Child 0 is the unlocked view
        // and child 1 the locked one.
        if (GameData.Instance.currentLevelID >= 30)
        {
            multiBtnObj.GetChild(0).gameObject.SetActive(true);
            multiBtnObj.GetChild(1).gameObject.SetActive(false);
        }
        else
        {
            multiBtnObj.GetChild(0).gameObject.SetActive(false);
            multiBtnObj.GetChild(1).gameObject.SetActive(true);
        }
    }
    
    public void UpdatePayForTryCarState()
    {
    }

    public void UpdateTryCarState()
    {
        // While free tries remain, the start button swaps to its try-car view and shows the
        // remaining count in smaller text.
        if (GameContrl.normalTryTimes > 0)
        {
            startBtn.transform.GetChild(0).gameObject.SetActive(false);
            startBtn.transform.GetChild(1).gameObject.SetActive(true);
            startTryTxt.text = "试用中\n<size=25>剩余次数" + GameContrl.normalTryTimes.ToString() + "</size>";
            // The car image is loaded only when the count is exactly 4, and is otherwise kept from
            // that earlier load.
            if (GameContrl.normalTryTimes == 4)
            {
                startTryImg.sprite = Resources.Load<Sprite>(GameContrl.normalTryCarItem.SpritePath);
                // Fits the sprite to a width of 110 and keeps its aspect ratio; for example, a
                // 200x100 sprite gives ratio 0.5 and a size of 110x55. This overrides the native
                // size set just before.
                float ratio = startTryImg.sprite.rect.height / startTryImg.sprite.rect.width;
                startTryImg.SetNativeSize();
                startTryImg.GetComponent<RectTransform>().sizeDelta = new Vector2(110f, 110f * ratio);
            }
        }
        else
        {
            startBtn.transform.GetChild(0).gameObject.SetActive(true);
            startBtn.transform.GetChild(1).gameObject.SetActive(false);
        }
    }

    private void AddCurrencyBtnClick()
    {
        UIManager.Instance.GetPanel(PanelType.MoneyPanel).OnEnter();
    }

    public void TimePropBtnClick()
    {
        UIManager.Instance.GetPanel(PanelType.TimePropPanel).OnEnter();
        
        SoundControl.Instance.PlaySoundUI("umenucl01");
    }

    public void LuckyBtnClick()
    {
        // The lottery panel is created under panelParent on the first click only. Its transform is
        // cached so later clicks just switch it on.
        if (luckyPanel == null)
        {
            UIManager.Instance.GetPanel(PanelType.LotteryPanel, panelParent).OnEnter();
            luckyPanel = UIManager.Instance.GetPanel(PanelType.LotteryPanel).transform;
            
        }
        PanelParentActive(2);
        SoundControl.Instance.PlaySoundUI("umenucl01");
        // Records the open in analytics with no extra parameters.
        MrAdManager.Event("allturnz",string.Empty,string.Empty);
    }

    public void SettingBtnClick()
    {
        UIManager.Instance.GetPanel(PanelType.SettingPanel).OnEnter();
        SoundControl.Instance.PlaySoundUI("umenucl01");
    }

    public void QianDaoBtnClick()
    {
        // On the first click, the check-in panel held by GameController is moved under
        // panelParent.
        if (qianDaoPanel == null)
        {
            qianDaoPanel = GameContrl.qianDaoPanel;
            qianDaoPanel.SetParent(panelParent);
        }

        // Recentres the panel on every open.
        qianDaoPanel.localPosition = Vector3.zero;

        PanelParentActive(3);
    }

    public void TaskBtnClick()
    {
        UIManager.Instance.GetPanel(PanelType.TaskPanel).OnEnter();
        SoundControl.Instance.PlaySoundUI("umenucl01");
        MrAdManager.Event("task",string.Empty,string.Empty);
    }

    public void ShopBtnClick()
    {
        // Like the lottery panel, the shop is created under panelParent once and its transform is
        // cached.
        if (shopPanel == null)
        {
            UIManager.Instance.GetPanel(PanelType.ShopPanel, panelParent).OnEnter();
            shopPanel = UIManager.Instance.GetPanel(PanelType.ShopPanel).transform;
        }

        PanelParentActive(1);
        SoundControl.Instance.PlaySoundUI("umenucl01");
    }

    /// <summary>
    /// Closes the shared panel area together with each cached side panel. Panels never opened are
    /// still null and are skipped.
    /// </summary>
    public void ComposePanelClick()
    {
        panelParent.gameObject.SetActive(false);
        if (shopPanel != null)
        {
            shopPanel.gameObject.SetActive(false);
        }

        if (luckyPanel != null)
        {
            luckyPanel.gameObject.SetActive(false);
        }

        if (qianDaoPanel != null)
        {
            qianDaoPanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Activates panelParent and shows one side panel: 1 is the shop, 2 the lottery, 3 check-in.
    /// Panels not yet created are skipped, and any other index only activates the parent. Index 3
    /// does not show qianDaoPanel itself; it calls the check-in script's own click handler.
    /// </summary>
    private void PanelParentActive(int panelindex)
    {
        panelParent.gameObject.SetActive(true);
        switch (panelindex)
        {
            case 1:
                if (shopPanel != null)
                {
                    shopPanel.gameObject.SetActive(true);
                }

                if (luckyPanel != null)
                {
                    luckyPanel.gameObject.SetActive(false);
                }

                if (qianDaoPanel != null)
                {
                    qianDaoPanel.gameObject.SetActive(false);
                }

                break;

            case 2:
                if (shopPanel != null)
                {
                    shopPanel.gameObject.SetActive(false);
                }

                if (luckyPanel != null)
                {
                    luckyPanel.gameObject.SetActive(true);
                }

                if (qianDaoPanel != null)
                {
                    qianDaoPanel.gameObject.SetActive(false);
                }

                break;
            case 3:
                if (shopPanel != null)
                {
                    shopPanel.gameObject.SetActive(false);
                }

                if (luckyPanel != null)
                {
                    luckyPanel.gameObject.SetActive(false);
                }

                if (qianDaoPanel != null)
                {
                    MrAdManager.Instance.qiandaoScript.QiandaoBtnClick();
                }
                
                break;
        }
    }
    public void UpSpeedPanel()
    {
        UIManager.Instance.GetPanel(PanelType.UpSpeedPanel).OnEnter();
        SoundControl.Instance.PlaySoundUI("umenucl01");
        MrAdManager.Event("allspeedz",string.Empty,string.Empty);
    }
    
    public void FastSpeedBtnClick()
    {
        UIManager.Instance.GetPanel(PanelType.FastSpeedPanel).OnEnter();
        SoundControl.Instance.PlaySoundUI("umenucl01");
    }
    
    public void SelectCarBtnClick()
    {
       UIManager.Instance.GetPanel(PanelType.SelectCarPanel).OnEnter();
       SoundControl.Instance.PlaySoundUI("umenucl01");
    }
    
    public void CritGoldBtnClick()
    {
        UIManager.Instance.GetPanel(PanelType.CritMechinePanel).OnEnter();
        SoundControl.Instance.PlaySoundUI("umenucl01");
    }

    public void AutoComposeBtnClick()
    {
        // Auto-merge starts only in the rewarded-ad callback. The event then records whether the
        // GameController flag is set after OpenAutoCompose.
        MrAdManager.Instance.ShowIncent(()=>
        {
            SlotPanel.Instance.OpenAutoCompose();
            if (GameController.isAutoCompose)
            {
                MrAdManager.Event("AD_automatic","true",string.Empty);
            }
            else
            {
                MrAdManager.Event("AD_automatic","false",string.Empty);
            }
        });
    }

    public void MoreExcitBtnClick()
    {
        // Calls a static method on an Android Java class through JNI. The using blocks release
        // both Java references once the call returns.
        using (AndroidJavaClass JPClass = new AndroidJavaClass("com.nearme.game.sdk.GameCenterSDK"))
        using (AndroidJavaObject JPObject = JPClass.CallStatic<AndroidJavaObject>("getInstance"))
            JPObject.Call("jumpLeisureSubject");
    }
    
    public void FastBuyBtnClick()
    {
        
    }

    public void StartGame()
    {
        // If free tries remain, the run previews the try car with the try flag set; otherwise it
        // uses the player's current car.
        if (GameContrl.normalTryTimes > 0)
        {
            GameContrl.UpdataCarPreView(GameContrl.normalTryCarItem,true);
        }
        else
        {
            GameContrl.UpdataCarPreView(GameContrl.currentCarItem,false);
        }
       

        // A normal run uses the fixed map creator. The endless creator is switched off and its
        // leftover coin objects are destroyed first.
        GameController.Instance.mapCreater.gameObject.SetActive(true);
        EndLessMapCreater.Instance.gameObject.SetActive(false);
        EndLessMapCreater.Instance.DestroyCoinObj();
        GameController.Instance.gameModel = GameModel.normal;
        GameController.Instance.mapCreater.StarGame();



        // Hides the menu before opening the game panel, which also sets GameController.isGaming.
        HideMainPanel();

        UIManager.Instance.GetPanel(PanelType.GamePanel).OnEnter();
        SoundControl.Instance.StopBG();
        MrAdManager.Event("game_start",string.Empty,string.Empty);
    }

    public void InfiniteStartGame()
    {
        // A challenge run needs level 30 and at least one remaining attempt. It switches to the
        // endless map, spends one attempt and saves at once. With no attempts left, it opens the
        // panel for buying more; below level 30, it only shows a locked tip.
        if (GameData.Instance.currentLevelID >= 30)
        {
            if (GameData.Instance.challengTimes > 0)
            {
                GameContrl.UpdataCarPreView(GameContrl.currentCarItem,false);
                GameController.Instance.mapCreater.gameObject.SetActive(false);
                EndLessMapCreater.Instance.gameObject.SetActive(true);
                GameController.Instance.gameModel = GameModel.Infinite;
                EndLessMapCreater.Instance.StartNewRun();
                HideMainPanel();
                GameData.Instance.challengTimes--;
                UIManager.Instance.GetPanel(PanelType.GamePanel).OnEnter();
                SoundControl.Instance.StopBG();
                GameData.Instance.SaveData();
                MrAdManager.Event("cha_start",string.Empty,string.Empty);
            }
            else
            {
                UIManager.Instance.GetPanel(PanelType.BuyClgTimesPanel).OnEnter();
                SoundControl.Instance.PlaySoundUI("umenucl01");
            }
        }
        else
        {
            TipManager.ins.ShowText("暂未解锁");
        }
        
    }

    public void MultiplayerGameStart()
    {
        // Multiplayer always uses the current car, never the try car, and it checks no level here,
        // unlike the challenge start.
        GameContrl.UpdataCarPreView(GameContrl.currentCarItem,false);
        GameController.Instance.mapCreater.gameObject.SetActive(true);
        EndLessMapCreater.Instance.gameObject.SetActive(false);
        EndLessMapCreater.Instance.DestroyCoinObj();
        GameController.Instance.gameModel = GameModel.Multiplayer;
        GameController.Instance.mapCreater.MultiPlayStarGame();
        
        HideMainPanel();
        
        UIManager.Instance.GetPanel(PanelType.GamePanel).OnEnter();
        SoundControl.Instance.StopBG();
    }

    public void HideMainPanel()
    {
        // Hiding sets alpha and raycast blocking instead of deactivating the object, so Update,
        // tweens and timers on this panel keep running during a run.
        mainCG.alpha = 0;
        mainCG.blocksRaycasts = false;
        GameController.isGaming = true;
    }
    
    public void ShowMainPanel()
    {
        // Restores the menu cameras and visuals after a run. UpdateLevelTxt already refreshes both
        // mode buttons, so the two calls after it run a second time.
        CinCamManager.Instance.SetCams(true);
        mainCG.alpha = 1;
        mainCG.blocksRaycasts = true;
        SlotPanel.Instance.effObj.SetActive(false);
        EffectRoot.SetActive(true);

        UpdateLevelTxt();
        UpdateChallenge();
        UpdateMultiplayer();
        GameController.isGaming = false;
        
        // Plays the second tutorial animation when GameController's isGuide equals 0.
        if (GameController.Instance.isGuide == 0)
        {
            GameController.Instance.guidePanelB.PlayGuideBAnim();     
        }
    }

    public void CheckShowAwardRoot()
    {
        // The enum value is used as an index into both arrays, so only the element at that
        // position is shown. For example, a gift with value 2 activates rewardTexts[2] and
        // rewardGos[2].
        if (lotteryGift == LotteryPanel.LotteryGift.none) return;
        for (var i = 0; i < rewardTexts.Length; i++)
        {
            rewardTexts[i].SetActive(i==(int)lotteryGift);
        }
        for (var i = 0; i < rewardGos.Length; i++)
        {
            rewardGos[i].SetActive(i==(int)lotteryGift);
        }
        // The earlier hide timer is cancelled and the panel re-shown, so each call gets a full 2
        // seconds even if a previous display was still pending.
        awardPanel.gameObject.SetActive(false);
        TimerManager.Destroy("DelayShowAwardRoot");
        lotteryGift = LotteryPanel.LotteryGift.none;
        awardPanel.gameObject.SetActive(true);
        TimerManager.AddDelayTimer("DelayShowAwardRoot",2,args =>
        {
            awardPanel.gameObject.SetActive(false);
        });
    }
    
    
    /// <summary>
    /// 游戏红包
    /// </summary>
    public void AddAirBag()
    {
        // Pops the airbag in to 0.8 scale over 0.2 s, then pulses between 0.8 and 1 for 100 yoyo
        // loops of 0.3 s, which is 30 seconds. It then shrinks away and schedules the next one
        // after 60 seconds. The pop-in and shrink ignore Time.timeScale (SetUpdate(true)), but the
        // pulse loops do not.
        airBag.localScale = Vector3.zero;
        airBag.gameObject.SetActive(true);
        airBag.DOScale(Vector3.one*0.8f,0.2f).SetUpdate(true).SetEase(Ease.OutBack).OnComplete(()=>
        {
            airBag.DOScale(Vector3.one,0.3f).SetEase(Ease.InOutQuad).SetLoops(100,LoopType.Yoyo).OnComplete(()=>
            {
                airBag.DOScale(Vector3.zero,0.2f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(()=>
                {
                    airBag.gameObject.SetActive(false);
                    TimerManager.AddDelayTimer("waitAirBag", 60, args =>
                    {
                        AddAirBag();
                    });
                });
            });
        });
        
        // Raised every time an airbag appears.
        MrAdManager.Event("findairz",string.Empty,string.Empty);
    }

    /// <summary>
    /// 点击红包
    /// </summary>
    public void ClickAirBag()
    {
        // Killing the tweens stops the chain, so the pulse's completion never runs and cannot
        // schedule a second airbag.
        airBag.DOKill();
        airBag.DOScale(Vector3.zero,0.2f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(()=>
        {
            airBag.gameObject.SetActive(false);
            UIManager.Instance.GetPanel(PanelType.AirBagPanel).OnEnter();
        });
        
        // The next airbag is scheduled at the click itself, not after the shrink finishes.
        TimerManager.AddDelayTimer("waitAirBag", 60, args => { AddAirBag(); });
    }

    /// <summary>
    /// 解锁时间道具
    /// </summary>
    public void UnlockTimeProp()
    {
    }

    public void AddLotteryPoint()
    {
        // Registers the free-lottery dot object with RedPointManager, along with the sync method
        // that decides whether it shows.
        RedPointManager.Instance.AddPoint(RedPointManager.PointType.freeLottery, freeLotteryObj);
        RedPointManager.Instance.AddPointAction(RedPointManager.PointType.freeLottery,
            RedPointManager.Instance.SyncLottery);
    }

    public void AddShopPoint()
    {
        // Same registration for the free-shop red dot.
        RedPointManager.Instance.AddPoint(RedPointManager.PointType.freeShop, freeShop);
        RedPointManager.Instance.AddPointAction(RedPointManager.PointType.freeShop, RedPointManager.Instance.SyncShop);
    }

    public void UpdateTaskUnlockTip(bool state)
    {
        this.taskUnlockTipImg.SetActive(state);
    }

    public void UpdateQianDaoUnlockTip(bool state)
    {
        this.qianDaoTipImg.enabled = state;
    }

    public void UpdateCritState()
    {
        // With free crit merges left, child 0 shows the count and the rate bar; otherwise child 1
        // replaces it.
        if (Slot.goldNum > 0)
        {
            critTimes.text = Slot.goldNum.ToString() + "次";
            CritGlodTrans.GetChild(0).gameObject.SetActive(true);
            CritGlodTrans.GetChild(1).gameObject.SetActive(false);
            UpdateCritRateState();
        }
        else
        {
            CritGlodTrans.GetChild(1).gameObject.SetActive(true);
            CritGlodTrans.GetChild(0).gameObject.SetActive(false);
        }
    }
    public void UpdateCritRateState()
    {
        if (Slot.goldNum > 0)
        {
            // Maps the base value to a 0–1 fill. For example, 35 gives 0.35, and 150 is clamped to
            // 1.
            float ratio = Mathf.Clamp((float) Slot.basevalue * 1 / 100, 0, 1);
            critRateImg.fillAmount = ratio;
        }
        else
        {
            // When the count reaches 0 while the active view is still shown, it switches to child
            // 1 here as well.
            if (CritGlodTrans.GetChild(0).gameObject.activeInHierarchy)
            {
                CritGlodTrans.GetChild(1).gameObject.SetActive(true);
                CritGlodTrans.GetChild(0).gameObject.SetActive(false);
            }
        }
        // The count label is written in both cases, so it reads "0次" once depleted.
        critTimes.text = Slot.goldNum.ToString() + "次";
    }

    /// <summary>
    /// Queries all purchases and grants each one in the callback registered for the 结束 event type.
    /// Every product name is checked with its own if, and Api.Consume is called only for names
    /// matched here. A purchase whose name matches nothing is not consumed by this method.
    /// </summary>
    void Pay()
    {
        TJIap.Param param = new TJIap.Param();
        // The callback receives a list and grants every entry, so several pending purchases are
        // handled in one pass.
        param.cbi.Add<List<VELMENEX.IAP.Param>>(VELMENEX.DevKit.EventType.结束, list =>
        {
            foreach (var p in list)
            {
                Debug.Log(p.product.name+"---购买物品名称");
                if(p.product.name == "钻石30")
                {
                    // The diamond packs add the amount named in the product, with the same
                    // coin-fly effect each time.
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond,100,Vector3.zero);
                    GameData.Instance.diamondsNum += 30;
                    Api.Consume(p);
                }
                if (p.product.name == "钻石180")
                {
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond,100,Vector3.zero);
                    GameData.Instance.diamondsNum += 180;
                    Api.Consume(p);
                }
                if (p.product.name == "钻石420")
                {
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond,100,Vector3.zero);
                    GameData.Instance.diamondsNum += 420;
                    Api.Consume(p);
                }                
                if (p.product.name == "钻石960")
                {
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond,100,Vector3.zero);
                    GameData.Instance.diamondsNum += 960;
                    Api.Consume(p);
                }
                if (p.product.name == "钻石2250")
                {
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond,100,Vector3.zero);
                    GameData.Instance.diamondsNum += 2250;
                    Api.Consume(p);
                }
                if (p.product.name == "钻石5700")
                {
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond,100,Vector3.zero);
                    GameData.Instance.diamondsNum += 5700;
                    Api.Consume(p);
                }
                if (p.product.name == "周卡")
                {
                    // The day, week and month cards store the purchase time and today's date under
                    // their own keys, set the card flag on HuaWeiVipController and refresh its ad
                    // state.
                    PlayerPrefs.SetString("BuyWeekCardTime", DateTime.Now.ToString());
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond,100,Vector3.zero);
                    GameData.Instance.diamondsNum += 35;
                    PlayerPrefs.SetString("WeekCardUserGetDiamondsRewardTimes", DateTime.Now.Date.ToString());
                    HuaWeiVipController.ins.IsWeekCardUser = true;
                    HuaWeiVipController.ins.VipChangeAdsState();
                    Api.Consume(p);
                }
                if (p.product.name == "日卡")
                {
                    PlayerPrefs.SetString("BuyDayCardTime", DateTime.Now.ToString());
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond,100,Vector3.zero);
                    GameData.Instance.diamondsNum += 30;
                    PlayerPrefs.SetString("DayCardUserGetDiamondsRewardTimes", DateTime.Now.Date.ToString());
                    HuaWeiVipController.ins.IsDayCardUser = true;
                    HuaWeiVipController.ins.VipChangeAdsState();
                    Api.Consume(p);
                }
                if (p.product.name == "月卡")
                {
                    PlayerPrefs.SetString("BuyMonthCardTime", DateTime.Now.ToString());
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond,100,Vector3.zero);
                    GameData.Instance.diamondsNum += 40;
                    PlayerPrefs.SetString("MonthCardUserGetDiamondsRewardTimes", DateTime.Now.Date.ToString());
                    HuaWeiVipController.ins.IsMonthCardUser = true;
                    HuaWeiVipController.ins.VipChangeAdsState();
                    Api.Consume(p);
                }
                if (p.product.name == "新手礼包")
                {
                    PlayerPrefs.SetString("BuyNewPackageTime", DateTime.Now.ToString());
                    HuaWeiVipController.ins.NewPackage = true;
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond,100,Vector3.zero);
                    GameData.Instance.diamondsNum += 30;
                    PlayerPrefs.SetString("NewPackageGetDiamonds", DateTime.Now.Date.ToString());
                    Api.Consume(p);
                }
                if (p.product.name == "超值大礼包")
                {
                    PlayerPrefs.SetInt("IsHaveSuperPackage", 1);
                    HuaWeiVipController.ins.SuperPackage = true;
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond,100,Vector3.zero);
                    GameData.Instance.diamondsNum += 50;
                    PlayerPrefs.SetString("SuperPackageGetDiamonds", DateTime.Now.Date.ToString());
                    Api.Consume(p);
                }
                if (p.product.name == "五倍领取")
                {
                    
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond,100,Vector3.zero);
                    GameData.Instance.diamondsNum += 20;
                    Api.Consume(p);
                }
                if (p.product.name == "收益永久双倍")
                {
                    PlayerPrefs.SetInt("DoubleAdditionForever", 1);
                    HuaWeiVipController.ins.DoubleAdditionForever = true;
                    Api.Consume(p);
                }
                
                if (p.product.name == "复活大礼包")
                {
                    // Adds 10 to the revive counter stored under "FuHuoPackage"; a missing key
                    // reads as 0, so the first purchase stores 10.
                    PlayerPrefs.SetInt("FuHuoPackage",PlayerPrefs.GetInt("FuHuoPackage") +10);
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond,100,Vector3.zero);
                    GameData.Instance.diamondsNum += 30;
                    PlayerPrefs.SetString("FuHuoPackageBuyTime",DateTime.Now.ToString());
                    HuaWeiVipController.ins.VipChangeAdsState();
                    Api.Consume(p);
                }
                if (p.product.name == "暑期特惠大礼包")
                {
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond,100,Vector3.zero);
                    GameData.Instance.diamondsNum += 6000;
                    PlayerPrefs.SetInt("IsHaveOnVacationPackage",1);
                    HuaWeiVipController.ins.VipChangeAdsState();
                    Api.Consume(p);
                }
                
                // The car-unlock products place a car 1, 2 or 3 levels above maxCarLevel, clamped
                // to 0–50; for example, maxCarLevel 49 with +3 gives 50. They are consumed only
                // when a slot is empty, so with a full grid the purchase stays unconsumed in this
                // pass.
                if (p.product.name.Equals("解锁新车") && SlotPanel.Instance.CheckHaveEmpty()) {
                    Debug.LogError("解锁新车"); 
                    SlotPanel.Instance.CreateCarItemByID(Mathf.Clamp(GameData.Instance.maxCarLevel + 1,0,50));
                    Api.Consume(p);
                }
                if (p.product.name.Equals("解锁高级车") && SlotPanel.Instance.CheckHaveEmpty()) {
                    Debug.LogError("解锁高级车");
                    SlotPanel.Instance.CreateCarItemByID(Mathf.Clamp(GameData.Instance.maxCarLevel + 2,0,50));
                    Api.Consume(p);
                }
                if (p.product.name.Equals("解锁更高级车") && SlotPanel.Instance.CheckHaveEmpty()) {
                    Debug.LogError("解锁更高级车");
                    SlotPanel.Instance.CreateCarItemByID(Mathf.Clamp(GameData.Instance.maxCarLevel + 3,0,50));
                    Api.Consume(p);
                }
                
                if (p.product.name.Equals("首充礼包")) {
                    PlayerPrefs.SetString("FirstBuyPackageBuyTime",DateTime.Now.ToString());
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond,100,Vector3.zero);
                    GameData.Instance.diamondsNum += 50;
                    HuaWeiVipController.ins.VipChangeAdsState();
                    PlayerPrefs.SetString("FirstBuyPackageGetDiamonds",DateTime.Now.Date.ToString());
                    PlayerPrefs.SetInt("HaveBuyFirstBuyPackage",1);
                    Api.Consume(p);
                }
                if (p.product.name.Equals("试用新车十次")) {
                    HuaWeiVipController.ins.VipChangeAdsState();
                    Api.Consume(p);
                }
                if (p.product.name.Equals("1元购买")) {
                    // Opens the lottery panel and starts a draw at once.
                    UIManager.Instance.GetPanel(PanelType.LotteryPanel).OnEnter();
                    ((LotteryPanel)UIManager.Instance.GetPanel(PanelType.LotteryPanel)).StartLottery();
                    Api.Consume(p);
                }
                if (p.product.name.Equals("双倍签到奖励")) {
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond,100,Vector3.zero);
                    GameData.Instance.diamondsNum += 30;
                    Api.Consume(p);
                }
                if (p.product.name.Equals("6元获取所有奖励")) {
                    // Grants 28 hours of current output. 28 × 60 × 60 = 100800 seconds, so 10
                    // coins per second adds 1,008,000 coins. It also adds free cars, both speed
                    // boosts and 20 diamonds.
                    double cj = (double)SlotPanel.Instance.UpdateOutccputSpeed();
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.coin,100,Vector3.zero);
                    GameData.Instance.coinNum += (cj * 28 * 60 * 60);
                    GameController.Instance.AddFreeCar(4,4);
                    GameController.Instance.Addup5SpeedTime();
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond,100,Vector3.zero);
                    GameData.Instance.diamondsNum += 20;
                    GameController.Instance.AddupSpeedTime();
                    TipManager.ins.ShowText("幸运抽奖获取所有奖励");
                    Api.Consume(p);
                }
                if (p.product.name.Equals("强化补给")) {
                    GameController.Instance.AddFreeCar(6,1);
                    TipManager.ins.ShowText("补发强化补给");
                    Api.Consume(p);
                }
                
                if (p.product.name.Equals("解锁距离赛")) {
                    // Sets the unlock flag and refreshes the multiplayer button. UpdateMultiplayer
                    // as shown checks only the level.
                    PlayerPrefs.SetInt("UnLockedDistanceRace",1);
                    UpdateMultiplayer();
                    Api.Consume(p);
                }
                
                
            }
        });
        TJIap.QueryAll(param);
        // Saves after issuing the query, in the same call.
        GameData.Instance.SaveData();
    }

    public void ActiveThreeRewardBtn()
    {
        // Shows the button with a full 15-second countdown and stops the hidden-gap countdown.
        threeRewardTime = 15f;
        threeRewardtoIncome = !threeRewardtoIncome;
        isThreeRewardTimer = true;
        isThreeRewardHideTimer = false;
        threeRewardTrans.gameObject.SetActive(true);
        threeRewardTimerImg.fillAmount = 1f;
    }

    public void InActiveThreeRewardBtn()
    {
        isThreeRewardTimer = false;
        threeRewardTrans.gameObject.SetActive(false);
        // The shared countdown is reused for a 45-second hidden gap before the button returns.
        threeRewardTime = 45;
        isThreeRewardHideTimer = true;
    }

    private void ThreeRewardTimer()
    {
        if (isThreeRewardTimer)
        {
            threeRewardTime -= Time.deltaTime;
            // Fill simplifies to threeRewardTime / 15; for example, 7.5 s left gives 0.5.
            threeRewardTimerImg.fillAmount = 1f - (15- threeRewardTime)/15;
            if (threeRewardTime <= 0f)
            {
                // When the visible countdown ends, the button hides and the 45-second gap begins,
                // so the two timers alternate in a 15 s / 45 s cycle.
                InActiveThreeRewardBtn();
            }
        }

        if (isThreeRewardHideTimer)
        {
            threeRewardTime -= Time.deltaTime;
            if (threeRewardTime <= 0f)
            {
                ActiveThreeRewardBtn();
            }
        }

        if (GameController.isAutoCompose)
        {
            if (SlotPanel.Instance.autoComposeTimer>0)
            {
                // Shows the auto-merge time left as minutes and zero-padded seconds; for example,
                // 125 s gives m = 2, s = 5 and "2:05". Zero or less clears the text.
                int m = (int) (SlotPanel.Instance.autoComposeTimer / 60);
                int s = (int) (SlotPanel.Instance.autoComposeTimer % 60);
                autoComposeTimer.text = m + ":" + s.ToString("d2");
            }
            else
            {
                autoComposeTimer.text = string.Empty;
            }
            
            
        }
        else
        {
            autoComposeTimer.text = string.Empty;
        }
    }

    public void ThreeRewardBtnClick()
    {
        // The reward is granted only after the rewarded ad finishes. The button then hides,
        // restarting the 45-second gap.
        MrAdManager.Instance.ShowIncent(() =>
        {
            ((RewardPanel) UIManager.Instance.GetPanel(PanelType.RewardPanel)).Display(threeRewardtoIncome);
            InActiveThreeRewardBtn();
            MrAdManager.Event("AD_timeprofit",string.Empty,string.Empty);
        });
    }

    
}
