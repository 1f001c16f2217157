/*
 * Offers a crit boost that the player pays for with diamonds or by watching a rewarded video.
 * OnEnter fades in the backdrop, pops the panel in and sets the diamond price from a car item
 * chosen relative to the highest car level reached. Either path sets Slot.goldNum to 20, closes
 * the panel and has the main panel refresh its crit state. The price is cached in diamondNum when
 * the panel is entered, so BuyBtnClick depends on OnEnter having run first.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CritMechinePanel : BasePanel
{
    private GameController gameController;

    public Image panelBg;
    public Transform panel;

    public Text diamondTxt;
    private int diamondNum;

    public Button videoBtn;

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

    public override void OnEnter()
    {
        panelBg.gameObject.SetActive(true);
        panelBg.color = new Color(0, 0, 0, 0);
        panel.localScale = Vector3.zero;

        // The fade runs on scaled time, while the scale tween uses SetUpdate(true) and so ignores
        // Time.timeScale.
        panelBg.DOFade(0.9f, 0.2f);
        panel.DOScale(1, 0.2f).SetEase(Ease.OutBack).SetUpdate(true);

        // The car id is the max level minus 5, kept within 1 to 45: level 12 gives id 7, level 3
        // gives -2 and is raised to 1, and level 60 gives 55 and is lowered to 45.
        CarItem carItem = SlotManager.Instance.GetCarItemById(Mathf.Clamp(GameData.Instance.maxCarLevel - 5, 1, 45));

        diamondNum = carItem.buy_diamond;
        diamondTxt.text = diamondNum.ToString();

        GameContrl.AdObjActive(videoBtn.gameObject);
    }

    public override void OnExit()
    {
        panelBg.DOFade(0, 0.2f);
        panel.DOScale(0, 0.2f).SetEase(Ease.InBack).SetUpdate(true).OnComplete(() =>
        {
            // The backdrop is deactivated only after the shrink animation completes, so it stays
            // visible while the panel shrinks.
            panelBg.gameObject.SetActive(false);
        });
    }

    public void BuyBtnClick()
    {
        // The check is inclusive, so an exact balance is accepted and leaves 0 diamonds.
        if (GameData.Instance.diamondsNum >= diamondNum)
        {
            GameData.Instance.diamondsNum -= diamondNum;
            Slot.goldNum = 20;
            // Broadcasts the current coin count so that listeners refresh their displays.
            GameController.EventDispatcher.DispatchEvent("event_updatecoin", GameData.Instance.coinNum);

            OnExit();
            ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).UpdateCritState();
            
            MrAdManager.Event("dio_crit");
        }
        else
        {
            TipManager.ins.ShowText("钻石不足");
        }
    }

    public void VideoBtnClick()
    {
        // The reward steps run only inside the callback passed to ShowIncent, not right after this
        // call.
        MrAdManager.Instance.ShowIncent(()=> {
            Slot.goldNum = 20;
            OnExit();
            ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).UpdateCritState();
            MrAdManager.Event("ad_crit");
        }, null, true);
    }
}
