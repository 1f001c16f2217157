/*
 * Builds up to six promotion tiles for the "P102" style under layout. Start hides the object,
 * fetches the PromoList and either reveals it and fills the tiles or destroys it when the list is
 * empty. Each tile gets an entry through ShowIcon, a background from bgs in rotation and a random
 * player-count caption, and clicking a tile swaps its entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class P102 : MonoBehaviour
{
    private static string style = "P102";

    private PromoList promoList;

    public GameObject prefab;

    public RectTransform layout;

    public Sprite[] bgs;

    private List<PromoItem> itemList = new List<PromoItem>();

    private void Awake()
    {
        PromoData.ReportAwake(style);
    }

    //开始
    private void Start()
    {
        //开始前隐藏该层
        gameObject.SetActive(false);

        PromoList.Get(style, list =>
        {
            if (promoList == null)
            {
                promoList = list;
            }

            if (promoList.count > 0)
            {
                PromoData.ReportStart(style);
                gameObject.SetActive(true);

                // Tile count is the smaller of the list count and 6, for example 4 entries give 4
                // tiles and 9 give 6.
                for (int i = 0; i < Mathf.Min(promoList.count, 6); i++)
                {
                    GameObject go = GameObject.Instantiate<GameObject>(prefab);
                    go.transform.SetParent(layout, false);
                    go.SetActive(true);

                    PromoItem item = go.GetComponent<PromoItem>();
                    // A copy whose prefab lacks PromoItem is still parented and shown but never
                    // filled.
                    if (item != null)
                    {
                        itemList.Add(item);

                        item.style = style;
                    }
                }

                int j = 0;
                foreach (PromoItem item in itemList)
                {
                    ShowIcon(item);

                    // Backgrounds repeat in order: with 3 sprites, tiles 0 to 5 get sprites
                    // 0,1,2,0,1,2.
                    item.bgImage.sprite = bgs[j++ % bgs.Length];
                }
            }
            else
            {
                Destroy(gameObject);
            }
        });
    }

    //展示图标
    private void ShowIcon(PromoItem promoItem)
    {
        PromoData data = promoList.Load(false);
        if (data != null)
        {
            promoList.Unload(promoItem.data);

            promoItem.data = data;
            promoItem.onClick = item =>
            {
                ShowIcon(item);
            };
            promoItem.Load();

            // Gives a number from 1 to 5 in steps of 0.1: Random.value 0.37 → floor(14.8)=14 → 1.4
            // → 2.4.
            promoItem.infoText.text = (1 + Mathf.Floor(UnityEngine.Random.value * 40) / 10) + "w人在玩";

            promoItem.OnShow();
        }
    }
}
