/*
 * Drives one mission or achievement row in the task panel. InitData reads a
 * "progress-unlocked-claimed" string from PlayerPrefs under a key built from missionData.ID,
 * resets daily rows when IsNewDay reports a later date, and sets up the progress bar and claim
 * button. UpdateMission advances progress by one and unlocks the reward at the target; GetBtnClick
 * grants coins or diamonds and marks the row claimed, and both ask the TaskPanel to reposition
 * this row. Both persist through SaveData, which also stamps today's date into a key shared by all
 * rows and read by IsNewDay. InitData has to run before the other methods, since it loads the
 * fields they depend on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MissionItem : MonoBehaviour
{
    public missionsData missionData;


    public Image missionImg;
    public Image sliderImg;
    public Text grogressTxt;
    public Text rewardTxt;
    public Image rewardCoinImg;
    public Image rewardDiaImg;
    public Text missionContentTxt;


    public Button GetBtnObj;
    public GameObject getedTxt;

    /// <summary>
    /// Values of 2 or below are treated as daily missions, which reset each day and show a reward
    /// icon; larger values are achievements, which keep progress and are repositioned through
    /// UpdateAchieveItemPos.
    /// </summary>
    public int missionType;

    /// <summary>
    /// 1 grants rewardCoinData coins; any other value grants rewardDiaData diamonds.
    /// </summary>
    public int rewardType;
    public int rewardCoinData;
    public int rewardDiaData;
    public int grogressTarget;
    public int grogressCurrent;

    int saveDataCurGro;
    int saveDataIsUnlock;
    int saveDataIsGeted;

    /// <summary>
    /// Persisted as "progress-unlocked-claimed", e.g. "3-1-0" means three steps done, reward
    /// unlocked, not yet claimed.
    /// </summary>
    public string saveData;
    /// <summary>
    /// Date stamp "year,month,day" shared by all daily rows under one key, or "-" when none has
    /// been saved yet.
    /// </summary>
    string singleMissionData;

    public int SavaDataIsUnlock
    {
        get
        {
            return saveDataIsUnlock;
        }
    }
    public int SaveDataIsGeted
    {
        get
        {
            return saveDataIsGeted;
        }
    }

    private void OnEnable()
    {
        
        // A type 2 row registers itself with the controller's ad-object handling each time it
        // becomes enabled.
        if (missionType == 2)
        {
            GameController.Instance.AdObjActive(this.gameObject);
        }

    }

    public void InitData()
    {
        saveData = PlayerPrefs.GetString("missionData" + missionData.ID, "0-0-0");

        // Only daily types read the shared date stamp and toggle the reward icons; achievements
        // skip both.
        if (missionType <= 2)
        {
            singleMissionData = PlayerPrefs.GetString("missionDataSingle","-");
            if (IsNewDay())
            {
                // The reset is written back at once, so the stored row also reads zeros until the
                // next SaveData.
                saveData = "0-0-0";
                PlayerPrefs.SetString("missionData" + missionData.ID, saveData);
            }
            if (rewardType == 1)
            {
                rewardCoinImg.gameObject.SetActive(true);
                rewardDiaImg.gameObject.SetActive(false);
            }
            else
            {
                rewardCoinImg.gameObject.SetActive(false);
                rewardDiaImg.gameObject.SetActive(true);
            }
        }
        // Exactly three integer parts are expected; a malformed stored string makes int.Parse
        // throw.
        string[] sd = saveData.Split('-');
        saveDataCurGro = int.Parse(sd[0]);
        saveDataIsUnlock = int.Parse(sd[1]);
        saveDataIsGeted = int.Parse(sd[2]);
        grogressCurrent = saveDataCurGro;

        // A claimed row hides its button for good; otherwise the button shows but is clickable
        // only once unlocked.
        if (saveDataIsGeted == 1)
        {
            getedTxt.SetActive(true);
            GetBtnObj.gameObject.SetActive(false);
        }
        else
        {
            GetBtnObj.gameObject.SetActive(true);
            if (saveDataIsUnlock == 1)
            {
                GetBtnObj.interactable = true;
            }
            else
            {
                GetBtnObj.interactable = false;
            }
        }

        UpdateState();


        
    }
    bool IsNewDay()
    {
        if(singleMissionData == "-")
        {
            return true;
        }
        // The parts are read in the same year, month, day order that SaveData writes them.
        string[] sd = singleMissionData.Split(',');
        int year = int.Parse(sd[0]);
        int month = int.Parse(sd[1]);
        int day = int.Parse(sd[2]);
        
        // The fields are checked one after another: a later year, otherwise a later month,
        // otherwise a later day counts as a new day.
        if(DateTime.Now.Year > year)
        {
            return true;
        }
        else if(DateTime.Now.Month > month)
        {
            return true;
        }
        else if(DateTime.Now.Day > day)
        {
            return true;
        }
        return false;
    }
    void UpdateState()
    {
        // The float multiply avoids integer division, e.g. 3 of 5 fills 0.6 of the bar rather than
        // 0.
        sliderImg.fillAmount = grogressCurrent * 1.0f / grogressTarget;
        grogressTxt.text = "(" + grogressCurrent + "/" + grogressTarget + ")" ;
    }

    public void UpdateMission()
    {
        // Progress stops at the target, so calls after completion change nothing and save nothing.
        if (grogressCurrent < grogressTarget)
        {
            grogressCurrent++;
            UpdateState();
            // Unlocking happens once, on the step that reaches the target; this row is passed to
            // the TaskPanel as the second argument.
            if (grogressCurrent == grogressTarget && saveDataIsUnlock == 0)
            {
                saveDataIsUnlock = 1;
                GetBtnObj.interactable = true;

                if (missionType <= 2)
                {
                    (UIManager.Instance.GetPanel(PanelType.TaskPanel) as TaskPanel).UpdateMissionItemPos(null, this);
                }
                else
                {
                    (UIManager.Instance.GetPanel(PanelType.TaskPanel) as TaskPanel).UpdateAchieveItemPos(null, this);
                }
            }
            SaveData();
        }
    }

    public void GetBtnClick()
    {
        // The claimed flag is set before anything else so that the SaveData call below records it.
        saveDataIsGeted = 1;
        getedTxt.SetActive(true);
        GetBtnObj.gameObject.SetActive(false);
        SoundControl.Instance.PlaySoundUI("GetAward");


        if (rewardType == 1)
        {
            GameData.Instance.coinNum += rewardCoinData;
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.coin, 100, this.GetBtnObj.transform.position, 0);
        }
        else
        {
            GameData.Instance.diamondsNum += rewardDiaData;
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, this.GetBtnObj.transform.position, 0);
        }


        // The coin event fires even after a diamond reward, carrying the current coin count.
        GameController.EventDispatcher.DispatchEvent<double>("event_updatecoin", GameData.Instance.coinNum);


        SaveData();

        // Daily rows report a different analytics event for type 1 than for other daily types.
        if (missionType <= 2)
        {
            (UIManager.Instance.GetPanel(PanelType.TaskPanel) as TaskPanel).UpdateMissionItemPos(this, null);
            if (missionType == 1)
            {
                MrAdManager.Event("everydtask1", string.Empty, string.Empty);
            }
            else
            {
                MrAdManager.Event("everydtask12", string.Empty, string.Empty);
            }
        }
        else
        {
            (UIManager.Instance.GetPanel(PanelType.TaskPanel) as TaskPanel).UpdateAchieveItemPos(this, null);
        }
        (UIManager.Instance.GetPanel(PanelType.TaskPanel) as TaskPanel).UpdateTaskUnlockTip();

    }
    void SaveData()
    {
        // Writes e.g. "5-1-1" for a finished and claimed row.
        saveData = grogressCurrent + "-" + saveDataIsUnlock + "-" + saveDataIsGeted;
        PlayerPrefs.SetString("missionData" + missionData.ID, saveData);

        // Every save from any row refreshes the shared stamp to today, which is what IsNewDay
        // compares against on the next load.
        singleMissionData = DateTime.Now.Year.ToString() + "," + DateTime.Now.Month.ToString()
            + "," + DateTime.Now.Day.ToString();
        PlayerPrefs.SetString("missionDataSingle", singleMissionData);

    }
}
