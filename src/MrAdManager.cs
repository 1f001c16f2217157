/*
 * A single scene-wide MonoBehaviour that puts a daily rating prompt, one-time redeem codes, tips
 * and ads behind the isOpenAd flag, and wraps the TJ ad and analytics calls. Awake stores it in
 * Instance and loads the redeem flags and the last prompt date from PlayerPrefs.
 * EnableCommentPanel counts calls and shows the rating panel on every fourth call on a day that
 * allows it. Rating or closing the panel writes today's date, which blocks the prompt until the
 * date changes. ShowIncent either shows a rewarded ad directly or shows an interstitial first and
 * falls back to a rewarded ad, running the caller's success or failure action from the SDK
 * callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class MrAdManager : MonoBehaviour {

    // 是否开启评论
    public bool isOpenComment = true;
    public MrQianDao qiandaoScript;
    public Text tipsTxt;

    /// <summary>
    /// Awake assigns this, so it stays null until this component's Awake has run, and a later
    /// instance replaces an earlier one.
    /// </summary>
    public static MrAdManager Instance;
    /// <summary>
    /// One character per redeem code type, "n" for unused and "y" for redeemed. When nothing is
    /// stored it defaults to "nnn".
    /// </summary>
    private string redeemFile = string.Empty;

    public RectTransform commitPanel;
    public RectTransform commitBg;
    /// <summary>
    /// Defaults to false, so the comment, redeem-reward, banner, interstitial and rewarded-ad
    /// methods all return early until it is set.
    /// </summary>
    public bool isOpenAd = false;

    // 好评奖励历史记录
    private string commentTime = "-";

    public RectTransform redeemPanel;
    public RectTransform redeemBg;
    public InputField redeemInput;
    /// <summary>
    /// Indices 0, 1 and 2 hold the flags for the AQMPY, BQMPY and CQMPY prefixes.
    /// </summary>
    private string[] redeemType;
    /// <summary>
    /// RedeemCode sets this just before it returns true, and RedeemBtnClick reads it right away to
    /// pick the coin or diamond effect.
    /// </summary>
    private int redeemRewardType; // 1金币 2钻石

    // 评论次数
    private int gameTimes = 0;
    // 插屏次数
    private int insertGameTimes = 0;

    // 虎推图片
    public Image hutuiImg;
    /// <summary>
    /// Played by PlayerCoinEffect.
    /// </summary>
    public ParticleSystem coinEffect;

    private void Awake()
    {
        Instance = this;
        if (PlayerPrefs.HasKey("REDEEM"))
        {
            redeemFile = PlayerPrefs.GetString("REDEEM");
        }
        else
        {
            redeemFile = "nnn";
        }
        // RedeemCode reads and writes indices 0 to 2, so the stored string must have at least
        // three characters.
        redeemType = new string[redeemFile.Length];
        for (int i = 0; i < redeemType.Length; i++)
        {
            redeemType[i] = redeemFile.Substring(i, 1);
        }

        // The date is kept as "year,month,day" with no zero padding. If no date has been saved,
        // today is used, so the first day counts as already prompted.
        commentTime = PlayerPrefs.GetString("CommentTime", System.DateTime.Now.Year.ToString() + "," + System.DateTime.Now.Month.ToString() + "," + System.DateTime.Now.Day.ToString());
    }
        

    void Start()
    {
    }

    

    void Update()
    {
    }

    /// <summary>
    /// Returns at once unless TJCfg.adOpen, isOpenComment and isOpenAd are all true. After that it
    /// counts only the calls where IsCanComment allows it: calls 1 to 3 just raise gameTimes, and
    /// call 4 opens the panel and resets the count to 0. The count lives only in memory.
    /// </summary>
    public void EnableCommentPanel()
    {
        Debug.Log("屏蔽状态：" + TJCfg.adOpen);
        if (!TJCfg.adOpen)
            return;
        if (!isOpenComment)
            return;

        if (!isOpenAd)
            return;
        if (IsCanComment())
        {
            gameTimes++;
            Debug.Log("game times:" + gameTimes);
            if (gameTimes >= 4)
            {
                CommitMainBtnClick();
                gameTimes = 0;
            }
        }
    }


    private void CommitMainBtnClick()
    {
        // The background starts at zero scale before the panel is activated, so it pops in with an
        // OutBack overshoot over 0.3 seconds and never flashes at full size.
        commitBg.localScale = Vector3.zero;
        commitPanel.gameObject.SetActive(true);
        commitBg.DOScale(1f, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
        {

        });
    }

    /// <summary>
    /// The rating button plays the click sound and then calls CommentToChannel, which grants the
    /// reward.
    /// </summary>
    public void CommitBtnClick()
    {
        SoundControl.Instance.PlaySoundUI("umenucl01");
        CommentToChannel();
    }

    public void CommitPanelCloseClick()
    {
        SoundControl.Instance.PlaySoundUI("umenucl01");
        // The panel is deactivated only in OnComplete, after the shrink finishes, so the closing
        // animation stays visible.
        commitBg.DOScale(0f, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
        {
            commitPanel.gameObject.SetActive(false);
        });
        // Closing without rating still records today, so the prompt does not come back until the
        // date changes.
        RecordCommentTime();
    }

    // 评论至渠道
    public void CommentToChannel()
    {
        // Nothing happens while ads are off. Otherwise it calls RateGame, adds 5 diamonds, shows
        // the tip and closes the panel with the same shrink as the close button.
        if (!isOpenAd)
            return;
        RateApp.RateGame();

        Debug.Log("好评奖励 200金币 10生命");
        GameData.Instance.diamondsNum += 5;
        TipManager.ins.ShowText("恭喜获得5钻石");
        commitBg.DOScale(0f, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
        {
            commitPanel.gameObject.SetActive(false);
        });
        // This sets TodayIsComment to 1, which makes IsCanComment refuse the prompt for the rest
        // of the day.
        RecordCommentTime();
        GameController.EventDispatcher.DispatchEvent<double>("event_updatecoin", GameData.Instance.coinNum);
        CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 10, commitBg.position);
    }

    // 记录好评时间
    public void RecordCommentTime()
    {
        // Written in the same unpadded "year,month,day" form that IsCanComment and
        // SetHadActiveComment split on commas and parse.
        commentTime = System.DateTime.Now.Year.ToString() + "," + System.DateTime.Now.Month.ToString() + "," + System.DateTime.Now.Day.ToString();
        PlayerPrefs.SetString("CommentTime", commentTime);
        PlayerPrefs.SetInt("TodayIsComment", 1);

    }

    /// <summary>
    /// Returns true only when the current year, month or day is greater than the stored one.
    /// </summary>
    private bool IsCanComment()
    {
        // The first call with TodayIsComment at 0 records today and returns false. This means the
        // panel never opens on the day the flag is first set.
        if (PlayerPrefs.GetInt("TodayIsComment", 0) == 0)
        {
            RecordCommentTime();
            return false;
        }
        if (commentTime == "-")
        {
            return false;
        }
        // int.Parse needs three numeric parts, which RecordCommentTime always writes.
        string[] date = commentTime.Split(',');
        int oldYear = int.Parse(date[0]);
        int oldMonth = int.Parse(date[1]);
        int oldDay = int.Parse(date[2]);
        // The fields are checked in order and the first greater one returns true. For example, a
        // stored 12th month against the 1st month of a later year passes on the year test.
        if (System.DateTime.Now.Year > oldYear)
            return true;
        if (System.DateTime.Now.Month > oldMonth)
            return true;
        if (System.DateTime.Now.Day > oldDay)
            return true;
        Debug.Log("今天已弹出过评论");
        return false;
    }

    /// <summary>
    /// Rebuilds TodayIsComment from the stored CommentTime. It sets 0 if there is no date or a
    /// later day has started, and 1 if the date is today. It also reloads commentTime, using "-"
    /// when the key is missing.
    /// </summary>
    private void SetHadActiveComment()
    {
        if (PlayerPrefs.HasKey("CommentTime"))
        {
            commentTime = PlayerPrefs.GetString("CommentTime");
        }
        else
        {
            commentTime = "-";
        }
        if (commentTime == "-")
        {
            PlayerPrefs.SetInt("TodayIsComment", 0);
            return;
        }
        string[] date = commentTime.Split(',');
        int oldYear = int.Parse(date[0]);
        int oldMonth = int.Parse(date[1]);
        int oldDay = int.Parse(date[2]);
        if (System.DateTime.Now.Year > oldYear)
        {
            PlayerPrefs.SetInt("TodayIsComment", 0);
            return;
        }         
        if (System.DateTime.Now.Month > oldMonth)
        {
            PlayerPrefs.SetInt("TodayIsComment", 0);
            return;
        }
        if (System.DateTime.Now.Day > oldDay)
        {
            PlayerPrefs.SetInt("TodayIsComment", 0);
            return;
        }
        PlayerPrefs.SetInt("TodayIsComment", 1);
    }

    public bool RedeemCode(string codeStr)
    {
        // An empty string is rejected before the length test. Every failure shows a tip and
        // returns false.
        if (codeStr == string.Empty)
        {
            TipManager.ins.ShowText("兑换码不能为空");
            return false;
        }
        // A code is exactly 11 characters: a 5-character prefix followed by 6 digits. For example,
        // AQMPY000123 splits into "AQMPY" and 123.
        if (codeStr.Length != 11)
        {
            TipManager.ins.ShowText("无效的兑换码");
            return false;
        }
        string typeStr = codeStr.Substring(0, 5);
        string codeNumStr = codeStr.Substring(5, 6);
        int codeNum;
        // A suffix that is not a number fails here. A suffix such as 000000 parses, fails the
        // range check of 1 to 999999, and ends at the final invalid-code tip.
        if (!int.TryParse(codeNumStr, out codeNum))
        {
            TipManager.ins.ShowText("无效的兑换码");
            return false;
        }
        codeNum = int.Parse(codeNumStr);
        // Each prefix is tied to one redeemType slot, so each prefix pays out once whatever its
        // six digits are. Slot 0 gives 10000 coins, slot 1 gives 10 diamonds and slot 2 gives 20
        // diamonds.
        if (typeStr == "AQMPY") // 货币type 金币
        {
            if (codeNum >= 1 && codeNum <= 999999)
            {
                if (redeemType[0] == "n")
                {
                    redeemRewardType = 1;
                    TipManager.ins.ShowText("恭喜获得10K金币");
                    GameData.Instance.coinNum += 10000;
                    redeemType[0] = "y";
                    // All three flags are saved joined, for example "ynn" after the first coin
                    // code, so Awake restores them on the next launch.
                    PlayerPrefs.SetString("REDEEM", redeemType[0] + redeemType[1] + redeemType[2]);
                    return true;
                }
                else
                {
                    TipManager.ins.ShowText("该兑换码已失效");
                    return false;
                }
            }             
        }
        else if (typeStr == "BQMPY") // 货币type 钻石
        {
            if (codeNum >= 1 && codeNum <= 999999)
            {
                if (redeemType[1] == "n")
                {
                    redeemRewardType = 2;
                    TipManager.ins.ShowText("恭喜获得10钻石");
                    GameData.Instance.diamondsNum += 10;
                    redeemType[1] = "y";
                    PlayerPrefs.SetString("REDEEM", redeemType[0] + redeemType[1] + redeemType[2]);
                    return true;
                }
                else
                {
                    TipManager.ins.ShowText("该兑换码已失效");
                    return false;
                }
            }             
        }
        else if (typeStr == "CQMPY") // 货币type 钻石
        {
            if (codeNum >= 1 && codeNum <= 999999)
            {
                if (redeemType[2] == "n")
                {
                    redeemRewardType = 2;
                    TipManager.ins.ShowText("恭喜获得20钻石");
                    GameData.Instance.diamondsNum += 20;
                    redeemType[2] = "y";
                    PlayerPrefs.SetString("REDEEM", redeemType[0] + redeemType[1] + redeemType[2]);
                    return true;
                }
                else
                {
                    TipManager.ins.ShowText("该兑换码已失效");
                    return false;
                }
            }
        }
        else
        {
            TipManager.ins.ShowText("无效的兑换码");
            return false;
        }
        // Reached only when a known prefix has a number outside 1 to 999999.
        TipManager.ins.ShowText("无效的兑换码");
        return false;
    }

    public void RedeemOpenBtnClick()
    {
        SoundControl.Instance.PlaySoundUI("umenucl01");
        // Clears the previous input and resets the scale, so every opening starts empty and pops
        // in.
        redeemInput.text = string.Empty;
        redeemBg.localScale = Vector3.zero;
        redeemPanel.gameObject.SetActive(true);
        redeemBg.DOScale(1f, 0.2f).SetEase(Ease.OutBack).OnComplete(delegate
        {
        });
    }

    public void RedeemBtnClick()
    {
        SoundControl.Instance.PlaySoundUI("umenucl01");
        // redeemRewardType is meaningful only after a true result, because failures leave the
        // value from an earlier success.
        if (RedeemCode(redeemInput.text))
        {
            if(redeemRewardType == 1)
            {
                CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.coin, 100, redeemBg.position);
            }
            else
            {
                CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, redeemBg.position);
            }
        }
    }

    public void RedeemPanelCloseClick()
    {
        SoundControl.Instance.PlaySoundUI("umenucl01");
        // The panel is deactivated only after the 0.2-second shrink completes.
        redeemBg.DOScale(0f, 0.2f).SetEase(Ease.InBack).OnComplete(delegate
        {
            redeemPanel.gameObject.SetActive(false);
        });
    }

    #region PublicAd

    // 显示插屏广告
    public void ShowInsert()
    {
        // Shows an interstitial with default parameters.
        if (!isOpenAd)
            return;
        TJAds.ShowNormal(new TJAds.Param());
    }

    public void ShowBanner()
    {
        if (!isOpenAd)
            return;
        // The banner is requested at place11.
        ShowBottomBanner();
        Debug.Log("打开横幅");
    }

    private Coroutine bannerCoroutine;
    /// <summary>
    /// Unlike the other ad calls this ignores isOpenAd, so ShowIncent can always clear the banner.
    /// </summary>
    public void CloseBanner()
    {
        Debug.Log("关闭横幅");
        TJAds.RemoveBanner();
    }
    private void ShowBottomBanner()
    {
       TJAds.ShowBanner(new TJAds.Param(){place = TJAds.Place.place11});
    }

    // 延迟触发虎推 
    public void WaitTimeToActiveHuTui()
    {
        // The coroutine waits 3 seconds of scaled time before calling ActiveHuTui. It stops if
        // this GameObject is deactivated or destroyed.
        StartCoroutine(HuTuiWaitTime());
    }

    private IEnumerator HuTuiWaitTime()
    {
        yield return new WaitForSeconds(3f);
        ActiveHuTui();
    }

    public void ActiveHuTui()
    {
    }

    public void ShowHuTui()
    {
    }

    public void CloseHuTui()
    {
    }

    /// <summary>
    /// The static level wrappers send only the level id to TJGsa and need no instance.
    /// </summary>
    public static void LevelStart(string level_id)
    {
        TJGsa.LevelStart(new TJGsa.Param(){id = level_id});
    }
    public static void LevelFinish(string level_id)
    {
        TJGsa.LevelFinish(new TJGsa.Param() { id = level_id });
    }
    public static void LevelFail(string level_id)
    {
        TJGsa.LevelFail(new TJGsa.Param() { id = level_id });
    }

    public static void Event(string id, string dic = "", string value = "")
    {
        TJGsa.Param p = new TJGsa.Param();
        p.id = id;
        // A key/value pair is added only when dic is non-empty. Event("sign") sends just the id,
        // while Event("a", "k", "v") sends id a with k set to v.
        if (dic != string.Empty)
        {
            p.dic[dic] = value;
        }
        TJGsa.Event(p);
    }

    // 显示提示内容
    public void ShowTips(string content)
    {
        // A tip that arrives while another is still animating is dropped, not queued.
        if (tipSequence != null && tipSequence.IsPlaying()) return;

        tipsTxt.text = content;
        tipsTxt.gameObject.SetActive(true);
        // Alpha is reset to full because the previous run faded the text to 0.
        tipsTxt.color = new Color32(255, 255, 255, 255);
        // The sequence is built only once: a 1-second hold, then a 1-second fade, then the text is
        // hidden.
        if (tipSequence == null)
        {
            tipSequence = DOTween.Sequence();
            // Auto-kill is turned off so the same sequence survives completion and Restart can
            // replay it.
            tipSequence.SetAutoKill(false);
            tipSequence.AppendInterval(1f);
            tipSequence.Append(tipsTxt.DOFade(0f, 1f).OnComplete(() =>
            {
                tipsTxt.gameObject.SetActive(false);
            }));
        }
        tipSequence.Restart();
    }
    /// <summary>
    /// Created lazily by the first ShowTips and reused afterwards.
    /// </summary>
    private DG.Tweening.Sequence tipSequence;

    public void PlayerCoinEffect()
    {
        SoundControl.Instance.PlaySoundUI("umenucl01");
        coinEffect.Play();
    }

    // 展示激励广告
    public void ShowIncent(Action act = null, Action actfail = null,bool forceExtra = true)
    {
        // The banner is removed before the isOpenAd check. When ads are off, that is all that
        // happens and neither act nor actfail runs.
        CloseBanner();
        if (!isOpenAd) return;

        // CheckPlayIncent picks the path. True shows a rewarded ad directly, and false shows an
        // interstitial first.
        if (InsertAbtControl.Instance.CheckPlayIncent())
        {
            TJAds.Param p = new TJAds.Param();
            
            // extraAd just mirrors forceExtra.
            if (!forceExtra)
            {
                p.extraAd = false;
            }
            else
            {
                p.extraAd = true;
            }
            Debug.Log("--------插屏状态：" + TJApp.channel + "----" + p.extraAd + "ForceExtra:" + forceExtra);

            // act runs only when the SDK raises the reward event, and event_updatemission is then
            // dispatched with 2.
            p.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, () =>
            {
                if (act != null)
                {
                    act();
                }
                GameController.EventDispatcher.DispatchEvent("event_updatemission", 2);
            });
            // When no ad is available, actfail runs and a toast is shown.
            p.cbi.Add(VELMENEX.DevKit.EventType.没有广告, () =>
            {
                if (actfail != null)
                {
                    actfail();
                }
                Debug.Log("没有广告");
                TJApp.ShowToast("暂无广告，请稍后尝试");
            });
            // Time.timeScale is set back to 1 whenever the ad closes.
            p.cbi.Add(VELMENEX.DevKit.EventType.关闭, () => {
                Time.timeScale = 1;
            });
            TJAds.ShowReward(p);
            return;
        }
        else
        {
            // On this path extraAd is always true, whatever forceExtra is.
            TJAds.Param p = new TJAds.Param();
            p.extraAd = true;


            // Here the reward is granted when the interstitial is shown, not after a rewarded ad
            // has been watched.
            p.cbi.Add(VELMENEX.DevKit.EventType.曝光, () =>
            {
                if (act != null)
                {
                    act();
                }
                GameController.EventDispatcher.DispatchEvent("event_updatemission", 2);
            });
            // If no interstitial is available, a rewarded ad set up like the first path is shown
            // instead. Only that ad's own failure calls actfail.
            p.cbi.Add(VELMENEX.DevKit.EventType.没有广告, () =>
            {
                TJAds.Param p2 = new TJAds.Param();
                if (!forceExtra)
                {
                    p2.extraAd = false;
                }
                else
                {
                    p2.extraAd = true;
                }
                Debug.Log("--------插屏状态：" + TJApp.channel + "----" + p2.extraAd + "ForceExtra:" + forceExtra);

                p2.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, () =>
                {
                    if (act != null)
                    {
                        act();
                    }
                    GameController.EventDispatcher.DispatchEvent("event_updatemission", 2);
                });
                p2.cbi.Add(VELMENEX.DevKit.EventType.没有广告, () =>
                {
                    if (actfail != null)
                    {
                        actfail();
                    }
                    Debug.Log("没有广告");
                    TJApp.ShowToast("暂无广告，请稍后尝试");
                });
                p2.cbi.Add(VELMENEX.DevKit.EventType.关闭, () => {
                    Time.timeScale = 1;
                });
                TJAds.ShowReward(p2);
            });
            // After the interstitial closes, timeScale is restored and a second interstitial
            // without callbacks is scheduled through TimerManager under "delayShowNormal" with a
            // 0.2 delay.
            p.cbi.Add(VELMENEX.DevKit.EventType.关闭, () => {
                Time.timeScale = 1;
                TimerManager.AddDelayTimer("delayShowNormal", 0.2f, (args) =>
                {
                    TJAds.ShowNormal();
                });
            });
            TJAds.ShowNormal(p);
        }
    }

    public void DelayWakeUp()
    {

    }
    #endregion
}
