/*
 * Static helpers: a dictionary lookup that yields a default instead of failing, angle conversions,
 * suffix formatting for large numbers and distances, and random picks.
 */
using System;
using System.Collections.Generic;
using System.Linq; // 使用Linq
using UnityEngine;
using UnityEngine.UI;


//扩展类
public static class MyExtension
{
    /// <summary>
    /// A missing key returns default(TValue), such as null or 0, so callers cannot tell it apart
    /// from a stored default.
    /// </summary>
    public static TValue TryGetValue<TKey, TValue>(this Dictionary<TKey, TValue> dic, TKey key)
    {
        TValue value;
        dic.TryGetValue(key, out value);
        return value;
    }

    /// <summary>
    /// Maps angles in 0 to 360, as Unity's eulerAngles gives them, to -180 to 180; 270 becomes -90.
    /// </summary>
    public static Vector3 ClampAngle180(this Vector3 angle)
    {
        if (angle.x > 180)
            angle.x -= 360;
        if (angle.z > 180)
            angle.z -= 360;
        if (angle.y > 180)
            angle.y -= 360;
        return angle;
    }

    public static Vector3 ForwardToAngle(this Vector3 angle)
    {
        // A zero vector is returned unchanged, since LookRotation cannot face a zero direction.
        if (angle == Vector3.zero)
            return angle;
        return Quaternion.LookRotation(angle).eulerAngles;
    }
    // 数值的字符串美化
    public static string FormatNum(this decimal coin,int fixNum = 2)
    {
        string outStr = string.Empty;
        string formatStr = "f" + fixNum.ToString();
        // Suffixes step by powers of 1000 from k up to ae, each band dividing by its bound; with
        // fixNum 2, 1234567 gives "1.23m". Below 1000 the value is rounded to a whole number.
        if (coin >= 100000000000000000000000000M)
        {
            outStr = (coin / 100000000000000000000000000M).ToString(formatStr) + "ae";
        }
        else if (coin >= 1000000000000000000000000M)
        {
            outStr = (coin / 1000000000000000000000000M).ToString(formatStr) + "ad";
        }
        else if (coin >= 1000000000000000000000M)
        {
            outStr = (coin / 1000000000000000000000M).ToString(formatStr) + "ac";
        }
        else if (coin >= 1000000000000000000)
        {
            outStr = (coin / 1000000000000000000M).ToString(formatStr) + "ab";
        }
        else if (coin >= 1000000000000000M)
        {
            outStr = (coin / 1000000000000000M).ToString(formatStr) + "aa";
        }
        else if (coin >= 1000000000000M)
        {
            outStr = (coin / 1000000000000M).ToString(formatStr) + "t";
        }
        else if (coin >= 1000000000M)
        {
            outStr = (coin / 1000000000M).ToString(formatStr) + "b";
        }
        else if (coin >= 1000000M)
        {
            outStr = (coin / 1000000M).ToString(formatStr) + "m";
        }
        else if (coin >= 1000M)
        {
            outStr = (coin / 1000M).ToString(formatStr) + "k";
        }
        else
        {
            outStr = coin.ToString("0");
        }
        return outStr;
    }

    public static string DistanceToString(this float roadlength)
    {
        string outStr = string.Empty;

        if (roadlength < 1000)
        {
            outStr = roadlength.ToString("f0") + "m";
        }
        else
        {
            // 1500 gives "1.50km"; under 1000 the result is whole metres, such as "999m".
            outStr = (roadlength/1000).ToString("f2") + "km";
        }
        return outStr;
    }

    /// <summary>
    /// Picks num distinct elements by removing each pick from a copy, so source is left untouched;
    /// num must not exceed source.Count.
    /// </summary>
    public static List<T> GetRandomList<T>(List<T> source,int num)
    {

        //获取乱序的List
        List<T> cloneList = new List<T>(source);
        List<T> resultList = new List<T>();

        for (int i = 0; i < num; i++)
        {
            int index = UnityEngine.Random.Range(0, cloneList.Count);
            resultList.Add(cloneList[index]);
            cloneList.RemoveAt(index);
        }
        return resultList;
    }

    /// <summary>
    /// One shared System.Random is reused, so repeated calls do not each create a new generator.
    /// </summary>
    static readonly System.Random sharedRandom = new System.Random();

    public static bool GetBool(float value = 0.5f)
    {
        return sharedRandom.GetBool(value);
    }

    public static bool GetBool(this System.Random random, float value = 0.5f)
    {
        // True with probability value: 0.5 is a coin flip, 0 is never true and 1 is always true.
        return random.NextDouble() < value;
    }
}
