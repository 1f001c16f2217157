/*
 * Shows a comparison of the current and target car levels when a crit is triggered. TriggerCritCar
 * plays a sound, calls OnEnter, then fills in both sprites and labels. OnEnter raises the shared
 * GameController.isAutoCompPausePanelNum counter and sets the auto-compose pause, and OnExit
 * lowers the counter, so each entry must be matched by exactly one exit. If the game is running
 * when the panel is entered, it starts hidden (transparent backdrop, no raycast blocking), and
 * Update reveals it on the first frame in which isGaming is false.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CritPanel : BasePanel
{
    private GameController gameController;

    public CanvasGroup CG;
    public Image panelBg;
    public Transform panel;

    public Image nowImg;
    public Image targetImg;

    public Text nowTxt;
    public Text targetTxt;

    private CarItem nowItem;
    private CarItem targetItem;

    private bool isHide;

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

    private void Update()
    {
        // Polled every frame; isHide is cleared first, so ShowPanel runs only once per hidden
        // entry.
        if (isHide && !GameController.isGaming)
        {
            isHide = false;
            ShowPanel();
        }
    }

    public override void ShowPanel()
    {
        // Sets the backdrop colour instantly instead of fading it, because this reveal happens
        // after the panel is already open.
        panelBg.color = new Color(0, 0, 0, 0.9f);
        CG.blocksRaycasts = true;
    }

    public override void HidePanel()
    {
        panelBg.color = new Color(0, 0, 0, 0f);
        CG.blocksRaycasts = false;
    }

    public override void OnEnter()
    {
        GameController.isAutoCopmosePause = true;
        GameController.isAutoCompPausePanelNum += 1;
        Debug.Log("1-------数目：" + GameController.isAutoCompPausePanelNum + "[-----状态]：" + GameController.isAutoCopmosePause);
        panelBg.gameObject.SetActive(true);
        panelBg.color = new Color(0, 0, 0, 0);
        panel.localScale = Vector3.zero;

        // The backdrop fades in only when no game is running; otherwise the panel stays invisible
        // to input until Update reveals it.
        if (!GameController.isGaming)
        {
            panelBg.DOFade(0.9f, 0.2f);
            isHide = false;
            CG.blocksRaycasts = true;
        }
        else
        {
            isHide = true;
            HidePanel();
        }

        // Runs in both branches; hiding affects only the backdrop alpha and raycast blocking, not
        // this scale.
        panel.DOScale(1, 0.2f).SetEase(Ease.OutBack).SetUpdate(true);
    }

    public override void OnExit()
    {
        panelBg.DOFade(0, 0.2f);
        panel.DOScale(0, 0.2f).SetEase(Ease.InBack).SetUpdate(true).OnComplete(() =>
        {
            panelBg.gameObject.SetActive(false);
        });
        GameController.isAutoCompPausePanelNum -= 1;
        // With two pausing panels open, the counter goes 2 to 1 and the pause stays on; at 0 the
        // pause is cleared only if auto compose is enabled.
        if (GameController.isAutoCompPausePanelNum <= 0 && GameController.isAutoCompose)
        {
            GameController.isAutoCopmosePause = false;
        }
        Debug.Log("2-------数目：" + GameController.isAutoCompPausePanelNum + "[-----状态]：" + GameController.isAutoCopmosePause);
    }

    public void GetBtnClick()
    {
        OnExit();
        // The interstitial is requested after the close tweens have started.
        MrAdManager.Instance.ShowInsert();
    }

    public void TriggerCritCar(int currentCarId, int targetCarId)
    {
        SoundControl.Instance.PlaySound("Victory01", 1);
        // Entered before the content is assigned, so the sprites and labels are filled in while
        // the pop-in animation runs.
        OnEnter();

        nowItem = SlotManager.Instance.GetCarItemById(currentCarId);
        targetItem = SlotManager.Instance.GetCarItemById(targetCarId);

        nowImg.sprite = Resources.Load<Sprite>(nowItem.SpritePath);
        nowImg.SetNativeSize();
        // The label uses the id directly as the level, so id 7 shows "Lv7".
        nowTxt.text = "Lv" + currentCarId;

        targetImg.sprite = Resources.Load<Sprite>(targetItem.SpritePath);
        targetImg.SetNativeSize();
        targetTxt.text = "Lv" + targetCarId;
        
        MrAdManager.Event("trigger_crit");
    }
}
