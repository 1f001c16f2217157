/*
 * Sells, for diamonds, coins worth 4, 24 or 48 hours of the current output speed. OnEnter computes
 * the three amounts from SlotPanel's speed, shows them, and stores them in fields that the
 * matching buy buttons later add to the coin total.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TimePropPanel : BasePanel
{
    public Button closeBtn;
    public Transform panel;
    public Text rewardCoinTxt1;
    public Text rewardCoinTxt2;
    public Text rewardCoinTxt3;
    void Awake()
    {
        closeBtn.onClick.AddListener(CloseBtnClick);
    }
    void CloseBtnClick()
    {
        OnExit();
    }

    public override void OnEnter()
    {
        panel.localScale = Vector3.zero;
        gameObject.SetActive(true);
        panel.DOScale(Vector3.one, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);
        rewardCoinTxt1.text = GetReward4Hour();
        rewardCoinTxt2.text = GetReward1Day();
        rewardCoinTxt3.text = GetReward2Day();
    }

    /// <summary>
    /// Holds the amount from the last OnEnter, so a purchase credits what was displayed; it is 0
    /// until the panel has been opened.
    /// </summary>
    decimal reward1;
    string GetReward4Hour()
    {
        // Speed times the seconds in 4 hours (14400): a speed of 10 per second gives 144000. The
        // double-to-decimal cast throws OverflowException if the product exceeds decimal's range.
        double outputspeed = (double)SlotPanel.Instance.UpdateOutccputSpeed();
        reward1 = (decimal)(outputspeed * 1 * 4 * 60 * 60);
        return MyExtension.FormatNum(reward1, 2);
    }

    decimal reward2;
    string GetReward1Day()
    {
        double outputspeed = (double)SlotPanel.Instance.UpdateOutccputSpeed();
        reward2 = (decimal)(outputspeed * 1 * 24 * 60 * 60);
        return MyExtension.FormatNum(reward2, 2);
    }

    decimal reward3;
    string GetReward2Day()
    {
        double outputspeed = (double)SlotPanel.Instance.UpdateOutccputSpeed();
        reward3 = (decimal)(outputspeed * 1 * 48 * 60 * 60);
        return MyExtension.FormatNum(reward3, 2);
    }

    public override void OnExit()
    {
        panel.DOScale(Vector3.zero, 0.2f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(() => { gameObject.SetActive(false); });
    }

    public void BuyBtn1Click()
    {
        // Costs 55 diamonds for the 4-hour amount. On success the new coin total is broadcast
        // through event_updatecoin; otherwise a tip text is shown and nothing changes. The panel
        // stays open either way.
        if (GameData.Instance.diamondsNum >= 55)
        {
            SoundControl.Instance.PlaySoundUI("GetAward", 1);
            GameData.Instance.diamondsNum -= 55;
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.coin, 100, Vector3.zero, 0);
            GameData.Instance.coinNum += (double)reward1;
            GameController.EventDispatcher.DispatchEvent("event_updatecoin", GameData.Instance.coinNum);
        }
        else
        {
            TipManager.ins.ShowText("钻石不足");
        }
    }

    public void BuyBtn2Click()
    {
        // Same flow for 255 diamonds and the 24-hour amount.
        if (GameData.Instance.diamondsNum >= 255)
        {
            SoundControl.Instance.PlaySoundUI("GetAward", 1);
            GameData.Instance.diamondsNum -= 255;
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.coin, 100, Vector3.zero, 0);
            GameData.Instance.coinNum += (double)reward2;
            GameController.EventDispatcher.DispatchEvent("event_updatecoin", GameData.Instance.coinNum);
        }
        else
        {
            TipManager.ins.ShowText("钻石不足");
        }
    }

    public void BuyBtn3Click()
    {
        // Same flow for 430 diamonds and the 48-hour amount.
        if (GameData.Instance.diamondsNum >= 430)
        {
            SoundControl.Instance.PlaySoundUI("GetAward", 1);
            GameData.Instance.diamondsNum -= 430;
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.coin, 100, Vector3.zero, 0);
            GameData.Instance.coinNum += (double)reward3;
            GameController.EventDispatcher.DispatchEvent("event_updatecoin", GameData.Instance.coinNum);
        }
        else
        {
            TipManager.ins.ShowText("钻石不足");
        }
    }



}
