/*
 * Offers the coins earned while the game was closed. The caller sets the amount with SetReward and
 * opens the panel with OnEnter. The reward button pays that amount at once, and the double button
 * pays twice the amount from inside a rewarded video callback. Both paths and the close button go
 * through OnExit, whose Closing flag stops a second click during the fade-out from paying again.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class OfflineRewardPanel : BasePanel
{
    public Button rewardBtn;
    public Button doubleBtn;
    public Button closeBtn;

    public Text rewardText;

    public Transform coinFactory;

    private CanvasGroup CG;
    public Transform panelRoot;
    bool Closing;
    /// <summary>
    /// Set by SetReward, and it stays 0 if SetReward was not called before a button click.
    /// </summary>
    private double reward;
    private void Awake()
    {
        closeBtn.onClick.AddListener(CloseBtnClick);
        rewardBtn.onClick.AddListener(RewardBtnClick);
        doubleBtn.onClick.AddListener(DoubleBtnClick);
    }
    private void OnEnable()
    {  
    }

    private void CloseBtnClick()
    {
        OnExit();
        SoundControl.Instance.PlaySoundUI("umenucl01");
    }

    public override void OnEnter()
    {
        this.gameObject.SetActive(true);
        panelRoot.localScale = Vector3.zero;
        CG = this.gameObject.GetOrAddComponent<CanvasGroup>();
        CG.DOKill();
        CG.alpha = 0;
        CG.DOFade(1f, 0.2f).SetUpdate(true).SetEase(Ease.Linear);
        panelRoot.DOScale(Vector3.one, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);
        Closing = false;
        GameController.Instance.AdObjActive(doubleBtn.gameObject);
        MrAdManager.Event("downprofit4");

  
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
            // Destroys the named timer only after the panel has fully closed.
            TimerManager.Destroy("UpSpeedPanelShowTime");
        });

        MrAdManager.Event("downprofit3");
        MrAdManager.Instance.CloseBanner();
    }

    public void SetReward(double _reward)
    {
        reward = _reward;
        // The stored double is cast to decimal for MyExtension.FormatNum.
        rewardText.text = MyExtension.FormatNum((decimal)reward);
    }


    //执行领取奖励
    private void RewardBtnClick()
    {
        if (Closing)
        {
            return;
        }
        SoundControl.Instance.PlaySoundUI("GetAward");
        //播放金币动画
        CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.coin, 100, coinFactory.position);
        GameData.Instance.coinNum += reward;
        OnExit();
        MrAdManager.Event("downprofit1");
    }

    /// <summary>
    /// 视频后双倍领取
    /// </summary>
    private void DoubleBtnClick()
    {
        if (Closing)
        {
            return;
        }
        MrAdManager.Instance.ShowIncent(delegate
        {
            SoundControl.Instance.PlaySoundUI("GetAward");
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.coin, 100, coinFactory.position);
            // For example, a reward of 1200 adds 2400 coins.
            GameData.Instance.coinNum += reward * 2;
            OnExit();
            MrAdManager.Event("downprofit2");
        }, null);
     
    }

    /// <summary>
    /// Compact formatter. 1500 becomes 1500/1000 = 1.5 and prints as "1.50k", and 2,500,000 prints
    /// as "2.50m". Values from 10^15 up are capped at "999.00t". Values under 1000 use the default
    /// ToString, so 12.5 stays "12.5".
    /// </summary>
    private string NumToString(double num)
    {
        string str = string.Empty;
        if (num < 1000)
        {
            str = num.ToString();
        }
        else if (num < 1000000)
        {
            str = (num / 1000f).ToString("f2") + "k";
        }
        else if (num < 1000000000)
        {
            str = (num / 1000000f).ToString("f2") + "m";
        }
        else if (num < 1000000000000)
        {
            str = (num / 1000000000f).ToString("f2") + "b";
        }
        else if (num < 1000000000000000)
        {
            str = (num / 1000000000000d).ToString("f2") + "t";
        }
        else
        {
            str = (999).ToString("f2") + "t";
        }
        return str;
    }
}
