/*
 * Sells a revive package through TJIap, with the same CanvasGroup fade and root-scale animation as
 * the other purchase panels. Entering and buying both log analytics events. On success the handler
 * adds ten stored revive uses and 30 diamonds, marks the package bought on HuaWeiVipController,
 * refreshes the game panel's revive count and closes. On failure it only logs, and the panel stays
 * open. When the close animation finishes, Time.timeScale is restored to 1.
 */
using System;
using VELMENEX.DevKit;
using UnityEngine;
using DG.Tweening;

public class FuHuoPanel : BasePanel
{
    public GameObject ads;
    bool Closing = false;

    CanvasGroup CG;

    public Transform panelRoot;

    void Start()
    {
        TJCfg.WaitForData(()=> { 
            ads.SetActive(TJCfg.adOpen); 
        });
    }

    public override void OnEnter()
    {
        MrAdManager.Event("trigger_revive");

        gameObject.SetActive(true);
        panelRoot.localScale = Vector3.zero;
        CG = gameObject.GetOrAddComponent<CanvasGroup>();
        CG.DOKill();
        CG.alpha = 0f;
        // SetUpdate(true) runs the tweens on unscaled time, so they still play while the game is
        // paused by a timeScale of 0.
        CG.DOFade(1f, .2f)
            .SetEase(Ease.Linear)
            .SetUpdate(true);
        panelRoot.DOScale(Vector3.one, .2f)
            .SetEase(Ease.OutBack)
            .SetUpdate(true);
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
                 gameObject.SetActive(false);
                 Closing = false;
                 // Resumes normal game time only after the panel has fully closed.
                 Time.timeScale = 1;
             });
    }

    public void OnBuyFuHuoPackage()
    {
        MrAdManager.Event("click_revive");

        TJIap.Param param = new TJIap.Param();

        param.product.price = 10;
        param.product.name = "复活大礼包";
        param.product.description = "复活大礼包";
        param.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, () =>
        {
            //增加复活礼包
            //获得10次复活卡
            PlayerPrefs.SetInt("FuHuoPackage", PlayerPrefs.GetInt("FuHuoPackage", 0) + 10);
            CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero, 0f);

            GameData.Instance.diamondsNum += 30;

            PlayerPrefs.SetString("FuHuoPackageBuyTime", System.DateTime.Now.ToString());
            HuaWeiVipController.ins.VipChangeAdsState();
            //隐藏复活礼包按钮
            HuaWeiVipController.ins.FuHuoPackage = true;
            //更新UI

            ((GamePanel)UIManager.Instance.GetPanel(PanelType.GamePanel)).UpDateFuHuoTimes();
            MrAdManager.Event("pay_revive", "success", "购买成功");
            OnExit();
        });
        // On failure, nothing is granted and the panel is not closed.
        param.cbi.Add(VELMENEX.DevKit.EventType.不发奖励, () =>
        {
            MrAdManager.Event("pay_revive", "fail", "购买失败");
        });
        TJIap.Purchase(param);
        MrAdManager.Instance.DelayWakeUp();
    }
}
