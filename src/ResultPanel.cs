/*
 * Shows the end-of-level result screen and pays out the level reward. GameController calls
 * ChallengeSuccess or ChallengeFail. Each of these opens the panel, refreshes the texts, picks
 * which image and buttons are visible, and updates the try and fail counters on GameController. On
 * success, the diamond reward comes from the roadData row for the current level, and then the
 * level id is advanced. Three claim paths use rewardDiamondNum: rewardBtn adds it once, tripleBtn
 * adds it three times inside the ShowIncent callback, and PayForReward adds it in the purchase
 * callback. MainBtnClick returns to the main panel without adding anything.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using VELMENEX.DevKit;

public class ResultPanel : BasePanel
{
    private GameController gameController;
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

    public Text coinTxt;
    public Text diamondTxt;
    public Text levelTxt;
    public Text levelTxt2;
    public Button mainBtn;
    public Button rewardBtn;
    public Button tripleBtn;          //三倍奖励按钮
    public Image victoryImg;
    public Image failImg;
    public GameObject rewardDiamondObj;
    public Text rewardDiamondTxt;//通关本关场景 奖励的钻石
    /// <summary>
    /// Written only by ChallengeSuccess and ChallengeFail and read by the claim handlers, so a
    /// claim pays whatever the most recent result set.
    /// </summary>
    private int rewardDiamondNum;//奖励钻石的数目

    // 互推按钮
    public Image hudongImg;
    public Button hudongBtn;
    public Button hudongCloseBtn;

    private int insertTimes;//插屏的次数

    /// <summary>
    /// Buttons are wired once here; hudongImg is handed to MrAdManager before its show and close
    /// methods are bound to the buttons.
    /// </summary>
    private void Awake()
    {
        mainBtn.onClick.AddListener(MainBtnClick);
        rewardBtn.onClick.AddListener(RewardBtnClick);
        tripleBtn.onClick.AddListener(TripleBtnClick);
        MrAdManager.Instance.hutuiImg = hudongImg;
        hudongBtn.onClick.AddListener(MrAdManager.Instance.ShowHuTui);
        hudongCloseBtn.onClick.AddListener(MrAdManager.Instance.CloseHuTui);
    }
    private void CloseBtnClick()
    {
        // 关闭当前面板
        OnExit();
    }

    public override void OnEnter()
    {
        gameObject.SetActive(true);
        GameContrl.DelayActive(rewardBtn.gameObject, 1.5f);
        InsertAbtControl.Instance.CheckAndShow(GameData.Instance.currentLevelID);
        MrAdManager.Instance.ActiveHuTui();
    }
    public override void OnExit()
    {
        gameObject.SetActive(false);
        GameController.Instance.mapCreater.OnExit();
        MrAdManager.Instance.CloseHuTui();
        MrAdManager.Instance.CloseBanner();
    }
    /// <summary>
    /// 更新金币显示
    /// </summary>
    /// <param name="coin"></param>
    public override void UpdateCoin(double coin)
    {
        // The double is cast to decimal for FormatNum; a value outside decimal's range, or NaN,
        // makes the cast throw OverflowException.
        coinTxt.text = ((decimal)coin).FormatNum();
        diamondTxt.text = GameData.Instance.diamondsNum.FormatNum();
    }
    /// <summary>
    /// 点击 主页 按钮
    /// </summary>
    private void MainBtnClick()
    {
        // 关闭当前面板
        OnExit();
        // Closes both the result and game panels, opens the main panel, then resets the challenge
        // light, weather and weather sound; no diamonds are added.
        UIManager.Instance.GetPanel(PanelType.GamePanel).OnExit();
        // 打开游戏面板
        UIManager.Instance.GetPanel(PanelType.MainPanel).OnEnter();
        ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).ShowMainPanel();
        SoundControl.Instance.PlaySoundUI("umenucl01");
        EndLessMapCreater.Instance.carChallenge.SetLightNoTweener(false);
        EndLessMapCreater.Instance.carChallenge.UpdateWeather(0);
        SoundControl.Instance.StopWeatherBG();
    }
    /// <summary>
    /// 点击 领取奖励 按钮
    /// </summary>
    private void RewardBtnClick()
    {
        // 关闭当前面板
        OnExit();
        UIManager.Instance.GetPanel(PanelType.GamePanel).OnExit();
        // 打开游戏面板
        UIManager.Instance.GetPanel(PanelType.MainPanel).OnEnter();
        ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).ShowMainPanel();
        SoundControl.Instance.PlaySoundUI("umenucl01");
        EndLessMapCreater.Instance.carChallenge.SetLightNoTweener(false);
        EndLessMapCreater.Instance.carChallenge.UpdateWeather(0);
        SoundControl.Instance.StopWeatherBG();

        // Adds the reward once. The data is saved immediately only when isGuide is 1.
        GameData.Instance.diamondsNum += rewardDiamondNum;
        if (GameController.Instance.isGuide == 1)
        {
            GameData.Instance.SaveData();
        }
        CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero);
        MrAdManager.Event("dia_get","fromcard", rewardDiamondNum.ToString());
        MrAdManager.Event("reward1");
    }

    /// <summary>
    /// 点击三倍奖励
    /// </summary>
    private void TripleBtnClick()
    {
        // Everything happens inside the ShowIncent callback. For a reward of 20, 60 diamonds are
        // added and "60" is logged with dia_get.
        MrAdManager.Instance.ShowIncent(() =>
        {
            //点击就该立刻返回，与视频是否观看完成无关
            OnExit();
            UIManager.Instance.GetPanel(PanelType.GamePanel).OnExit();
            // 打开游戏面板
            UIManager.Instance.GetPanel(PanelType.MainPanel).OnEnter();
            ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).ShowMainPanel();
            SoundControl.Instance.PlaySoundUI("umenucl01");
            EndLessMapCreater.Instance.carChallenge.SetLightNoTweener(false);
            EndLessMapCreater.Instance.carChallenge.UpdateWeather(0);
            SoundControl.Instance.StopWeatherBG();
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero);
            GameData.Instance.diamondsNum += rewardDiamondNum * 3;
            if (GameController.Instance.isGuide == 1)
            {
                GameData.Instance.SaveData();
            }
            MrAdManager.Event("dia_get","fromcard", (rewardDiamondNum * 3).ToString());
            MrAdManager.Event("reward2");
        }, null, true);
    }

    #region 挑战成功/失败面板 由 GameController调用
    /// <summary>
    /// OnEnter and UpdateCoinDiamond run before the level id is incremented further down, so the
    /// texts and the roadData lookup both use the level just finished.
    /// </summary>
    public void ChallengeSuccess()
    {
        OnEnter();

        UpdateCoinDiamond();
        rewardDiamondObj.SetActive(true);
        // 获取钻石
        rewardDiamondNum = 0;
        roadData rData = Table<roadData>.Find(GameData.Instance.currentLevelID);
        if(rData != null)
        {
            rewardDiamondNum = rData.diamonds;
            rewardDiamondTxt.text = "x" + rData.diamonds.ToString();
        }

        victoryImg.gameObject.SetActive(true);
        failImg.gameObject.SetActive(false);

        rewardBtn.gameObject.SetActive(true);

        GameController.Instance.AdObjActive(tripleBtn.gameObject);


        // A successful run uses up one trial if any remain, and any failure streak is cleared.
        if (GameContrl.normalTryTimes > 0)
        {
            GameContrl.normalTryTimes--;
            ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).UpdateTryCarState();
        }

        if (GameContrl.normalFailTimes > 0)
        {
            GameContrl.normalFailTimes = 0;
        }
        mainBtn.gameObject.SetActive(false);
        MrAdManager.LevelFinish("level" + GameData.Instance.currentLevelID);
        // Advances the level only below 3000. At 2999 it becomes 3000; at 3000 it stays.
        if (GameData.Instance.currentLevelID < 3000)
            GameData.Instance.currentLevelID = GameData.Instance.currentLevelID + 1;

        MrAdManager.Instance.EnableCommentPanel();
    }
    /// <summary>
    /// On failure, the reward is zeroed and both claim buttons are hidden, leaving only the main
    /// button.
    /// </summary>
    public void ChallengeFail()
    {
        SoundControl.Instance.PlaySound("Lose01");
        OnEnter();
        UpdateCoinDiamond();

        rewardDiamondObj.SetActive(false);
        rewardDiamondNum = 0;
        victoryImg.gameObject.SetActive(false);
        failImg.gameObject.SetActive(true);

        rewardBtn.gameObject.SetActive(false);
        tripleBtn.gameObject.SetActive(false);

        mainBtn.gameObject.SetActive(true);

        // The failure counts only when no trial runs remain, and the check comes before the
        // decrement. With normalTryTimes 1, this test fails, the count drops to 0 below, and
        // normalFailTimes is unchanged.
        if (GameContrl.normalTryTimes == 0)
        {
            GameContrl.normalFailTimes++;
        }

        if (GameContrl.normalTryTimes > 0)
        {
            GameContrl.normalTryTimes--;
            ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).UpdateTryCarState();
        }

        // Dispatched after both counters are updated, so listeners see the new values.
        GameController.EventDispatcher.DispatchEvent("event_triggertrycar");
        MrAdManager.LevelFail("level" + GameData.Instance.currentLevelID);
    }

    private void UpdateCoinDiamond()
    {
        coinTxt.text = ((decimal)GameData.Instance.coinNum).FormatNum();
        diamondTxt.text = GameData.Instance.diamondsNum.FormatNum();
        levelTxt.text = GameData.Instance.currentLevelID.ToString();
        levelTxt2.text = GameData.Instance.currentLevelID.ToString();
    }
    #endregion

    #region 付费领取
    /// <summary>
    /// 付费领取
    /// </summary>
    public void PayForReward()
    {
        // Price 1. The reward callback adds rewardDiamondNum once and closes only this panel,
        // without reopening the main panel. The 不发奖励 callback only logs an event.
        var _product = new TJIap.Param();
        _product.product.price = 1;
        _product.product.name = "五倍领取";
        _product.product.description = "五倍领取";
        _product.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, new Action(() =>
        {
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero);
            GameData.Instance.diamondsNum += rewardDiamondNum;

            // 关闭当前面板
            OnExit();
            MrAdManager.Event("pay_five1","success", "购买成功");
        }));
        _product.cbi.Add(VELMENEX.DevKit.EventType.不发奖励, new Action(() =>
        {
            MrAdManager.Event("pay_five1","fail", "购买失败");
        }));
        TJIap.Purchase(_product);
        MrAdManager.Instance.DelayWakeUp();
    }
    #endregion
}
