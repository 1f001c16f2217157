/*
 * Offers to raise the car just made in the current create slot by several levels, paid with 5
 * diamonds or by watching a rewarded ad. SetCar looks up both car items, fills the two previews
 * and calls OnEnter, which pauses auto compose through a shared panel counter and plays the
 * scale-in. While isGaming is true the panel opens invisible, and Update reveals it later. Either
 * payment path swaps the slot's item for upItem, closes the panel and raises coin and mission
 * events.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeCarPanel : BasePanel
{    
    public Text CarNameTxt;
    public Image carImage;

    public Text CarNameTxt2;
    public Image carImage2;

    public Button rewardBtn;
    public Button freeBtn;    
    public Button closeBtn;

    public Image arrorImage;
    public Transform imageStart;
    public Transform imageEnd;
    

    /// <summary>
    /// Set by SetCar; both click handlers read upItem, so SetCar must run before the buttons are
    /// used.
    /// </summary>
    private CarItem carItem;
    private CarItem upItem;

    CanvasGroup CG;
    public Transform panelRoot;
    /// <summary>
    /// True from the start of a close until its scale-out finishes; it blocks a second OnExit and
    /// any purchase during the fade.
    /// </summary>
    bool Closing;

    /// <summary>
    /// Set when OnEnter ran during gameplay, so the panel stays hidden until Update sees isGaming
    /// turn false.
    /// </summary>
    private bool isHide = false;
    private void Awake()
    {       
        closeBtn.onClick.AddListener(CloseBtnClick);     
        rewardBtn.onClick.AddListener(RewardBtnClick);
        freeBtn.onClick.AddListener(FreeBtnClick);
    }

    void OnEnable()
    {        
    }

    private void Update()
    {
        // Reveals the deferred panel once, on the first frame after gameplay ends; clearing isHide
        // keeps it from firing again.
        if (isHide && !GameController.isGaming)
        {
            isHide = false;
            ShowPanel();
        }
    }

    public override void ShowPanel()
    {
        CG.alpha = 1;
        CG.blocksRaycasts = true;
    }

    public override void HidePanel()
    {
        CG.alpha = 0f;
        CG.blocksRaycasts = false;
    }

    public void SetCar(int currentlevel,int levelUp)
    {        
        carItem = SlotManager.Instance.GetCarItemById(currentlevel);       

        carImage.sprite = Resources.Load<Sprite>(carItem.SpritePath);
        carImage.SetNativeSize();

        CarNameTxt.text = "Lv." + carItem.ID;

        // Target level is clamped to 50, e.g. ID 48 with levelUp 5 gives 53, which is looked up as
        // 50.
        int upid = carItem.ID + levelUp;
        if (upid > 50)
        {
            upid = 50;
        }

        upItem = SlotManager.Instance.GetCarItemById(upid);

        carImage2.sprite = Resources.Load<Sprite>(upItem.SpritePath);
        carImage2.SetNativeSize();

        CarNameTxt2.text = "Lv." + upItem.ID;

        bool isAdPrepare = GameController.Instance.AdObjActive(freeBtn.gameObject);
        if (isAdPrepare)
        {
            rewardBtn.gameObject.SetActive(true);
        }
        else
        {
            rewardBtn.gameObject.SetActive(false);
        }

        OnEnter();
    }
    void CloseBtnClick()
    {
        SoundControl.Instance.PlaySoundUI("umenucl01");
        OnExit();
    }

    public override void OnEnter()
    {
        // Each open adds one to the shared counter and OnExit subtracts one; auto compose resumes
        // only when the count falls to zero or below and isAutoCompose is set.
        GameController.isAutoCopmosePause = true;
        GameController.isAutoCompPausePanelNum += 1;

        Debug.Log("1-------数目：" + GameController.isAutoCompPausePanelNum + "[-----状态]：" + GameController.isAutoCopmosePause);
        SoundControl.Instance.PlaySoundUI("level_up");
        gameObject.SetActive(true);

        panelRoot.localScale = Vector3.zero;
        CG = gameObject.GetOrAddComponent<CanvasGroup>();

        // Killing the tween first stops a fade left over from a previous close from overwriting
        // the reset alpha.
        CG.DOKill();
        CG.alpha = 0;

        // During gameplay the panel still scales in but stays at alpha 0 without raycasts until
        // Update calls ShowPanel.
        if (!GameController.isGaming)
        {
            CG.DOFade(1, 0.2f).SetEase(Ease.Linear).SetUpdate(true);
            isHide = false;
            CG.blocksRaycasts = true;
        }
        else
        {
            isHide = true;
            HidePanel();
        }

        // The arrow starts only after the scale-in, replacing the previous open's loops; with loops
        // of -1 it moves start to end and fades white to clear every 0.5 s, over and over.
        panelRoot.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack).SetUpdate(true).OnComplete(() =>
        {
            arrorImage.transform.DOKill();
            arrorImage.DOKill();
            arrorImage.transform.position = imageStart.position;
            arrorImage.transform.DOMove(imageEnd.position, 0.5f).SetLoops(-1);
            arrorImage.color = Color.white;
            arrorImage.DOFade(0, 0.5f).SetLoops(-1);
        });

        Closing = false;
        MrAdManager.Event("findcarupz");
    }

    public override void OnExit()
    {
        if (Closing)
        {
            return;
        }
        Closing = true;

        CG.DOKill();
        CG.DOFade(0, 0.2f).SetEase(Ease.InCubic).SetUpdate(true);

        panelRoot.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InCubic).SetUpdate(true).OnComplete(() =>
        {
            gameObject.SetActive(false);
            Closing = false;
        });
        GameController.isAutoCompPausePanelNum -= 1;
        if(GameController.isAutoCompPausePanelNum <= 0 && GameController.isAutoCompose)
        {
            GameController.isAutoCopmosePause = false;
        }
        Debug.Log("2-------数目：" + GameController.isAutoCompPausePanelNum + "[-----状态]：" + GameController.isAutoCopmosePause);
    }

    
    void RewardBtnClick()
    {
        if (Closing)
        {
            return;
        }
        SoundControl.Instance.PlaySoundUI("GetAward");
        // Costs 5 diamonds; with fewer the tip is shown and nothing else changes.
        if (GameData.Instance.diamondsNum < 5)
        {
            TipManager.ins.ShowText("钻石不足");
            return;
        }
        GameData.Instance.diamondsNum -= 5;
        // If the create slot or its item UI is gone, the diamonds are still spent and the panel
        // still closes.
        if (SlotPanel.Instance.currentCreateSlot != null && SlotPanel.Instance.currentCreateSlot.carItemUI != null)
        {
            SlotPanel.Instance.currentCreateSlot.carItemUI.SetItem(upItem);
            SlotPanel.Instance.playEffect(SlotPanel.Instance.currentCreateSlot.transform.position);
        }
        OnExit();
        GameController.EventDispatcher.DispatchEvent<double>("event_updatecoin", GameData.Instance.coinNum);        
        if (upItem.ID > 2)
        {
            GameController.EventDispatcher.DispatchEvent<int>("event_updatemission", upItem.ID);
        }
        MrAdManager.Event("diaupz");
    }

    void FreeBtnClick()
    {        
        if (Closing)
        {
            return;
        }
        // The upgrade is applied inside the callback handed to ShowIncent, so the panel stays open
        // until that callback runs.
        MrAdManager.Instance.ShowIncent(() =>
        {
            SoundControl.Instance.PlaySoundUI("GetAward");
            OnExit();
            GameController.EventDispatcher.DispatchEvent<double>("event_updatecoin", GameData.Instance.coinNum);
            if (SlotPanel.Instance.currentCreateSlot != null && SlotPanel.Instance.currentCreateSlot.carItemUI != null)
            {
                SlotPanel.Instance.currentCreateSlot.carItemUI.SetItem(upItem);
                SlotPanel.Instance.playEffect(SlotPanel.Instance.currentCreateSlot.transform.position);
            }
            if (upItem.ID > 2)
            {
                GameController.EventDispatcher.DispatchEvent<int>("event_updatemission", upItem.ID);
            }
            MrAdManager.Event("adupz");
        });
    }       

    public override void UpdateCoin(double coinnum)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        string coinstr = MyExtension.FormatNum((decimal)coinnum);
    }
}
