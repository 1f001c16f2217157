/*
 * Shows the reward popup for a newly obtained car and pays out diamonds for it. A caller runs
 * OnEnter, which fades and scales the panel in and raises the shared auto-compose pause counter.
 * It also runs SetNewCar, which fills in the car's image, level and ability and picks which reward
 * controls are visible. The reward button pays the plain reward only for cars below level 7, and
 * the free button pays double the reward inside a rewarded video callback. While a game is running
 * the panel stays invisible, and Update reveals it once play stops.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class NewCarPanel : BasePanel
{
    public Transform nativeAdTrans;
    public Text coinTxt;
    public Text currencyTxt;
    public Text diamondTxt;

    public Text CarNameTxt;
    public Text CarBilityTxt;
    public Image carImage;

    public GameObject diamondReward;
    public GameObject freeDiamondReward;
    private Text diamondrewardTxt;
    private Text freeDiamondrewardTxt;

    public Button rewardBtn;
    public Button freeBtn;

    /// <summary>
    /// True for cars with ID 7 or more. For these cars RewardBtnClick grants nothing, so their
    /// diamonds come only through the free button.
    /// </summary>
    private bool isBigSeven;
    /// <summary>
    /// Captured in SetNewCar so that OnExit knows whether to refresh the in-game car.
    /// </summary>
    private bool isGamingActive;

    /// <summary>
    /// Reward for the current car. It holds newcar_diamond below level 7, newcar_addiamond from
    /// level 7 on, or 0 for the package type checked in SetNewCar.
    /// </summary>
    public int diamondreward;
    private CanvasGroup CG;
    public Transform panelRoot;
    /// <summary>
    /// Set while the fade-out runs. It blocks repeated exits and button clicks until the scale
    /// tween's OnComplete clears it.
    /// </summary>
    bool Closing;

    /// <summary>
    /// Set when OnEnter runs during gameplay. Update polls it to reveal the panel once
    /// GameController.isGaming turns false.
    /// </summary>
    bool isHide;

    private void Awake()
    {
        diamondrewardTxt = diamondReward.GetComponent<Text>();
        freeDiamondrewardTxt = freeDiamondReward.GetComponent<Text>();
        rewardBtn.onClick.AddListener(RewardBtnClick);
        freeBtn.onClick.AddListener(FreeBtnClick);
    }

    private void OnEnable()
    {
        diamondTxt.text = MyExtension.FormatNum(GameData.Instance.diamondsNum);
        currencyTxt.text = MyExtension.FormatNum(GameData.Instance.currencyNum);
        GameController.Instance.OPPONativeAdObj(nativeAdTrans.gameObject);
    }

    private void Update()
    {
        if (isHide && !GameController.isGaming)
        {
            isHide = false;
            ShowPanel();
        }
    }

    /// <summary>
    /// Shows the panel at once, without the fade. CG is assigned in OnEnter, so OnEnter must have
    /// run first.
    /// </summary>
    public override void ShowPanel()
    {
        CG.alpha = 1f;
        CG.blocksRaycasts = true;
    }

    public override void HidePanel()
    {
        CG.alpha = 0;
        CG.blocksRaycasts = false;
    }

    public void SetNewCar(CarItem carItem)
    {
        isGamingActive = GameController.isGaming ? true : false;

        carImage.sprite = Resources.Load<Sprite>(carItem.SpritePath);
        // Resizes the image to the native pixel size of the sprite just loaded.
        carImage.SetNativeSize();

        CarNameTxt.text = "Lv." + carItem.ID;
        CarBilityTxt.text = "操控+" + carItem.desccontrol;

        // From level 10 on, the main panel's time prop is unlocked. This check runs again for
        // every later car.
        if (carItem.ID >= 10)
        {
            (UIManager.Instance.GetPanel(PanelType.MainPanel) as MainPanel).UnlockTimeProp();
        }

        if (carItem.ID >= 7)
        {
            isBigSeven = true;
            // This package type hides the reward text and the free button and zeroes the reward,
            // so the reward button only closes the panel.
            if (GameController.Instance.packageType == PackageType.评测包)
            {
                diamondReward.SetActive(false);
                freeBtn.gameObject.SetActive(false);
                diamondreward = 0;
            }
            else
            {
                diamondreward = carItem.newcar_addiamond;
                diamondrewardTxt.text = diamondreward.ToString();
                if (diamondreward > 0)
                {
                    // With ads enabled the free video button is offered. Otherwise only the listed
                    // channels still get it, and every other channel sees no reward option. For
                    // example, newcar_addiamond = 50 makes the free button later grant 100.
                    if (TJCfg.adOpen)
                    {
                        diamondReward.SetActive(false);
                        freeBtn.gameObject.SetActive(true);
                    }
                    else
                    {

                        var channel = TJApp.channel;
                        switch (channel)
                        {
                            case "jinli":
                            case "baidu":
                            case "oppo":
                            case "lenovo":
                            case "xiaomi":
                            case "4399":
                            case "meizu":
                            case "jiuyou":
                            case "uc":
                                diamondReward.SetActive(false);
                                freeBtn.gameObject.SetActive(true);
                                break;
                            default:
                                diamondReward.SetActive(false);
                                freeBtn.gameObject.SetActive(false);
                                break;

                        }

                    }

                }
                else
                {
                    diamondReward.SetActive(false);
                    freeBtn.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // Below level 7 the reward button pays the diamonds directly. For example,
            // newcar_diamond = 20 shows 20 and grants 20.
            isBigSeven = false;
            diamondreward = carItem.newcar_diamond;
            if (diamondreward > 0)
            {
                diamondReward.SetActive(true);

            }
            else
            {
                diamondReward.SetActive(false);
            }
            freeBtn.gameObject.SetActive(false);
        }

        rewardBtn.gameObject.SetActive(true);

        // Both labels are written after every branch, so each one shows the single amount even
        // though the free button pays double.
        diamondrewardTxt.text = diamondreward.ToString();
        freeDiamondrewardTxt.text = diamondreward.ToString();

        MrAdManager.Event("car_level", "owncarlevel", carItem.ID.ToString());
    }

    private void CloseBtnClick()
    {
        SoundControl.Instance.PlaySoundUI("umenucl01");
        OnExit();
    }

    public override void OnEnter()
    {
        // Counts the open panels that pause auto-compose. OnExit decrements it and lifts the pause
        // only at zero, so each OnEnter must be matched by one OnExit.
        GameController.isAutoCopmosePause = true;
        GameController.isAutoCompPausePanelNum++;
        Debug.Log("1-------数目：" + GameController.isAutoCompPausePanelNum + "[-----状态]：" + GameController.isAutoCopmosePause);
        SoundControl.Instance.PlaySoundUI("level_up");
        this.gameObject.SetActive(true);
        // Starts from zero scale so the OutBack tween pops the content in. SetUpdate(true) runs
        // the tweens on unscaled time, independent of Time.timeScale.
        panelRoot.localScale = Vector3.zero;
        CG = this.gameObject.GetOrAddComponent<CanvasGroup>();
        // Stops any fade still running on CG before restarting from alpha 0.
        CG.DOKill();
        CG.alpha = 0;
        if (GameController.isGaming == false)
        {
            CG.DOFade(1f, 0.2f).SetUpdate(true).SetEase(Ease.Linear);
            isHide = false;
            CG.blocksRaycasts = true;
        }
        else
        {
            // During gameplay the panel is entered but kept invisible and non-blocking, and Update
            // calls ShowPanel later.
            isHide = true;
            HidePanel();
        }
        panelRoot.DOScale(Vector3.one, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);
        Closing = false;

        MrAdManager.Instance.ShowBanner();
    }

    public override void OnExit()
    {
        if (Closing) return;
        Closing = true;
        CG.DOKill();
        CG.DOFade(0f, 0.2f).SetUpdate(true).SetEase(Ease.InBack);
        panelRoot.DOScale(Vector3.zero, 0.2f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(() =>
        {

            this.gameObject.SetActive(false);
            Closing = false;

        });

        // Refreshes the game car only when the car was set during gameplay.
        if (isGamingActive)
        {
            GameController.Instance.UpdateGameCar();

        }

        GameController.isAutoCompPausePanelNum--;
        // The pause is lifted only when no other pausing panel is still open and auto-compose is
        // switched on.
        if (GameController.isAutoCompPausePanelNum <= 0 && GameController.isAutoCompose)
        {
            GameController.isAutoCopmosePause = false;
        }
        Debug.Log("2-------数目：" + GameController.isAutoCompPausePanelNum + "[-----状态]：" + GameController.isAutoCopmosePause);

        MrAdManager.Instance.CloseBanner();
    }

    /// <summary>
    /// 点击直接领取钻石按钮
    /// </summary>
    private void RewardBtnClick()
    {
        if (Closing)
        {
            return;
        }
        SoundControl.Instance.PlaySoundUI("GetAward");
        Debug.Log("++++++++++++" + diamondreward + "++++++++++" + isBigSeven);
        // Cars from level 7 on are excluded here, because their diamonds come from FreeBtnClick.
        if (diamondreward > 0 && isBigSeven == false)
        {
            
            GameData.Instance.diamondsNum += diamondreward;

            //播放钻石动画
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, diamondReward.transform.position);
        }

        OnExit();

        GameController.EventDispatcher.DispatchEvent("event_updatecoin", GameData.Instance.coinNum);
        MrAdManager.Event("unlock1");
    }

    /// <summary>
    /// 点击看完视频按钮
    /// </summary>
    private void FreeBtnClick()
    {
        if (Closing)
        {
            return;
        }
        // The payout happens inside the callback passed to ShowIncent. diamondreward is read when
        // that callback runs, so a reward of 50 adds 100 diamonds.
        MrAdManager.Instance.ShowIncent(delegate
        {
            SoundControl.Instance.PlaySoundUI("GetAward");
            if (diamondreward > 0)
            {
                //播放钻石动画
                CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, diamondReward.transform.position);
            }
            GameData.Instance.diamondsNum += diamondreward * 2;
            OnExit();
            GameController.EventDispatcher.DispatchEvent("event_updatecoin", GameData.Instance.coinNum);
            MrAdManager.Event("unlock2");
        }, null);
    }

    public override void UpdateCoin(double coinnum)
    {
        // Skips the label update while the panel is inactive. OnEnable refreshes only the diamond
        // and currency labels, not coinTxt.
        if (gameObject.activeInHierarchy)
        {
            coinTxt.text = MyExtension.FormatNum((decimal)coinnum);
        }
    }
}
