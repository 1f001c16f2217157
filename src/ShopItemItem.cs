/*
 * Builds one upgrade card in the shop from an item table row and buys it. Init fills the texts and
 * price from the row, then calls SyncItemState. SyncItemState compares the row's level with the
 * highest speed or discount level stored on BuyCarManager and shows exactly one of the three state
 * buttons. Buy spends coins, raises that stored level, saves and asks the shop panel to recheck
 * every card. GetSortValue turns the state and type into a number for ordering cards.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ShopItemItem : MonoBehaviour
{
    public GameObject speed, disCount;
    public GameObject UnlockBtn, LockedBtn, UnLocked;
    public Text percent, cardName, cardDesc, price;
    /// <summary>
    /// Price in coins after scaling the table price, shared by the label and by Buy.
    /// </summary>
    public double _price;
    itemData itemData;
    public ShopItemState shopItemState;
    public enum ShopItemState
    {
        unlocked,
        locked,
        canUnLock,
    }

    public ShopItemItem Init(itemData _itemData)
    {
        itemData = _itemData;
        speed.SetActive(itemData.type == 1);
        disCount.SetActive(itemData.type == 2);
        // percent is set first because both descriptions below append its text.
        percent.text = UtilTools.StringBuilder(itemData.value + "%");
        if (itemData.type == 1)
        {
            cardName.text = UtilTools.StringBuilder("增益卡等级" + itemData.level);
            cardDesc.text = UtilTools.StringBuilder("所有车辆收益增加" + percent.text);
        }
        else
        {
            cardName.text = UtilTools.StringBuilder("打折卡等级" + itemData.level);
            cardDesc.text = UtilTools.StringBuilder("所有车辆价格减少" + percent.text);
        }
        // The table price counts units of 10000 coins, so a row price of 1.5 gives 15000, shown as
        // 15.00k.
        _price = itemData.price * 10000f;
        price.text = NumToString(_price);

        SyncItemState();
        gameObject.SetActive(true);
        return this;
    }

    /// <summary>
    /// Example with a stored max level of 3: level 3 or lower is unlocked, level 4 can be unlocked,
    /// and level 5 and up stay locked. Types other than 1 are compared with the discount level.
    /// </summary>
    public void SyncItemState()
    {
        if (itemData.type == 1)
        {
            if (itemData.level <= BuyCarManager.Instance.MaxSpeedlevel)
            {
                shopItemState = ShopItemState.unlocked;
            }
            else if (itemData.level == BuyCarManager.Instance.MaxSpeedlevel + 1)
            {
                shopItemState = ShopItemState.canUnLock;
            }
            else
            {
                shopItemState = ShopItemState.locked;
            }
        }
        else
        {
            if (itemData.level <= BuyCarManager.Instance.MaxDiscountlevel)
            {
                shopItemState = ShopItemState.unlocked;
            }
            else if (itemData.level == BuyCarManager.Instance.MaxDiscountlevel + 1)
            {
                shopItemState = ShopItemState.canUnLock;
            }
            else
            {
                shopItemState = ShopItemState.locked;
            }
        }

        UnlockBtn.gameObject.SetActive(shopItemState == ShopItemState.canUnLock);
        LockedBtn.gameObject.SetActive(shopItemState == ShopItemState.locked);
        UnLocked.gameObject.SetActive(shopItemState == ShopItemState.unlocked);
    }

    private string NumToString(decimal num)
    {
        string temp = string.Empty;
        if (num < 1000)
        {
            temp = num.ToString("f0");
        }
        else if (num < 1000 * 1000)
        {
            temp = (num / 1000).ToString("f2") + "k";
        }
        else if (num < 1000 * 1000 * 1000)
        {
            temp = (num / (1000 * 1000)).ToString("f2") + "m";
        }
        else if (num < (decimal)1000 * 1000 * 1000 * 1000)
        {
            temp = (num / ((decimal)1000 * 1000 * 1000)).ToString("f2") + "b";
        }
        else if (num < (decimal)1000 * 1000 * 1000 * 1000 * 1000)
        {
            temp = (num / ((decimal)1000 * 1000 * 1000 * 1000)).ToString("f2") + "t";
        }
        else
        {
            temp = 999.ToString("f2") + "t";
        }
        return temp;
    }

    /// <summary>
    /// Scales by powers of 1000 and keeps two decimals: 2500000 gives 2.50m and 999 gives 999.
    /// Anything from 10^15 up is shown as the fixed cap 999.00t.
    /// </summary>
    private string NumToString(double num)
    {
        string temp = string.Empty;
        if (num < 1000)
        {
            temp = num.ToString("f0");
        }
        else if (num < 1000 * 1000)
        {
            temp = (num / 1000).ToString("f2") + "k";
        }
        else if (num < 1000 * 1000 * 1000)
        {
            temp = (num / (1000 * 1000)).ToString("f2") + "m";
        }
        else if (num < (double)1000 * 1000 * 1000 * 1000)
        {
            temp = (num / ((double)1000 * 1000 * 1000)).ToString("f2") + "b";
        }
        else if (num < (double)1000 * 1000 * 1000 * 1000 * 1000)
        {
            temp = (num / ((double)1000 * 1000 * 1000 * 1000)).ToString("f2") + "t";
        }
        else
        {
            temp = 999.ToString("f2") + "t";
        }
        return temp;
    }

    public void Buy()
    {
        // Paying exactly the price is allowed, and a shortfall only shows a tip and changes
        // nothing.
        if (_price > GameData.Instance.coinNum)
        {
            TipManager.ins.ShowText("金币不足");
            return;
        }
        GameData.Instance.coinNum -= _price;
        itemData.active = "1";
        if (itemData.type == 1)
        {
            // Setting the level to this row's level makes all lower levels count as unlocked in
            // SyncItemState.
            BuyCarManager.Instance.MaxSpeedlevel = itemData.level;
            BuyCarManager.Instance.SyncSpeed();
        }
        else
        {
            BuyCarManager.Instance.MaxDiscountlevel = itemData.level;
            BuyCarManager.Instance.SyncDisCount();
        }
        // Saves the coin total and level. The panel refresh then rechecks all cards, so buying
        // level 4 turns the level-5 card of the same type from locked to canUnLock.
        GameData.Instance.SaveData();
        ((ShopPanel)UIManager.Instance.GetPanel(PanelType.ShopPanel)).RefreshItemState();
    }

    /// <summary>
    /// Buyable cards get 0 or 1, locked cards 2 or 3, and owned cards 4 or 5 plus their level, so
    /// an owned type-1 level 2 and an owned type-2 level 1 both give 6. Within each state, speed
    /// cards get the lower value.
    /// </summary>
    public int GetSortValue()
    {
        if (shopItemState == ShopItemState.canUnLock)
        {
            if (itemData.type == 1)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
        else if (shopItemState == ShopItemState.locked)
        {
            if (itemData.type == 1)
            {
                return 2;
            }
            else
            {
                return 3;
            }
        }
        else if (shopItemState == ShopItemState.unlocked)
        {
            if (itemData.type == 1)
            {
                return 4 + itemData.level;
            }
            else
            {
                return 5 + itemData.level;
            }
        }
        return -1;
    }

}
