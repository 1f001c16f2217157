/*
 * The "super supply" gift from a type 5 slot box, built like AirBagPanel but giving both of the
 * airbag's gifts at once: four ad-car boxes and the x5 income boost, for five diamonds or a
 * rewarded ad. OnEnter animates the panel in and shows the banner, OnExit animates it out. The
 * Closing flag keeps clicks from claiming twice during the 0.2 second exit animation.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SuperAirPanel : BasePanel
{
    public Button rewardBtn;
    public Button freeBtn;
    public Button closeBtn;
    public Transform panelRoot;

    CanvasGroup CG;
    bool Closing;

    private void Awake()
    {
        closeBtn.onClick.AddListener(CloseBtnClick);
        rewardBtn.onClick.AddListener(RewardBtnClick);
        freeBtn.onClick.AddListener(FreeBtnClick);
    }

    void CloseBtnClick()
    {
        SoundControl.Instance.PlaySoundUI("umenucl01", 1f);
        OnExit();
    }

    public override void OnEnter()
    {
        SoundControl.Instance.PlaySoundUI("level_up", 1f);
        gameObject.SetActive(true);
        panelRoot.localScale = Vector3.zero;
        CG = gameObject.GetOrAddComponent<CanvasGroup>();
        CG.DOKill();
        CG.alpha = 0;
        CG.DOFade(1, 0.2f).SetUpdate(true).SetEase(Ease.Linear);
        panelRoot.DOScale(Vector3.one, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);

        Closing = false;
        GameController.Instance.AdObjActive(freeBtn.gameObject);
        MrAdManager.Instance.ShowBanner();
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
        panelRoot.DOScale(Vector3.zero, 0.2f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(() =>
        {
            gameObject.SetActive(false);
            Closing = false;
        });
        MrAdManager.Instance.CloseBanner();
    }

    void RewardBtnClick()
    {
        if (Closing)
        {
            return;
        }
        if (GameData.Instance.diamondsNum < 5)
        {
            TipManager.ins.ShowText("钻石不足");
            return;
        }
        GameData.Instance.diamondsNum -= 5;
        GetGift();
    }

    void FreeBtnClick()
    {
        if (Closing)
        {
            return;
        }
        MrAdManager.Instance.ShowIncent(GetGift);
    }

    void GetGift()
    {
        SoundControl.Instance.PlaySoundUI("GetAward", 1f);
        GameController.Instance.AddFreeCar(4, 2);
        GameController.Instance.Addup5SpeedTime();
        GameData.Instance.SaveData();
        OnExit();
    }
}
