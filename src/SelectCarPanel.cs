/*
 * The car picker: one SelectCarItem per car level, built when the panel is created, sharing one
 * selection marker that a tapped entry moves onto itself. OnEnter puts the marker on the car the
 * player races with. UpdateCarInfo, called by the tapped entry, makes an unlocked car the racing
 * car through GameController.UpdataCarPreView; a locked one only gets a tip and the marker goes
 * back. UnlockCar is called by Slot just before maxCarLevel rises to carId, so it lifts the locks
 * itself, of every level up to carId (a critical merge can skip levels).
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectCarPanel : BasePanel
{
    public Transform panelRoot;
    public Transform content;
    public SelectCarItem carItemPrefab;
    public GameObject selectedIMG;
    public Button closeBtn;
    public int currentCarIndex;

    List<SelectCarItem> carItems = new List<SelectCarItem>();
    CanvasGroup CG;

    private void Awake()
    {
        closeBtn.onClick.AddListener(CloseBtnClick);
        for (int level = 1; level <= 50; level++)
        {
            SelectCarItem item = Instantiate(carItemPrefab).GetComponent<SelectCarItem>();
            item.name = "Car" + level;
            item.gameObject.SetActive(true);
            item.transform.SetParent(content, false);
            item.SetInfo(level, this, selectedIMG);
            carItems.Add(item);
        }
    }

    void CloseBtnClick()
    {
        SoundControl.Instance.PlaySoundUI("umenucl01", 1f);
        OnExit();
    }

    public override void OnEnter()
    {
        gameObject.SetActive(true);
        panelRoot.localScale = Vector3.zero;
        CG = gameObject.GetOrAddComponent<CanvasGroup>();
        CG.DOKill();
        CG.alpha = 0;
        CG.DOFade(1f, 0.2f).SetUpdate(true).SetEase(Ease.Linear);
        panelRoot.DOScale(Vector3.one, 0.2f).SetUpdate(true).SetEase(Ease.OutBack);
        MarkCurrentCar();
    }

    public override void OnExit()
    {
        CG.DOKill();
        CG.DOFade(0f, 0.2f).SetUpdate(true).SetEase(Ease.InBack);
        panelRoot.DOScale(Vector3.zero, 0.2f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

    public void UpdateCarInfo()
    {
        if (currentCarIndex > GameData.Instance.maxCarLevel)
        {
            TipManager.ins.ShowText("车辆未解锁");
            MarkCurrentCar();
            return;
        }
        GameController.Instance.UpdataCarPreView(SlotManager.Instance.GetCarItemById(currentCarIndex), false);
        SoundControl.Instance.PlaySoundUI("umenucl01", 1f);
    }

    public void UnlockCar(int carId)
    {
        for (int i = 0; i < carId; i++)
        {
            carItems[i].lockIMG.SetActive(false);
            carItems[i].carImg.color = Color.white;
        }
    }

    void MarkCurrentCar()
    {
        currentCarIndex = GameController.Instance.currentCarItem.ID;
        selectedIMG.transform.AttachTo(carItems[currentCarIndex - 1].transform, true);
        selectedIMG.transform.SetAsLastSibling();
    }
}
