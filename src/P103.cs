/*
 * Builds a promo panel for style "P103". It hides itself, requests that style's promo list, and
 * destroys itself if the list is empty; otherwise it instantiates up to twelve prefab items under
 * layout. Each item gets a weighted-random promo from the panel's PromoList, and clicking an item
 * swaps in a promo not currently assigned to another item.
 */
using UnityEngine;
using System.Collections.Generic;

public class P103 : MonoBehaviour
{
    static string style = "P103";
    private PromoList promoList;
    public GameObject prefab;
    public RectTransform layout;

    private List<PromoItem> itemList = new List<PromoItem>();

    void Awake()
    {
        PromoData.ReportAwake(style);
    }

    void Start()
    {
        gameObject.SetActive(false);

        PromoList.Get(style, list =>
        {
            if (promoList == null) promoList = list;
            if (promoList.count > 0)
            {
                PromoData.ReportStart(style);
                gameObject.SetActive(true);

                // The count is capped at twelve, so with 20 promos only 12 items exist and 8
                // candidates remain for click swaps.
                var count = Mathf.Min(promoList.count, 12);
                for (int i = 0; i < count; i++)
                {
                    var item = Instantiate(prefab);
                    item.transform.SetParent(layout, false);
                    item.SetActive(true);
                    var component = item.GetComponent<PromoItem>();
                    if (component != null)
                    {
                        itemList.Add(component);
                        component.style = style;
                    }
                }

                foreach (var item in itemList)
                {
                    ShowIcon(item);
                }
            }
            else
            {
                Destroy(gameObject);
            }
        });
    }

    void ShowIcon(PromoItem promoItem)
    {
        var data = promoList.Load();
        if (data != null)
        {
            // Load runs before Unload, so the promo being replaced cannot be drawn again for the
            // same item. If Load returns null, the item keeps its current promo.
            promoList.Unload(promoItem.data);
            promoItem.data = data;
            promoItem.onClick = item =>
            {
                ShowIcon(item);
            };
            promoItem.Load();
            promoItem.OnShow();
        }
    }

    public void OnClose()
    {
        gameObject.SetActive(false);
    }
}
