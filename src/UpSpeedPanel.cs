/*
 * Sells production speed-ups for 3 diamonds or a rewarded ad and shows how long the current boost
 * lasts. OnEnter draws the time at once, then a named repeating timer refreshes it every second;
 * OnExit removes that timer only after the scale-out ends. The end time is read as a tick count
 * from the up2RateSpeedTarget player pref.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UpSpeedPanel : BasePanel
{       
    public Button rewardBtn;
    public Button doubleBtn;
    public Button closeBtn;
    
    public Text timeText;
    public Slider timeSlider;

    CanvasGroup CG;
    public Transform panelRoot;
    bool Closing;
    private void Awake()
    {
        closeBtn.onClick.AddListener(CloseBtnClick);
        rewardBtn.onClick.AddListener(RewardBtnClick);
        doubleBtn.onClick.AddListener(DoubleBtnClick);
    }

    void OnEnable()
    {
      
    }

    void CloseBtnClick()
    {
        OnExit();
        SoundControl.Instance.PlaySoundUI("umenucl01");
    }

    public override void OnEnter()
    {
        // Called directly so the text and slider are filled before the repeating timer is added.
        SyncTime(null);
        gameObject.SetActive(true);
        TimerManager.AddTimerRepeat("UpSpeedPanelShowTime", 1f, SyncTime);
        panelRoot.localScale = Vector3.zero;
        CG = gameObject.GetOrAddComponent<CanvasGroup>();

        CG.DOKill();
        CG.alpha = 0;
        CG.DOFade(1, 0.2f).SetEase(Ease.Linear).SetUpdate(true);

        panelRoot.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack).SetUpdate(true);

        Closing = false;
        GameController.Instance.AdObjActive(doubleBtn.gameObject);
    }

    public override void OnExit()
    {
        if (Closing)
        {
            return;
        }
        Closing = true;

        CG.DOKill();
        CG.DOFade(0, 0.2f).SetEase(Ease.InCubic).SetUpdate(true);

        panelRoot.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InCubic).SetUpdate(true).OnComplete(() =>
          {
              gameObject.SetActive(false);
              Closing = false;
              // The key must match the one added in OnEnter, or the refresh keeps running after
              // close.
              TimerManager.Destroy("UpSpeedPanelShowTime");
          });
    }

    private void SyncTime(object[] args)
    {
        string rateSpeedTime = PlayerPrefs.GetString("up2RateSpeedTarget");

        if (string.IsNullOrEmpty(rateSpeedTime))
        {
            timeText.text = "00:00";
            timeSlider.value = 0;
            return;
        }

        // The stored string is parsed as DateTime ticks, with 0 passed as the default, and
        // compared with local time.
        long rateSpeedendTime = UtilTools.LongParse(rateSpeedTime, 0);
        DateTime targetTime = new DateTime(rateSpeedendTime);
        int totalTime = (int)(targetTime- DateTime.Now).TotalSeconds;
        // The slider shows the share of 1800 seconds left, e.g. 900 s remaining gives 0.5.
        timeSlider.value = totalTime / 1800f;
        timeText.text = UtilTools.TimeFormatWithoutHour(totalTime);
    }

    void RewardBtnClick()
    {
        if (Closing)
        {
            return;
        }
        SoundControl.Instance.PlaySoundUI("GetAward");        

        // Needs 3 diamonds; AddupSpeedTime runs only after this check, and the display is then
        // refreshed at once instead of waiting for the next timer tick.
        if (GameData.Instance.diamondsNum < 3)
        {
            TipManager.ins.ShowText("钻石不足");
            return;
        }
        GameController.Instance.AddupSpeedTime();
        GameData.Instance.diamondsNum -= 3;
        SyncTime(null);
        MrAdManager.Event("diaspeedz");
    }

    void DoubleBtnClick()
    {
        if (Closing)
        {
            return;
        }
        MrAdManager.Instance.ShowIncent(() =>
        {
            SoundControl.Instance.PlaySoundUI("GetAward");           
            GameController.Instance.AddupSpeedTime();
            SyncTime(null);
            MrAdManager.Event("advspeedz");
        });
    }
}
