/*
 * Builds a horizontally scrolling promo strip for style "P104". After the style's list arrives, it
 * creates one prefab instance per promo under layout and gives each a weighted-random promo. With
 * more than four items, Update moves layout back and forth between maxLeft and maxRight at 50
 * units per second; otherwise it pins layout at maxLeft. Each frame, CheckShow compares item
 * positions with the parent's width and reports show or hide only when an item crosses that
 * boundary. The showing list holds the items currently reported as visible.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class P104 : MonoBehaviour
{
    static string style = "P104";
    private PromoList promoList;
    public GameObject prefab;
    public RectTransform layout;
    private bool scroll;
    private bool initPos;
    private bool showLeft;

    private List<PromoItem> itemList = new List<PromoItem>();
    private List<PromoItem> showing = new List<PromoItem>();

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

                for (int i = 0; i < promoList.count; i++)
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

                if (itemList.Count > 4)
                {
                    initPos = true;
                    scroll = true;
                }
            }
            else
            {
                Destroy(gameObject);
            }
        });
    }

    /// <summary>
    /// Half the amount by which layout is wider than its parent. For example, layout 1000 wide
    /// inside a parent 600 wide gives 200, and maxRight is its negative, -200, so scrolling spans
    /// 400 units.
    /// </summary>
    float maxLeft
    {
        get
        {
            return (layout.sizeDelta.x - (layout.parent as RectTransform).sizeDelta.x) / 2;
        }
    }

    float maxRight
    {
        get
        {
            return ((layout.parent as RectTransform).sizeDelta.x - layout.sizeDelta.x) / 2;
        }
    }

    void Update()
    {
        var pos = layout.localPosition;
        if (scroll)
        {
            // Waits until layout reports a positive width before placing it at maxLeft. The early
            // return also skips CheckShow on those frames.
            if (initPos)
            {
                if (layout.sizeDelta.x > 0)
                {
                    pos.x = maxLeft;
                    initPos = false;
                }
                else
                {
                    return;
                }
            }

            // Direction flips at the bounds. Starting from maxLeft, showLeft is false, so x falls
            // toward maxRight and then rises again once it reaches it.
            if (pos.x <= maxRight)
                showLeft = true;
            else if (pos.x >= maxLeft)
                showLeft = false;
            if (showLeft)
                pos.x += 50 * Time.deltaTime;
            else
                pos.x -= 50 * Time.deltaTime;
        }
        else
        {
            pos.x = maxLeft;
        }
        layout.localPosition = pos;
        CheckShow();
    }

    void ShowIcon(PromoItem promoItem)
    {
        var data = promoList.Load();
        if (data != null)
        {
            promoItem.data = data;
            promoItem.onClick = item =>
            {
                ShowIcon(item);
            };
            promoItem.Load();
        }
    }

    void CheckShow()
    {
        foreach (var item in itemList)
        {
            var offset = Mathf.Abs(item.transform.localPosition.x + layout.localPosition.x);
            var found = showing.IndexOf(item);
            // An item counts as visible while its centre is within half the parent width plus half
            // an item width of the parent's centre; for example, a parent 600 wide and an item 100
            // wide give a threshold of 350.
            if (offset < ((layout.parent as RectTransform).sizeDelta.x + (prefab.transform as RectTransform).sizeDelta.x) / 2)
            {
                if (found < 0)
                {
                    showing.Add(item);
                    item.OnShow();
                }
            }
            else
            {
                if (found >= 0)
                {
                    showing.RemoveAt(found);
                    item.OnHide();
                }
            }
        }
    }
}
