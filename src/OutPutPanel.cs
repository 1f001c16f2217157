/*
 * Sells a permanent income doubler. OnBuy passes a priced product to TJIap, and when the grant
 * callback fires it sets DoubleAdditionForever both in PlayerPrefs and on the VIP controller.
 * OnEnter and OnClose fade and scale the panel in and out.
 */
using UnityEngine;
using DG.Tweening;
public class OutPutPanel : BasePanel
{
    private CanvasGroup CG;
    public Transform panelRoot;
    public override void OnEnter()
    {
        this.gameObject.SetActive(true);
        panelRoot.localScale = Vector3.zero;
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
            this.gameObject.SetActive(false);
        });
    }
    public void OnBuy()
    {
        TJIap.Param param = new TJIap.Param();
        param.product.price = 6f;
        param.product.name = "收益永久双倍";
        param.product.description = "收益永久双倍";
        // Only a grant callback is registered, and it does not close the panel, so OnClose must be
        // called separately.
        param.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, new System.Action(delegate ()
        {

            PlayerPrefs.SetInt("DoubleAdditionForever", 1);
            HuaWeiVipController.ins.DoubleAdditionForever = true;
        }));

        TJIap.Purchase(param);
        MrAdManager.Instance.DelayWakeUp();
    }
}
