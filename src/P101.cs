/*
 * Shows one promotion icon for the "P101" style. Start hides the object, fetches the PromoList and
 * either reveals it and shows an entry, or destroys it when the list is empty. Every 30 seconds,
 * and on each click, ShowIcon swaps in the next entry and releases the previous one. When shake is
 * set, Update wobbles the icon in a repeating cycle.
 */
using DG.Tweening;
using UnityEngine;

public class P101 : MonoBehaviour
{
    private static string style = "P101";

    /// <summary>
    /// Static, so every P101 instance shares the list stored by the first callback that arrives;
    /// later callbacks keep using that first list.
    /// </summary>
    private static PromoList promoList;

    public PromoItem promoItem;

    public bool shake = false;

    private void Awake()
    {
        PromoData.ReportAwake(style);

        promoItem.style = style;
    }

    private void OnDestroy()
    {
        if (promoList != null)
        {
            promoList.Unload(promoItem.data);
        }
    }

    // Use this for initialization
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

                //显示图标
                ShowIcon();
            }
            else
            {
                Destroy(gameObject);
            }
        });
    }

    private float animTime = 0;

    private float refrTime = 0;


    // Update is called once per frame
    private void Update()
    {
        refrTime += Time.deltaTime;
        if (refrTime > 30)
        {
            // Subtracting 30 rather than resetting to zero carries the leftover time into the next
            // interval.
            refrTime -= 30;
            ShowIcon();
        }

        if (!shake)    //如果不晃动 什么也不做
            return;
        
        animTime += Time.deltaTime;
        // Cycle of 2.5 s: for the first 0.75 s the angle is sin(6πt)·25·(1−t/0.75), i.e. 2.25
        // oscillations of period 1/3 s whose amplitude falls from 25 degrees to 0; for the
        // remaining 1.75 s the icon stays level.
        animTime %= 2.5f;
        if (animTime <= 0.75)
        {
            promoItem.iconImage.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Sin(animTime * 6 * Mathf.PI) * 25 * (1 - animTime / 0.75f));
        }
        else
        {
            promoItem.iconImage.transform.localRotation = Quaternion.Euler(0, 0, 0);
        }

    }

    //展示图标
    private void ShowIcon()
    {
        PromoData data = promoList.Load(false);
        if (data != null)
        {
            // The previous entry is released only after a new one has been obtained, so a failed
            // Load leaves the current icon in place.
            promoList.Unload(promoItem.data);

            promoItem.data = data;
            promoItem.onClick = pi =>
            {
                ShowIcon();
            };
            promoItem.Load();

            promoItem.OnShow();
        }
        else
        {
            // With no new entry and none shown yet, the object removes itself.
            if (promoItem.data == null)
            {
                Destroy(gameObject);
            }
        }
    }
}
