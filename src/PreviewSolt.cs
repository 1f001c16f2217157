/*
 * Acts as a drop target for the car preview area: releasing a dragged car here shows that car in
 * the preview and drops it, and any drop ends the slot highlight animation. The other pointer
 * handlers are empty.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PreviewSolt : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler, IPointerDownHandler, IDragHandler, IDropHandler, IEndDragHandler
{
    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnDrop(PointerEventData eventData)
    {
        // A drop is only handled while a car is picked up; otherwise just the highlight stops.
        if (SlotManager.Instance.IsPickedItem)
        {
            ItemUI item = SlotManager.Instance.PickItemUI;
            GameController.Instance.UpdataCarPreView(item.item, false);
            Debug.LogError("+++++>:隐藏");
            SlotManager.Instance.DropDownItem();
        }
        SlotPanel.Instance.StopAnimSelectSameSlot();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }
}
