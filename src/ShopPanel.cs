/*
 * The shop tab, opened under MainPanel's panelParent: one ShopCarItem card per car level 1..50 and
 * one ShopItemItem upgrade card per itemData row, built once when the panel is created. Like the
 * lottery tab it only shows and hides itself. Each time it is shown, and after a purchase or a
 * coin change, RefreshItemState re-syncs every card (prices, locks, affordability) and puts the
 * upgrade cards in GetSortValue order: buyable first, then locked, then owned.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShopPanel : BasePanel
{
    public Transform carContent;
    public Transform itemContent;
    public ShopCarItem carItemPrefab;
    public ShopItemItem itemItemPrefab;

    List<ShopCarItem> carItems = new List<ShopCarItem>();
    /// <summary>
    /// Kept in table order; the sort only moves the cards' siblings, so equal sort values keep it.
    /// </summary>
    List<ShopItemItem> itemItems = new List<ShopItemItem>();

    private void Awake()
    {
        for (int level = 1; level <= 50; level++)
        {
            ShopCarItem item = Instantiate(carItemPrefab).GetComponent<ShopCarItem>();
            item.name = "Car" + level;
            item.transform.SetParent(carContent, false);
            carItems.Add(item.Init(level));
        }
        foreach (itemData row in Table<itemData>.values)
        {
            ShopItemItem item = Instantiate(itemItemPrefab).GetComponent<ShopItemItem>();
            item.name = "Item" + row.id;
            item.transform.SetParent(itemContent, false);
            itemItems.Add(item.Init(row));
        }
    }

    private void OnEnable()
    {
        RefreshItemState();
    }

    public override void OnEnter()
    {
        gameObject.SetActive(true);
    }

    public override void OnExit()
    {
        gameObject.SetActive(false);
    }

    public override void UpdateCoin(double coin)
    {
        if (gameObject.activeInHierarchy)
        {
            RefreshItemState();
        }
    }

    public void RefreshItemState()
    {
        foreach (ShopCarItem item in carItems)
        {
            item.SyncItemState();
        }
        foreach (ShopItemItem item in itemItems)
        {
            item.SyncItemState();
        }
        foreach (ShopItemItem item in itemItems.OrderBy(i => i.GetSortValue()).ToList())
        {
            item.transform.SetAsLastSibling();
        }
    }
}
