/*
 * Displays one promo in a list cell and forwards clicks. Load fetches the promo's icon sprite and,
 * once it arrives, fills in the title and tag flag, while OnShow, OnHide and OnClick report
 * through data.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PromoItem : MonoBehaviour
{
    public Image bgImage;
    public Image iconImage;
    public Text nameText;
    public Text infoText;
    public GameObject flag1;
    public GameObject flag2;
    public GameObject flag3;
    public Action<PromoItem> onClick;

    [HideInInspector]
    public string style;
    public PromoData data;

    public void Load()
    {
        if (data == null) return;
        FileCache.Get(data.icon, sprite =>
        {
            iconImage.sprite = sprite;
            if (nameText != null) nameText.text = data.title;
            SetFlag();
        });
    }

    void SetFlag()
    {
        // All flags are cleared first, so a reused item never keeps an old flag; tags outside 1 to
        // 3 show none.
        if (flag1 != null) flag1.SetActive(false);
        if (flag2 != null) flag2.SetActive(false);
        if (flag3 != null) flag3.SetActive(false);
        switch (data.tag)
        {
            case 1:
                if (flag1 != null) flag1.SetActive(true);
                break;
            case 2:
                if (flag2 != null) flag2.SetActive(true);
                break;
            case 3:
                if (flag3 != null) flag3.SetActive(true);
                break;
        }
    }

    public void OnShow()
    {
        data.ReportShow();
    }

    public void OnHide()
    {
        data.ReportHide();
    }

    public void OnClick()
    {
        data.Click();
        // Runs after data.Click, so the panel's handler can swap in a new promo once the click on
        // the old one has been reported.
        if (onClick != null) onClick(this);
    }
}
