/*
 * Shows the result screen after a ranked race, either as a win with a rank or as a loss.
 * ChallengeSuccess and ChallengeFail set up the screen, update the PlayerPrefs streak counters and
 * call OnEnter. On a win, rewardDiamondNum comes from the rank and is paid on exit by one of three
 * paths: the reward button pays it once, a rewarded ad pays it three times, and a purchase pays it
 * five times. Each exit path closes this panel and the game panel, opens the main panel, and
 * resets the race lights, weather and weather sound. DisplayRank fills the rank rows one at a time
 * as a coroutine.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using VELMENEX.DevKit;
using EventType = VELMENEX.DevKit.EventType;

public class MultiResultPanel : BasePanel
{
    public GameObject pay;
    public GameObject diamonds;
    /// <summary>
    /// Cached on first read of GameContrl; while GameController.Instance is null, each read asks
    /// again.
    /// </summary>
    GameController gameController;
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

    public Text resultTxt, victoryTxt, failTxt, rewardDiamondTxt;

    public Button mainBtn, rewardBtn, doubleBtn;

    public GameObject rewardDiamondObj;

    /// <summary>
    /// Set by ChallengeSuccess to 5, 3 or 1 for ranks 1 to 3, and 0 otherwise. ChallengeFail sets
    /// it to 0. Every reward path multiplies this one value.
    /// </summary>
    int rewardDiamondNum;

    public Image hudongImg;

    public Button hudongBtn, hudongCloseBtn;

    int insertTimes;

    public RankItem[] rankItems;

    public Text level;

    public GameObject failRoot, successRoot;

    void Awake()
    {
        mainBtn.onClick.AddListener(MainBtnClick);
        rewardBtn.onClick.AddListener(RewardBtnClick);
        doubleBtn.onClick.AddListener(DoubleBtnClick);

        // Hands this panel's image to the ad manager, so the ShowHuTui and CloseHuTui handlers
        // wired below act on it.
        MrAdManager.Instance.hutuiImg = hudongImg;
        hudongBtn.onClick.AddListener(MrAdManager.Instance.ShowHuTui);
        hudongCloseBtn.onClick.AddListener(MrAdManager.Instance.CloseHuTui);
    }

    void Start()
    {
        // The pay button and the diamond display are exclusive: pay follows IsOpenVIP, and
        // diamonds reads pay.activeSelf right after it is set.
        pay.SetActive(HuaWeiVipController.ins.IsOpenVIP);
        diamonds.SetActive(!pay.activeSelf);
    }

    void CloseBtnClick()
    {
        OnExit();
    }

    public override void OnEnter()
    {
        // Filled before ChallengeSuccess increments currentLevelID, so it shows the level just
        // played.
        level.text = GameData.Instance.currentLevelID.ToString();
        gameObject.SetActive(true);

        // All rows start hidden; DisplayRank or DisplayAIRank later fill them through
        // RankItem.Display.
        for (int i = 0; i < rankItems.Length; i++)
        {
            rankItems[i].gameObject.SetActive(false);
        }

        InsertAbtControl.Instance.CheckAndShow(GameData.Instance.currentLevelID);

        MrAdManager.Instance.ActiveHuTui();
    }

    public override void OnExit()
    {
        gameObject.SetActive(false);
        // Every exit path runs through here, so the map creator's OnExit and the closing of the ad
        // widgets happen on each one.
        GameController.Instance.mapCreater.OnExit();
        MrAdManager.Instance.CloseHuTui();
        MrAdManager.Instance.CloseBanner();
    }
    void MainBtnClick()
    {
        OnExit();
        UIManager.Instance.GetPanel(PanelType.GamePanel, null).OnExit();
        UIManager.Instance.GetPanel(PanelType.MainPanel, null).OnEnter();
        ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel, null)).ShowMainPanel();
        SoundControl.Instance.PlaySoundUI("umenucl01");
        EndLessMapCreater.Instance.carChallenge.SetLightNoTweener(false);
        EndLessMapCreater.Instance.carChallenge.UpdateWeather(0, true);
        SoundControl.Instance.StopWeatherBG();
    }

    void RewardBtnClick()
    {
        OnExit();
        UIManager.Instance.GetPanel(PanelType.GamePanel, null).OnExit();
        UIManager.Instance.GetPanel(PanelType.MainPanel, null).OnEnter();
        ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel, null)).ShowMainPanel();
        SoundControl.Instance.PlaySoundUI("umenucl01");
        EndLessMapCreater.Instance.carChallenge.SetLightNoTweener(false);
        EndLessMapCreater.Instance.carChallenge.UpdateWeather(0, true);
        SoundControl.Instance.StopWeatherBG();
   
        // Pays the base amount once: 5 for first place. After a loss it is 0, so nothing is added.
        if (rewardDiamondNum > 0)
        {
            GameData.Instance.diamondsNum += rewardDiamondNum;
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero);
        }

        if(GameController.Instance.isGuide == 1)
        {
            GameData.Instance.SaveData();
        }
    }

    void DoubleBtnClick()
    {
        // The whole exit runs inside the ShowIncent callback, so the panel stays open unless that
        // callback fires. The payout is rewardDiamondNum * 3, so 15 for first place.
        MrAdManager.Instance.ShowIncent(()=>
        {
            OnExit();
            UIManager.Instance.GetPanel(PanelType.GamePanel, null).OnExit();
            UIManager.Instance.GetPanel(PanelType.MainPanel, null).OnEnter();
            ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel, null)).ShowMainPanel();
            SoundControl.Instance.PlaySoundUI("umenucl01");
            EndLessMapCreater.Instance.carChallenge.SetLightNoTweener(false);
            EndLessMapCreater.Instance.carChallenge.UpdateWeather(0, true);
            SoundControl.Instance.StopWeatherBG();

            if (rewardDiamondNum > 0)
            {
                GameData.Instance.diamondsNum += rewardDiamondNum * 3;
                CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero);
            }

            if (GameController.Instance.isGuide == 1)
            {
                GameData.Instance.SaveData();
            }
        }
            );
    }

    public void ChallengeSuccess(int rankResult)
    {
        failRoot.SetActive(false);
        successRoot.SetActive(true);

        MrAdManager.LevelFinish("level"+ GameData.Instance.currentLevelID);
        // SuccessCount goes up by one per win and FailCount is reset, so at most one of the two
        // keys holds a running streak; ChallengeFail does the reverse.
        int successCount = PlayerPrefs.GetInt("SuccessCount", 0);
        successCount++;
        PlayerPrefs.SetInt("SuccessCount", successCount);
        PlayerPrefs.SetInt("FailCount", 0);
        UIManager.Instance.GetPanel(PanelType.GamePanel, null).OnExit();
        OnEnter();
        resultTxt.enabled = true;
        resultTxt.text = "第 " + rankResult + " 名";
        if (!HuaWeiVipController.ins.IsOpenVIP)
        {
            rewardDiamondObj.SetActive(true);
        }

        switch (rankResult)
        {
            case 1: rewardDiamondNum = 5;
                break;
            case 2:
                rewardDiamondNum = 3;
                break;
            case 3:
                rewardDiamondNum = 1;
                break;
            default:
                rewardDiamondNum = 0;
                break;
        }
        Debug.Log("排名："+ rankResult);
        // 升降级
        if (rankResult <= 2)
        {
            // A negative streak left by earlier finishes below second place is reset to 0, with
            // multLevelDifficulty set to 3, before counting up. For example, a streak of -2
            // followed by a second place gives 1.
            if (GameData.Instance.multLevelFinishTimes < 0)
            {
                GameData.Instance.multLevelFinishTimes = 0;
                GameData.Instance.multLevelDifficulty = 3;
            }
            GameData.Instance.multLevelFinishTimes++;
        }
        else
        {
            // The mirror case: a positive streak is reset to 0, with difficulty 3, before counting
            // down. For example, 3 followed by a fourth place gives -1.
            if (GameData.Instance.multLevelFinishTimes > 0)
            {
                GameData.Instance.multLevelFinishTimes = 0;
                GameData.Instance.multLevelDifficulty = 3;
            }

            GameData.Instance.multLevelFinishTimes--;
        }
         rewardDiamondTxt.text = "x" + rewardDiamondNum;

        victoryTxt.gameObject.SetActive(true);
        failTxt.gameObject.SetActive(false);

        // The reward button appears after 1.5 s, and the ad button is offered only when there is a
        // nonzero amount to multiply.
        GameContrl.DelayActive(rewardBtn.gameObject, 1.5f);
        if(rewardDiamondNum>0)
        {
            GameController.Instance.AdObjActive(doubleBtn.gameObject);
        }
        else
        {
            doubleBtn.gameObject.SetActive(false);
        }

        // Started by its string name, so the coroutine method must keep the name DisplayRank.
        StartCoroutine("DisplayRank", rankResult);
        GameContrl.isDiaplayResult = true;
        mainBtn.gameObject.SetActive(false);



        // The level advances only while below 3000, so it stops at 3000. LevelFinish above already
        // reported the pre-increment level.
        if (GameData.Instance.currentLevelID <3000)
        {
            GameData.Instance.currentLevelID += 1;
        }

        MrAdManager.Instance.EnableCommentPanel();
        // Reports 1 for a top-two finish and 0 otherwise, the same split the streak logic uses.
        MrAdManager.Event("multi_end",(rankResult <= 2?1:0).ToString(), string.Empty);
    }

    public void ChallengeFail()
    {
        failRoot.SetActive(true);
        successRoot.SetActive(false);

        MrAdManager.LevelFail("level" + GameData.Instance.currentLevelID);
        int failCount = PlayerPrefs.GetInt("FailCount", 0);
        failCount++;
        PlayerPrefs.SetInt("FailCount", failCount);
        PlayerPrefs.SetInt("SuccessCount", 0);

        UIManager.Instance.GetPanel(PanelType.GamePanel, null).OnExit();
        SoundControl.Instance.PlaySound("Lose01");
        OnEnter();
        resultTxt.enabled = false;
        if (!HuaWeiVipController.ins.IsOpenVIP)
        {
            rewardDiamondObj.SetActive(true);
        }
        // Zeroing here keeps the reward and payment paths from paying out an amount left over from
        // an earlier win.
        rewardDiamondNum = 0;
        rewardDiamondTxt.text = "x" + rewardDiamondNum;

        victoryTxt.gameObject.SetActive(false);
        failTxt.gameObject.SetActive(true);

        rewardBtn.gameObject.SetActive(false);
        doubleBtn.gameObject.SetActive(false);

        // The reward buttons are hidden, so after 1.5 s the main button is the only way back.
        GameContrl.DelayActive(mainBtn.gameObject, 1.5f);
        GameController.EventDispatcher.DispatchEvent("event_triggertrycar");

        // A loss always reports 0, which matches ChallengeSuccess for finishes below second place.
        MrAdManager.Event("multi_end", 0.ToString(), string.Empty);
    }

    /// <summary>
    /// Walks GameContrl.rankNameList in order, filling one row every 0.3 s and marking the row
    /// whose position equals rankResult. Names beyond the number of rows are skipped without
    /// waiting.
    /// </summary>
    IEnumerator DisplayRank(int rankResult)
    {
        int num = GameContrl.rankNameList.Count;
        for (int i = 0; i < num; i++)
        {
            if (i <= rankItems.Length - 1)
            {
                rankItems[i].Display(i + 1, GameContrl.rankNameList[i], i + 1 == rankResult? true:false);
                yield return new WaitForSeconds(0.3f);
            }
        }
    }

    /// <summary>
    /// Fills row rank - 1 directly with an unmarked entry, so rank 3 goes to rankItems[2]. Ranks
    /// above the row count are ignored.
    /// </summary>
    public void DisplayAIRank(int rank, string name)
    {
        if (rank-1 <= rankItems.Length-1)
        {
            rankItems[rank - 1].Display(rank, name, false);
        }
    }

    /// <summary>
    /// Pays rewardDiamondNum * 5, so 25 for first place, and only inside the 发放奖励 callback, which
    /// then also leaves the screen. A failed purchase only reports "pay_five2" and keeps the panel
    /// open.
    /// </summary>
    public void PayForReward()
    {
        TJIap.Param param = new TJIap.Param();
        param.product.price = 1;
        param.product.name = "五倍领取";
        param.product.description = "五倍领取";
        param.cbi.Add(EventType.发放奖励, new Action(() =>
        {
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero);
            GameData.Instance.diamondsNum += rewardDiamondNum * 5;

            OnExit();
            UIManager.Instance.GetPanel(PanelType.GamePanel, null).OnExit();
            UIManager.Instance.GetPanel(PanelType.MainPanel, null).OnEnter();
            ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel, null)).ShowMainPanel();
            SoundControl.Instance.PlaySoundUI("umenucl01");
            EndLessMapCreater.Instance.carChallenge.SetLightNoTweener(false);
            EndLessMapCreater.Instance.carChallenge.UpdateWeather(0, true);
            SoundControl.Instance.StopWeatherBG();

            MrAdManager.Event("pay_five2", "success", "购买成功");
        }));
        param.cbi.Add(EventType.不发奖励, new Action(() =>
        {
            MrAdManager.Event("pay_five2", "fail", "购买失败");
        }));
        TJIap.Purchase(param);
        MrAdManager.Instance.DelayWakeUp();
    }

    public void OnFuHuoBtnClick()
    {
        UIManager.Instance.GetPanel(PanelType.FuHuoPanel).OnEnter();
    }

    public void OnShopBtnClick()
    {
        UIManager.Instance.GetPanel(PanelType.MoneyPanel).OnEnter();
    }
    public void OnTryCarBtnClick()
    {
        UIManager.Instance.GetPanel(PanelType.PayTryCarPanel).OnEnter();
    }
}
