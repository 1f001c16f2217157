/*
 * Shows a paid trial popup that pauses gameplay while it is open. OnEnter plays the same
 * unscaled-time pop-in tweens as the other panels and sets Time.timeScale to 0. OnExit plays them
 * in reverse and sets timeScale back to 1. PayForTryCar builds a purchase request with three
 * callbacks. A successful reward closes the panel, refreshes ad and main panel state, picks a car
 * and saves a timestamp. Cancel or failure only restores timeScale and leaves the panel open.
 */
using System;
using DG.Tweening;
using VELMENEX.DevKit;
using UnityEngine;

public class PayTryCarPanel : BasePanel
{
    private CarItem tryCar;
    private GameController gameController;
    /// <summary>
    /// Caches GameController.Instance on first read so later reads skip the singleton lookup.
    /// </summary>
    public GameController GameContrl
    {
        get
        {
            if (gameController == null)
            {
                gameController = GameController.Instance;
            }
            return gameController;
        }
    }

    public GameObject ads;
    private bool Closing;
    private CanvasGroup CG;
    public Transform panelRoot;

    public override void OnEnter()
    {
        gameObject.SetActive(true);
        panelRoot.localScale = Vector3.zero;

        CG = gameObject.GetOrAddComponent<CanvasGroup>();
        CG.DOKill();
        CG.alpha = 0;
        CG.DOFade(1, 0.2f).SetUpdate(true).SetEase(Ease.Linear);
        panelRoot.DOScale(Vector3.one, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);
        Closing = false;
        // Gameplay freezes while the panel is open; the tweens above use unscaled time, so they
        // still animate.
        Time.timeScale = 0;
    }

    private void Start()
    {
        // The ads object's visibility follows TJCfg.adOpen, applied only once TJCfg reports its
        // data ready.
        TJCfg.WaitForData(()=> { ads.SetActive(TJCfg.adOpen); });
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
        panelRoot.DOScale(Vector3.zero, 0.2f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(
            () =>
            {
                gameObject.SetActive(false);
                Closing = false;
            });
        // Set right away rather than in OnComplete, so gameplay resumes while the panel is still
        // shrinking. A repeat call blocked by the guard does not touch timeScale.
        Time.timeScale = 1;
    }

    /// <summary>
    /// 付费试驾
    /// </summary>
    public void PayForTryCar()
    {
        var _product = new TJIap.Param();
        _product.product.price = 10;
        _product.product.name = "试用新车十次";
        _product.product.description = "试用新车十次";
        _product.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, new Action(() =>
        {
            // The reward callback closes the panel first, which also restores timeScale.
            OnExit();
            HuaWeiVipController.ins.VipChangeAdsState();
            ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).UpdatePayForTryCarState();
            // The car id is the player's maxCarLevel plus 10, clamped to 1 to 50. For example,
            // level 3 gives id 13 and level 45 gives 50.
            tryCar = SlotManager.Instance.GetCarItemById(Mathf.Clamp(GameData.Instance.maxCarLevel + 10, 1, 50));
            // Stored with DateTime.ToString, so the saved text follows the current culture's date
            // format.
            PlayerPrefs.SetString("PayTryCarTenTimes", System.DateTime.Now.ToString());
        }));
        // Cancel and failure restart time but do not call OnExit, so the popup stays visible.
        _product.cbi.Add(VELMENEX.DevKit.EventType.取消, new Action(() =>
        {
            Time.timeScale = 1;
        }));
        _product.cbi.Add(VELMENEX.DevKit.EventType.失败, new Action(() =>
        {
            Time.timeScale = 1;
        }));

        TJIap.Purchase(_product);
        MrAdManager.Instance.DelayWakeUp();
    }

    #region 点击复活按钮
    /// <summary>
    /// 点击复活按钮
    /// </summary>
    public void OnFuHuoBtnClick()
    {
        // This deactivates the panel directly instead of going through OnExit, so no close tween
        // plays and timeScale is not reset here.
        gameObject.SetActive(false);
        UIManager.Instance.GetPanel(PanelType.FuHuoPanel).OnEnter();
    }
    #endregion
}
