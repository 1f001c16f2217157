/*
 * Scales the attached transform to ratio times its Awake-time scale over time seconds while a
 * pointer is held down, and back on release, killing any running tween first so the two never
 * overlap.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonScale : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public float time = 0.1f;
    public float ratio = 1.1f;


    private Vector3 startScale = Vector3.zero;

    private void Awake()
    {
        startScale = transform.localScale;
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        transform.DOKill();

        transform.DOScale(startScale * ratio, time);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        transform.DOKill();

        transform.DOScale(startScale, time);
    }
}
