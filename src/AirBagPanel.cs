/*
 * Offers one randomly chosen bonus, extra cars or a speed boost, that the player can take for
 * three diamonds or by watching a rewarded ad. OnEnable rolls the gift and caches the main panel,
 * OnEnter animates the panel in and shows the banner, and OnExit animates it out, then asks the
 * main panel to recheck its award display. Both claim paths grant the same gift, record it on the
 * main panel and close. The Closing flag is shared by OnExit and the click handlers, so nothing
 * fires twice during the 0.2 second exit animation.
 */
using DG.Tweening;
using static System.NumericalUtil.LotteryPanel;
using System;
using UnityEngine;
using UnityEngine.UI;

public class AirBagPanel : BasePanel
{
    public Button rewardBtn;
    public Button freeBtn;
    public Button closeBtn;

    public LotteryGift lotteryGift;

    public GameObject CarX4;
    public GameObject SpeedUpX5;

    /// <summary>
    /// Set in OnEnable and used in OnExit's completion callback, so the panel must have been
    /// enabled before it is closed.
    /// </summary>
    MainPanel mainPanel;
    CanvasGroup CG;

    public Transform panelRoot;


    /// <summary>
    /// True from the start of OnExit until its scale tween completes; clicks and repeated OnExit
    /// calls are ignored meanwhile.
    /// </summary>
    bool Closing;

    private void Awake()
    {
        closeBtn.onClick.AddListener(CloseBtnClick);
        rewardBtn.onClick.AddListener(RewardBtnClick);
        freeBtn.onClick.AddListener(FreeBtnClick);
    }

    private void OnEnable()
    {
        // Range with int bounds excludes the upper one, so 0 or 1 picks each gift half the time,
        // rerolled every time the object is enabled.
        lotteryGift = UnityEngine.Random.Range(0, 2) == 0 ? LotteryGift.CarX4 : LotteryGift.SpeedUpX5;
        CarX4.SetActive(lotteryGift == LotteryGift.CarX4);
        SpeedUpX5.SetActive(lotteryGift == LotteryGift.SpeedUpX5);
        mainPanel = (MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel);
    }

    void CloseBtnClick()
    {
        SoundControl.Instance.PlaySoundUI("umenucl01", 1f);
        OnExit();
    }

    public override void OnEnter()
    {
        SoundControl.Instance.PlaySoundUI("level_up", 1f);
        transform.gameObject.SetActive(true);
        panelRoot.localScale = UnityEngine.Vector3.zero;
        // OnExit reuses this CanvasGroup, so OnEnter has to run before the first OnExit.
        CG = gameObject.GetOrAddComponent<CanvasGroup>();

        CG.DOKill();
        CG.alpha = 0;
        // SetUpdate(true) runs these tweens on unscaled time, so they play even when
        // Time.timeScale is zero.
        CG.DOFade(1, 0.2f).SetUpdate(true).SetEase(Ease.Linear);
        panelRoot.DOScale(UnityEngine.Vector3.one, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);

        Closing = false;
        GameController.Instance.AdObjActive(freeBtn.gameObject);
        MrAdManager.Instance.ShowBanner();

    }

    public override void OnExit()
    {
        if (Closing)
        {
            return;
        }
        Closing = true;

        CG.DOKill();
        CG.DOFade(0, 0.2f).SetUpdate(true).SetEase(Ease.InBack);
        panelRoot.DOScale(UnityEngine.Vector3.zero, 0.2f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(() => { 
            transform.gameObject.SetActive(false);
            Closing = false;
            mainPanel.CheckShowAwardRoot();
        });
        MrAdManager.Instance.CloseBanner();
    }

    void RewardBtnClick()
    {
        if (Closing)
        {
            return;
        }
        // A balance of exactly 3 passes the check and drops to 0.
        if (GameData.Instance.diamondsNum < 3)
        {
            TipManager.ins.ShowText("钻石不足");
            return;
        }
        GameData.Instance.diamondsNum -= 3;
        SoundControl.Instance.PlaySoundUI("GetAward", 1f);
        switch (lotteryGift)
        {
            case LotteryGift.CarX4:
                {
                    GameController.Instance.AddFreeCar(4, 2);
                    break;
                }
            case LotteryGift.SpeedUpX5:
                {
                    GameController.Instance.Addup5SpeedTime();
                    break;
                }
            default:
                break;
        }
        mainPanel.lotteryGift = lotteryGift;
        OnExit();
        MrAdManager.Event("diaairz");
        MrAdManager.Event("allairz");
    }

    void FreeBtnClick()
    {
        if (Closing)
        {
            return;
        }
        // The gift is granted only inside the ad callback, and Closing is checked at click time,
        // not when the callback runs.
        MrAdManager.Instance.ShowIncent(() =>
        {
            SoundControl.Instance.PlaySoundUI("GetAward", 1f);
            switch (lotteryGift)
            {
                case LotteryGift.CarX4:
                    {
                        GameController.Instance.AddFreeCar(4, 2);
                        break;
                    }
                case LotteryGift.SpeedUpX5:
                    {
                        GameController.Instance.Addup5SpeedTime();
                        break;
                    }
                default:
                    break;
            }
            mainPanel.lotteryGift = lotteryGift;
            OnExit();
            MrAdManager.Event("allairz");
            MrAdManager.Event("advairz");
        });
    }
}
