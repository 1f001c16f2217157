/*
 * Shows or hides a banner ad together with the panel: entering activates both, and exiting, which
 * the close button also triggers, deactivates both.
 */
using UnityEngine;
using UnityEngine.UI;

public class FastSpeedPanel : BasePanel
{
    public Button closeBtn;

    void Awake()
    {
        closeBtn.onClick.AddListener(CloseBtnClick);
    }
    void CloseBtnClick()
    {
        OnExit();
    }

    public override void OnEnter()
    {
        gameObject.SetActive(true);
        MrAdManager.Instance.ShowBanner();
    }
    public override void OnExit()
    {
        gameObject.SetActive(false);
        MrAdManager.Instance.CloseBanner();
    }

}
