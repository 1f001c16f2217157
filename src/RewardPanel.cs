/*
 * Shows a reward popup that pays out a coin amount based on the current output speed. Display
 * picks the reward type and opens the panel. OnEnter computes the reward, clears isGet and shows a
 * banner; OnExit plays the unscaled-time close animation and hides the banner. The close button
 * and the get button each grant the coins when rewardType is 1, and isGet makes sure this happens
 * at most once per opening. Only the close button also closes the panel.
 */
using DG.Tweening;
using VELMENEX.DevKit;
using UnityEngine;
using UnityEngine.UI;

public class RewardPanel : BasePanel
{
    public Text rewardCoinTxt;
    /// <summary>
    /// Computed once in OnEnter and reused at claim time, so later changes in output speed do not
    /// change the payout.
    /// </summary>
    private decimal reward;
    public Button closeBtn;
    public Button getBtn;
    //奖励图片
    public GameObject thirtyIncomeObj;
    public GameObject threeRewardObj;

    // 领取的奖励是否已经处理过了
    private bool isGet;

    /// <summary>
    /// Set by Display; only value 1 grants coins in the click handlers.
    /// </summary>
    private int rewardType;

    private CanvasGroup CG;
    public Transform panelRoot;
    private bool Closing;

    private void Awake()
    {
        closeBtn.onClick.AddListener(CloseBtnClick);
        getBtn.onClick.AddListener(GetBtnClick);
    }

    public override void OnEnter()
    {
        gameObject.SetActive(true);
        // 关闭缩放
        panelRoot.localScale = Vector3.zero;

        CG = gameObject.GetOrAddComponent<CanvasGroup>();
        CG.DOKill();
        CG.alpha = 0;
        CG.DOFade(1, 0.2f).SetUpdate(true).SetEase(Ease.Linear);
        panelRoot.DOScale(Vector3.one, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);
        Closing = false;
        rewardCoinTxt.text = GetRewardHalfHour();
        isGet = false;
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
        panelRoot.DOScale(Vector3.zero, 0.2f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(() =>
        {
            gameObject.SetActive(false);
            Closing = false;
        });
        MrAdManager.Instance.CloseBanner();
    }

    /// <summary>
    /// 获取每半小时啥金币
    /// </summary>
    /// <returns></returns>
    private string GetRewardHalfHour()
    {
        // The speed is multiplied by 30 * 60 = 1800, the seconds in half an hour. A speed of 5
        // gives 9000.
        double speed = (double)SlotPanel.Instance.UpdateOutccputSpeed();
        // Casting the double to decimal throws OverflowException if the product is outside
        // decimal's range.
        reward = (decimal)(speed * 30 * 60);
        return reward.FormatNum();
    }

    #region 点击关闭按钮
    /// <summary>
    /// 点击关闭按钮
    /// </summary>
    private void CloseBtnClick()
    {
        // 如果之前没领
        if (!isGet)
        {
            // Closing without pressing get still grants the coins if they were not claimed yet.
            if (rewardType == 1)
            {
                SoundControl.Instance.PlaySoundUI("GetAward");
                CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.coin, 100, getBtn.transform.position);
            GameData.Instance.coinNum += (double)reward;
                GameController.EventDispatcher.DispatchEvent("event_updatecoin", GameData.Instance.coinNum);
            }
            else
            {

            }
            // Set even when nothing was granted, so a later click in the same opening does
            // nothing.
            isGet = true;
        }
            
            // 关闭当前面板
            OnExit();
        }
    #endregion

    #region 点击领取按钮
    /// <summary>
    /// 点击领取按钮
    /// </summary>
    private void GetBtnClick()
    {
        // 如果之前没领
        if (!isGet)
        {
            // This handler grants the coins but leaves the panel open; pressing it again, or
            // pressing close afterwards, pays nothing more.
            if(rewardType == 1)
            {
                SoundControl.Instance.PlaySoundUI("GetAward");
                CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.coin, 100, getBtn.transform.position);
                GameData.Instance.coinNum += (double)reward;
                GameController.EventDispatcher.DispatchEvent("event_updatecoin", GameData.Instance.coinNum);
            }
            else
            {
            }
            isGet = true;
        }
    }
    #endregion

    public void Display(bool threeRewardtoIncome)
    {
        // Because the argument is overwritten, every call takes the first branch and sets
        // rewardType to 1.
        threeRewardtoIncome = true; // 新ua都显示钱任何时候
        if (threeRewardtoIncome)
        {
            thirtyIncomeObj.SetActive(true);
            threeRewardObj.SetActive(false);
            rewardType = 1;
            Debug.Log("获取奖励：30分钟金币");
        }
        else
        {
            thirtyIncomeObj.SetActive(false);
            threeRewardObj.SetActive(true);
            rewardType = 2;
            Debug.Log("获取奖励：三倍奖励");
        }
        // Called after rewardType is set, so the reward shown and paid in this opening uses the
        // chosen type.
        OnEnter();
    }
}
