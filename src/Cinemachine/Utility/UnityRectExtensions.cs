/*
 * Grows a rect by delta on every side, keeping its centre: (0,0,4,2) inflated by (1,1) becomes
 * (-1,-1,6,4).
 */
using Cinemachine.Utility;
using UnityEngine;

namespace Cinemachine.Utility
{
    public static class UnityRectExtensions
    {
        public static Rect Inflated(this Rect r, Vector2 delta)
        {
            return new Rect(r.xMin - delta.x, r.yMin - delta.y,
                r.width + delta.x * 2, r.height + delta.y * 2);
        }
	}
}
