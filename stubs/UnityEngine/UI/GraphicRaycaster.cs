// Stand-in for Unity's GraphicRaycaster and RectTransformUtility. There is no layout, so a raycast
// cannot test positions: it reports every live Graphic under the raycaster that takes raycasts.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : UIBehaviour
    {
        // The active, enabled Graphics below this object whose raycastTarget is true and that no
        // CanvasGroup with blocksRaycasts == false hides.
        public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            int depth = 0;
            foreach (Graphic g in GetComponentsInChildren<Graphic>())
            {
                if (g == null || !g.isActiveAndEnabled || !g.raycastTarget || Blocked(g.transform)) continue;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject,
                    depth = depth++,
                    worldPosition = g.transform.position,
                    screenPosition = eventData != null ? eventData.position : Vector2.zero,
                });
            }
        }

        static bool Blocked(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                CanvasGroup cg = t.GetComponent<CanvasGroup>();
                if (cg != null && cg.enabled)
                {
                    if (!cg.blocksRaycasts) return true;
                    if (cg.ignoreParentGroups) return false;
                }
            }
            return false;
        }
    }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        // No layout: the local point is the screen point relative to the rect's position.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect != null ? screenPoint - (Vector2)rect.position : screenPoint;
            return true;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) =>
            cam != null ? (Vector2)cam.WorldToScreenPoint(worldPoint) : new Vector2(worldPoint.x, worldPoint.y);
    }
}
