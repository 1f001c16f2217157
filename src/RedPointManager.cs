/*
 * Keeps notification dots for the free lottery and the free shop in sync. Each PointType gets a
 * GameObject through AddPoint and a check action through AddPointAction, and SyncPointState runs
 * that action on the dot, or hides the dot when the controller's ad button state is false.
 * SyncLottery and SyncShop serve as such actions, showing the dot when free lottery draws remain
 * or when some shop car is in the ad state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public class RedPointManager : MonoBehaviour
{
    public enum PointType
    {
        freeLottery,
        freeShop,
    }

    private static RedPointManager _instance;
    public static RedPointManager Instance {
        get
        {
            if(_instance == null)
            {
                // Found lazily on the GameObject named "Scripts" and cached after the first
                // access.
                _instance = GameObject.Find("Scripts").GetComponent<RedPointManager>();
            }
            return _instance;
        }
    }

    public Dictionary<PointType, GameObject> redPointGO;

    public Dictionary<PointType,System.Action<GameObject>> redPointActions;

    public void AddPoint(PointType pointType,GameObject point)
    {
        if (redPointGO == null)
        {
            redPointGO = new Dictionary<PointType, GameObject>();
        }
        // Dictionary.Add throws on a repeated key, so each point type can be registered only once.
        redPointGO.Add(pointType, point);
    }

    public void AddPointAction(PointType pointType, System.Action<GameObject> pointAction)
    {
        if (redPointActions == null)
        {
            redPointActions = new Dictionary<PointType, System.Action<GameObject>>();
        }
        redPointActions.Add(pointType, pointAction);
        // It syncs immediately, so AddPoint has to come first; otherwise redPointGO is still null
        // and ContainsKey throws.
        SyncPointState(pointType);
    }

    public void SyncPointState(PointType pointType)
    {
        if (!redPointGO.ContainsKey(pointType))
        {
            return;
        }
        if (!redPointActions.ContainsKey(pointType))
        {
            return;
        }
        if (GameController.Instance.GetAdBtnState())
        {
            redPointActions[pointType].Invoke(redPointGO[pointType]);
        }
        else
        {
            redPointGO[pointType].SetActive(false);
        }
    }

    public void SyncLottery(GameObject lotteryFreeBtn)
    {
        if (GameData.Instance.freeLotteryCount == 0)
        {

            string str = GameData.Instance.restorefreeTime;
            var lastTick = UtilTools.LongParse(str, 0);
            DateTime lastTime = new DateTime(lastTick);
            // The restore time is stored as ticks; once it is now or in the past, three free draws
            // come back and the timestamp is cleared and saved.
            if ((lastTime - DateTime.Now).TotalSeconds <= 0)
            {
                GameData.Instance.freeLotteryCount = 3;
                GameData.Instance.restorefreeTime = string.Empty;

                GameData.Instance.SaveData();
            }
        }


        lotteryFreeBtn.SetActive(GameData.Instance.freeLotteryCount != 0);
    }
    public void SyncShop(GameObject shopFreeBtn)
    {
        bool showRedPoint = false;
        // Checks car IDs 1 to 50; any single one in the ad state turns the dot on.
        for (int i = 0; i < 50; i++)
        {
            if (BuyCarManager.Instance.GetCanBuyState(i + 1) == BuyCarManager.CanBuyState.ad)
            {
                showRedPoint = true;
            }
        }
        shopFreeBtn.SetActive(showRedPoint);
    }
}
