/*
 * Calls GamePanel.ContinueBtnClick when a left mouse release lands on this object. Each frame it
 * raycasts the canvas's GraphicRaycaster at the mouse position, while the pointer callbacks below
 * only write debug logs.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class ContinueBtnPanel : MonoBehaviour,IPointerClickHandler,IPointerUpHandler,IPointerDownHandler,IPointerEnterHandler
{
    public GamePanel gamePanel;

    EventSystem eventSystem;

    public GraphicRaycaster RaycastInCanvas;

    private void Awake()
    {
        // Takes the raycaster from the object named "Canvas", replacing any value set in the
        // Inspector.
        RaycastInCanvas = GameObject.Find("Canvas").GetComponent<GraphicRaycaster>();
    }

    private void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            PointerEventData eventData = new PointerEventData(eventSystem);
            eventData.pressPosition = Input.mousePosition;
            eventData.position = Input.mousePosition;
            List<RaycastResult> list = new List<RaycastResult>();
            RaycastInCanvas.Raycast(eventData, list);
            if (list.Count > 0)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    Debug.Log(list[i].gameObject.name);
                    // Matches hits by object name, not by reference, so any hit object with the
                    // same name also counts. The break makes the click fire at most once per
                    // release.
                    if (list[i].gameObject.name == this.gameObject.name)
                    {
                        gamePanel.ContinueBtnClick();
                        break;
                    }
                }
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Debug.Log("点击2");
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Debug.Log("点击");
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Debug.Log("进入");
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Debug.Log("抬起");
    }
}
