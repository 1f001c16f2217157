/*
 * Singleton that, in Awake, reads purchase records from PlayerPrefs and derives which packages and
 * day, week or month cards are active. Each flag is set by comparing a stored purchase time with
 * DateTime.Now against a fixed window. Any active benefit triggers VipChangeAdsState. When
 * IsOpenVIP is true, Start grants the diamonds summed by FreeDiamonds, and FreeReward reports
 * whether today's free draw is still open. Other classes reach it through the static ins.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HuaWeiVipController : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one returned.
    /// </summary>
    public static HuaWeiVipController ins = null;

    public bool NewPackage = false;                                          //新手礼包
    public bool SuperPackage = false;                                          //超级礼包
    public bool DoubleAdditionForever = false;                                //永久加成
    public bool IsFirstBuy = false;                                          //是否有直购商品
    public bool FuHuoPackage = false;                                        //复活礼包
    public bool IsOnVacationPackage = false;                                  //度假礼包
    public bool IsDayCardUser = false;
    public bool IsWeekCardUser = false;
    public bool IsMonthCardUser = false;
    /// <summary>
    /// MinValue means a player who never bought is far outside every window.
    /// </summary>
    public DateTime buyNewPackageTime = DateTime.MinValue;                                   //购买新手礼包截止时间
    private int vip_day = 0;
    public bool IsOpenVIP = false;
    private void Awake()
    {
        ins = this;
        // On that channel IsOpenVIP is forced false here, so Awake returns at the next check.
        if (TJApp.channel.Equals("huawei"))
        {
            IsOpenVIP = false;
        } 
        if (!IsOpenVIP)
        {
            return;
        } 
        if (TJApp.channel.Equals("huawei"))
        {
            // A pending VIP day count is mapped to a card: above 7, 2 through 7, or exactly 1.
            // BuyVipTime is copied into that card's key, and the counter is reset to 0 so it
            // applies once; values of 0 or less change nothing.
            vip_day = PlayerPrefs.GetInt("Buy_Vip_Days", 0);
            if (vip_day > 7)
            {
                IsDayCardUser = true;
                PlayerPrefs.SetString("BuyMonthCardTime",PlayerPrefs.GetString("BuyVipTime"));
                PlayerPrefs.SetInt("Buy_Vip_Days",0);
            }
            else if(vip_day > 1)
            {
                IsWeekCardUser = true;
                PlayerPrefs.SetString("BuyWeekCardTime",PlayerPrefs.GetString("BuyVipTime"));
                PlayerPrefs.SetInt("Buy_Vip_Days",0);
            }
            else if(vip_day == 1)
            {
                IsMonthCardUser = true;
                PlayerPrefs.SetString("BuyDayCardTime",PlayerPrefs.GetString("BuyVipTime"));
                PlayerPrefs.SetInt("Buy_Vip_Days",0);
            }
        }

        // Convert.ToDateTime parses with the current culture and throws FormatException on a
        // string it cannot read.
        buyNewPackageTime = Convert.ToDateTime(PlayerPrefs.GetString("BuyNewPackageTime", DateTime.MinValue.ToString()));

        // These checks overwrite the card flags set above, using the purchase times just written.
        IsDayCardUser = CheckIsDayCardUser();
        IsWeekCardUser = CheckIsWeekCardUser();
        IsMonthCardUser = CheckIsMonthCardUser();
        CheckSuperPackage();
        CheckNewPackage();
        CheckFuHuoPackageLevelTime();
        CheckHaveOnVacationPackage();
        CheckFirstBuyPackage();

        DoubleAdditionForever = PlayerPrefs.GetInt("DoubleAdditionForever", 0) == 1 ? true : false;

        if (IsDayCardUser||IsWeekCardUser||IsMonthCardUser||FuHuoPackage|| IsOnVacationPackage||IsFirstBuy)
        {
            VipChangeAdsState();
        }
    }
    bool CheckIsDayCardUser()
    {
        // Active for 24 h after purchase: bought 10 h ago gives 86400 - 36000 = 50400 > 0. A
        // purchase time in the future also counts as active.
        return (24 * 3600d - (DateTime.Now - Convert.ToDateTime(PlayerPrefs.GetString("BuyDayCardTime", DateTime.MinValue.ToString()))).TotalSeconds) > 0;
    }
    bool CheckIsWeekCardUser()
    {
        // The same test with a 7-day window.
        return (7 * 24 * 3600d - (DateTime.Now - Convert.ToDateTime(PlayerPrefs.GetString("BuyWeekCardTime", DateTime.MinValue.ToString()))).TotalSeconds) > 0;
    }
    bool CheckIsMonthCardUser()
    {
        // The same test with a 30-day window.
        return (30 * 24 * 3600d - (DateTime.Now - Convert.ToDateTime(PlayerPrefs.GetString("BuyMonthCardTime", DateTime.MinValue.ToString()))).TotalSeconds) > 0;
    }

    void CheckFuHuoPackageLevelTime()
    {
        // A 7-day window from the revive package's purchase time; this is separate from the
        // integer revive count GamePanel reads.
        FuHuoPackage = (7 * 24 * 3600d - (DateTime.Now - Convert.ToDateTime(PlayerPrefs.GetString("FuHuoPackageBuyTime", DateTime.MinValue.ToString()))).TotalSeconds) > 0;
    }

    void CheckHaveOnVacationPackage()
    {
        IsOnVacationPackage = PlayerPrefs.GetInt("IsHaveOnVacationPackage", 0) == 1;
    }

    void CheckFirstBuyPackage()
    {
        IsFirstBuy = (7 * 24 * 3600d - (DateTime.Now - Convert.ToDateTime(PlayerPrefs.GetString("FirstBuyPackageBuyTime", DateTime.MinValue.ToString()))).TotalSeconds) > 0;
    }

    void Start()
    {
        if (!IsOpenVIP)
        {
            return;
        }
        // FreeDiamonds stamps today's date, so later launches on the same day yield 0 and skip the
        // reward.
        int freeDiamonds = FreeDiamonds();
        if (freeDiamonds!= 0)
        {
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero, 0);
            GameData.Instance.diamondsNum += freeDiamonds;
            TipManager.ins.ShowText("今日会员奖励" + freeDiamonds + "钻石已到账");
        }
    }

    void CheckNewPackage()
    {
        // Active for 7 days from buyNewPackageTime.
        NewPackage = (3600 * 24 * 7 - (DateTime.Now - buyNewPackageTime).TotalSeconds) > 0;
    }

    void CheckSuperPackage()
    {
        SuperPackage = PlayerPrefs.GetInt("IsHaveSuperPackage",0) == 1;
    }
    
    /// <summary>
    /// 广告开关  会员状态下修改广告状态都是关闭
    /// </summary>
    public void VipChangeAdsState()
    {
        // Sets TJAds.freeAd to false; nothing else changes.
        TJAds.freeAd = false;
    }

    public bool FreeReward()
    {

        if (NewPackage || IsDayCardUser || IsWeekCardUser || IsMonthCardUser)
        {
            // Compares date strings: true when the last recorded free draw differs from today's
            // date text. This method only reads the key.
            return PlayerPrefs.GetString("FreeChouJiang", DateTime.MinValue.Date.ToString()) != (DateTime.Now.Date.ToString()) ? true : false;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Sums daily grants: month 40, week 35, day 30, new 30, super 50, first-buy 50. Each grant
    /// stamps today's date, so it is paid at most once per day. For example, a week card plus a
    /// super package gives 85 on a fresh day and 0 on a second call.
    /// </summary>
    public int FreeDiamonds()
    {
        int temp = 0;
        if (IsMonthCardUser)
        {
            if (PlayerPrefs.GetString("MonthCardUserGetDiamondsRewardTimes", DateTime.MinValue.Date.ToString()) != (DateTime.Now.Date.ToString()))
            {
                temp += 40;
                PlayerPrefs.SetString("MonthCardUserGetDiamondsRewardTimes", DateTime.Now.Date.ToString());
            }
        }
        if (IsWeekCardUser)
        {
            if (PlayerPrefs.GetString("WeekCardUserGetDiamondsRewardTimes", DateTime.MinValue.Date.ToString()) != (DateTime.Now.Date.ToString()))
            {
                temp += 35;
                PlayerPrefs.SetString("WeekCardUserGetDiamondsRewardTimes", DateTime.Now.Date.ToString());
            }
        }
        if (IsDayCardUser)
        {
            if (PlayerPrefs.GetString("DayCardUserGetDiamondsRewardTimes", DateTime.MinValue.Date.ToString()) != (DateTime.Now.Date.ToString()))
            {
                temp += 30;
                PlayerPrefs.SetString("DayCardUserGetDiamondsRewardTimes", DateTime.Now.Date.ToString());
            }
        }
        if (NewPackage)
        {
            if (PlayerPrefs.GetString("NewPackageGetDiamonds", DateTime.MinValue.Date.ToString()) != (DateTime.Now.Date.ToString()))
            {
                temp += 30;
                PlayerPrefs.SetString("NewPackageGetDiamonds", DateTime.Now.Date.ToString());
            }
        }
        if(SuperPackage)
        {
            if (PlayerPrefs.GetString("SuperPackageGetDiamonds", DateTime.MinValue.Date.ToString()) != (DateTime.Now.Date.ToString()))
            {
                temp += 50;
                PlayerPrefs.SetString("SuperPackageGetDiamonds", DateTime.Now.Date.ToString());
            }
        }
        if (IsFirstBuy)
        {
            if (PlayerPrefs.GetString("FirstBuyPackageGetDiamonds", DateTime.MinValue.Date.ToString()) != (DateTime.Now.Date.ToString()))
            {
                temp += 50;
                PlayerPrefs.SetString("FirstBuyPackageGetDiamonds", DateTime.Now.Date.ToString());
            }
        }
        return temp;
    }
}
