/*
 * Sells a one-time large diamond pack through TJIap, with the same fade-and-scale open and close
 * as the other panels. Start waits until TJCfg data is available, then shows or hides the ads
 * object according to TJCfg.adOpen.
 */
using UnityEngine;
using DG.Tweening;

public class OnVocationPackage : BasePanel
{
    public GameObject ads;
    private CanvasGroup CG;
    public Transform panelRoot;
    private void Start()
    {
        TJCfg.WaitForData(() =>
        {
            ads.SetActive(TJCfg.adOpen);

        });
    }
    public override void OnEnter()
    {
        MrAdManager.Event("trigger_summer");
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
    /// 购买暑期特惠大礼包
    /// </summary>
    public void OnBuy()
    {
        MrAdManager.Event("click_summer");
        TJIap.Param param = new TJIap.Param();
        // On grant the pack adds 6000 diamonds and sets IsHaveOnVacationPackage in PlayerPrefs. It
        // then asks the VIP controller to update its ad state and closes the panel. A failed
        // purchase only sends the pay_summer fail event.
        param.product.price = 668;
        param.product.name = "暑期特惠大礼包";
        param.product.description = "暑期特惠大礼包";
        param.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, new System.Action(delegate ()
        {
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero);
            GameData.Instance.diamondsNum += 6000;
            PlayerPrefs.SetInt("IsHaveOnVacationPackage", 1);
            HuaWeiVipController.ins.VipChangeAdsState();
            OnExit();
            MrAdManager.Event("pay_summer", "success", "购买成功");
        }));

        param.cbi.Add(VELMENEX.DevKit.EventType.不发奖励, new System.Action(delegate ()
        {
            MrAdManager.Event("pay_summer", "fail", "购买失败");
        }));

        TJIap.Purchase(param);
        MrAdManager.Instance.DelayWakeUp();
    }
}
