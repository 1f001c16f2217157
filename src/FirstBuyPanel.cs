/*
 * Sells a first-purchase package through TJIap and animates the panel in and out with a
 * CanvasGroup fade and a scaled root. When the reward event fires, it grants diamonds, stores
 * purchase time, date and an owned flag in PlayerPrefs, updates VIP ad state and closes. OnExit
 * works on the CanvasGroup that OnEnter fetches, and the Closing flag makes repeated exit calls
 * during one close animation do nothing.
 */
using System;
using UnityEngine;
using VELMENEX.DevKit;
using DG.Tweening;

public class FirstBuyPanel : BasePanel
{
    public GameObject ads;
    bool Closing = false;

    CanvasGroup CG;

    public Transform panelRoot;

    void Start()
    {
        // The ads object's visibility follows TJCfg.adOpen once the config data is available.
        TJCfg.WaitForData(()=> { 
            ads.SetActive(TJCfg.adOpen); 
        });
    }

    public void OnPay()
    {
        TJIap.Param param = new TJIap.Param();

        param.product.price = 6;
        param.product.name = "首充礼包";
        param.product.description = "首充礼包";
        // The reward handler is registered before Purchase is called; nothing is granted unless
        // this reward event is raised.
        param.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, () =>
        {
            PlayerPrefs.SetString("FirstBuyPackageBuyTime", System.DateTime.Now.ToString());
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero, 0f);
            GameData.Instance.diamondsNum += 50;
            HuaWeiVipController.ins.VipChangeAdsState();
            // Only the date part of the current time is stored here, while the full timestamp is
            // stored above.
            PlayerPrefs.SetString("FirstBuyPackageGetDiamonds", System.DateTime.Now.Date.ToString());
            PlayerPrefs.SetInt("HaveBuyFirstBuyPackage", 1);
            OnExit();
        });
        TJIap.Purchase(param);
        MrAdManager.Instance.DelayWakeUp();
    }

    public override void OnEnter()
    {
        gameObject.SetActive(true);
        panelRoot.localScale = Vector3.zero;
        CG = gameObject.GetOrAddComponent<CanvasGroup>();
        // Kills any running fade on the group, so the new fade starts cleanly from alpha 0.
        CG.DOKill();
        CG.alpha = 0f;
        CG.DOFade(1f, .2f)
            .SetEase(Ease.Linear)
            .SetUpdate(true);
        panelRoot.DOScale(Vector3.one, .2f)
            .SetEase(Ease.OutBack)
            .SetUpdate(true);
        // Clears the flag so that the next OnExit starts a close animation.
        Closing = false;
    }

    public override void OnExit()
    {
        if (Closing)
        {
            return;
        }
        Closing = true;
        CG.DOKill();
        CG.DOFade(0f, .2f)
            .SetEase(Ease.InBack)
            .SetUpdate(true);
        panelRoot.DOScale(Vector3.zero, .2f)
             .SetEase(Ease.InBack)
             .SetUpdate(true)
             .OnComplete(() => {
                 // The object is deactivated only after the shrink finishes, and Closing is reset
                 // at the same moment.
                 gameObject.SetActive(false);
                 Closing = false;
             });
    }
}
