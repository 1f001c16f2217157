/*
 * Builds the panel's two scrolling lists, daily missions and achievements, with one MissionItem
 * clone for each row of Table<missionsData>. InitMission passes each row to CreateMissionItem.
 * That method fills the clone from '|'-separated strings and, using its saved flags, files it as
 * finished or unlocked. The two reposition methods keep those lists sorted by ID, moving unlocked
 * items to the top and finished items to the bottom. UpdateTaskUnlockTip shows on the tab tips and
 * the MainPanel badge whether either unlocked list has entries.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TaskPanel : BasePanel
{
    public Image taskRecttransImg;
    public Transform panel;

    public Sprite[] missionIcons;
    /// <summary>
    /// Filled in Awake, keyed by sprite name. CreateMissionItem looks up mission_icon here, so each
    /// icon name in the table must match a sprite name. Two sprites with the same name make Awake
    /// throw on Add.
    /// </summary>
    public Dictionary<string, Sprite> missionIconDic = new Dictionary<string, Sprite>();

    public Transform taskContent;
    public Transform achieveContent;
    public MissionItem missionItem;
    public MissionItem achieveItem;
    public ScrollRect missionRect;
    public ScrollRect achieveRect;
    public Button closeBtn;
    public List<MissionItem> missionItemList = new List<MissionItem>();
    public List<MissionItem> achieveItemList = new List<MissionItem>();
    /// <summary>
    /// Items whose reward has been claimed (SaveDataIsGeted == 1); they are sorted by ID and pinned
    /// to the bottom of their content.
    /// </summary>
    List<MissionItem> missionFinishList = new List<MissionItem>();
    List<MissionItem> achieveFinishList = new List<MissionItem>();

    /// <summary>
    /// Items that are unlocked but not claimed; they are sorted by ID, shown at the top, and any
    /// entry here lights the tip images.
    /// </summary>
    List<MissionItem> missionUnLockList = new List<MissionItem>();
    List<MissionItem> achieveUnLockList = new List<MissionItem>();
    //存储信息数组
    public  string[] saveMissionData;

    public Image missionTipImg;
    public Image achieveTipImg;

    /// <summary>
    /// Builds the icon lookup that CreateMissionItem needs, then hides the panel until OnEnter.
    /// </summary>
    void Awake () {
        for (int i = 0; i < missionIcons.Length; i++)
        {
            missionIconDic.Add(missionIcons[i].name, missionIcons[i]);
        }
        closeBtn.onClick.AddListener(CloseBtnClick);
        Debug.Log("任务界面初始化");
        gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start () {
		
	}

    private void CloseBtnClick()
    {
        OnExit();
    }

    public override void OnEnter()
    {
        // Scrolling is off while the panel scales in and is turned back on in the tween's
        // OnComplete, so the lists can't be dragged mid-animation.
        missionRect.vertical = false;
        achieveRect.vertical = false;
        gameObject.SetActive(true);
        taskRecttransImg.color = new Color(0, 0, 0, 0);
        panel.localScale = Vector3.zero;
        taskRecttransImg.DOFade(0.9f, 0.2f);
        // SetUpdate(true) lets the scale tween run even when Time.timeScale is zero.
        panel.DOScale(1, 0.2f).SetEase(Ease.OutBack).SetUpdate(true).OnComplete(() => { missionRect.vertical = true; achieveRect.vertical = true; });
        Debug.Log("---------------show banner----------------");
        MrAdManager.Instance.ShowBanner();
    }

    public override void OnExit()
    {
        taskRecttransImg.DOFade(0, 0.2f);
        // The GameObject is deactivated only after the shrink tween finishes, so the exit
        // animation stays visible.
        panel.DOScale(0, 0.2f).SetEase(Ease.InBack).SetUpdate(true).OnComplete(() => { gameObject.SetActive(false); });
        MrAdManager.Instance.CloseBanner();
    }

    /// <summary>
    /// Empties the six bookkeeping lists, then builds an item for each row of
    /// Table&lt;missionsData&gt;.values in table order.
    /// </summary>
    public void InitMission()
    {
        Debug.Log("----------------------------------------------------------------------" + Table<missionsData>.values.Count);
        missionItemList.Clear();
        achieveItemList.Clear();
        missionFinishList.Clear();
        achieveFinishList.Clear();
        missionUnLockList.Clear();
        achieveUnLockList.Clear();
        Debug.Log("----------------------------------------------------------------------"+ Table<missionsData>.values.Count);
        missionList = Table<missionsData>.values;
        for (int i = 0; i < missionList.Count; i++)
        {
            CreateMissionItem(missionList[i]);
        }

    }

    /// <summary>
    /// 做任务逻辑  简单的为任务 困难的为成就
    /// 完成任务的item取出来放在最后面从小到达升序， 在把item移动到第一个兄弟节点下
    /// 完成成就放在结尾， 完成任务放在成就后
    /// </summary>

    private List<missionsData> missionList;
    /// <summary>
    /// Rows with task_type 1 become missions under taskContent; any other value becomes an
    /// achievement under achieveContent. comm_award is read as "kind|amount", where kind "1" means
    /// coins and anything else means diamonds. Both strings need at least two parts, with integers
    /// in the parsed positions, or indexing and int.Parse throw.
    /// </summary>
    private void CreateMissionItem(missionsData missiondata)
    {
        if(missiondata.task_type == 1)
        {
            MissionItem item = Instantiate(missionItem).GetComponent<MissionItem>();
            item.gameObject.SetActive(true);
            item.transform.SetParent(taskContent, false);
            item.missionData = missiondata;
            item.missionImg.sprite = missionIconDic[missiondata.mission_icon];
            string[] reward = missiondata.comm_award.Split('|');
            string[] complete = missiondata.complete_condition.Split('|');
            // A coin-rewarded mission gets missionType 1 and its amount shortened by NumToString;
            // a diamond one gets missionType 2.
            if (reward[0] == "1")
            {
                item.rewardType = 1;
                item.rewardCoinData = int.Parse(reward[1]);
                item.rewardTxt.text = NumToString(item.rewardCoinData);
                item.missionContentTxt.text = "勤劳的老司机" + "\n<size=23>合成5辆车</size> ";
                item.missionType = 1;
            }
            else
            {
                item.rewardType = 2;
                item.rewardDiaData = int.Parse(reward[1]);
                item.rewardTxt.text = item.rewardDiaData.ToString();
                item.missionContentTxt.text = "观看视频" + "\n<size=23>观看任意视频广告3次</size> ";
                item.missionType = 2;
            }
            item.sliderImg.fillAmount = 0;
            // For missions, complete_condition is "current|target": "2|5" gives current 2, target
            // 5 and the text (2/5).
            item.grogressTarget = int.Parse(complete[1]);
            item.grogressCurrent = int.Parse(complete[0]);
            item.grogressTxt.text = "(" + complete[0] + "/" + complete[1] + ")";
            item.GetBtnObj.interactable = false;
            item.InitData();
            missionItemList.Add(item);
            // The saved flags are read after InitData. A claimed item joins the finished list, an
            // unlocked unclaimed one joins the unlocked list, and Contains prevents a second
            // entry.
            if (item.SaveDataIsGeted == 1&& !missionFinishList.Contains(item))
            {
                missionFinishList.Add(item);
            }
            if (item.SaveDataIsGeted != 1 && item.SavaDataIsUnlock == 1 && !missionUnLockList.Contains(item))
            {
                missionUnLockList.Add(item);
            }
        }
        else
        {
            MissionItem item = Instantiate(achieveItem).GetComponent<MissionItem>();
            item.gameObject.SetActive(true);
            item.transform.SetParent(achieveContent, false);
            item.missionData = missiondata;
            item.missionImg.sprite = missionIconDic[missiondata.mission_icon];
            string[] reward = missiondata.comm_award.Split('|');
            string[] complete = missiondata.complete_condition.Split('|');
            if (reward[0] == "1")
            {
                item.rewardType = 1;
                item.rewardCoinData = int.Parse(reward[1]);
                // Unlike missions, an achievement's coin amount is shown without shortening.
                item.rewardTxt.text = item.rewardCoinData.ToString();
                item.missionContentTxt.text = "勤劳的老司机" + "\n<size=23>合成5辆车</size> ";
            }
            else
            {
                item.rewardType = 2;
                item.rewardDiaData = int.Parse(reward[1]);
                item.rewardTxt.text = item.rewardDiaData.ToString();
                // For achievements, complete_condition is "level|count": "12|3" shows the English
                // task name and a line asking for 3 cars of level 12.
                item.missionContentTxt.text = missiondata.task_name_eng + "\n<size=23>获得过至少" + complete[1] + "辆" +complete[0] +"级车</size> "; 
            }
            item.sliderImg.fillAmount = 0;
            item.grogressTarget = int.Parse(complete[1]);
            // Achievement progress starts at 0 here, whatever the condition string holds.
            item.grogressCurrent = 0;
            item.grogressTxt.text = "(" + 0 + "/" + complete[1] + ")";
            // The level becomes missionType, so UpdateMissionState(12) refreshes achievements
            // whose condition level is 12. That method searches this list only for types above 2.
            item.missionType = int.Parse(complete[0]);
            item.GetBtnObj.interactable = false;
            item.InitData();
            achieveItemList.Add(item);
            if (item.SaveDataIsGeted == 1 && !achieveFinishList.Contains(item))
            {
                achieveFinishList.Add(item);
            }
            if (item.SaveDataIsGeted != 1 && item.SavaDataIsUnlock == 1 && !achieveUnLockList.Contains(item))
            {
                achieveUnLockList.Add(item);
            }
        }
        // Both lists are repositioned and the tips refreshed after every created item, whichever
        // list it joined.
        UpdateAchieveItemPos();
        UpdateMissionItemPos();
        UpdateTaskUnlockTip();
    }

    /// <summary>
    /// 排序算法，按id来排
    /// </summary>
    public void UpdateAchieveItemPos(MissionItem getedmission = null,MissionItem unlockmission = null )
    {
        // With no arguments this only re-sorts and repositions. getedmission moves an item from
        // the unlocked list to the finished list; unlockmission adds one to the unlocked list.
        if(getedmission != null && !achieveFinishList.Contains(getedmission))
        {
            achieveFinishList.Add(getedmission);
        }
        //从小到大排序
        MissionItem tempitem = null;
        // Selection sort by missionData.ID: each pass finds the smallest ID from i onward and
        // swaps it into slot i. IDs 5,2,8 become 2,5,8 after the first pass.
        for (int i = 0; i < achieveFinishList.Count; i++)
        {
            MissionItem m = achieveFinishList[i];
            int index = i;
            for (int j = i + 1; j < achieveFinishList.Count; j++)
            {
                if (m.missionData.ID > achieveFinishList[j].missionData.ID)
                {
                    m = achieveFinishList[j];
                    index = j;
                }
            }
            tempitem = achieveFinishList[i];
            achieveFinishList[i] = achieveFinishList[index];
            achieveFinishList[index] = tempitem;
        }

        if(getedmission != null && achieveUnLockList.Contains(getedmission))
        {
            achieveUnLockList.Remove(getedmission);
        }
        if(unlockmission != null && !achieveUnLockList.Contains(unlockmission))
        {
            achieveUnLockList.Add(unlockmission);
        }

        MissionItem tempitem2 = null;
        for (int i = 0; i < achieveUnLockList.Count; i++)
        {
            MissionItem m = achieveUnLockList[i];
            int index = i;
            for (int j = i + 1; j < achieveUnLockList.Count; j++)
            {
                if (m.missionData.ID > achieveUnLockList[j].missionData.ID)
                {
                    m = achieveUnLockList[j];
                    index = j;
                }
            }
            tempitem2 = achieveUnLockList[i];
            achieveUnLockList[i] = achieveUnLockList[index];
            achieveUnLockList[index] = tempitem2;
        }
        //从小到大移动位置到兄弟节点下
        if (achieveUnLockList.Count > 0)
        {
            // Walks the unlocked list from its end and makes each item the first sibling, which
            // leaves the lowest ID on top. For IDs 3,7,9: 9 moves up first, then 7 above it, then
            // 3.
            for (int i = achieveUnLockList.Count; i > 0; i--)
            {
                achieveUnLockList[i - 1].transform.SetAsFirstSibling();
            }
        }
        // Finished items are sent to the end in ascending order, so they sit at the bottom sorted
        // by ID. Items in neither list keep their relative order in between.
        for (int i = 0; i < achieveFinishList.Count; i++)
        {
            achieveFinishList[i].transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Same steps as UpdateAchieveItemPos, applied to the two mission lists.
    /// </summary>
    public void UpdateMissionItemPos(MissionItem getedmission = null, MissionItem unlockmission = null)
    {
        if(getedmission != null && !missionFinishList.Contains(getedmission))
        {
            missionFinishList.Add(getedmission);
        }
        //从小到大排序
        MissionItem tempitem = null;
        for (int i = 0; i < missionFinishList.Count; i++)
        {
            MissionItem m = missionFinishList[i];
            int index = i;
            for (int j = i + 1; j < missionFinishList.Count; j++)
            {
                if (m.missionData.ID > missionFinishList[j].missionData.ID)
                {
                    m = missionFinishList[j];
                    index = j;
                }
            }
            tempitem = missionFinishList[i];
            missionFinishList[i] = missionFinishList[index];
            missionFinishList[index] = tempitem;
        }

        if(getedmission != null && missionUnLockList.Contains(getedmission))
        {
            missionUnLockList.Remove(getedmission);
        }
        if(unlockmission != null && !missionUnLockList.Contains(unlockmission))
        {
            missionUnLockList.Add(unlockmission);
        }
        MissionItem tempitem2 = null;
        for (int i = 0; i < missionUnLockList.Count; i++)
        {
            MissionItem m = missionUnLockList[i];
            int index = i;
            for (int j = i + 1; j < missionUnLockList.Count; j++)
            {
                if (m.missionData.ID > missionUnLockList[j].missionData.ID)
                {
                    m = missionUnLockList[j];
                    index = j;
                }
            }
            tempitem2 = missionUnLockList[i];
            missionUnLockList[i] = missionUnLockList[index];
            missionUnLockList[index] = tempitem2;
        }
        //从小到大移动位置到兄弟节点下
        if (missionUnLockList.Count > 0)
        {
            for (int i = missionUnLockList.Count; i > 0; i--)
            {
                missionUnLockList[i - 1].transform.SetAsFirstSibling();
            }
        }

        for (int i = 0; i < missionFinishList.Count; i++)
        {
            missionFinishList[i].transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Shortens an amount to two decimals with a k or m suffix: 850 gives "850", 2500 gives
    /// "2.50k", 3400000 gives "3.40m". One billion or more shows "999.00m". Negative values fall
    /// into the first branch.
    /// </summary>
    private string NumToString(int num)
    {
        string temp = string.Empty;
        if (num<1000)
        {
            temp =  num.ToString("f0");
        }
        else if (num < 1000000)
        {
           temp =  (num/1000d).ToString("f2") +"k";
        }
        else if (num < 1000000000)
        {
           temp =  (num / 1000000d).ToString("f2") + "m";
        }
       else
        {
           temp =  999.ToString("f2")+"m";
        }
        return temp;
    }

    //任务状态更新  两种积分  三种任务类型
    public void UpdateMissionState(int missionType)
    {
        //刷新单个任务的完成状态和奖励领取状态
        Debug.Log("更新任务状态"+missionType);
        // Types 1 and 2 are searched in the mission list, and higher types in the achievement
        // list. Each item with a matching missionType gets UpdateMission, then the tips are
        // refreshed.
        if (missionType <= 2)
        {
            foreach (MissionItem m in missionItemList)
            {
                if (m.missionType == missionType)
                { m.UpdateMission(); }
            }
        }
        else
        {
            foreach (MissionItem m in achieveItemList)
            {
                if (m.missionType == missionType)
                { m.UpdateMission(); }
            }
        }
        UpdateTaskUnlockTip();
    }

    public void UpdateTaskUnlockTip()
    {
        // The MainPanel badge is on when either unlocked list has entries, and each tab's tip
        // image follows its own list. GetPanel creates the MainPanel if it does not exist yet.
        if(missionUnLockList.Count>0 || achieveUnLockList.Count>0)
        {
            ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).UpdateTaskUnlockTip(true);
            missionTipImg.enabled = missionUnLockList.Count>0?true:false;
            achieveTipImg.enabled = achieveUnLockList.Count>0?true:false;
        }
        else
        {
            ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).UpdateTaskUnlockTip(false);
            missionTipImg.enabled = false;
            achieveTipImg.enabled = false;
        }
    }

    /// <summary>
    /// Only switching the toggle on reports an event through MrAdManager.Event.
    /// </summary>
    public void AchieveToggleClick(Toggle t)
    {
        if (t.isOn)
        { MrAdManager.Event("success", "", ""); }
    }
}
