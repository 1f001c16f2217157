/*
 * Runs the shop panel: its in-app purchase buttons, and the countdowns for timed cards and
 * packages. Each purchase method fills a TJIap.Param with price, name and description. It
 * registers a callback under EventType.发放奖励 that adds diamonds, writes purchase state to
 * PlayerPrefs and updates the VIP controller singleton, then calls TJIap.Purchase and
 * MrAdManager.Instance.DelayWakeUp. Purchase times live both as PlayerPrefs strings and as private
 * DateTime fields. Start reloads the fields from the strings for flags already set, and Update
 * turns them into remaining-time text every frame. OnEnter and OnExit tween the panel in and out,
 * and the Closing flag blocks a second exit while one is running.
 */
using System;
using VELMENEX.DevKit;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using EventType = VELMENEX.DevKit.EventType;

public class MoneyPanel : BasePanel
{
    public GameObject ads;
    public GameObject property;
    public GameObject propertyItem;
    public GameObject shop;
    public GameObject fuhuoAds;
    public GameObject onVocationAds;

    /// <summary>
    /// Slots 0 to 4 match the day card, week card, month card, new package and super package. Each
    /// slot is shown only while the matching VIP controller flag is false, and a grant callback
    /// hides it.
    /// </summary>
    public GameObject[] unGetGo;
    /// <summary>
    /// Countdown labels: day, week and month card at 0 to 2, new package at 3. Awake hides them
    /// all; Start or a grant callback shows one once its flag is set.
    /// </summary>
    public Text[] levelTime;
    /// <summary>
    /// Countdown for the FuHuo package, drawn by Update from BuyFuHuoPackageTime over 7 days.
    /// </summary>
    public Text fuhuo_timer;

    /// <summary>
    /// Assigned only in OnEnter, so OnExit depends on OnEnter having run at least once.
    /// </summary>
    private CanvasGroup CG;

    public Transform panelRoot;
    /// <summary>
    /// True from the start of OnExit until its scale tween completes. OnExit returns early while it
    /// is set, and OnEnter clears it.
    /// </summary>
    private bool Closing;

    /// <summary>
    /// Indexed by the same 0 to 5 index as Pay, so the diamond effect starts at the pressed pack's
    /// position.
    /// </summary>
    public Transform[] coinfactorys;
    /// <summary>
    /// Countdown origins. Each is filled either by Start from its PlayerPrefs string or by the
    /// grant callback at purchase time, and Update reads it only while the matching flag is set.
    /// </summary>
    private DateTime BuyDayCardTime;
    private DateTime BuyWeekCardTime;
    private DateTime BuyMonthCardTime;
    private DateTime BuyNewPackageCardTime;
    private DateTime BuyFuHuoPackageTime;

    private void Awake()
    {
        foreach (Text levelText in levelTime)
        {
            levelText.gameObject.SetActive(false);
        }
        fuhuo_timer.gameObject.SetActive(false);
        unGetGo[0].SetActive(!HuaWeiVipController.ins.IsDayCardUser);
        unGetGo[1].SetActive(!HuaWeiVipController.ins.IsWeekCardUser);
        unGetGo[2].SetActive(!HuaWeiVipController.ins.IsMonthCardUser);
        unGetGo[3].SetActive(!HuaWeiVipController.ins.NewPackage);
        unGetGo[4].SetActive(!HuaWeiVipController.ins.SuperPackage);
        propertyItem.SetActive(false);
        shop.SetActive(true);
        // The property block is only ever hidden here, so when VIP is open it keeps its scene
        // state.
        if (!HuaWeiVipController.ins.IsOpenVIP)
        {
            property.SetActive(false);
        }
        // The three ad entries get their visibility from TJCfg.adOpen inside this callback, so
        // until TJCfg.WaitForData invokes it they keep their scene state.
        TJCfg.WaitForData(()=>
        {
            fuhuoAds.SetActive(TJCfg.adOpen);
            onVocationAds.SetActive(TJCfg.adOpen);
            ads.SetActive(TJCfg.adOpen);
        });
    }

    private void CloseBtnClick()
    {
        SoundControl.Instance.PlaySoundUI("umenucl01");
        OnExit();
    }

    public override void OnEnter()
    {
        gameObject.SetActive(true);
        // Scale and alpha are reset to zero first so every entry animates from nothing, even if an
        // exit was half done.
        panelRoot.localScale = Vector3.zero;

        CG = gameObject.GetOrAddComponent<CanvasGroup>();
        // Stops any running fade, including an unfinished exit fade, before the new one starts.
        CG.DOKill();
        CG.alpha = 0.0f;
        // SetUpdate(true) runs the tween on unscaled time, so it still plays while Time.timeScale
        // is 0.
        CG.DOFade(1, 0.2f).SetUpdate(true).SetEase(Ease.Linear);
        panelRoot.DOKill();
        panelRoot.DOScale(Vector3.one, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);

        // Reset by hand because DOKill on panelRoot above drops a pending exit tween together with
        // its OnComplete, which would otherwise have cleared this flag and hidden the panel.
        Closing = false;
    }

    public override void OnExit()
    {
        if (Closing == true)
        {
            return;
        }

        Closing = true;

        CG.DOKill();
        CG.DOFade(0.0f, 0.2f).SetUpdate(true).SetEase(Ease.InBack);
        // The object is deactivated only in OnComplete, after the 0.2 s scale-down. That callback
        // also clears Closing and destroys the "UpSpeedPanelShowTime" timer.
        panelRoot.DOScale(Vector3.zero, 0.2f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(() =>
        {
            gameObject.SetActive(false);
            Closing = false;
            TimerManager.Destroy("UpSpeedPanelShowTime");
        });
    }


    /// <summary>
    /// Buys one of six diamond packs picked by index 0 to 5. For example, index 2 sets price 68,
    /// and on success adds 420 to diamondsNum with the effect at coinfactorys[2]. The grant lambdas
    /// capture index, so the position is read when the callback fires.
    /// </summary>
    public void Pay(int index)
    {
        TJIap.Param param = new TJIap.Param();
        switch (index)
        {
            case 0:
                param.product.price = 6;
                param.product.name = "钻石30";
                param.product.description = "钻石30";
                param.cbi.Add(EventType.发放奖励, new Action(() =>
                 {
                     CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, coinfactorys[index].transform.position);
                     GameData.Instance.diamondsNum += 30;
                 }));
                break;
            case 1:
                param.product.price = 30;
                param.product.name = "钻石180";
                param.product.description = "钻石180";
                param.cbi.Add(EventType.发放奖励, new Action(() =>
                {
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, coinfactorys[index].transform.position);
                    GameData.Instance.diamondsNum += 180;
                }));
                break;
            case 2:
                param.product.price = 68;
                param.product.name = "钻石420";
                param.product.description = "钻石420";
                param.cbi.Add(EventType.发放奖励, new Action(() =>
                {
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, coinfactorys[index].transform.position);
                    GameData.Instance.diamondsNum += 420;
                }));
                break;
            case 3:
                param.product.price = 128;
                param.product.name = "钻石960";
                param.product.description = "钻石960";
                param.cbi.Add(EventType.发放奖励, new Action(() =>
                {
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, coinfactorys[index].transform.position);
                    GameData.Instance.diamondsNum += 960;
                }));
                break;
            case 4:
                param.product.price = 328;
                param.product.name = "钻石2250";
                param.product.description = "钻石2250";
                param.cbi.Add(EventType.发放奖励, new Action(() =>
                {
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, coinfactorys[index].transform.position);
                    GameData.Instance.diamondsNum += 2250;
                }));
                break;
            case 5:
                param.product.price = 648;
                param.product.name = "钻石5700";
                param.product.description = "钻石5700";
                param.cbi.Add(EventType.发放奖励, new Action(() =>
                {
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, coinfactorys[index].transform.position);
                    GameData.Instance.diamondsNum += 5700;
                }));
                break;
            default:
                break;
        }
        // Registered after the switch so the same failure toast applies to every index.
        param.cbi.Add(EventType.不发奖励, new Action(() =>
        {
            TJApp.ShowToast("支付失败");
        }));

        // Diamonds are credited only if TJIap invokes the 发放奖励 callback; DelayWakeUp below is
        // called right after the request, not after the result.
        TJIap.Purchase(param);
        MrAdManager.Instance.DelayWakeUp();
    }

    /// <summary>
    /// Grants 30 diamonds and starts a 7-day countdown from the purchase time. That time is saved
    /// under "BuyNewPackageTime" for Start to read back. No 不发奖励 callback is registered here, so a
    /// failed purchase changes nothing.
    /// </summary>
    public void OnNewPackage()
    {
   
        TJIap.Param param = new TJIap.Param();
        param.product.price = 8;
        param.product.name = "新手礼包";
        param.product.description = "新手礼包";
        param.cbi.Add(EventType.发放奖励, new Action(() =>
        {
            // Written with DateTime.ToString and read back in Start with Convert.ToDateTime, so
            // both sides must agree on the format.
            PlayerPrefs.SetString("BuyNewPackageTime", DateTime.Now.ToString());
            HuaWeiVipController.ins.NewPackage = true;
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero);
            GameData.Instance.diamondsNum += 30;
            PlayerPrefs.SetString("NewPackageGetDiamonds", DateTime.Now.Date.ToString());
            PlayerPrefs.SetInt("NewPackageIsBuy", 1);
            unGetGo[3].SetActive(false);
            // Showing the label and setting the field together lets Update count down at once,
            // without waiting for Start on a later load.
            levelTime[3].gameObject.SetActive(true);
            BuyNewPackageCardTime = DateTime.Now;
        }));
        TJIap.Purchase(param);
        MrAdManager.Instance.DelayWakeUp();
    }

    /// <summary>
    /// Grants 50 diamonds and sets the super package flag and its PlayerPrefs marker; no countdown
    /// is started. Both outcomes are reported through MrAdManager.Event under "pay_value".
    /// </summary>
    public void OnSuperPackage()
    {
        TJIap.Param param = new TJIap.Param();
        param.product.price = 58;
        param.product.name = "超值大礼包";
        param.product.description = "超值大礼包";
        param.cbi.Add(EventType.发放奖励, new Action(() =>
        {
            PlayerPrefs.SetInt("IsHaveSuperPackage", 1);
            HuaWeiVipController.ins.SuperPackage = true;
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero);
            GameData.Instance.diamondsNum += 50;
            PlayerPrefs.SetString("SuperPackageGetDiamonds", DateTime.Now.Date.ToString());
            unGetGo[4].SetActive(false);

            MrAdManager.Event("pay_value", "success", "购买成功");
        }));
        param.cbi.Add(EventType.不发奖励, new Action(() =>
        {
            MrAdManager.Event("pay_value", "fail", "购买失败");
        }));
        TJIap.Purchase(param);
        MrAdManager.Instance.DelayWakeUp();
    }

    /// <summary>
    /// Buys the day (0), week (1) or month (2) card. A grant adds 30, 35 or 40 diamonds, saves the
    /// purchase time and the reward date, sets the card flag and reveals the label that Update
    /// counts down over 1, 7 or 30 days.
    /// </summary>
    public void OnVipBtnClick(int index)
    {
        TJIap.Param param = new TJIap.Param();
        switch (index)
        {
            case 0:
                param.product.price = 8;
                param.product.name = "日卡";
                param.product.description = "日卡";
                param.cbi.Add(EventType.发放奖励, new Action(() =>
                {
                    PlayerPrefs.SetString("BuyDayCardTime", DateTime.Now.ToString());
                    unGetGo[0].SetActive(false);
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero);
                    GameData.Instance.diamondsNum += 30;
                    TipManager.ins.ShowText("今日会员奖励" + 30 + "钻石已到账");
                    // Only the date part is stored, under a key separate from the purchase time.
                    PlayerPrefs.SetString("DayCardUserGetDiamondsRewardTimes", DateTime.Now.Date.ToString());
                    HuaWeiVipController.ins.IsDayCardUser = true;
                    // Called after the card flag is set, so it runs with the card already marked
                    // as owned.
                    HuaWeiVipController.ins.VipChangeAdsState();
                    BuyDayCardTime = DateTime.Now;
                    levelTime[0].gameObject.SetActive(true);
                }));
                break;
            case 1:
                param.product.price = 38;
                param.product.name = "周卡";
                param.product.description = "周卡";
                param.cbi.Add(EventType.发放奖励, new Action(() =>
                {
                    PlayerPrefs.SetString("BuyWeekCardTime", DateTime.Now.ToString());
                    unGetGo[1].SetActive(false);
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero);
                    GameData.Instance.diamondsNum += 35;
                    TipManager.ins.ShowText("今日会员奖励" + 35 + "钻石已到账");
                    PlayerPrefs.SetString("WeekCardUserGetDiamondsRewardTimes", DateTime.Now.Date.ToString());
                    HuaWeiVipController.ins.IsWeekCardUser = true;
                    HuaWeiVipController.ins.VipChangeAdsState();
                    BuyWeekCardTime = DateTime.Now;
                    levelTime[1].gameObject.SetActive(true);
                }));
                break;
            case 2:
                param.product.price = 158;
                param.product.name = "月卡";
                param.product.description = "月卡";
                param.cbi.Add(EventType.发放奖励, new Action(() =>
                {
                    PlayerPrefs.SetString("BuyMonthCardTime", DateTime.Now.ToString());
                    unGetGo[2].SetActive(false);
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero);
                    GameData.Instance.diamondsNum += 40;
                    TipManager.ins.ShowText("今日会员奖励" + 40 + "钻石已到账");
                    PlayerPrefs.SetString("MonthCardUserGetDiamondsRewardTimes", DateTime.Now.Date.ToString());
                    HuaWeiVipController.ins.IsMonthCardUser = true;
                    HuaWeiVipController.ins.VipChangeAdsState();
                    BuyMonthCardTime = DateTime.Now;
                    levelTime[2].gameObject.SetActive(true);
                }));
                break;
            default:
                break;
        }
        TJIap.Purchase(param);
        MrAdManager.Instance.DelayWakeUp();
    }

    /// <summary>
    /// Each purchase adds 10 to the stored "FuHuoPackage" count, starting from 0 if the key is
    /// missing: a second purchase turns 10 into 20. It also adds 30 diamonds. The buy time is
    /// overwritten, so the 7-day countdown restarts from the latest purchase.
    /// </summary>
    public void FuHuoPackage()
    {
        
        TJIap.Param param = new TJIap.Param();
        param.product.price = 10;
        param.product.name = "复活大礼包";
        param.product.description = "复活大礼包";
        param.cbi.Add(EventType.发放奖励, new Action(() =>
        {
            PlayerPrefs.SetInt("FuHuoPackage", PlayerPrefs.GetInt("FuHuoPackage", 0) + 10);
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero);
            GameData.Instance.diamondsNum += 30;
            PlayerPrefs.SetString("FuHuoPackageBuyTime", DateTime.Now.ToString());
            HuaWeiVipController.ins.VipChangeAdsState();
            BuyFuHuoPackageTime = DateTime.Now;
            HuaWeiVipController.ins.FuHuoPackage = true;
        }));

        TJIap.Purchase(param);
        MrAdManager.Instance.DelayWakeUp();
    }

    /// <summary>
    /// Grants 6000 diamonds and sets "IsHaveOnVacationPackage"; unlike the cards, it sets no
    /// countdown or controller flag.
    /// </summary>
    public void OnVacationPackage()
    {
     
        TJIap.Param param = new TJIap.Param();
        param.product.price = 668;
        param.product.name = "暑期特惠大礼包";
        param.product.description = "暑期特惠大礼包";
        param.cbi.Add(EventType.发放奖励, new Action(() =>
        {
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero);
            GameData.Instance.diamondsNum += 6000;
            PlayerPrefs.SetInt("IsHaveOnVacationPackage", 1);
            HuaWeiVipController.ins.VipChangeAdsState();
        }));
        TJIap.Purchase(param);
        MrAdManager.Instance.DelayWakeUp();
    }

    /// <summary>
    /// Grants 50 diamonds and records the purchase time, the reward date and the
    /// "HaveBuyFirstBuyPackage" marker.
    /// </summary>
    public void OnFirstBuyPay()
    {
        TJIap.Param param = new TJIap.Param();
        param.product.price = 6;
        param.product.name = "首充礼包";
        param.product.description = "首充礼包";
        param.cbi.Add(EventType.发放奖励, new Action(() =>
        {
            PlayerPrefs.SetString("FirstBuyPackageBuyTime", DateTime.Now.ToString());
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero);
            GameData.Instance.diamondsNum += 50;
            HuaWeiVipController.ins.VipChangeAdsState();
            PlayerPrefs.SetString("FirstBuyPackageGetDiamonds", DateTime.Now.Date.ToString());
            PlayerPrefs.SetInt("HaveBuyFirstBuyPackage", 1);
        }));
        TJIap.Purchase(param);
        MrAdManager.Instance.DelayWakeUp();
    }

    /// <summary>
    /// Redraws each countdown every frame while its flag is set. A label whose flag turns false
    /// keeps its last text.
    /// </summary>
    void Update()
    {
        if(HuaWeiVipController.ins.IsDayCardUser)
        {
            levelTime[0].text = GetLevelTime(BuyDayCardTime, 1);
        }

        if (HuaWeiVipController.ins.IsWeekCardUser)
        {
            levelTime[1].text = GetLevelTime(BuyWeekCardTime, 7);
        }

        if (HuaWeiVipController.ins.IsMonthCardUser)
        {
            levelTime[2].text = GetLevelTime(BuyMonthCardTime, 30);
        }

        if(HuaWeiVipController.ins.NewPackage)
        {
            levelTime[3].text = GetLevelTime(BuyNewPackageCardTime, 7);
        }

        if (HuaWeiVipController.ins.FuHuoPackage)
        {
            fuhuo_timer.text = GetLevelTime(BuyFuHuoPackageTime, 7);
        }
    }

    /// <summary>
    /// Runs after Awake has hidden every label. For each flag already set, it shows that label and
    /// parses the saved purchase time back into the field that Update reads.
    /// </summary>
    void Start()
    {
        if (HuaWeiVipController.ins.IsDayCardUser)
        {
            levelTime[0].gameObject.SetActive(true);
            BuyDayCardTime = Convert.ToDateTime(PlayerPrefs.GetString("BuyDayCardTime"));
        }
        if (HuaWeiVipController.ins.IsWeekCardUser)
        {
            levelTime[1].gameObject.SetActive(true);
            BuyWeekCardTime = Convert.ToDateTime(PlayerPrefs.GetString("BuyWeekCardTime"));
        }
        if (HuaWeiVipController.ins.IsMonthCardUser)
        {
            levelTime[2].gameObject.SetActive(true);
            BuyMonthCardTime = Convert.ToDateTime(PlayerPrefs.GetString("BuyMonthCardTime"));
        }

        if (HuaWeiVipController.ins.NewPackage)
        {
            levelTime[3].gameObject.SetActive(true);
            BuyNewPackageCardTime = Convert.ToDateTime(PlayerPrefs.GetString("BuyNewPackageTime"));
        }

        if (HuaWeiVipController.ins.FuHuoPackage)
        {
            fuhuo_timer.gameObject.SetActive(true);
            BuyFuHuoPackageTime = Convert.ToDateTime(PlayerPrefs.GetString("FuHuoPackageBuyTime"));
        }
    }

    /// <summary>
    /// Remaining seconds = (buyTime - now) + days * 86400. Example: bought 2 hours ago with days 1
    /// gives -7200 + 86400 = 79200 seconds, so 22 hours. The fraction is truncated by the long
    /// cast. Once the period has passed, the value becomes negative.
    /// </summary>
    string GetLevelTime(DateTime buyTime, int days)
    {
        DateTime futureDateTime = buyTime;
        TimeSpan ts = futureDateTime - System.DateTime.Now;
        double secondsleft = ts.TotalSeconds + days * 24 * 3600;
        string Countdown = UtilTools.TimeFormatWitDay((long)secondsleft);
        return Countdown;
    }
}
