/*
 * Offers a trial of a higher-level car, paid for with 5 diamonds or by a rewarded ad.
 * TriggerTryCar must run first: it opens the panel and picks tryCar. Both grant paths pass tryCar
 * to GameController and reset the trial counters.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class TryCarPanel : BasePanel
{
    private GameController gameController;

    public Image panelBg;
    public Transform panel;
    public Image Img;
    public Text tipTxt;
    public Button FreeBtn;
    /// <summary>
    /// Caches GameController.Instance on first use.
    /// </summary>
    public GameController GameContrl
    {
        get
        {
            if (gameController== null)
            {
                gameController = GameController.Instance;
            }
            return gameController;
        }     
    }

    public override void OnEnter()
    {
        panelBg.gameObject.SetActive(true);
        panelBg.color = new Color(0, 0, 0, 0);
        panel.localScale = Vector3.zero;
        panelBg.DOFade(0.9f, 0.2f);
        panel.DOScale(1, 0.2f).SetEase(Ease.OutBack).SetUpdate(true);
    }

    public override void OnExit()
    {
        panelBg.DOFade(0, 0.2f);
        // Only panelBg is turned on and off; the panel's own GameObject stays active.
        panel.DOScale(0, 0.2f).SetEase(Ease.InBack).SetUpdate(true).OnComplete(() => { panelBg.gameObject.SetActive(false); });
    }

    public void BuyBtnClick()
    {
        // With fewer than 5 diamonds the click does nothing. Otherwise it sets normalTryTimes to 4
        // and normalFailTimes to 0, then refreshes the MainPanel's trial state.
        if (GameData.Instance.diamondsNum >= 5)
        {
            GameData.Instance.diamondsNum -= 5;
            OnExit();
            GameContrl.UpdataCarPreView(tryCar, true);
            GameContrl.normalTryTimes = 4;
            GameContrl.normalFailTimes = 0;
            GameController.EventDispatcher.DispatchEvent("event_updatecoin", GameData.Instance.coinNum);
            ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).UpdateTryCarState();
            MrAdManager.Event("dio_try", "", "");
        }
    }

    public void FreeBtnClick()
    {
        // The grant from BuyBtnClick, without the diamond cost or coin event, runs inside the
        // callback passed to ShowIncent.
        MrAdManager.Instance.ShowIncent(() => {
            OnExit();
            GameContrl.UpdataCarPreView(tryCar, true);
            GameContrl.normalTryTimes = 4;
            GameContrl.normalFailTimes = 0;
            ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).UpdateTryCarState();
            MrAdManager.Event("ad_try", "", ""); 
        }, null, true);      
    }

    private CarItem tryCar;
    public void TriggerTryCar()
    {
        this.OnEnter();
        GameContrl.AdObjActive(FreeBtn.gameObject);
        // The car id is maxCarLevel + 15, clamped to 1–50: level 10 gives 25, level 40 gives 50.
        tryCar = SlotManager.Instance.GetCarItemById(Mathf.Clamp(GameData.Instance.maxCarLevel + 15, 1, 50));
        GameContrl.normalTryCarItem = tryCar;
        Img.sprite = Resources.Load<Sprite>(tryCar.SpritePath);
        Img.SetNativeSize();
        tipTxt.text = "操控+" + tryCar.desccontrol;
        MrAdManager.Event("trigger_try", "", "");
    }
}
