/*
 * Runs the grid of car slots for a merge game. It owns the slot list, lays the slots out again
 * each time one is spawned, finds empty, occupied and matching slots, and places cars or boxes
 * into randomly chosen empty slots. Awake starts repeating timers that drop boxes into empty
 * slots. Update refreshes the occupancy label, handles key shortcuts and drives the timed
 * auto-merge. Auto-merge works in steps: FindTwoSameCarItem picks a drag/drop pair and starts a
 * move animation, then AutoSlotOnDrop completes the pair or BreakAutoCompose abandons it. Static
 * GameController flags keep only one pair in progress at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SlotPanel : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake. Every lookup in this class goes through SlotPanel.Instance, so only the
    /// panel that ran Awake most recently is reachable.
    /// </summary>
    public static SlotPanel Instance = null;
    /// <summary>
    /// List order drives the layout: each spawn method places slot i by its index, so reordering
    /// this list moves slots on screen.
    /// </summary>
    public List<Slot> slotList;
    public GameObject slotPrefab;
    /// <summary>
    /// One shared effect object. playEffect moves it to each new position and restarts it, so
    /// overlapping calls cut short the previous effect.
    /// </summary>
    public GameObject effObj;
    /// <summary>
    /// Its alpha is dimmed and restored by DiplayTrashImg/RevertTrashImg, and its RectTransform is
    /// the target tested in IsOverTrash.
    /// </summary>
    public CanvasGroup trashObj;
    private RectTransform trashRectrans;
    public Sprite[] slotBoxSprites; 
    /// <summary>
    /// 垃圾桶的吃掉的动画
    /// </summary>
    public ParticleSystem[] trashPs;

    /// <summary>
    /// 插入车位的动画
    /// </summary>
    public Animation spriteAnim;
    /// <summary>
    /// Taken from the first two children of spriteAnim in Awake, so that object needs at least two
    /// children that carry an Image.
    /// </summary>
    private Image spriteLeft;
    private Image spriteRight;

    private RectTransform spriteLeftRecttrans;
    private RectTransform spriteRightRecttrans;


    /// <summary>
    /// Rebuilt on every UpdateOutccputSpeed call; it holds no state between calls.
    /// </summary>
    private List<Slot> notEmptySlotList;
    /// <summary>
    /// Static, so it outlives this component; Awake calls GameData.Instance.InitSlotPanel only
    /// while it is false.
    /// </summary>
    public static bool hasInited = false;
    /// <summary>
    /// Shared buffer between FindSelectSameSlot and StopAnimSelectSameSlot. The stop call acts on
    /// whatever the last find call stored, so the two must be called as a pair.
    /// </summary>
    private List<Slot> sameNotSelfSlots = new List<Slot>();



    private void Awake()
    {
        // Set before the timers are registered, so their callbacks' SlotPanel.Instance lookups
        // resolve to this panel.
        Instance = this;

        spriteLeft = spriteAnim.transform.GetChild(0).GetComponent<Image>();
        spriteRight = spriteAnim.transform.GetChild(1).GetComponent<Image>();

        spriteLeftRecttrans = spriteLeft.GetComponent<RectTransform>();
        spriteRightRecttrans = spriteRight.GetComponent<RectTransform>();

        trashRectrans = trashObj.GetComponent<RectTransform>();

        if (!hasInited)
        {
            GameData.Instance.InitSlotPanel();
        }


        // Timers are keyed by name with intervals of 20, 90 and 190. Each callback checks its own
        // unlock and channel conditions each time it fires, not once here.
        TimerManager.AddTimerRepeat("RandomCreateBox", 20, new TimerManager.TimerManagerHandler((args) =>
        {
            RandomCreateBox();
        }));

        TimerManager.AddTimerRepeat("SuperSupply", 90, new TimerManager.TimerManagerHandler((args) =>
        {
            SuperSupplyCreateBox();
        }));

        TimerManager.AddTimerRepeat("AddADBox", 190, new TimerManager.TimerManagerHandler((args) =>
        {
            AddADBoxCreateBox();
        }));


    }

    private void Start()
    {
        // This timer is registered only if IsOpenVIP is already true when Start runs; a later
        // change has no effect on it.
        if (HuaWeiVipController.ins.IsOpenVIP)
        {
            TimerManager.AddTimerRepeat("PayPackage", 300, new TimerManager.TimerManagerHandler((args) =>
            {
                PayPackage();
            }));
        }
    }

    /// <summary>
    /// 定时检查补偿广告车位
    /// </summary>
    public void StartCheckADCar(int boxType = 1)
    {
        // Every 0.2 the callback fills empty slots with boxType until freeCarCount owed cars are
        // placed. Example: with 5 owed and 3 empty, all 3 get boxes and the count drops to 2. On a
        // later tick with 2 or more empty slots, 2 are filled, the count becomes 0 and the timer
        // is destroyed.
        TimerManager.AddTimerRepeat("CheckADCar", 0.2f, new TimerManager.TimerManagerHandler((args) =>
        {
            List<Slot> TempEmptySlot = SlotPanel.Instance.FindEmptySlot();
            if (TempEmptySlot.Count > 0)
            {
                //如果空车位大于等于免费车的总数
                if (TempEmptySlot.Count >= GameController.Instance.freeCarCount)
                {

                    for (int i = 0; i < GameController.Instance.freeCarCount; i++)
                    {
                        TempEmptySlot[i].AddBox(boxType);
                    }
                    GameController.Instance.freeCarCount = 0;
                    // The timer is removed only here, so it keeps polling while there are fewer
                    // empty slots than owed cars.
                    TimerManager.Destroy("CheckADCar");
                }
                else
                {
                    for (int j = 0; j < TempEmptySlot.Count; j++)
                    {
                        TempEmptySlot[j].AddBox(boxType);
                    }
                    GameController.Instance.freeCarCount -= TempEmptySlot.Count;
                }
            }
        }));
    }

    /// <summary>
    /// 传入一个slot，查找其他相同的车并合并
    /// </summary>
    public void CheckCompose(Slot pickSlot)
    {
        // Scans in list order and merges only the first other slot whose car has the same ID, is
        // not ID 50, and sits within 80 units of pickSlot. Compose is called on that other slot,
        // not on pickSlot, so there is at most one merge per call.
        for (int i = 0; i < slotList.Count; i++)
        {
            if (pickSlot.isHaveCar() && slotList[i].isHaveCar()
                && (slotList[i] != pickSlot)
                && slotList[i].carItemUI.item.ID != 50
                && slotList[i].carItemUI.item.ID == pickSlot.carItemUI.item.ID
                && IsCheckSuccess(pickSlot.recttrans.anchoredPosition, slotList[i].recttrans.anchoredPosition))
            {
                slotList[i].Compose();
                break;
            }
        }
    }

    /// <summary>
    /// Straight-line distance in anchoredPosition units. Example: (0,0) and (60,50) are about 78.1
    /// apart, which is under 80 and counts as a hit.
    /// </summary>
    private bool IsCheckSuccess(Vector2 pickSlot,Vector2 otherSlot)
    {
        var vec = pickSlot - otherSlot;

        return vec.magnitude < 80f;
    }


    /// <summary>
    /// 传入一个rectransform 判断是否覆盖垃圾桶
    /// </summary>
    public bool IsOverTrash(RectTransform pickSlot)
    {
        // Both points are converted to screen pixels through Camera.main, so the 20-pixel
        // threshold covers a different share of the screen at each resolution.
        var vec = (Vector2)(Camera.main.WorldToScreenPoint(pickSlot.position) - Camera.main.WorldToScreenPoint(trashRectrans.position));

        Debug.Log("----->" + pickSlot + "[]:" + trashRectrans + "[dis]" + vec.magnitude);

        if (vec.magnitude < 20f)
            return true;
        else
            return false;
    }


    private void Update()
    {
        
        // Runs every frame, so the occupied/total label follows any change without needing an
        // explicit refresh call.
        UpdateSlotCount();
        //增加车位
        if (Input.GetKeyDown(KeyCode.K)) {
            SpawnNewSlotProFinal();
        }
        
        //生成随机新车
        if (Input.GetKeyDown(KeyCode.C)) { 
            RandomCreateCarItem();
        }
        //随机生成盲盒
        if (Input.GetKeyDown(KeyCode.B)) {
            RandomCreateBox();
        }

        if (GameController.isAutoCompose)
        {
            if (!GameController.isAutoCopmosePause)
            {
                // The countdown advances only while auto-merge is not paused. When it reaches
                // zero, merging stops and this frame's pair search is skipped.
                autoComposeTimer -= Time.deltaTime;
                if (autoComposeTimer <= 0f)
                {
                    CloseAutoCompose();
                    return;
                }
                // Called every frame, but it returns at once while a pair is still in progress.
                FindTwoSameCarItem();
            }
        }
    }



    /// <summary>
    /// 一键拖车
    /// </summary>
    public void OpenAutoCompose()
    {
        // 300 seconds of unpaused time, because Update subtracts Time.deltaTime only while the
        // pause flag is false.
        autoComposeTimer = 300;
        GameController.isAutoCompose = true;
        GameController.isAutoCopmosePause = false;
    }
    public void CloseAutoCompose()
    {
        // Clears isAutoComposing as well, so a later OpenAutoCompose does not find a stale
        // in-progress flag blocking the pair search.
        GameController.isAutoCompose = false;
        GameController.isAutoCopmosePause = true;
        GameController.isAutoComposing = false;
    }

    private void FindTwoSameCarItem()
    {
        // Only one pair at a time; the flag is cleared by TimeAction or BreakAutoCompose.
        if (GameController.isAutoComposing)
        {
            return;
        }

        // Tries ordered pairs (i, j) in index order; the first match makes i the dragged slot and
        // j the drop target. Example: slot 0 has ID 3, slot 1 is empty and slot 2 has ID 3, so
        // slot 0 is dragged onto slot 2. Because the IDs must match, the check for ID 50 on i
        // excludes j too.
        for (int i = 0; i < slotList.Count; i++)
        {
            for (int j = 0; j < slotList.Count; j++)
            {
                if (i != j && slotList[i].isHaveCar()
                   && slotList[j].isHaveCar()
                   && slotList[i].carItemUI.item.ID != 50
                   && slotList[i].carItemUI.item.ID == slotList[j].carItemUI.item.ID)
                {
                    // Set before the animation starts, so the following frames skip the search
                    // while this pair moves.
                    GameController.isAutoComposing = true;

                    autoComposeDropSlot = slotList[j];
                    autoComposeDragSlot = slotList[i];
                   
                    autoComposeDropSlot.isDrag = true;
                    SlotManager.Instance.AutoComposeMoveAnim(slotList[i].transform.position, slotList[j].transform.position);
                    
                    // The pointer handlers are invoked with null event data to reproduce a
                    // player's drag without real input.
                    slotList[i].OnDrag(null);
                    return;
                }
            }
        }
    }


    /// <summary>
    /// Plays out the drop on the stored pair in order: drop, merge on the drop slot, release it,
    /// then end the drag on the source. It needs FindTwoSameCarItem to have filled both fields
    /// first.
    /// </summary>
    public void AutoSlotOnDrop()
    {
        autoComposeDropSlot.OnDrop(null);


        autoComposeDropSlot.Compose();
        autoComposeDropSlot.OnPointerUp(null);

        autoComposeDragSlot.OnEndDrag(null);
        // The flag stays set for 0.5 seconds more, so Update cannot pick the next pair in the same
        // frames as this merge.
        StartCoroutine(TimeAction(0.5f));
    }

    private IEnumerator TimeAction(float time)
    {
        yield return new WaitForSeconds(time);
        GameController.isAutoComposing = false;
    }

    /// <summary>
    /// Cancels the pair in progress: it clears the pick state, releases both slots and clears the
    /// in-progress flag at once instead of after a delay.
    /// </summary>
    public void BreakAutoCompose()
    {
        SlotManager.Instance.IsPickedItem = false;

        autoComposeDropSlot.OnPointerUp(null);
        autoComposeDragSlot.OnPointerUp(null);
        autoComposeDragSlot.OnEndDrag(null);
        GameController.isAutoComposing = false;
        SlotManager.Instance.DropDownItem();
    }














    //  每20秒生成随机的盲盒
    private void RandomCreateBox()
    {
        // With the highest car level still at 1, no boxes are created; the three other box timers
        // check the same condition.
        if (GameData.Instance.maxCarLevel == 1)
        {
            //  没解锁的时候不生成新的怪物
            return;
        }



        List<Slot> TempEmptySlot = SlotPanel.Instance.FindEmptySlot();
        if (TempEmptySlot.Count > 0)
        {
            // Random.Range with int arguments excludes the maximum, so the index is always within
            // the empty list.
            TempEmptySlot[UnityEngine.Random.Range(0, TempEmptySlot.Count)].AddBox(1);
        }

    }


    /// <summary>
    /// 礼包生成 2020-12-27
    /// </summary>
    private void PayPackage()
    {
        // Returns early before any roll, so no package box appears while the car level is 1 or the
        // shop panel is open and active.
        if (GameData.Instance.maxCarLevel == 1)
        {
            //  没解锁的时候不生成新的怪物
            return;
        }

        GameObject go = GameObject.Find("ShopPanel(Clone)");
        if (go != null && go.activeSelf)
            return;

        List<Slot> TempEmptySlot = SlotPanel.Instance.FindEmptySlot();
        if (TempEmptySlot.Count > 0)
        {
            // A roll of 0–99 picks the box type: below 50 gives 6 (50%), 50–79 gives 7 (30%),
            // 80–94 gives 8 (15%) and 95–99 gives 9 (5%). Example: a roll of 87 gives box type 8.
            int num = UnityEngine.Random.Range(0, 100);
            if (num < 50)
            {
                TempEmptySlot[UnityEngine.Random.Range(0, TempEmptySlot.Count)].AddBox(6);             
            }
            else if (num < 80)
            {
                TempEmptySlot[UnityEngine.Random.Range(0, TempEmptySlot.Count)].AddBox(7);
            }
            else if (num < 95)
            {
                TempEmptySlot[UnityEngine.Random.Range(0, TempEmptySlot.Count)].AddBox(8);
               
            }
            else
            {
                TempEmptySlot[UnityEngine.Random.Range(0, TempEmptySlot.Count)].AddBox(9);
            }
        }
    }
    /// <summary>
    /// 补给服务器的生成，每1分半钟
    /// </summary>
    private void SuperSupplyCreateBox()
    {
        if (GameData.Instance.maxCarLevel == 1)
        {
            //  没解锁的时候不生成新的怪物
            return;
        }

        List<Slot> TempEmptySlot = SlotPanel.Instance.FindEmptySlot();
        if (TempEmptySlot.Count > 0)
        {
            // The 90-interval timer always places box type 5 into one random empty slot.
            TempEmptySlot[UnityEngine.Random.Range(0, TempEmptySlot.Count)].AddBox(5);          
        }
    }
    /// <summary>
    /// 广告生成，每190秒
    /// </summary>
    private void AddADBoxCreateBox()
    {
        if (GameData.Instance.maxCarLevel == 1)
        {
            //  没解锁的时候不生成新的怪物
            return;
        }
        // The box is placed only when TJApp.channel matches this one channel string; on any other
        // channel the timer fires and does nothing.
        if (!TJApp.channel.Equals("oppo"))
        {
            return;
        }
        List<Slot> TempEmptySlot = SlotPanel.Instance.FindEmptySlot();
        if (TempEmptySlot.Count > 0)
        {
                        
                // Uses AddADBox rather than a numbered box type.
                TempEmptySlot[UnityEngine.Random.Range(0, TempEmptySlot.Count)].AddADBox();
        }
    }


    /// <summary>
    /// 随机生成新的车
    /// </summary>
    private void RandomCreateCarItem()
    {
        List<Slot> TempEmptySlot = SlotPanel.Instance.FindEmptySlot();
        if (TempEmptySlot.Count > 0)
        {
            int TempEmptySlotIndex = UnityEngine.Random.Range(0, TempEmptySlot.Count);
            List<Slot> TempNotEmptySlot = SlotPanel.Instance.FindNotEmptySlot();
            // With more than one empty slot, it copies the highest car ID on the board. With
            // exactly one empty slot, it copies the car of a random occupied slot. Example:
            // occupied IDs 2, 4, 4 and three empty slots give a new ID 4 car.
            if (TempEmptySlot.Count > 1) //如果空车位多于1个则刷最大的车
            {
                Debug.Log(TempNotEmptySlot.Count);

                int maxID = FindMaxIdInNotEmptySlot();

                CarItem carItem = SlotManager.Instance.GetCarItemById(maxID);
                TempEmptySlot[TempEmptySlotIndex].CreateCarItem(carItem);
            }
            else
            {
                int index = UnityEngine.Random.Range(0, TempNotEmptySlot.Count);
                CarItem carItem = SlotManager.Instance.GetCarItemById(TempNotEmptySlot[index].carItemUI.item.ID);
                TempEmptySlot[TempEmptySlotIndex].CreateCarItem(carItem);
            }

            // After placing the car, it broadcasts the new total gold output so listeners can
            // refresh.
            GameController.EventDispatcher.DispatchEvent<decimal>("event_outputspeed", UpdateOutccputSpeed());
        }
        else
        {
            // When no slot is empty, nothing is created and only a tip is shown.
            TipManager.ins.ShowText("没有多余空位");
        }
    }
    /// <summary>
    /// 通过ID来选车
    /// </summary>
    public bool CreateCarItemByID(int  id)
    {
        // Places the car in a random empty slot and records that slot in currentCreateSlot. It
        // returns false and shows a tip when the board is full.
        List<Slot> TempEmptySlot = SlotPanel.Instance.FindEmptySlot();
        if (TempEmptySlot.Count > 0)
        {
            int TempEmptySlotIndex = UnityEngine.Random.Range(0, TempEmptySlot.Count);
            List<Slot> TempNotEmptySlot = SlotPanel.Instance.FindNotEmptySlot();
            if (TempEmptySlot.Count > 0) 
            {
                
                CarItem carItem = SlotManager.Instance.GetCarItemById(id);
                TempEmptySlot[TempEmptySlotIndex].CreateCarItem(carItem);
                currentCreateSlot = TempEmptySlot[TempEmptySlotIndex];
                // The last sibling renders above its siblings in Unity UI, so the new car is drawn
                // over neighbouring slots.
                currentCreateSlot.transform.SetAsLastSibling();

            }
          

            GameController.EventDispatcher.DispatchEvent<decimal>("event_outputspeed", UpdateOutccputSpeed());

            return true;
        }
        else
        {
            TipManager.ins.ShowText("没有多余空位");
            Debug.Log("");
            return false;
        }
    }

    /// <summary>
    ///判断是否有空余位置接待加速券车辆
    /// </summary>
    public bool CheckHaveEmpty()
    {
        return FindEmptySlot().Count > 0;
    }

    /// <summary>
    /// 指引用的，不消耗钱
    /// </summary>
    public bool CreateCarItemGuide(int id)
    {
        // Unlike CreateCarItemByID, this always uses the first empty slot in list order and leaves
        // currentCreateSlot unchanged.
        List<Slot> TempEmptySlot = SlotPanel.Instance.FindEmptySlot();
        if (TempEmptySlot.Count > 0)
        {
            if (TempEmptySlot.Count > 0)
            {

                CarItem carItem = SlotManager.Instance.GetCarItemById(id);
                TempEmptySlot[0].CreateCarItem(carItem);

            }
            GameController.EventDispatcher.DispatchEvent<decimal>("event_outputspeed", UpdateOutccputSpeed());

            return true;
        }
        else
        {
            TipManager.ins.ShowText("没有多余空位");
            Debug.Log("");
            return false;
        }
    }



    /// <summary>
    /// 找出所有空车位
    /// </summary>
    public List<Slot> FindEmptySlot()
    {
        // Builds a new list on each call in slotList order; it is empty when every slot is taken,
        // which is what callers check before indexing.
        List<Slot> TempList = new List<Slot>();
        foreach (Slot slot in slotList)
        {
            if (slot.isEmpty())
            {
                TempList.Add(slot);
            }
        }
        return TempList;
    }

    /// <summary>
    /// 是否有空车位
    /// </summary>
    public bool IsHaveEmptySlot()
    {
        // Stops at the first empty slot, so it does not build a list.
        foreach (Slot slot in slotList)
        {
            if (slot.isEmpty())
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// 查找拥有最小车的车位
    /// </summary>
    public Slot FindMinCarSlot()
    {
        // Starts from ID 50 and uses <=, so among equal IDs the last one wins, and IDs above 50
        // are never chosen over the first occupied slot. Example: IDs 3, 1, 1 return the third
        // slot. Indexing [0] requires at least one occupied slot.
        List<Slot> NotEmptySlot = FindNotEmptySlot();
        int minCarID = 50;
        Slot minCarSlot = NotEmptySlot[0];

        for (int i = 0; i < NotEmptySlot.Count; i++)
        {
            if (NotEmptySlot[i].carItemUI != null && NotEmptySlot[i].carItemUI.item.ID <= minCarID)
            {
                minCarID = NotEmptySlot[i].carItemUI.item.ID;
                minCarSlot = NotEmptySlot[i];
            }
        }

        return minCarSlot;
    }
    /// <summary>
    /// 查找和指定车相同ID的车位集合
    /// </summary>
    public List<Slot> FindSameSlot(CarItem item)
    {
        List<Slot> TempList = new List<Slot>();
        foreach (Slot slot in slotList)
        {
            // Occupancy here is tested by the slot having more than one child transform, not by
            // isEmpty.
            if (slot.transform.childCount > 1 && slot.GetItemId() == item.ID)
            {
                TempList.Add(slot);
            }
        }
        return TempList;
    }
    /// <summary>
    /// 如果有两个或两个以上相同的车位集合
    /// </summary>
    public List<Slot> FindSameSlot()
    {
        // Returns either an empty list or exactly two slots. Once a pair is added, the next outer
        // pass sees Count >= 2 and breaks. Example: IDs 2, 5, 2, 5 give [slot 0, slot 2]. Boxes
        // and IDs of 50 or more are skipped.
        List<Slot> TempList = new List<Slot>();
        foreach (Slot first in slotList)
        {
            if (first.isEmpty()
                || first.IsDisplayBox()
                || first.carItemUI.item.ID >= 50
                || TempList.Count >= 2)
            {
                if (TempList.Count >= 2)
                {
                    break;
                }
                continue;
            }

            foreach (Slot other in slotList)
            {
                if (other.isEmpty()
                    || other.IsDisplayBox()
                    || other == first
                    || other.GetItemId() != first.GetItemId())
                {
                    continue;
                }
                else
                {
                    if (!TempList.Contains(first))
                    {
                        TempList.Add(first);
                    }
                    TempList.Add(other);
                    break;
                }
            }
        }

        return TempList;
    }
    /// <summary>
    /// 找出所有非空的车位
    /// </summary>
    public List<Slot> FindNotEmptySlot()
    {
        // Everything FindEmptySlot leaves out, in slotList order.
        List<Slot> TempList = new List<Slot>();
        foreach (Slot slot in slotList)
        {
            if (!slot.isEmpty())
            {
                TempList.Add(slot);
            }
        }
        return TempList;
    }
    /// <summary>
    /// 非空车位找最大车ID
    /// </summary>
    public int FindMaxIdInNotEmptySlot()
    {
        // Starts at 1, so it returns 1 when no occupied slot has a car item. Example: IDs 3, 7, 2
        // return 7.
        int maxId = 1;
        List<Slot> NotEmptySlot = FindNotEmptySlot();
        for (int i = 0; i < NotEmptySlot.Count; i++)
        {
            Debug.Log(NotEmptySlot[i].gameObject.name);
            if (NotEmptySlot[i].carItemUI != null && NotEmptySlot[i].carItemUI.item.ID >= maxId)
            {
                maxId = NotEmptySlot[i].carItemUI.item.ID;
            }
        }

        return maxId;
    }

    //找相同步骤①
    public void FindSelectSameSlot(Slot slot, CarItem item)
    {
        // Clearing drops the previous set without stopping its animations, so call
        // StopAnimSelectSameSlot before searching again. The selected slot itself is excluded.
        sameNotSelfSlots.Clear();
        foreach (Slot other in slotList)
        {
            if (other.transform.childCount > 1 && other.GetItemId() == item.ID && slot != other)
            {
                sameNotSelfSlots.Add(other);
            }
        }

        for (int i = 0; i < sameNotSelfSlots.Count; i++)
        {
            sameNotSelfSlots[i].PlaySelectAnim();
        }
    }
    //找相同步骤②
    public void StopAnimSelectSameSlot()
    {
        // Stops only the slots stored by the last FindSelectSameSlot call.
        for (int i = 0; i < sameNotSelfSlots.Count; i++)
        {
            sameNotSelfSlots[i].StopSelectAnim();
        }
    }




    /// <summary>
    /// Adds a slot at scale 0.75, then repositions every slot: 2 columns up to 6 slots, 3 up to 9,
    /// 4 up to 12. Rows sit at y 203.3, -16.2 and -235.7, and a partly filled bottom row is
    /// centred. Example: with 5 slots, 0–3 form a 2×2 block and slot 4 sits at (0, -235.7).
    /// </summary>
    [System.Obsolete]

    /// <summary> 生成新的车位 </summary>
    public void SpawnNewSlot(int CarID = 0)
    {
        // The layout tables only cover 12 slots, so nothing is added past that.
        if (slotList.Count >= 12)
            return;

        GameObject insObj = Instantiate(slotPrefab);
        insObj.transform.SetParent(this.transform, false);
        insObj.transform.localScale = Vector3.one * 0.75f;
        Slot insObjSlot = insObj.GetComponent<Slot>();
        if (CarID != 0)
        {
            CarItem carItem = SlotManager.Instance.GetCarItemById(CarID);
            insObjSlot.CreateCarItem(carItem);
        }
        slotList.Add(insObjSlot);


        int TempCount = slotList.Count;
        if (TempCount <= 6)
        {
            int ColV = 2;
            int lineCount = TempCount / ColV + TempCount % ColV;

            for (int i = 0; i < slotList.Count; i++)
            {

                if (i <= 3)
                {
                    if (i <= 1)
                    {
                        // Columns are 263.6 apart, centred on 0: i = 0 gives x -131.8 and i = 1
                        // gives x 131.8.
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-131.8f + 263.6f * i, 203.3f, 0);
                    }
                    else if (i <= 3)
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-131.8f + 263.6f * (i - 2), -16.2f, 0);
                    }
                }
                else
                {
                    if (TempCount == 5)
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, -235.7f, 0f);

                    }
                    else
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-131.8f + 263.6f * (i - 4), -235.7f, 0f);
                    }

                }

            }
        }
        else if (TempCount <= 9)
        {
            int ColV = 3;
            int lineCount = 3;

            for (int i = 0; i < slotList.Count; i++)
            {
                if (i <= 5)
                {
                    if (i <= 2)
                    {
                        // With three columns the x values are -263.6, 0 and 263.6.
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-131.8f * 2f + 263.6f * i, 203.3f, 0);
                    }
                    else if (i <= 5)
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-131.8f * 2f + 263.6f * (i - 3), -16.2f, 0);
                    }

                }
                else
                {
                    if (TempCount == 7)
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -235.7f, 0f);
                    }
                    else if (TempCount == 8)
                    {
                        // With 8 slots, the bottom two are centred at x ±131.8.
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-131.8f + 263.6f * (i - 6), -235.7f, 0f);
                    }
                    else
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-131.8f * 2f + 263.6f * (i - 6), -235.7f, 0f);
                    }

                }

            }
        }
        else if (TempCount <= 12)
        {
            int ColV = 4;
            int lineCount = 3;

            for (int i = 0; i < slotList.Count; i++)
            {
                if (i <= 7)
                {
                    if (i <= 3)
                    {
                        // With four columns the x values are -395.4, -131.8, 131.8 and 395.4.
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-131.8f * 3f + 263.6f * i, 203.3f, 0);
                    }
                    else if (i <= 7)
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-131.8f * 3f + 263.6f * (i - 4), -16.2f, 0);
                    }

                }
                else
                {
                    if (TempCount == 10)
                    {
                        // With 10 slots, the bottom-row slots 8 and 9 land at x -131.8 and 131.8.
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-131.8f + 263.6f * (i - 8), -235.7f, 0f);
                    }
                    else if (TempCount == 11)
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-131.8f * 2f + 263.6f * (i - 8), -235.7f, 0f);
                    }
                    else
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-131.8f * 3f + 263.6f * (i - 8), -235.7f, 0f);
                    }

                }

            }
        }
    }


    /// <summary>
    /// Same idea at scale 0.8 with 200-unit spacing. Up to 4 slots form a 2×2 grid at y ±95; 5–6
    /// put three on top. For 7–12, the rows run down from 285 in steps of 190, and a partly filled
    /// last row is centred.
    /// </summary>
    [Obsolete]

    /// <summary> 生成新的车位 以3为一行 </summary>
    public void SpawnNewSlotPro(int CarID = 0)
    {
        if (slotList.Count >= 12)
            return;

        GameObject insObj = Instantiate(slotPrefab);
        insObj.transform.SetParent(this.transform, false);
        insObj.transform.localScale = Vector3.one * 0.8f;
        Slot insObjSlot = insObj.GetComponent<Slot>();
        if (CarID != 0)
        {
            CarItem carItem = SlotManager.Instance.GetCarItemById(CarID);
            insObjSlot.CreateCarItem(carItem);
        }
        slotList.Add(insObjSlot);
        

        int TempCount = slotList.Count;
        if (TempCount <= 4)
        {
            for (int i = 0; i < slotList.Count; i++)
            {

                if (i <= 1)
                {
                    
                      slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-100 + 200 * i, 95f, 0);                  

                }
                else if (i <= 3)
                {
                    
                    slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-100 + 200 * (i - 2), -95f, 0);
                }

            }
        }
        else if (TempCount <= 6)
        {
            for (int i = 0; i < slotList.Count; i++)
            {

                if (i <= 2)
                {

                    slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-200 + 200 * i, 95f , 0);

                }
                else
                {
                    if (TempCount == 5)
                    {
                        // With 5 slots, the bottom two sit at x -100 and 100, under a top row at
                        // -200, 0 and 200.
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-100 + 200 * (i - 3), -95f, 0);
                    }
                    else
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-200 + 200 * (i - 3), -95f, 0);
                    }

                }

            }
        }
        else if (TempCount <= 9)
        {
            for (int i = 0; i < slotList.Count; i++)
            {
                if (i <= 2)
                {

                    slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-200 + 200 * i, 285f, 0);

                }

                else if (i <= 5)
                {
                    
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-200 + 200 * (i - 3), 95, 0);
                }
                else
                {
                    if (TempCount == 7)
                    {
                        // With 7 slots, the single slot in the last row is centred at x 0.
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -95f, 0f);
                    }
                    else if (TempCount == 8)
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-100 + 200 * (i - 6), -95f, 0);
                    }
                    else
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-200 + 200 * (i - 6), -95f, 0);
                    }

                }

            }
        }
        else if (TempCount <= 12)
        {
            
            for (int i = 0; i < slotList.Count; i++)
            {
                if (i <= 2)
                {

                    slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-200 + 200 * i, 285f, 0);
                    Debug.Log("方格D数量：ID:" + i + "坐标：" + slotList[i].GetComponent<RectTransform>().anchoredPosition3D);
                }

                else if (i <= 5)
                {
                    slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-200 + 200 * (i - 3), 95f, 0);
                    Debug.Log("方格D数量：ID:" + i + "坐标：" + slotList[i].GetComponent<RectTransform>().anchoredPosition3D);
                }
                else if (i <= 8)
                {
                    slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-200 + 200 * (i - 6), -95f, 0);
                    Debug.Log("方格D数量：ID:" + i + "坐标：" + slotList[i].GetComponent<RectTransform>().anchoredPosition3D);
                }
                else
                {
                    if (TempCount == 10)
                    {
                        // With 10 slots, the tenth slot sits alone at the centre of the fourth
                        // row, y -285.
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -285f, 0f);
                    }
                    else if (TempCount == 11)
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-100 + 200 * (i - 9), -285f, 0);
                    }
                    else
                    {
                        slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-200 + 200 * (i - 9), -285f, 0);
                    }
                    Debug.Log("方格D数量：ID:" + i + "坐标：" + slotList[i].GetComponent<RectTransform>().anchoredPosition3D);
                }

            }
        }
    }

    /// <summary>
    /// 新的方式 每个4个为一行
    /// </summary>
    public void SpawnNewSlotProFinal(int carid = 0)
    {
        // Grid of four per row starting at (-320, 260), stepping 210 right and 190 down. Overage
        // is the 1-based column and LineCount the 1-based row; both reset when (i+1) % 4 == 1,
        // that is at i = 0, 4 and 8. Example: i = 5 gives row 2, column 2, at (-110, 70). Partial
        // rows are left-aligned.
        if (slotList.Count >= 12)
            return;

        GameObject insObj = Instantiate(slotPrefab);
        insObj.transform.SetParent(transform, false);
        insObj.transform.localScale = Vector3.one * 0.8f;
        Slot insObjSlot = insObj.GetComponent<Slot>();
        if (carid != 0)
        {
            CarItem carItem = SlotManager.Instance.GetCarItemById(carid);
            insObjSlot.CreateCarItem(carItem);
        }
        // Appended before the layout pass, so the new slot takes the last grid position.
        slotList.Add(insObjSlot);
       

        int TempCount = slotList.Count;
        //每行最大数量
        int MaxSlot = 4;
        int LineCount = 0;
        int Overage = 0;
        for (int i = 0; i < TempCount; i++)
        {
            Overage++;
            if ((i + 1) % MaxSlot == 1)
            {
                LineCount++;
                Overage = 1;
            }
            slotList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-320f, 260f, 0) + new Vector3(210 * (Overage - 1), -190 * (LineCount - 1), 0);
        }
    }

    public void playEffect(Vector3 pos)
    {
        // Skips the effect when the main panel's CanvasGroup is fully transparent. The cast
        // assumes GetPanel returns a MainPanel for this type.
        if (((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).mainCG.alpha == 0)
            return;
        effObj.transform.position = pos;
        // Turning it off and on again re-enables the object even if it was already active, so
        // anything that starts on enable plays again.
        effObj.gameObject.SetActive(false);
        effObj.gameObject.SetActive(true);
    }

    public void PlaySpriteAnim(Vector3 pos, CarItem carItem)
    {
        playEffect(pos);
        spriteAnim.gameObject.SetActive(true);
        spriteAnim.transform.position = pos;

      
        // Loaded from Resources by path. The width is fixed at 187 and the height keeps the
        // sprite's aspect. Example: a 200×100 sprite gives 0.5 and a size of 187×93.5.
        Sprite sprite = Resources.Load<Sprite>(carItem.SpritePath);
        spriteLeft.sprite = sprite;
        spriteRight.sprite = sprite;

        float relative = (sprite.rect.height / sprite.rect.width);
        spriteLeftRecttrans.sizeDelta = new Vector2(187, 187 * relative);
        spriteRightRecttrans.sizeDelta = new Vector2(187, 187 * relative);

        spriteAnim.Play();

        // Hides the animation object after 0.4 seconds, whatever the clip length.
        StartCoroutine(CloseSpriteAnim());
    }
    IEnumerator CloseSpriteAnim()
    {
        yield return new WaitForSeconds(0.4f);
        spriteAnim.gameObject.SetActive(false);
    }


    /// <summary> 更新金币产出速度 </summary>
    public decimal UpdateOutccputSpeed()
    {
        // Decimal sum of OutputGold_second over occupied slots; a slot with no car item adds
        // nothing. Example: cars giving 1.5 and 2 add up to 3.5.
        decimal speed = new decimal(0);
        notEmptySlotList = null;
        notEmptySlotList = SlotPanel.Instance.FindNotEmptySlot();
        foreach (Slot slot in notEmptySlotList)
        {
            if (slot.carItemUI != null && slot.carItemUI.item != null)
            {
                speed += slot.carItemUI.item.OutputGold_second;
            }
        }
        return speed;
    }


    public void DiplayTrashImg()
    {
        // Half opacity marks the trash as active; RevertTrashImg restores full opacity.
        trashObj.alpha = 0.5f;
    }
    public void RevertTrashImg()
    {
        trashObj.alpha = 1;
    }

    public void PlayTrashPs()
    {
        // Each system is activated before Play, and StopTrashPs reverses both steps in the
        // opposite order.
        for (int i = 0; i < trashPs.Length; i++)
        {
            trashPs[i].gameObject.SetActive(true);
            trashPs[i].Play();
        }
    }
    public void StopTrashPs()
    {
        for (int i = 0; i < trashPs.Length; i++)
        {
            trashPs[i].Stop();
            trashPs[i].gameObject.SetActive(false);
        }
    }

    public Text slotCount;
    /// <summary>
    /// Shows "occupied/total", for example "7/12". The text is blank when slotList is null.
    /// </summary>
    public void UpdateSlotCount()
    {
        if (slotList == null)
            slotCount.text = string.Empty;
        else
            slotCount.text = (GetNoEmptyCount()) + "/" + slotList.Count;
    }

    public int GetNoEmptyCount()
    {
        // Counts slots whose isEmpty is false; returns 0 when the list is null, matching the
        // label's null case.
        int count = 0;
        if (slotList == null)
            return 0;

        foreach (Slot item in slotList)
        {
            if (!item.isEmpty())
                count++;
        }
        return count;
    }

    
    //一键拖车的计时器 
    public float autoComposeTimer = 0;
    /// <summary>
    /// The pair chosen by FindTwoSameCarItem; AutoSlotOnDrop and BreakAutoCompose act on it and
    /// expect both fields to be set.
    /// </summary>
    private Slot autoComposeDropSlot;
    private Slot autoComposeDragSlot;
    //最近创建出来的车所在的车位
    public Slot currentCreateSlot;


}
