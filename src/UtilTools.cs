/*
 * Small helpers: string building, safe long parsing, countdown formats and setting a layer on a
 * whole hierarchy.
 */
using UnityEngine;

/// <summary>
/// Small static helpers that share no state: joining values into one string, parsing a long with a
/// fallback, formatting second counts as countdown text, and setting a layer on an object and on
/// every object below it.
/// </summary>
public static class UtilTools
{
    /// <summary> 拼接字符串 </summary>
    public static string StringBuilder(params object[] parts)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (object part in parts)
        {
            // Null parts are skipped, so ("a", null, 3) gives "a3".
            if (part != null)
            {
                sb.Append(part.ToString());
            }
        }
        return sb.ToString();
    }

    public static long LongParse(string s, long defaultValue = 0)
    {
        long result;
        // TryParse fails on null, empty, non-numeric or out-of-range text, and then defaultValue
        // is returned.
        if (long.TryParse(s, out result))
        {
            return result;
        }
        return defaultValue;
    }

    /// <summary> mm:ss，分钟不进位为小时 </summary>
    public static string TimeFormatWithoutHour(int totalSeconds)
    {
        if (totalSeconds < 0)
        {
            totalSeconds = 0;
        }
        // Minutes never roll over into hours: 3725 seconds gives "62:05", and negative input shows
        // as "00:00".
        return (totalSeconds / 60).ToString("D2") + ":" + (totalSeconds % 60).ToString("D2");
    }

    /// <summary> d天 hh:mm:ss（不足一天时 hh:mm:ss） </summary>
    public static string TimeFormatWitDay(long totalSeconds)
    {
        if (totalSeconds < 0)
        {
            totalSeconds = 0;
        }
        long days = totalSeconds / 86400;
        long rest = totalSeconds % 86400;
        string time = (rest / 3600).ToString("D2") + ":" + (rest % 3600 / 60).ToString("D2") + ":" + (rest % 60).ToString("D2");
        // For example, 90061 seconds is 1 day with 3661 seconds left over, which gives "1天
        // 01:01:01".
        return days > 0 ? days + "天 " + time : time;
    }

    /// <summary> 设置物体及其所有子物体的层 </summary>
    public static void SetLayer(GameObject go, int layer)
    {
        if (go == null)
        {
            return;
        }
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++)
        {
            SetLayer(t.GetChild(i).gameObject, layer);
        }
    }
}
