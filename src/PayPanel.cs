/*
 * Shows a diamond shop panel and turns a button index into a purchase request. OnEnter resets
 * scale and alpha to zero, then fades and scales the panel in over 0.2 seconds. The tweens run on
 * unscaled time (SetUpdate(true)), so they still play while Time.timeScale is 0. OnExit plays a
 * sound, fades and shrinks the panel, and deactivates it when the shrink finishes. OnPay fills a
 * TJIap.Param with a price, a name and a callback keyed by 发放奖励, then hands it to TJIap.Purchase,
 * so diamonds are added only if the purchase flow invokes that callback.
 */
using DG.Tweening;
using VELMENEX.DevKit;
using UnityEngine;
using UnityEngine.UI;
using System;

public class PayPanel : BasePanel
{
    /// <summary>
    /// The child that is scaled between zero and one; the CanvasGroup on the panel's own object
    /// handles the fade.
    /// </summary>
    public Transform panelRoot;
    private CanvasGroup CG;
    /// <summary>
    /// True from the start of a close until its shrink tween completes; OnExit uses it to ignore
    /// repeat calls.
    /// </summary>
    private bool Closing;

    public override void OnEnter()
    {
        gameObject.SetActive(true);
        panelRoot.localScale = Vector3.zero;

        // The CanvasGroup is fetched or added on every entry, and tweens already on it are killed
        // so a running fade-out cannot fight the new fade-in.
        CG = gameObject.GetOrAddComponent<CanvasGroup>();
        CG.DOKill();
        CG.alpha = 0;
        CG.DOFade(1, 0.2f).SetUpdate(true).SetEase(Ease.Linear);
        panelRoot.DOScale(Vector3.one, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);
        // Cleared here so a later OnExit is not swallowed by the guard.
        Closing = false;
    }

    public override void OnExit()
    {
        // A second OnExit during the 0.2 second close returns at once, so the sound and tweens are
        // not started twice.
        if (Closing)
        {
            return;
        }
        Closing = true;
        CG.DOKill();
        CG.DOFade(0, 0.2f).SetUpdate(true).SetEase(Ease.InBack);
        SoundControl.Instance.PlaySound("winClose");
        // Deactivation and the Closing reset wait for this tween's OnComplete, so the object stays
        // active for the whole animation.
        panelRoot.DOScale(Vector3.zero, 0.2f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(() =>
        {
            gameObject.SetActive(false);

            Closing = false;
        });
    }

    /// <summary>
    /// index 0->5 Diamond
    /// </summary>
    /// <param name="index"></param>
    public void OnPay(int index)
    {
        var _product = new TJIap.Param();
        // Each case sets a price, a matching name and description, and a reward callback. For
        // example, index 2 sets price 68 and adds 420 to diamondsNum. If the index is outside 0 to
        // 5, no case matches and Purchase receives the Param with only its defaults.
        switch (index)
        {
            case 0:
                _product.product.price = 6;
                _product.product.name = "钻石30";
                _product.product.description = "钻石30";
                _product.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, new Action(() =>
                {
                    // The effect call has the same arguments in every case; only the amount added
                    // to diamondsNum differs.
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero, 0);
                    GameData.Instance.diamondsNum += 30;
                }));
                break;

            case 1:
                _product.product.price = 30;
                _product.product.name = "钻石180";
                _product.product.description = "钻石180";
                _product.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, new Action(() =>
                {
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero, 0);
                    GameData.Instance.diamondsNum += 180;
                }));
                break;

            case 2:
                _product.product.price = 68;
                _product.product.name = "钻石420";
                _product.product.description = "钻石420";
                _product.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, new Action(() =>
                {
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero, 0);
                    GameData.Instance.diamondsNum += 420;
                }));
                break;

            case 3:
                _product.product.price = 128;
                _product.product.name = "钻石960";
                _product.product.description = "钻石960";
                _product.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, new Action(() =>
                {
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero, 0);
                    GameData.Instance.diamondsNum += 960;
                }));
                break;

            case 4:
                _product.product.price = 328;
                _product.product.name = "钻石2250";
                _product.product.description = "钻石2250";
                _product.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, new Action(() =>
                {
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero, 0);
                    GameData.Instance.diamondsNum += 2250;
                }));
                break;

            case 5:
                _product.product.price = 648;
                _product.product.name = "钻石5700";
                _product.product.description = "钻石5700";
                _product.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, new Action(() =>
                {
                    CurrencyEffect.PlayEffect(CurrencyEffect.CurrencyType.diamond, 100, Vector3.zero, 0);
                    GameData.Instance.diamondsNum += 5700;
                }));
                break;
        }

        // Purchase only receives the request; the diamonds come later, through the registered
        // callback.
        TJIap.Purchase(_product);
    }
}
