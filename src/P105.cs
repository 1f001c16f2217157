/*
 * Drives a slide-out promo drawer for style "P105". After the style's list arrives, it creates up
 * to twelve prefab items under layout, each given a weighted-random promo and a background cycled
 * from bgs. Show and Hide only set targetX and report visibility for every item. Update then
 * slides move toward targetX, and the show and hide buttons swap back once move returns to x = 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class P105 : MonoBehaviour
{
    static string style = "P105";
    private PromoList promoList;
    public GameObject prefab;
    public RectTransform layout;
    public Transform move;
    public GameObject show;
    public GameObject hide;
    public Sprite[] bgs;

    private List<PromoItem> itemList = new List<PromoItem>();
    private float maxX = 640f;
    private float targetX;

    void Awake()
    {
        PromoData.ReportAwake(style);
    }

    void Start()
    {
        // When the show button's parent is mirrored horizontally, the drawer slides the other way,
        // to -640.
        if (show.transform.parent.localScale.x < 0)
            maxX = -maxX;

        gameObject.SetActive(false);

        PromoList.Get(style, list =>
        {
            if (promoList == null) promoList = list;
            if (promoList.count > 0)
            {
                PromoData.ReportStart(style);
                gameObject.SetActive(true);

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

                var index = 0;
                foreach (var item in itemList)
                {
                    ShowIcon(item);
                    // Backgrounds repeat in order, so with three sprites, five items get indices
                    // 0, 1, 2, 0, 1.
                    item.bgImage.sprite = bgs[index++ % bgs.Length];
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
            promoList.Unload(promoItem.data);
            promoItem.data = data;
            promoItem.onClick = item =>
            {
                ShowIcon(item);
            };
            promoItem.Load();
        }
    }

    public void Show()
    {
        targetX = maxX;
        show.SetActive(false);
        hide.SetActive(true);
        foreach (var item in itemList)
        {
            item.OnShow();
        }
    }

    public void Hide()
    {
        targetX = 0;
        foreach (var item in itemList)
        {
            item.OnHide();
        }
    }

    void Update()
    {
        if (move.localPosition.x != targetX)
        {
            // delta is reused as the next x. It advances 3000 units per second toward targetX
            // without passing it; at a deltaTime of 0.02 that is 60 units per frame, so 640 takes
            // about eleven frames.
            var delta = targetX - move.localPosition.x;
            var offset = 3000 * Time.deltaTime;
            if (delta > 0)
            {
                delta = Mathf.Min(move.localPosition.x + offset, targetX);
            }
            else
            {
                delta = Mathf.Max(move.localPosition.x - offset, targetX);
            }
            // Assigning a Vector2 sets y and z of move to zero on every step.
            move.localPosition = new Vector2(delta, 0);

            if (move.localPosition.x == 0)
            {
                show.SetActive(true);
                hide.SetActive(false);
            }
        }
    }
}
