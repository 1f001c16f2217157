/*
 * Pays a reward for time the game was closed. One second after Start, CheckOffLine compares the
 * saved tick count with now and picks a multiplier from the offline reward table. It then opens
 * the reward panel with the amount and saves the current time. Absences under ten minutes return
 * early and leave the saved time unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OfflineRewardManager : MonoBehaviour
{
    private static OfflineRewardManager _instance;

    public static OfflineRewardManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.Find("Scripts").GetComponent<OfflineRewardManager>();
            }
            return _instance;
        }
    }

    void Awake()
    {
    }
    void Start()
    {
        TimerManager.AddDelayTimer("waitCheckOffline", 1, (args) => { CheckOffLine(); });
    }

    public string lastTime;

    public void CheckOffLine()
    {
        lastTime = GameData.Instance.lastTime;
        DateTime lastPlayTime;
        if (lastTime != null && lastTime != "")
        {
            lastPlayTime = new DateTime(UtilTools.LongParse(lastTime, 0));
        }
        else
        {
            lastPlayTime = DateTime.Now;
        }
        double offlineTime = (DateTime.Now - lastPlayTime).TotalMinutes;
        if (offlineTime < 10)
        {
            return;
        }

        List<offlinerewardData> datas = Table<offlinerewardData>.values;
        // The last table row is the fallback when no row's [min_time, max_time) range holds the
        // elapsed minutes; a later matching row overrides an earlier one.
        float cutProportion = datas[datas.Count - 1].revenue_multiple;
        foreach (var item in datas)
        {
            if (offlineTime >= item.min_time && offlineTime < item.max_time)
            {
                cutProportion = item.revenue_multiple;
            }
        }

        // Minutes are turned into seconds by ×60: speed 5, 30 minutes and multiplier 0.5 give
        // 5×30×60×0.5 = 4500.
        double rewardCoin = (double)SlotPanel.Instance.UpdateOutccputSpeed();
        ((OfflineRewardPanel)UIManager.Instance.GetPanel(PanelType.OfflineRewardPanel)).SetReward(rewardCoin * offlineTime * 60 * cutProportion);
        UIManager.Instance.GetPanel(PanelType.OfflineRewardPanel).OnEnter();
        GameData.Instance.lastTime = System.DateTime.Now.Ticks.ToString();
        hasChecked = true;
        GameData.Instance.SaveData();
    }

    public static bool hasChecked = false;

}
