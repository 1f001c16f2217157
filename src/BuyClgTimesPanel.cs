/*
 * Sells one extra challenge ticket, either for ten diamonds or for watching a rewarded ad. Each
 * successful purchase increments the ticket count, refreshes the main panel's challenge display,
 * closes the panel and saves the data. OnEnter fades a dark backdrop to 0.9 alpha while the panel
 * scales up, and OnExit reverses both, deactivating the object when the scale tween ends.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BuyClgTimesPanel : BasePanel
{
    public Image recttransImg;
    public Transform panel;
    public Button buyBtn;
    public Button freeBtn;
    public Button closeBtn;

    private void Awake()
    {
        buyBtn.onClick.AddListener(BuyBtnClick);
        freeBtn.onClick.AddListener(FreeBtnClick);
        closeBtn.onClick.AddListener(CloseBtnClick);
    }

    public override void OnEnter()
    {
        transform.gameObject.SetActive(true);
        // The backdrop starts fully transparent, so the fade always begins from zero, even if a
        // previous exit fade was cut short.
        recttransImg.color = new Color(0, 0, 0, 0f);
        panel.localScale = Vector3.zero;
        recttransImg.DOFade(0.9f, 0.2f);
        panel.DOScale(1, 0.2f).SetUpdate(true).SetEase(Ease.OutBack).OnComplete(()=> { });
        MrAdManager.Instance.ShowBanner();
    }

    public override void OnExit()
    {
        recttransImg.DOFade(0, 0.2f);
        panel.DOScale(0, 0.2f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(() => { transform.gameObject.SetActive(false); });
        MrAdManager.Instance.CloseBanner();
    }

    void BuyBtnClick()
    {
        // Exactly ten diamonds is enough and leaves a balance of zero; otherwise only a tip is
        // shown and nothing changes.
        if (GameData.Instance.diamondsNum >= 10)
        {
            GameData.Instance.diamondsNum -= 10;
            GameData.Instance.challengTimes++;
            ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).UpdateChallenge();
            OnExit();
            GameData.Instance.SaveData();
            TipManager.ins.ShowText("购买成功");
            MrAdManager.Event("coin_ticket");
        }
        else
        {
            TipManager.ins.ShowText("钻石不足");
        }
    }
    void FreeBtnClick()
    {
        MrAdManager.Instance.ShowIncent(() =>
        {
            GameData.Instance.challengTimes++;
            ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).UpdateChallenge();
            OnExit();
            GameData.Instance.SaveData();
            MrAdManager.Event("ad_ticket");
        });

    }

    void CloseBtnClick()
    {
        OnExit();
    }
}
