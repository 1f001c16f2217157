/*
 * Decides whether an interstitial ad or an incentive prompt may be shown. Start resets a daily
 * shown-counter kept in PlayerPrefs and, when online, overrides the defaults with JSON fetched
 * through TJCfg. CheckAndShow filters each request by level, chance, cooldown, daily cap and
 * interval before calling TJAds. The ad's exposure callback then starts the cooldown and counts
 * the showing.
 */
using UnityEngine;
using LitJson;
public class InsertAbtControl : MonoBehaviour {
    private static InsertAbtControl _instance;
    public static InsertAbtControl Instance
    {
        get
        {
            if (_instance == null)
            {              
                // Resolved lazily from the object named "Scripts" and cached.
                _instance = GameObject.Find("Scripts").GetComponent<InsertAbtControl>();
             }
            return _instance;
        }
    }

    private bool inCD;
    private int requestCount;
    /// <summary>
    /// Percent chance from 0 to 100, read by CheckPlayIncent.
    /// </summary>
    public int IncentPercent = 100;

    [HideInInspector]
    public int cdSeconds = 45;
    [HideInInspector]
    public int percent = 100;
    [HideInInspector]
    public int maxTimes = 99;
    [HideInInspector]
    public int startLevel = 5;
    [HideInInspector]
    public int interval = 2;
    private class OnlineString
    {
        public string InsertAbt;
        public string IncentAbt;
    }

    private void ParseIncentConfig(string parseString)
    {
        JsonData json = JsonMapper.ToObject(parseString);
        // When parsing fails, TryParse leaves the field at 0, so the fallback has to be assigned
        // again.
        if (!int.TryParse(json["incentPercent"].ToString(), out IncentPercent))
        {
            IncentPercent = 100;
        }

    }

    public bool CheckPlayIncent()
    {
        // Random.Range with int bounds returns 0 to 99, so 100 always passes and 0 never does.
        if (Random.Range(0, 100) < IncentPercent)
        {
            return true;
        }

        return false;
    }

    private void ParseInsertConfig(string parseString)
    {
        JsonData json = JsonMapper.ToObject(parseString);
        // These fallbacks differ from the field initializers: cdSeconds 0 turns the cooldown off,
        // and startLevel falls back to 0 and interval to 4.
        if (!int.TryParse(json["cdSeconds"].ToString(), out cdSeconds))
        {
            cdSeconds = 0;
        }

        if (!int.TryParse(json["percent"].ToString(), out percent))
        {
            percent = 100;
        }

        if (!int.TryParse(json["maxTimes"].ToString(), out maxTimes))
        {
            maxTimes = 99;
        }

        if (!int.TryParse(json["startLevel"].ToString(), out startLevel))
        {
            startLevel = 0;
        }

        if (!int.TryParse(json["interval"].ToString(), out interval))
        {
            interval = 4;
        }
        Debug.Log("cdSeconds:"+cdSeconds);
        Debug.Log("percent:"+percent);
        Debug.Log("maxTimes:"+maxTimes);
        Debug.Log("startLevel:"+startLevel);
        Debug.Log("interval:"+interval);
    }

    public void Start()
    {
        // Day number counted from DateTime's epoch; when it changes, the count stored under
        // "InsertAbtcount" is reset.
        int today = (int)(System.DateTime.Now.Date.Ticks / System.TimeSpan.TicksPerDay);
        if (today != PlayerPrefs.GetInt("NewDay", 0))
        {
            PlayerPrefs.SetInt("NewDay", today);
            PlayerPrefs.SetInt("InsertAbtcount", 0);
        }

        // A start without a connection keeps the defaults.
        if (Application.internetReachability == NetworkReachability.NotReachable)
            return;
        try
        {
            TJCfg.WaitForData(() =>
            {
                var temp = TJCfg.GetOnlineParam<OnlineString>();
                Debug.Log("temp.InsertAbt:"+temp.InsertAbt);
                Debug.Log("temp.IncentAbt:"+temp.IncentAbt);
                if (!string.IsNullOrEmpty(temp.InsertAbt))
                {
                    ParseInsertConfig(temp.InsertAbt);
                }
                if (!string.IsNullOrEmpty(temp.IncentAbt))
                {
                    ParseIncentConfig(temp.IncentAbt);
                }
            });
        }
        catch (System.Exception)
        {
            Debug.LogError("解析数据失败");
        }
    }

    /// <summary>
    /// The shown count is kept in PlayerPrefs, so the daily cap survives restarts.
    /// </summary>
    int count
    {
        get { return PlayerPrefs.GetInt("InsertAbtcount", 0); }
        set { PlayerPrefs.SetInt("InsertAbtcount", value); }
    }

    public void CheckAndShow(int levelID)
    {
        if (levelID < startLevel)
        {
            Debug.Log("最少" + startLevel + "关开始展示广告");
            return;
        }

        if (Random.Range(0, 100) >= percent)
        {
            Debug.Log("概率控制不展示");
            return;
        }

        if (inCD)
        {
            Debug.Log("广告展示间隔CD中");
            return;
        }

        if ((maxTimes - count) <= 0)
        {
            Debug.Log("今日广告已达最大展示次数");
            return;
        }

        // requestCount rises only for calls that passed the earlier gates, and it is not
        // persisted. With interval 2, the first such call is skipped and the second shows an ad.
        requestCount++;
        if (requestCount % interval != 0)
        {
            Debug.Log("每" + interval + "关展示一次广告");
            return;
        }

        TJAds.Param param = new TJAds.Param();
        // The cooldown and the count change only when the ad is actually exposed, not when it is
        // requested.
        param.cbi.Add(VELMENEX.DevKit.EventType.曝光, () =>
         {
             if (cdSeconds != 0)
             {
                 inCD = true;
                 TimerManager.AddDelayTimer("InsertAbtCDTimer", cdSeconds, (args) =>
                 {
                     inCD = false;
                 });
             }

             count++;
         });
        // The banner is closed before the interstitial is shown.
        MrAdManager.Instance.CloseBanner();
        TJAds.ShowNormal(param);
    }
}
