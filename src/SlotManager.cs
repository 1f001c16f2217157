/*
 * Loads the item and level tables from two Resources assets on Awake, and handles dragging an item
 * from one slot to another. Each table is a list of text rows with whitespace-separated columns.
 * Row 0 is skipped, and each remaining row becomes one list entry, looked up by a 1-based id. For
 * a drag, PickUpItem records the source slot and shows the floating pickItem. While the drag is
 * active, Update moves both the floating item and the slot with the mouse, and on release it calls
 * SlotPanel's compose check and then DropDownItem, which clears the drag state. Auto-compose moves
 * pickItem with a tween instead, and BreakAutoCompose can cancel that tween.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SlotManager : MonoBehaviour
{
    private List<CarItem> carItemList;
    private List<LevelData> levelDataList;

    #region pick
    /// <summary>
    /// Looked up lazily on first access from the GameObject named "Scripts", then cached.
    /// </summary>
    private static SlotManager _instance;
    public static SlotManager Instance
    {
        get {
            if (_instance == null)
            {
                _instance = GameObject.Find("Scripts").GetComponent<SlotManager>();
            }
            return _instance;
        }
    }
    /// <summary>
    /// The floating copy shown while dragging. PickItemUI and pickSlot hold the drag source until
    /// DropDownItem sets them back to null.
    /// </summary>
    public ItemUI pickItem;
    public ItemUI PickItemUI { get; private set; }
    public Slot pickSlot { get; private set; }
    public RectTransform canvaRecttrans;
    public Camera UICamera;
    private bool isPickedItem;
    public bool IsPickedItem
    {
        get
        {
            return isPickedItem;
        }
        set
        {
            isPickedItem = value;
        }
    }
    private bool isTrashed;
    public bool IsTrashed
    {
        get
        {
            return isTrashed;
        }
        set
        {
            isTrashed = value;
        }
    }
    #endregion

    void Awake()
    {
        ParseItemTxt();
        ParseLevelDataTxt();
    }

    void Update()
    {
        // Converts the mouse position into local coordinates of the canvas rect so the floating
        // item tracks the cursor.
        if (isPickedItem && GameController.isAutoCopmosePause)  //自动合成也可以拖
        {
            Vector2 pos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvaRecttrans, Input.mousePosition, UICamera, out pos);
            pickItem.SetLocalPosition(pos);
            // Moves the source slot along with the floating item.
            PickSlotPosition();
        }

        // The compose check must run before DropDownItem, because DropDownItem sets pickSlot to
        // null.
        if (Input.GetMouseButtonUp(0) && isPickedItem)
        {
            if (GameController.isAutoCopmosePause)
            {
                SlotPanel.Instance.CheckCompose(pickSlot);
            }
            DropDownItem();
        }  
    }

    private Tweener autoTweener;

    /// <summary>
    /// 自动移动
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    public void AutoComposeMoveAnim(Vector3 start, Vector3 end)
    {
        // Snaps to the start point before tweening. OnComplete runs only if the tween is not
        // killed, so BreakAutoCompose stops AutoSlotOnDrop from running.
        pickItem.transform.position = start;
        autoTweener = pickItem.transform.DOMove(end, 0.4f).OnComplete(delegate () {
            SlotPanel.Instance.AutoSlotOnDrop();
        });
    }

    public void BreakAutoCompose()
    {
        // Acts only while the tween is playing. A finished tween, or one never started, leaves the
        // flags unchanged.
        if (autoTweener != null && autoTweener.IsPlaying())
        {
            autoTweener.Kill();
            GameController.isAutoComposing = false;
            SlotPanel.Instance.BreakAutoCompose();
        }
    }

    static TweenCallback th;

    /// <summary>
    /// 拿起干员
    /// </summary>
    /// <param name="itemUI"></param>
    /// <param name="slot"></param>
    public void PickUpItem(ItemUI itemUI, Slot slot)
    {
        pickSlot = slot;
        PickItemUI = itemUI;
        pickItem.SetItem(itemUI);
        isPickedItem = true;
        // In auto-compose the position is not taken from the mouse, since AutoComposeMoveAnim
        // places the item.
        if(!GameController.isAutoCompose)
        {
            Vector2 pos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvaRecttrans, Input.mousePosition, UICamera, out pos);
            pickItem.SetLocalPosition(pos);
        }
        pickItem.Show();
    }

    public void PickSlotPosition()  //设置拿起slot的位置
    {
        pickSlot.transform.position = pickItem.transform.position;
        // Sets the world position first, then clamps anchoredPosition to x in [-320, 320] and y in
        // [-310, 260]. For example, (400, -500) becomes (320, -310).
        pickSlot.recttrans.anchoredPosition = new Vector2(Mathf.Clamp(pickSlot.recttrans.anchoredPosition.x, -320f, 320f), Mathf.Clamp(pickSlot.recttrans.anchoredPosition.y, -310f, 260f));
    }

    /// <summary>
    /// 拿起干员
    /// </summary>
    public void PickUpItem()
    {
        // Sets only the flag and leaves pickSlot and pickItem as they were.
        isPickedItem = true;
    }

    /// <summary>
    /// 放下
    /// </summary>
    public void DropDownItem()
    {
        if (pickSlot != null)
        {
            // A trashed slot is moved to the first sibling, so it draws behind the others, and its
            // position is reset.
            if (IsTrashed)
            {
                pickSlot.transform.SetAsFirstSibling();
                pickSlot.ResetSlotPos();
            }
            else
            {
                // Trashing happens only when isGuide is 1, the slot is over the trash, and the
                // slot is not empty. The isEmpty check below then decides whether the slot is
                // brought to the front.
                if (GameController.Instance.isGuide == 1 && SlotPanel.Instance.IsOverTrash(pickSlot.recttrans) && !pickSlot.isEmpty())
                {
                    pickSlot.TrashDestroy();
                    pickSlot.transform.SetAsFirstSibling();
                    pickSlot.ResetSlotPos();
                }
                //不为空就置顶
                if (!pickSlot.isEmpty())
                {
                    pickSlot.transform.SetAsLastSibling();
                }
            }

        }
        // Cleared even when pickSlot was null.
        isPickedItem = false;
        pickItem.Hide();
        pickSlot = null;
        PickItemUI = null;
    }

    /// <summary>
    /// 获取item
    /// </summary>
    /// <param name="id"></param>
    public CarItem GetCarItemById(int id)
    {
        // Ids are 1-based, so id 1 reads index 0. An id outside the list makes List throw
        // ArgumentOutOfRangeException.
        return carItemList[id - 1];
    }

    /// <summary>
    /// 获取关卡信息
    /// </summary>
    /// <returns>The level data by identifier.</returns>
    /// <param name="levelid">Levelid.</param>
    public LevelData GetLevelDataById(int levelid)
    {
        // Past the end this returns null. For example, with 10 entries, levelid 11 gives 10 < 10,
        // which is false, so the result is null.
        if (levelid - 1 < levelDataList.Count)
        {
            return levelDataList[levelid - 1];
        }
        return null;
    }

    private void ParseItemTxt()
    {
        carItemList = new List<CarItem>();//抽卡池子

        string[] carData = Resources.Load<CheDataAsset>("CheDataAsset").carData;
        List<string> newstring = new List<string>();
        // Copies every row except row 0.
        for (int i = 0;i != carData.Length;i++){
            if (i!=0){
                newstring.Add(carData[i]);
            }
        }
        string[] strs = newstring.ToArray();
        CarItem item = null;
        for (int i = 0; i < strs.Length; i++)
        {
            // Tabs become spaces, and RemoveEmptyEntries treats a run of separators as one.
            strs[i] = strs[i].Trim();
            strs[i] = strs[i].Replace("\t", " ");
            string[] leveltxt = strs[i].Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            decimal sellGold = new decimal(0);
            decimal buyGold = new decimal(0);
            // decimal.Parse's default style rejects exponents, so a value like "1.5e+20" is split
            // into 1.5 and 20, then computed as 1.5 × 10^20.
            if (leveltxt[26].Contains("e+"))
            {
                string[] sz = leveltxt[26].Split(new string[] { "e+" }, System.StringSplitOptions.RemoveEmptyEntries);

                sellGold = decimal.Parse(sz[0]) * (decimal)System.Math.Pow(10, int.Parse(sz[1]));
            }
            else
            {
                sellGold = decimal.Parse(leveltxt[26]);
            }

            // Same exponent handling for column 19.
            if (leveltxt[19].Contains("e+"))
            {
                string[] sz = leveltxt[19].Split(new string[] { "e+" }, System.StringSplitOptions.RemoveEmptyEntries);

                buyGold = decimal.Parse(sz[0]) * (decimal)System.Math.Pow(10, int.Parse(sz[1]));
            }
            else
            {
                buyGold = decimal.Parse(leveltxt[19]);
            }




            // Fields are read by fixed column index, so a row with fewer than 37 tokens throws.
            // Column 36 is passed both as a string and as a parsed int.
            item = new CarItem(//新建
                int.Parse(leveltxt[0]),
                leveltxt[1], //名字
                float.Parse(leveltxt[28]),//出生概率
                sellGold,//成本
                buyGold,//产值
                float.Parse(leveltxt[20]),//基础成长指数
                leveltxt[36], //role
                "",
                decimal.Parse(leveltxt[15]),
                int.Parse(leveltxt[36]),//等级
                ((leveltxt[35])),
                int.Parse(leveltxt[24]),
                int.Parse(leveltxt[17]),
                leveltxt[9],
                int.Parse(leveltxt[21]),
                int.Parse(leveltxt[22])
                );
            // List order matches asset order, which is what the id-1 lookup depends on.
            carItemList.Add(item);//添加至池子
        }
    }

    private void ParseLevelDataTxt()
    {
        levelDataList = new List<LevelData>();
        // Same row parsing as the item table, but each row yields five columns.
        string[] levelData = Resources.Load<LevelDataAsset>("LevelDataAsset").levelData;
        List<string> newstring = new List<string>();
        for (int i = 0; i != levelData.Length; i++)
        {
            if (i != 0)
            {
                newstring.Add(levelData[i]);
            }
        }
        string[] strs = newstring.ToArray();
        LevelData item = null;
        // Logs the raw row count and the count after row 0 is dropped.
        Debug.Log(levelData.Length);
        Debug.Log(newstring.Count);
        for (int i = 0; i < strs.Length; i++)
        {
            strs[i] = strs[i].Trim();
            strs[i] = strs[i].Replace("\t", " ");
            string[] leveltxt = strs[i].Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            item = new LevelData(
                int.Parse(leveltxt[0]),
                int.Parse(leveltxt[1]),
                int.Parse(leveltxt[2]),
                decimal.Parse(leveltxt[3]),
                int.Parse(leveltxt[4])
            );
            // The entry's position matches the levelid-1 lookup in GetLevelDataById.
            levelDataList.Add(item);
        }
    }
}
