/*
 * The "超值大礼包" value pack from a type 9 slot box: the same purchase as MoneyPanel.OnSuperPackage
 * (58 yuan, 50 diamonds now and 50 a day afterwards through HuaWeiVipController), in the shape of
 * NewPackagePanel. The reward runs only when the store answers that it was paid.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class SuperPackage : BasePanel
{
    private CanvasGroup CG;
    public Transform panelRoot;

    public override void OnEnter()
    {
        MrAdManager.Event("trigger_value");
        this.gameObject.SetActive(true);
        panelRoot.localScale = Vector3.zero;
        CG = this.gameObject.GetOrAddComponent<CanvasGroup>();
        CG.DOKill();
        CG.alpha = 0;
        CG.DOFade(1f, 0.2f).SetUpdate(true).SetEase(Ease.Linear);
        panelRoot.DOScale(Vector3.one, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);
    }

    public override void OnExit()
    {
        CG.DOKill();
        CG.DOFade(0f, 0.2f).SetUpdate(true).SetEase(Ease.InBack);
        panelRoot.DOScale(Vector3.zero, 0.2f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(() =>
        {
            this.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// 购买超值大礼包
    /// </summary>
    public void OnBuy()
    {
        MrAdManager.Event("click_value");
        TJIap.Param param = new TJIap.Param();
        param.product.price = 58;
        param.product.name = "超值大礼包";
        param.product.description = "超值大礼包";
        param.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, new Action(delegate ()
        {
            PlayerPrefs.SetInt("IsHaveSuperPackage", 1);
            HuaWeiVipController.ins.SuperPackage = true;
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero);
            GameData.Instance.diamondsNum += 50;
            PlayerPrefs.SetString("SuperPackageGetDiamonds", DateTime.Now.Date.ToString());
            OnExit();
            MrAdManager.Event("pay_value", "success", "购买成功");
        }));

        param.cbi.Add(VELMENEX.DevKit.EventType.不发奖励, new Action(delegate ()
        {
            MrAdManager.Event("pay_value", "fail", "购买失败");
        }));

        TJIap.Purchase(param);
        MrAdManager.Instance.DelayWakeUp();
    }
}
