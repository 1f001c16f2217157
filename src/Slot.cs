/*
 * Manages one grid slot that holds at most one car, a reward box or an ad box, and handles
 * dragging, trashing and merging its car. OnDrag hands the car to SlotManager's pick state, OnDrop
 * on a trash slot sells the picked car, and Compose upgrades this slot's car after a short delay
 * while removing the picked one. Boxes arrive through AddBox or AddADBox and become cars or panels
 * in ClickBox. getUpgradeNum decides how many levels a merge gains, using static counters shared
 * by every slot.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using System;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;

public class Slot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler, IPointerDownHandler, IDragHandler, IDropHandler, IEndDragHandler
{
    [HideInInspector]
    public RectTransform recttrans;
    public GameObject carItemPrefab;
    public ItemUI carItemUI;
    public Image slotSelectImg;
    public bool isDrag = false;
    public bool isTrash = false;
    /// <summary>
    /// Box type set in AddBox; ClickBox reads it to decide what the box gives.
    /// </summary>
    private int currentBoxType = 1;

    Tweener selectImgTweener;
    public Button Box;
    public Image boxImg;
    public Transform boxStart;
    public Transform boxEnd;
    public GameObject adBox;
    public Text adCloseCount;

    /// <summary>
    /// True from the start of a merge until its delayed upgrade completes; blocks dragging and a
    /// second merge on this slot.
    /// </summary>
    private bool isCombining = false;
    
    void Awake()
    {
        recttrans = GetComponent<RectTransform>();
    }
    void Start()
    {
        // A looping yoyo fade for the highlight, kept alive and paused so PlaySelectAnim can
        // restart it any number of times.
        selectImgTweener = slotSelectImg.DOFade(1, 0.8f).SetEase(Ease.Linear)
            .SetLoops(-1, LoopType.Yoyo);

        selectImgTweener.SetAutoKill(false);
        selectImgTweener.Pause();
        if (Box != null)
        {
            Box.gameObject.SetActive(false);
        }
    }

    public void AddBox(int boxType = 1)
    {
        currentBoxType = boxType;
        boxImg.sprite = SlotPanel.Instance.slotBoxSprites[boxType - 1];
        Box.transform.position = boxStart.position;
        Box.GetComponent<Animator>().enabled = false;
        // As the last sibling this slot draws above its neighbours, so the arriving box is not
        // covered.
        transform.SetAsLastSibling();
        Box.gameObject.SetActive(true);
        Box.transform.DOMove(boxEnd.transform.position, 0.2f).OnComplete(() =>
         {
             Box.transform.position = boxEnd.transform.position;
             Box.GetComponent<Animator>().enabled = true;
             // Only types 1 to 4 open by themselves after a delay of 10; the timer name includes
             // the instance ID so ClickBox can cancel this slot's timer alone.
             if (boxType < 5) {
             //延时打开
             TimerManager.AddDelayTimer("DelayOpen" + gameObject.GetInstanceID(), 10, (args) => { ClickBox(); });
             }
         });
    }

    public void AddADBox()
    {
        adBox.transform.position = boxStart.position;
        adBox.GetComponent<Animator>().enabled = false;
        adBox.gameObject.SetActive(true);

        // If the ad has no fill, the box is hidden and its countdown timer is cancelled.
        native.nofillCallback = () =>
        {
            adBox.gameObject.SetActive(false);
            TimerManager.Destroy("DelayClose" + gameObject.GetInstanceID());
        };
        adBox.transform.DOMove(boxEnd.transform.position, 0.2f).OnComplete(() =>
        {
            adBox.transform.position = boxEnd.transform.position;
            adBox.GetComponent<Animator>().enabled = true;
            //延时销毁
            int closeCount = 9;
            adCloseCount.text=closeCount.ToString();
            // The counter starts at 9 and each tick lowers it by one; the box hides when it
            // reaches 0.
            TimerManager.AddTimerCount("DelayClose" + gameObject.GetInstanceID(), 9, (count, args) => {
                closeCount--;
                adCloseCount.text = closeCount.ToString();
                if (closeCount==0)
                {
                    adBox.gameObject.SetActive(false);
                }
            });
        });
    }
    public nativeTest native;
    public void ClickADBox()
    {
        adBox.gameObject.SetActive(false);
        native.OnClick();
    }
    public void ClickBox()
    {
        // Cancels the auto-open timer so it cannot open the box again after this click.
        TimerManager.Destroy("DelayOpen" + gameObject.GetInstanceID());
        Box.gameObject.SetActive(false);
        if (currentBoxType < 5)
        {
            CarItem carItem = null;
            // Types 1 and 3 give a car from GetFreeCarID, types 2 and 4 one from GetADCarID; types
            // 5 to 9 open panels instead, with type 5 checked last.
            if (currentBoxType == 1 || currentBoxType == 3)
            {
                carItem = SlotManager.Instance.GetCarItemById(BuyCarManager.Instance.GetFreeCarID());
            }
            else
            {
                carItem = SlotManager.Instance.GetCarItemById(BuyCarManager.Instance.GetADCarID());
            }
            CreateCarItem(carItem);
            transform.SetAsLastSibling();
        }
        else if (currentBoxType == 6)
        {

            UIManager.Instance.GetPanel(PanelType.NewPackagePanel).OnEnter();
        }
        else if (currentBoxType == 7)
        {
            UIManager.Instance.GetPanel(PanelType.FuHuoPanel).OnEnter();
        }
        else if (currentBoxType == 8)
        {
            UIManager.Instance.GetPanel(PanelType.OnVocationPackage).OnEnter();
        }
        else if (currentBoxType == 9)
        {
            UIManager.Instance.GetPanel(PanelType.SuperPackage).OnEnter();
        }
        else if (currentBoxType == 5)
        {
            UIManager.Instance.GetPanel(PanelType.SuperAirPanel).OnEnter();
        }
        SlotPanel.Instance.playEffect(transform.position);
        SoundControl.Instance.PlaySoundUI("Merge", 1);
    }

    /// <summary>
    /// 判断插槽是否为空
    /// </summary>
    /// <returns></returns>
    public bool isEmpty()
    {
        // A slot counts as empty only with no car and neither box showing; a slot with no Box
        // assigned never counts as empty, so CreateCarItem never fills it.
        if (carItemUI == null && Box != null)
        {
            if (!Box.gameObject.activeInHierarchy && !adBox.gameObject.activeInHierarchy)
            {
                return true;
            }
        }
        return false;
    }

    public bool isHaveCar()
    {
        return carItemUI != null;
    }

    /// <summary>
    /// 是否显示宝箱
    /// </summary>
    /// <returns></returns>
    public bool IsDisplayBox()
    {
        if (Box != null)
        {
            if (Box.gameObject.activeInHierarchy || adBox.gameObject.activeInHierarchy)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 获得物品的ID，没物品返回-1
    /// </summary>
    /// <returns></returns>
    public int GetItemId()
    {
        if (carItemUI != null)
        {
            return carItemUI.item.ID;
        }
        return -1;
    }
    /// <summary>
    /// 创建CARITEM
    /// </summary>
    public void CreateCarItem(CarItem item)
    {
        // Placement is refused and only logged whenever isEmpty is false, including while a box is
        // showing.
        if (isEmpty())
        {
            GameObject go = GameObject.Instantiate(carItemPrefab);
            go.transform.SetParent(this.transform, false);
            go.transform.localPosition = Vector3.zero;
            go.GetComponent<ItemUI>().SetItem(item);
            carItemUI = go.GetComponent<ItemUI>();
        }
        else
        {
            Debug.Log("位置已被占用，创建失败");
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        // isDrag makes pickup happen once per drag, and a car in the middle of a merge cannot be
        // picked up.
        if (carItemUI != null && !isDrag && !isCombining)
        {
            isDrag = true;
            SlotManager.Instance.PickUpItem(carItemUI, this);
            if (!GameController.isAutoCompose)
            {
                SlotPanel.Instance.FindSelectSameSlot(this, carItemUI.item);
            }
            carItemUI.PickedState();
            SlotPanel.Instance.RevertTrashImg();
            SlotManager.Instance.IsTrashed = false;
        }
    }

    public void OnDrop(PointerEventData eventData)
    {
        if (SlotManager.Instance.IsPickedItem)//如果拾取住车辆
        {
            // Only a trash slot acts here: it sells the picked car when it holds no car, or holds
            // one with a different ID.
            if (carItemUI == null)//如果车辆为空
            {
                if (isTrash)//如果是垃圾桶
                {
                    TrashDestroy();
                }
            }
            else if (carItemUI.item.ID != SlotManager.Instance.PickItemUI.item.ID && isTrash)//如果是垃圾桶
            {
                TrashDestroy();
            }
        }
        SlotPanel.Instance.StopAnimSelectSameSlot();
    }

    /// <summary>
    /// 垃圾桶销毁
    /// </summary>
    public void TrashDestroy()
    {
        Debug.Log("销毁");
        // Works on the picked slot, not this one: pays that car's Sell_Gold, destroys it, then
        // recalculates output speed for the smaller grid.
        GameData.Instance.OutputCoin(SlotManager.Instance.pickSlot.carItemUI.item.Sell_Gold);
        GameController.EventDispatcher.DispatchEvent<double>("event_updatecoin", GameData.Instance.coinNum);
        Destroy(SlotManager.Instance.pickSlot.carItemUI.gameObject);
        SlotManager.Instance.pickSlot.carItemUI = null;
        SlotPanel.Instance.PlayTrashPs();
        GameController.EventDispatcher.DispatchEvent<decimal>("event_outputspeed", SlotPanel.Instance.UpdateOutccputSpeed());
        SoundControl.Instance.PlaySoundUI("BuyCar", 1);
        SlotManager.Instance.IsTrashed = true;

    }

    /// <summary>
    /// 车辆合成
    /// </summary>
    public void Compose()
    {
        Debug.Log("+++>:开始合成");
        // Merging needs a target below ID 50, a target that is not the dragged car itself and no
        // merge already running here.
        if (this.carItemUI.item.ID < 50 && this.carItemUI != SlotManager.Instance.PickItemUI && !isCombining)
        {
            isCombining = true;
            //开始摁钮不可装备
            ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).startBtn.interactable = false;
            SlotPanel.Instance.PlaySpriteAnim(carItemUI.transform.position, this.carItemUI.item);
            GameController.EventDispatcher.DispatchEvent<int>("event_getexp", this.carItemUI.item.Merge_Exp);
            if (carItemUI.item.ID + 1 > 2)
            {
                GameController.EventDispatcher.DispatchEvent<int>("event_updatemission", carItemUI.item.ID + 1);
            }
            GameController.EventDispatcher.DispatchEvent<int>("event_updatemission", 1); //任务经营

            // The tween on a throwaway int acts as a 0.4 second delay; the upgrade, output
            // recalculation and save all happen in its completion.
            int timer = 0;
            DOTween.To(() => timer, x => timer = x, 1, 0.4f).OnComplete(()=> {
                carItemUI.SetItem(SlotManager.Instance.GetCarItemById(carItemUI.item.ID + getUpgradeNum(carItemUI.item.ID)));
                GameController.EventDispatcher.DispatchEvent<decimal>("event_outputspeed", SlotPanel.Instance.UpdateOutccputSpeed());
                // Reaching a level above the saved maximum unlocks it: the preview, car selection,
                // maxCarLevel and the new-car panel all update.
                if (carItemUI.item.ID > GameData.Instance.maxCarLevel)
                {
                    GameController.Instance.UpdataCarPreView(carItemUI.item, false);

                    //解锁一个车辆
                    if (UIManager.Instance.IsGetPanel(PanelType.SelectCarPanel))
                    {
                        ((SelectCarPanel)UIManager.Instance.GetPanel(PanelType.SelectCarPanel)).UnlockCar(carItemUI.item.ID);
                    }
                    GameData.Instance.maxCarLevel = carItemUI.item.ID;
                    RedPointManager.Instance.SyncPointState(RedPointManager.PointType.freeShop);
                    UIManager.Instance.GetPanel(PanelType.NewCarPanel).OnEnter();
                    ((NewCarPanel)UIManager.Instance.GetPanel(PanelType.NewCarPanel)).SetNewCar(SlotManager.Instance.GetCarItemById(carItemUI.item.ID));

                }
                GameData.Instance.SaveData();
                //开始按钮可以装备
                ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).startBtn.interactable = true;
                isCombining = false;
            } );

            // A merge while the guide is unfinished ends it, returning the guide's slots to the
            // grid.
            if (GameController.Instance.isGuide == 0)
            {
                GameController.Instance.guidePanelB.EndGuide();
            }
            if (SlotManager.Instance.pickSlot != null)
            {
                // The dragged car is removed right away, before the delayed upgrade of this slot's
                // car.
                SlotManager.Instance.pickSlot.DestroyCarItemUI();
            }
            SoundControl.Instance.PlaySoundUI("Merge", 1);
            
            transform.SetAsLastSibling();
        }
        else
        {
            // The tip is skipped when the target is the dragged car itself.
            if (carItemUI != SlotManager.Instance.PickItemUI)
            {
                TipManager.ins.ShowText("无法合成更高等级车辆");
            }
            Debug.Log("已是最高级车辆，无法合成更高等级车辆");

        }
        // Runs in both branches, so the pick state ends whether or not the merge happened.
        SlotManager.Instance.DropDownItem(); //更新UI
    }

    public void ResetSlotPos()
    {
        recttrans.anchoredPosition = Vector2.zero;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Only real pointer events (non-null eventData) pause and break auto-compose; OnPointerUp
        // resumes it under the same check.
        if (eventData != null && GameController.isAutoCompose)
        {
            GameController.isAutoCopmosePause = true;
            SlotManager.Instance.BreakAutoCompose();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {

    }

    public void OnPointerExit(PointerEventData eventData)
    {

    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData != null && GameController.isAutoCompose)
        {
            GameController.isAutoCopmosePause = false;
        }
        if (carItemUI != null)
        {
            isDrag = false;
            carItemUI.RevertPickState();
            SlotPanel.Instance.DiplayTrashImg();

        }
    }

    public void ResetPosItemUI()
    {
        if (carItemUI != null)
        {
            carItemUI.transform.SetParent(this.transform, false);
            carItemUI.transform.localPosition = Vector3.zero;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDrag = false;

        SlotPanel.Instance.StopAnimSelectSameSlot();
    }

    /// <summary>
    /// 删除插槽车辆
    /// </summary>
    public void DestroyCarItemUI()
    {
        if (!isEmpty())
        {
            // Destroyed immediately so carItemUI is null within this frame; the slot then moves to
            // the first sibling, drawn beneath the others.
            DestroyImmediate(carItemUI.gameObject);
            carItemUI = null;
            transform.SetAsFirstSibling();
        }
    }

    /// <summary>
    /// 播放选中的动画
    /// </summary>
    public void PlaySelectAnim()
    {
        selectImgTweener.Restart();
    }

    /// <summary>
    /// 暂停选中的动画
    /// </summary>
    public void StopSelectAnim()
    {
        selectImgTweener.Pause();
        // Pausing leaves the image at whatever alpha the fade had reached, so it is cleared to
        // transparent.
        slotSelectImg.color = new Color(1, 1, 1, 0f);
    }

    /// <summary>
    /// Pity counter shared by all slots: it grows by baseTimes on each non-crit merge, and 100 or
    /// more forces the next crit check to succeed.
    /// </summary>
    public static int basevalue = 0;
    public static int baseTimes = 1;
    /// <summary>
    /// Remaining boosted merges; while above 0, each merge uses one and triples both pity gain and
    /// crit rate.
    /// </summary>
    public static int goldNum = 0;
    float critRate;
    public int getUpgradeNum(int currentID)
    {
        if (goldNum > 0)
        {
            goldNum--;
            baseTimes = 3;
            critRate = 6f;
        }
        else
        {
            baseTimes = 1;
            critRate = 2f;
        }

        // Cars within 3 levels of the highest unlocked one never crit; they gain 1 level and still
        // add to the pity counter.
        if (GameData.Instance.maxCarLevel - currentID <= 3)
        {
            basevalue += baseTimes;
            ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).UpdateCritRateState();
            Debug.Log("暴击车辆保底值：" + basevalue);
            return 1;
        }
        if (CanCrit(currentID))
        {
            int critRoll = UnityEngine.Random.Range(0, 100);
            int upgradeNum;
            // A crit jumps close to the top: gap−2 with 65%, gap−1 with 30%, the full gap with 5%;
            // with maxCarLevel 30 and currentID 10 the result is ID 28, 29 or 30.
            if (critRoll < 65)
            {
                upgradeNum = GameData.Instance.maxCarLevel - currentID - 2;
            }
            else if (critRoll < 95)
            {
                upgradeNum = GameData.Instance.maxCarLevel - currentID - 1;
            }
            else
            {
                upgradeNum = GameData.Instance.maxCarLevel - currentID;
            }
            ((CritPanel)UIManager.Instance.GetPanel(PanelType.CritPanel)).TriggerCritCar(currentID, upgradeNum + currentID);
            ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).UpdateCritRateState();    //更新暴击进度条
            Debug.Log("暴击车辆：" + upgradeNum);
            Debug.Log("暴击车辆保底值：" + basevalue);
            return upgradeNum;
        }
        else
        {
            return 1;
        }
    }

    public bool CanCrit(int currentID)
    {
        if (basevalue >= 100)
        {
            basevalue = 0;
            return true;
        }
        int critRoll = UnityEngine.Random.Range(0, 100);
        // The chance is critRate% scaled by (60 − gap)/60: critRate 2 and gap 20 give about 1.33%,
        // which the integer roll 0–99 meets only at 0 and 1.
        if (critRoll / 100f < critRate / 100f * (60 - (GameData.Instance.maxCarLevel - currentID)) / 60f)
        {
            basevalue = 0;
            return true;
        }
        else
        {
            // A miss adds baseTimes to the pity counter; any crit resets it to 0.
            basevalue += baseTimes;
            ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).UpdateCritRateState();    //更新暴击进度条
            Debug.Log("暴击车辆保底值：" + basevalue);
            return false;
        }
    }
}
