/*
 * Runs a seven-day check-in. Seven 0/1 flags and the last claim date are kept in PlayerPrefs as
 * comma-separated strings. Awake loads them into qiandaodata and works out qiandaoIndex, the next
 * day to claim. Opening the panel highlights only that day's slot, and only when a new day has
 * started. A claim adds that day's reward, either directly, after a rewarded ad through
 * MrAdManager.ShowIncent, or through the double button. It then sets the flag, shows the claimed
 * marker and saves the flags together with today's date, which blocks further claims until the
 * date changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MrQianDao : MonoBehaviour
{

    // 签到页
    public Transform qiandaoPanel;
    /// <summary>
    /// The seven flags joined by commas, rebuilt on every save.
    /// </summary>
    [HideInInspector]
    public string qiandaodataStr;
    /// <summary>
    /// Date of the last claim as "year,month,day", or "-" when there is none. IsCanQianDao treats
    /// "-" as claimable.
    /// </summary>
    private string qiandaoTimeStr;
    /// <summary>
    /// Set at load to one past the last claimed flag, giving a value from 0 to 6, and advanced by
    /// each claim.
    /// </summary>
    private int qiandaoIndex;
    /// <summary>
    /// Holds 1 for each claimed day. The item arrays use the same indices and need at least seven
    /// entries.
    /// </summary>
    public int[] qiandaodata = new int[7];
    /// <summary>
    /// Claimed markers, shown for every day whose flag is 1.
    /// </summary>
    public GameObject[] qiandaoHadItems;
    public GameObject[] qiandaoCoinItems;
    /// <summary>
    /// Highlights for the day that can be claimed. QiandaoBtnClick shows only the one at
    /// qiandaoIndex.
    /// </summary>
    public GameObject[] qiandaoUsableObjs;
    public Transform qiandaoBg;
    public GameObject qiandaoDoubleBtn;
    /// <summary>
    /// Passed to GameController.AdObjActive to set the default of isWatchAD.
    /// </summary>
    public GameObject qiandaoToggle;

    // 临时数据
    private int tempMinute;
    private int tempSecond;

    /// <summary>
    /// When true, a single claim goes through a rewarded ad and pays double.
    /// </summary>
    private bool isWatchAD = true;

    private Sequence activeSequence;

    // Use this for initialization
    void Awake()
    {
        
        // QianDaoInit must run first so the flags and qiandaoIndex are set before anything reads
        // them.
        QianDaoInit();
        ActiveQianDaoPanel();
    }
    void Start()
    {
    }

    #region 签到事件
    public void QiandaoBtnClick()
    {
        SoundControl.Instance.PlaySoundUI("umenucl01");
        Debug.Log("屏蔽状态："+TJCfg.adOpen);
        // isWatchAD starts as the negation of what AdObjActive returns for the toggle, and
        // WatchAdToggle can change it afterwards.
        isWatchAD = !GameController.Instance.AdObjActive(qiandaoToggle);
        qiandaoToggle.GetComponent<UnityEngine.UI.Toggle>().isOn = isWatchAD;
        Debug.Log("签到按钮");
        qiandaoBg.localScale = Vector3.one;
        qiandaoPanel.gameObject.SetActive(true);
        // On a day that is already claimed the panel still opens, but the highlights keep their
        // previous state.
        if (qiandaoIndex <= 6 && IsCanQianDao())
        {
            for (int i = 0; i < qiandaoUsableObjs.Length; i++)
            {
                if (i == qiandaoIndex)
                {
                    qiandaoUsableObjs[i].gameObject.SetActive(true);
                }
                else
                {
                    qiandaoUsableObjs[i].gameObject.SetActive(false);
                }
            }
            qiandaoUsableObjs[qiandaoIndex].gameObject.SetActive(true);
        }
    }

    #region 弹动签到物体
    public void ActiveQianDaoPanel()
    {
    }

    public void GuideActiveQianDao()
    {
        // Opens the check-in automatically only while isGuide is 1 and a claim is available.
        if (IsCanQianDao() && GameController.Instance.isGuide == 1)
        {
            QiandaoBtnClick();
            (UIManager.Instance.GetPanel(PanelType.MainPanel) as MainPanel).UpdateQianDaoUnlockTip(true);
        }
    }

    private IEnumerator OldActiveQianDaoPanel()
    {
        yield return new WaitForSeconds(1f);
    }
    #endregion

    public void QianDaoCloseClick()
    {
        Debug.Log("关闭签到");
        qiandaoPanel.gameObject.SetActive(false);
    }

    public void WatchAdToggle(UnityEngine.UI.Toggle toggle)
    {
        isWatchAD = toggle.isOn;
    }

    private void GetQianDaoReward(bool isDouble)
    {
        // Adds GetCoin of the current index to diamondsNum, doubled when isDouble is true. For
        // example, index 2 gives 40, or 80 when doubled.
        GameData.Instance.diamondsNum += isDouble ? 2 * GetCoin(qiandaoIndex) : GetCoin(qiandaoIndex);
        GameController.EventDispatcher.DispatchEvent<double>("event_updatecoin", GameData.Instance.coinNum);
        CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, qiandaoHadItems[qiandaoIndex].transform.position);
        SoundControl.Instance.PlaySound("GetAward");
        qiandaoUsableObjs[qiandaoIndex].gameObject.SetActive(false);
        qiandaodata[qiandaoIndex] = 1;
        qiandaoHadItems[qiandaoIndex].SetActive(true);
        // Saving stamps today's date, so IsCanQianDao returns false for the rest of the day.
        SaveQiandaoData();
    }

    public void QianDaoSingleBtnClick()
    {
        if (!IsCanQianDao())
        {
            TipManager.ins.ShowText("今天已签到");
            Debug.Log("今天已签到");
            return;
        }
        if (qiandaoIndex <= 6)
        {
            //看广告签到
            if (isWatchAD)
            {
                // The reward and the save happen only inside ShowIncent's callback, so a missing
                // or closed ad leaves the day unclaimed. The tip update and the "sign" event below
                // run immediately either way.
                MrAdManager.Instance.ShowIncent(() =>
                {
                    GetQianDaoReward(isWatchAD);
                });
            }
            else
            {
                GetQianDaoReward(isWatchAD);
            }
            (UIManager.Instance.GetPanel(PanelType.MainPanel) as MainPanel).UpdateQianDaoUnlockTip(false);
            MrAdManager.Event("sign");
        }
    }


    //看广告获取双倍奖励
    public void QianDaoDoubleBtnClick()
    {
        if (!IsCanQianDao())
        {
            TipManager.ins.ShowText("今天已签到");
            Debug.Log("今天已签到");
            return;
        }
        Debug.Log("看广告获取");
        if (qiandaoIndex <= 6)
        {
            // 点击双倍签到按钮
            switch (Application.platform)
            {
                // iOS does nothing here. Android pays double diamonds only from the rewarded-ad
                // callback. Every other platform, including the editor, adds double coins at once
                // without an ad.
                case RuntimePlatform.IPhonePlayer:
                    break;
                case RuntimePlatform.Android:
                    {
                        //播放广告
                        MrAdManager.Instance.ShowIncent(
                            () =>
                            {
                                Debug.Log("双倍签到奖励");
                                GameData.Instance.diamondsNum += 2 * GetCoin(qiandaoIndex);
                                GameController.EventDispatcher.DispatchEvent<double>("event_updatecoin", GameData.Instance.coinNum);
                                CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, qiandaoHadItems[qiandaoIndex].transform.position);
                                SoundControl.Instance.PlaySound("GetAward");
                                qiandaoUsableObjs[qiandaoIndex].gameObject.SetActive(false);
                                qiandaodata[qiandaoIndex] = 1;
                                qiandaoHadItems[qiandaoIndex].SetActive(true);
                                SaveQiandaoData();
                                (UIManager.Instance.GetPanel(PanelType.MainPanel) as MainPanel).UpdateQianDaoUnlockTip(false);

                                MrAdManager.Event("adsign");
                            });
                    }
                    break;
                default:
                    {
                        Debug.Log("编辑器双倍签到奖励");
                        GameData.Instance.coinNum += 2 * GetCoin(qiandaoIndex);
                        GameController.EventDispatcher.DispatchEvent<double>("event_updatecoin", GameData.Instance.coinNum);
                        qiandaoUsableObjs[qiandaoIndex].gameObject.SetActive(false);
                        qiandaodata[qiandaoIndex] = 1;
                        qiandaoHadItems[qiandaoIndex].SetActive(true);
                        SaveQiandaoData();
                        (UIManager.Instance.GetPanel(PanelType.MainPanel) as MainPanel).UpdateQianDaoUnlockTip(false);
                    }
                    break;
            }
        }
    }

    public void QianDaoItemClick(Transform btn)
    {
        if (!IsCanQianDao())
        {
            TipManager.ins.ShowText("今天已签到");
            Debug.Log("今天已签到");
            return;
        }
        // The button's name must be its day number from 1 to 7, so a button named "3" maps to
        // index 2. A name that is not a number throws.
        int btnIndex = int.Parse(btn.name) - 1;
        // 未签过 点击签到按钮 判断 是否 可签 之前物品签过否
        if (qiandaodata[btnIndex] == 0)
        {
            // 和之前物品都签过了 则可签
            if (btnIndex > 0)
            {
                // A day can be marked only when the previous day is already claimed. This path
                // sets the flag and saves, but grants no currency.
                if (qiandaodata[btnIndex - 1] != 0)
                {
                    qiandaoUsableObjs[btnIndex].gameObject.SetActive(false);
                    qiandaodata[btnIndex] = 1;
                    qiandaoHadItems[btnIndex].SetActive(true);
                    SaveQiandaoData();
                }
            }
            // 无之前物品 则是第一个 可签
            else
            {
                qiandaoUsableObjs[btnIndex].gameObject.SetActive(false);
                qiandaodata[btnIndex] = 1;
                qiandaoHadItems[btnIndex].SetActive(true);
                SaveQiandaoData();
            }
        }
    }
    #endregion

    /// <summary>
    /// Returns the reward for day indices 0 to 6 and 0 for any other index.
    /// </summary>
    private int GetCoin(int id)
    {
        switch (id)
        {
            case 0:
                return 20;
            case 1: return 30;
            case 2: return 40;
            case 3: return 50;
            case 4: return 60;
            case 5: return 60;
            case 6: return 80;
        }
        return 0;
    }
    private bool IsCanQianDao()
    {
        // "-" means the check-in has never been claimed. Otherwise the result is true once the
        // year, month or day is greater than the saved one, checked in that order.
        if (qiandaoTimeStr == "-")
            return true;
        string[] date = qiandaoTimeStr.Split(',');
        int oldYear = int.Parse(date[0]);
        int oldMonth = int.Parse(date[1]);
        int oldDay = int.Parse(date[2]);
        if (System.DateTime.Now.Year > oldYear)
            return true;
        if (System.DateTime.Now.Month > oldMonth)
            return true;
        if (System.DateTime.Now.Day > oldDay)
            return true;
        return false;
    }
    private void SaveQiandaoData()
    {
        qiandaodataStr = string.Empty;
        for (int i = 0; i < qiandaodata.Length; i++)
        {
            if (i != qiandaodata.Length - 1)
            {
                qiandaodataStr += qiandaodata[i].ToString() + ",";
            }
            else
            {
                qiandaodataStr += qiandaodata[i].ToString();
            }
        }

        // Saving always records the current date, so marking any day counts as today's claim.
        qiandaoTimeStr = System.DateTime.Now.Year.ToString() + "," + System.DateTime.Now.Month.ToString() + "," + System.DateTime.Now.Day.ToString();

        PlayerPrefs.SetString("QianDao", qiandaodataStr);
        PlayerPrefs.SetString("QianDaoTime", qiandaoTimeStr);
        // Writes the data to disk immediately instead of waiting for the application to quit.
        PlayerPrefs.Save();
        // The claimed day was qiandaoIndex, so the next claim is the day after it.
        qiandaoIndex++;
    }

    private void QianDaoInit()
    {

        // Both keys are read only when QianDao exists, because SaveQiandaoData always writes them
        // together.
        if (PlayerPrefs.HasKey("QianDao"))
        {
            qiandaodataStr = PlayerPrefs.GetString("QianDao");
            qiandaoTimeStr = PlayerPrefs.GetString("QianDaoTime");
        }
        else
        {
            qiandaodataStr = "0,0,0,0,0,0,0";
            qiandaoTimeStr = "-";
        }
        // 测试用 全领取
        if (qiandaodataStr == "1,1,1,1,1,1,1")
        {
            // A fully claimed week starts again from all zeros, and the saved date is dropped, so
            // IsCanQianDao returns true.
            qiandaodataStr = "0,0,0,0,0,0,0";
            qiandaoTimeStr = "-";
        }

        // The scan runs left to right and keeps the last index whose flag is 1. For example,
        // "1,1,0,0,0,0,0" leaves 1, which becomes 2 below.
        qiandaoIndex = -1;
        string[] data = qiandaodataStr.Split(','); 
        for (int i = 0; i < qiandaodata.Length; i++)
        {
            qiandaodata[i] = int.Parse(data[i]);
            if (qiandaodata[i] == 0)
            {
                qiandaoHadItems[i].SetActive(false);
            }
            else
            {
                qiandaoIndex = i;
                qiandaoHadItems[i].SetActive(true);
            }
        }
        // 默认
        if(qiandaoIndex == -1)
        {
            // When no day has been claimed, the first day is next.
            qiandaoIndex = 0;
        }
        else
        {
            qiandaoIndex += 1;
        }
    }
}
