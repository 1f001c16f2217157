/*
 * Presents a purchasable starter pack that fades and scales in on OnEnter and out on OnClose.
 * OnBuy registers one callback that grants the pack and one that only logs a failed purchase, then
 * starts the purchase through TJIap.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class NewPackagePanel : BasePanel
{
    private CanvasGroup CG;
    public Transform panelRoot;
    public override void OnEnter()
    {
        MrAdManager.Event("trigger_tiro");
        this.gameObject.SetActive(true);
        panelRoot.localScale = Vector3.zero;
        // CG is assigned here, so OnEnter must run before OnClose.
        CG = this.gameObject.GetOrAddComponent<CanvasGroup>();
        CG.DOKill();
        CG.alpha = 0;
        CG.DOFade(1f, 0.2f).SetUpdate(true).SetEase(Ease.Linear);
        panelRoot.DOScale(Vector3.one, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);
    }
    public void OnClose()
    {
        CG.DOKill();
        CG.DOFade(0f, 0.2f).SetUpdate(true).SetEase(Ease.InBack);
        panelRoot.DOScale(Vector3.zero, 0.2f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(() =>
        {
            // The panel is deactivated only after the scale tween completes, so the fade-out stays
            // visible.
            this.gameObject.SetActive(false);
        });
    }


    /// <summary>
    /// 购买新手礼包
    /// </summary>
    public void OnBuy()
    {
        MrAdManager.Event("click_tiro");
        TJIap.Param param = new TJIap.Param();
        param.product.price = 8f;
        param.product.name = "新手礼包";
        param.product.description = "新手礼包";
        param.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, new Action(delegate ()
        {
            // The grant stores the purchase time and sets a flag on the VIP controller. It then
            // adds 30 diamonds, records today's date and a bought flag in PlayerPrefs, and closes
            // the panel.
            PlayerPrefs.SetString("BuyNewPackageTime", DateTime.Now.ToString());
            HuaWeiVipController.ins.NewPackage = true;
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero);
            GameData.Instance.diamondsNum += 30;
            PlayerPrefs.SetString("NewPackageGetDiamonds", System.DateTime.Now.Date.ToString());
            PlayerPrefs.SetInt("NewPackageIsBuy", 1);
            OnClose();
            MrAdManager.Event("pay_tiro", "success", "购买成功");
        }));

        param.cbi.Add(VELMENEX.DevKit.EventType.不发奖励, new Action(delegate ()
        {
            MrAdManager.Event("pay_tiro", "fail", "购买失败");
            Debug.Log("购买失败");
        }));

        TJIap.Purchase(param);
        MrAdManager.Instance.DelayWakeUp();
    }
}
