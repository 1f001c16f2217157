/*
 * Forwards event reports to the Java class tj.GSA.ExApi on Android. Every public method follows
 * one path: log its own name, serialize the whole Param with Json.NET, and pass that JSON to the
 * Java static method of the same name. On other platforms the JSON is only written to the Unity
 * log. Nothing is stored between calls, so begin/end pairs such as EventBegin and EventEnd are
 * linked only by what the caller puts in Param.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace VELMENEX.GSA
{
    /// <summary>
    /// All fields are serialized under their own names. Example: new Param { id = "x", amount = 2 }
    /// becomes {"id":"x","cash":0.0,"coin":0.0,"amount":2,"price":0.0,"source":0,"dic":{}}. Unset
    /// floats appear as 0.0 and the default dictionary as an empty object.
    /// </summary>
    public class Param
    {
        public string id;
        public float cash;
        public float coin;
        public int amount;
        public float price;
        public int source;
        /// <summary>
        /// Starts as an empty dictionary so callers can add pairs directly; setting it to null
        /// serializes as "dic":null.
        /// </summary>
        public Dictionary<string,string> dic = new Dictionary<string, string>();
    }

    public class Api
    {
        /// <summary>
        /// Unlike the ADS and IAP bridges, no callback set is involved: the Param is serialized as
        /// it is, and nothing is registered for a reply.
        /// </summary>
        private static string Param2Json(Param param)
        {
            return JsonConvert.SerializeObject(param);
        }
        public static void Event(Param param)
        {
            Debug.Log("GSA.Event");
            switch (Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    {
                        // Only Event wraps the Java class in using, which disposes the reference
                        // right after the call; the other methods do not dispose it explicitly.
                        using (var cls = new AndroidJavaClass("tj.GSA.ExApi"))
                            cls.CallStatic("Event", Param2Json(param));
                    }
                    break;
                default:
                    {
                        // Outside Android this log line is the call's only effect, and the JSON
                        // shown is exactly what Android would receive.
                        Debug.Log(Param2Json(param));
                    }
                    break;
            }
        }
        public static void EventBegin(Param param)
        {
            Debug.Log("GSA.EventBegin");
            switch (Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    {
                        var cls = new AndroidJavaClass("tj.GSA.ExApi");
                        // EventBegin and EventEnd send the same Param shape. Neither records
                        // anything here, so any timing between them is left to the Java side.
                        cls.CallStatic("EventBegin", Param2Json(param));
                    }
                    break;
                default:
                    {
                        Debug.Log(Param2Json(param));
                    }
                    break;
            }
        }
        public static void EventEnd(Param param)
        {
            Debug.Log("GSA.EventEnd");
            switch (Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    {
                        var cls = new AndroidJavaClass("tj.GSA.ExApi");
                        cls.CallStatic("EventEnd", Param2Json(param));
                    }
                    break;
                default:
                    {
                        Debug.Log(Param2Json(param));
                    }
                    break;
            }
        }
        public static void PageBegin(Param param)
        {
            Debug.Log("GSA.PageBegin");
            switch (Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    {
                        var cls = new AndroidJavaClass("tj.GSA.ExApi");
                        // PageBegin and PageEnd are separate fire-and-forget calls, and nothing
                        // here checks that PageEnd follows a PageBegin.
                        cls.CallStatic("PageBegin", Param2Json(param));
                    }
                    break;
                default:
                    {
                        Debug.Log(Param2Json(param));
                    }
                    break;
            }
        }
        public static void PageEnd(Param param)
        {
            Debug.Log("GSA.PageEnd");
            switch (Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    {
                        var cls = new AndroidJavaClass("tj.GSA.ExApi");
                        cls.CallStatic("PageEnd", Param2Json(param));
                    }
                    break;
                default:
                    {
                        Debug.Log(Param2Json(param));
                    }
                    break;
            }
        }
        public static void LevelStart(Param param)
        {
            Debug.Log("GSA.LevelStart");
            switch (Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    {
                        var cls = new AndroidJavaClass("tj.GSA.ExApi");
                        // LevelStart, LevelFinish and LevelFail differ only in the Java method
                        // name. The outcome is carried by which one is called, not by any Param
                        // field.
                        cls.CallStatic("LevelStart", Param2Json(param));
                    }
                    break;
                default:
                    {
                        Debug.Log(Param2Json(param));
                    }
                    break;
            }
        }
        public static void LevelFinish(Param param)
        {
            Debug.Log("GSA.LevelFinish");
            switch (Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    {
                        var cls = new AndroidJavaClass("tj.GSA.ExApi");
                        cls.CallStatic("LevelFinish", Param2Json(param));
                    }
                    break;
                default:
                    {
                        Debug.Log(Param2Json(param));
                    }
                    break;
            }
        }
        public static void LevelFail(Param param)
        {
            Debug.Log("GSA.LevelFail");
            switch (Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    {
                        var cls = new AndroidJavaClass("tj.GSA.ExApi");
                        cls.CallStatic("LevelFail", Param2Json(param));
                    }
                    break;
                default:
                    {
                        Debug.Log(Param2Json(param));
                    }
                    break;
            }
        }
        public static void Pay(Param param)
        {
            Debug.Log("GSA.Pay");
            switch (Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    {
                        var cls = new AndroidJavaClass("tj.GSA.ExApi");
                        // Pay, Buy, Use and Bonus also send the full Param shape, so cash, coin,
                        // amount, price and source appear in the JSON even when left at 0.
                        cls.CallStatic("Pay", Param2Json(param));
                    }
                    break;
                default:
                    {
                        Debug.Log(Param2Json(param));
                    }
                    break;
            }
        }
        public static void Buy(Param param)
        {
            Debug.Log("GSA.Buy");
            switch (Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    {
                        var cls = new AndroidJavaClass("tj.GSA.ExApi");
                        cls.CallStatic("Buy", Param2Json(param));
                    }
                    break;
                default:
                    {
                        Debug.Log(Param2Json(param));
                    }
                    break;
            }
        }
        public static void Use(Param param)
        {
            Debug.Log("GSA.Use");
            switch (Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    {
                        var cls = new AndroidJavaClass("tj.GSA.ExApi");
                        cls.CallStatic("Use", Param2Json(param));
                    }
                    break;
                default:
                    {
                        Debug.Log(Param2Json(param));
                    }
                    break;
            }
        }
        public static void Bonus(Param param)
        {
            Debug.Log("GSA.Bonus");
            switch (Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    {
                        var cls = new AndroidJavaClass("tj.GSA.ExApi");
                        // Bonus returns nothing and passes no callback, so the caller gets no
                        // reply from the Java side.
                        cls.CallStatic("Bonus", Param2Json(param));
                    }
                    break;
                default:
                    {
                        Debug.Log(Param2Json(param));
                    }
                    break;
            }
        }
    }
}
