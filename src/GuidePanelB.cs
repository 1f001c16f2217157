/*
 * Runs a two-step guided purchase-and-merge tutorial. PlayGuideBAnim shows the first object set
 * and plays the first clip. QuickBuyBtnClick makes the guided purchase, switches to the second set
 * and lifts grid slots into this panel. EndGuide returns those slots, marks the guide finished and
 * restores the main panel's drag view, so the calls are meant to run in that order.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuidePanelB : MonoBehaviour
{

    public Animation anim;
    public GameObject[] anim1Objs;
    public GameObject[] anim2Objs;

    public List<Slot> guideSlots = new List<Slot>();

    public void PlayGuideBAnim()
    {
        this.gameObject.SetActive(true);
        for (int y = 0; y < anim2Objs.Length; y++)
        {
            anim2Objs[y].SetActive(false);
        }
        for (int y = 0; y < anim1Objs.Length; y++)
        {
            anim1Objs[y].SetActive(true);
        }
        anim.Play("GuideAnimB1");
    }

    /// <summary>
    /// 快速购买按钮
    /// </summary>
    public void QuickBuyBtnClick()
    {
        ((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).GuideBuy();
        for (int y = 0; y < anim1Objs.Length; y++)
        {
            anim1Objs[y].SetActive(false);
        }
        for (int y = 0; y < anim2Objs.Length; y++)
        {
            anim2Objs[y].SetActive(true);
        }
        guideSlots.Add(SlotPanel.Instance.slotList[0]);
        guideSlots.Add(SlotPanel.Instance.slotList[1]);
        // The first two grid slots go under this panel's first child so they draw with the guide;
        // EndGuide later returns every slot in this list to SlotPanel.
        for (int y = 0; y < guideSlots.Count; y++)
        {
            guideSlots[y].transform.SetParent(this.transform.GetChild(0));
        }
        
        anim.Play("GuideAnimB2");
    }

    public void EndGuide()
    {
        for (int y = 0; y < guideSlots.Count; y++)
        {
            guideSlots[y].transform.SetParent(SlotPanel.Instance.transform);
        }
        // Setting isGuide to 1 stops Slot.Compose from calling EndGuide again; the same value is
        // also stored under the IsGuide key.
        GameController.Instance.isGuide = 1;
        PlayerPrefs.SetInt("IsGuide", 1);

        this.gameObject.SetActive(false);
        MrAdManager.Instance.qiandaoScript.ActiveQianDaoPanel();
        // The dragged-car view goes back under the main panel, placed at panelParent's sibling
        // index.
        SlotManager.Instance.pickItem.transform.SetParent(((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).transform);
        SlotManager.Instance.pickItem.transform.SetSiblingIndex(((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).panelParent.GetSiblingIndex());
    }
}
