/*
 * Shows the level-up reward panel. GetReward fills in the coin, diamond and plane amounts and the
 * level number. OnEnter animates the panel in and counts it toward the auto-compose pause. The
 * reward button, or the double button after an ad, pays out the stored coins and diamonds, and
 * OnExit animates the panel out. If a game is running when the panel enters, it stays invisible
 * and blocks no input until Update sees GameController.isGaming turn false. OnExit and both
 * buttons share the Closing flag, so a reward cannot be granted again while the close animation
 * plays.
 */
using UnityEngine;
using UnityEngine.UI;
using System.NumericalUtil;
using DG.Tweening;

public class LevelUpPanel : BasePanel
{
    public Transform nativeAdTrans;
    public Text coinTxt;
    public Text currencyTxt;
    public Text diamondTxt;
    public Text levelTxt;
    public GameObject coinReward;
    public GameObject diamondReward;
    public GameObject planeReward;
    /// <summary>
    /// Awake reads these labels from child index 0 of each reward object, so that child must hold
    /// the Text.
    /// </summary>
    Text coinrewardTxt; Text diamondrewardTxt; Text planerewardTxt;
  
    public Button rewardBtn;
    public Button doubleBtn;
    /// <summary>
    /// GetReward sets these amounts, and RewardBtnClick or DoubleBtnClick pays them out. coinNum is
    /// converted to double when it is added to GameData.
    /// </summary>
    decimal coinNum;
    decimal diamondNum;
    /// <summary>
    /// OnEnter assigns this, so ShowPanel and HidePanel depend on OnEnter having run first.
    /// </summary>
    CanvasGroup CG;
    public Transform panelRoot;
    bool Closing;
    bool isHide;
    private void Awake()
    {
        coinrewardTxt = coinReward.transform.GetChild(0).GetComponent<Text>();
        diamondrewardTxt = diamondReward.transform.GetChild(0).GetComponent<Text>();
        planerewardTxt = planeReward.transform.GetChild(0).GetComponent<Text>();
        rewardBtn.onClick.AddListener(RewardBtnClick);
        doubleBtn.onClick.AddListener(DoubleBtnClick);
       
    }
    private void OnEnable()
    {
        coinTxt.text = ((decimal)GameData.Instance.coinNum).FormatNum();
        diamondTxt.text = GameData.Instance.diamondsNum.FormatNum();
        currencyTxt.text = GameData.Instance.currencyNum.FormatNum();
        GameController.Instance.OPPONativeAdObj(nativeAdTrans.gameObject);
    }
    /// <summary>
    /// On the first frame where isHide is set and isGaming is false, isHide is cleared and the
    /// panel appears at full alpha at once, without OnEnter's fade.
    /// </summary>
    private void Update()
    {
        if (isHide)
        {
            if (!GameController.isGaming)
            {
                isHide = false;
                ShowPanel();
            }
        }
    }
    #region 公共方法
    public override void ShowPanel()
    {
        CG.alpha = 1;
        CG.blocksRaycasts = true;
    }
    public override void HidePanel()
    {
        CG.alpha = 0;
        CG.blocksRaycasts = false;
    }
    /// <summary>
    /// The label updates only while the panel is active in the hierarchy; OnEnable rereads the coin
    /// total when the panel is shown again.
    /// </summary>
    public override void UpdateCoin(double coinnum)
    {
        if (gameObject.activeInHierarchy)
        {
            coinTxt.text = ((decimal)coinnum).FormatNum();
        }
    }
    #endregion
    private void CloseBtnClick()
    {
        OnExit();
        SoundControl.Instance.PlaySoundUI("umenucl01");
    }


    /// <summary>
    /// Each entry increments isAutoCompPausePanelNum and each exit decrements it, so the two calls
    /// must stay paired for auto-compose to resume.
    /// </summary>
    public override void OnEnter()
    {
        GameController.isAutoCopmosePause = true;
        GameController.isAutoCompPausePanelNum++;
        Debug.Log("1-------数目：" + GameController.isAutoCompPausePanelNum + "[-----状态]：" + GameController.isAutoCopmosePause);

        SoundControl.Instance.PlaySoundUI("level_up");
        gameObject.SetActive(true);
        GameController.Instance.DelayActive(rewardBtn.gameObject, 1.5f);
        // The panel starts at zero scale and grows in with a 0.2 s OutBack tween. SetUpdate(true)
        // runs the tweens on unscaled time, so they play even when Time.timeScale is zero.
        panelRoot.localScale = Vector3.zero;
        CG = gameObject.GetOrAddComponent<CanvasGroup>();
        // Stops any fade left over from a previous OnExit before alpha is reset.
        CG.DOKill();
        CG.alpha = 0;
        if (GameController.isGaming)
        {
            isHide = true;
            HidePanel();
        }
        else
        {
            CG.DOFade(1, 0.2f).SetUpdate(true).SetEase(Ease.Linear);
            isHide = false;
            CG.blocksRaycasts = true;
        }

        panelRoot.DOScale(Vector3.one, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);
        Closing = false;
        MrAdManager.Instance.ShowBanner();
    }

    /// <summary>
    /// Repeated calls during a close return early, so the pause counter drops only once per close.
    /// Closing clears and the object deactivates when the 0.2 s scale-down completes.
    /// </summary>
    public override void OnExit()
    {
        if (Closing)
        {
            return;
        }
        Closing = true;
        CG.DOKill();
        CG.DOFade(0, 0.2f).SetUpdate(true).SetEase(Ease.InBack);
        panelRoot.DOScale(Vector3.zero, 0.2f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(()=> 
        {
            gameObject.SetActive(false);
            Closing = false;
        });


        GameController.isAutoCompPausePanelNum--;
        // Auto-compose resumes only when no counted panel remains open and auto-compose is
        // switched on.
        if (GameController.isAutoCompPausePanelNum <= 0 && GameController.isAutoCompose)
        {
            GameController.isAutoCopmosePause = false;
        }
        Debug.Log("2-------数目：" + GameController.isAutoCompPausePanelNum + "[-----状态]：" + GameController.isAutoCopmosePause);

        MrAdManager.Instance.CloseBanner();
    }
    private void RewardBtnClick()
    {
        if (Closing)
        {
            return;
        }
        SoundControl.Instance.PlaySoundUI("GetAward");
        GameData.Instance.coinNum += (double)coinNum;
        GameData.Instance.diamondsNum += diamondNum;
        if (coinNum > 0)
        {
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.coin, 100, rewardBtn.transform.position);
        }
        if (diamondNum > 0)
        {
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, rewardBtn.transform.position);
        }
        GameController.EventDispatcher.DispatchEvent<double>(GameEvent.event_updatecoin, GameData.Instance.coinNum);
        OnExit();

        MrAdManager.Event("gold_get", "fromlevel", coinNum.ToString());
        MrAdManager.Event("dia_get", "fromlevel", diamondNum.ToString());

        MrAdManager.Event("levelup1");
    }

    /// <summary>
    /// The doubled grant runs only inside the ShowIncent callback. For example, coinNum 500 and
    /// diamondNum 3 add 1000 coins and 6 diamonds.
    /// </summary>
    void DoubleBtnClick()
    {
        if (Closing)
        {
            return;
        }
        MrAdManager.Instance.ShowIncent(() => 
        {
            SoundControl.Instance.PlaySoundUI("GetAward");
            GameData.Instance.coinNum += (double)coinNum * 2;
            GameData.Instance.diamondsNum += (diamondNum * 2);
            if (coinNum > 0)
            {
                CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.coin, 100, doubleBtn.transform.position);
            }
            if (diamondNum > 0)
            {
                CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, doubleBtn.transform.position);
            }
            GameController.EventDispatcher.DispatchEvent<double>(GameEvent.event_updatecoin, GameData.Instance.coinNum);
            OnExit();

            MrAdManager.Event("gold_get", "fromlevel", (coinNum * 2).ToString());
            MrAdManager.Event("dia_get", "fromlevel", (diamondNum * 2).ToString());

            MrAdManager.Event("levelup2");

        });
    }
    /// <summary>
    /// 获得奖励
    /// </summary>
    public void GetReward(int addPlaneNum,decimal coinNum, int diamondNum)
    {
        if (coinNum != 0)
        {
            coinReward.SetActive(true);
            coinrewardTxt.text = coinNum.FormatNum();
        }
        else
        {
            coinReward.SetActive(false);
        }
        if (addPlaneNum != 0)
        {
            planeReward.SetActive(true);
            planerewardTxt.text = addPlaneNum.ToString();
        }
        else
        {
            planeReward.SetActive(false);
        }
        if (diamondNum != 0)
        {
            diamondReward.SetActive(true);
            diamondrewardTxt.text = diamondNum.ToString();
        }
        else
        {
            diamondReward.SetActive(false);
        }
        if (coinNum != 0 || diamondNum != 0)
        {
            GameController.Instance.AdObjActive(doubleBtn.gameObject);
        }
        else
        {
            doubleBtn.gameObject.SetActive(false);
        }
        this.coinNum = coinNum;
        this.diamondNum = diamondNum;
        if (this.coinNum > 0)
        {
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.coin, 100, rewardBtn.transform.position);
        }
        levelTxt.text = GameData.Instance.currentUserLevel.ToString();
        MrAdManager.Event("person_level", GameData.Instance.currentUserLevel.ToString());
    }

}
