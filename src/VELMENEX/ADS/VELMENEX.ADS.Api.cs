/*
 * Bridges ad requests from game code to a native ad layer. Each public Api method logs its name.
 * On Android it then calls the same-named static method of the Java class tj.ADS.ExApi, and on iOS
 * it calls the matching Extern function. Every call carries one JSON string built by Param2Json,
 * which hands the caller's CallbackInfo to CallbackManager.Set and sends only the string that
 * returns. On any other platform, readiness checks return a random answer and the interstitial and
 * reward show calls fire their callbacks at once, so game flow can run without native code.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace VELMENEX.ADS
{
    /// <summary>
    /// Caller-facing request. cbi starts as an empty CallbackInfo, so handlers can be added to it
    /// directly, and the three flags default to true.
    /// </summary>
    public class Param
    {
        public string id;
        public Place place;
        public CallbackInfo cbi = new CallbackInfo();
        public bool extraAd = true;
        public bool template = true;
        public bool video = true;
    }

    public class Api
    {
        /// <summary>
        /// Wire shape of a request: the callback set becomes a string and the place becomes a
        /// number, so the JSON holds only plain values.
        /// </summary>
        private class Args
        {
            public string cbi;
            public string id;
            public int place;
            public bool extraAd = true;
            public bool template = true;
            public bool video = true;
        }
        /// <summary>
        /// Example: a Param with id "a", a place whose numeric value is 2, and untouched flags
        /// serializes to {"cbi":&lt;string from
        /// CallbackManager.Set&gt;,"id":"a","place":2,"extraAd":true,"template":true,"video":true}.
        /// param.cbi is passed to CallbackManager.Set once per call.
        /// </summary>
        private static string Param2Json(Param param)
        {
            return JsonConvert.SerializeObject(
                new Args
                {
                    cbi = CallbackManager.Set(param.cbi),
                    id = param.id,
                    place = (int)param.place,
                    extraAd = param.extraAd,
                    template = param.template,
                    video = param.video
                });
        }

        public static void ShowBanner(Param param)
        {
            Debug.Log("ADS.ShowBanner");
            // Only Android and iOS act here; on any other platform showing a banner does nothing
            // and fires no callback.
            switch (Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    {
                        var cls = new AndroidJavaClass("tj.ADS.ExApi");
                        cls.CallStatic("ShowBanner", Param2Json(param));
                    }
                    break;

                case UnityEngine.RuntimePlatform.IPhonePlayer:
                    {
                        VELMENEX.iOS.Extern.TJ_ADS_Api_ShowBanner(Param2Json(param));
                    }
                    break;
            }
        }

        /// <summary>
        /// Removal sends the same full Param shape as ShowBanner, so the native side receives id
        /// and place again.
        /// </summary>
        public static void RemoveBanner(Param param)
        {
            Debug.Log("ADS.RemoveBanner");
            switch (Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    {
                        var cls = new AndroidJavaClass("tj.ADS.ExApi");
                        cls.CallStatic("RemoveBanner", Param2Json(param));
                    }
                    break;

                case UnityEngine.RuntimePlatform.IPhonePlayer:
                    {
                        VELMENEX.iOS.Extern.TJ_ADS_Api_RemoveBanner(Param2Json(param));
                    }
                    break;
            }
        }

        public static bool NormalReady(Param param)
        {
            Debug.Log("ADS.NormalReady");
            switch (Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    {
                        // The using block disposes the Java class reference as soon as the
                        // synchronous call has returned its bool.
                        using (var cls = new AndroidJavaClass("tj.ADS.ExApi"))
                            return cls.CallStatic<bool>("NormalReady", Param2Json(param));
                    }
                case UnityEngine.RuntimePlatform.IPhonePlayer:
                    {
                        return VELMENEX.iOS.Extern.TJ_ADS_Api_NormalReady(Param2Json(param));
                    }

                default:
                    {
                        // Random.Range with int bounds excludes the upper bound, so it yields 0 or
                        // 1 and the result is true about half the time. This lets both the ready
                        // and not-ready paths run outside a device.
                        return UnityEngine.Random.Range(0, 2) > 0;
                    }
            }
        }

        public static void ShowNormal(Param param)
        {
            Debug.Log("ADS.ShowNormal");
            switch (Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    {
                        var cls = new AndroidJavaClass("tj.ADS.ExApi");
                        cls.CallStatic("ShowNormal", Param2Json(param));
                    }
                    break;

                case UnityEngine.RuntimePlatform.IPhonePlayer:
                    {
                        VELMENEX.iOS.Extern.TJ_ADS_Api_ShowNormal(Param2Json(param));
                    }
                    break;

                default:
                    {
                        // Without native code only the Close handlers run, synchronously, before
                        // ShowNormal returns.
                        param.cbi.Run(EventType.Close);
                    }
                    break;
            }
        }

        public static bool RewardReady(Param param)
        {
            Debug.Log("ADS.RewardReady");
            switch (Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    {
                        using (var cls = new AndroidJavaClass("tj.ADS.ExApi"))
                            return cls.CallStatic<bool>("RewardReady", Param2Json(param));
                    }
                case UnityEngine.RuntimePlatform.IPhonePlayer:
                    {
                        return VELMENEX.iOS.Extern.TJ_ADS_Api_RewardReady(Param2Json(param));
                    }

                default:
                    {
                        return UnityEngine.Random.Range(0, 2) > 0;
                    }
            }
        }

        public static void ShowReward(Param param)
        {
            Debug.Log("ADS.ShowReward");
            switch (Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    {
                        var cls = new AndroidJavaClass("tj.ADS.ExApi");
                        cls.CallStatic("ShowReward", Param2Json(param));
                    }
                    break;
                case UnityEngine.RuntimePlatform.IPhonePlayer:
                    {
                        VELMENEX.iOS.Extern.TJ_ADS_Api_ShowReward(Param2Json(param));
                    }
                    break;

                default:
                    {
                        // Reward handlers run before Close handlers, so code reacting to Close
                        // already sees whatever the Reward handlers changed; both run before
                        // ShowReward returns.
                        param.cbi.Run(EventType.Reward);
                        param.cbi.Run(EventType.Close);
                    }
                    break;
            }
        }

        /// <summary>
        /// Android asks the Java class's Exist method, and iOS always answers true. Elsewhere the
        /// answer is a 0-or-1 coin flip, so two reads can differ.
        /// </summary>
        public static bool exist
        {
            get
            {
                switch (UnityEngine.Application.platform)
                {
                    case UnityEngine.RuntimePlatform.Android:
                        {
                            var cls = new UnityEngine.AndroidJavaClass("tj.ADS.ExApi");
                            return cls.CallStatic<bool>("Exist");
                        }
                    case UnityEngine.RuntimePlatform.IPhonePlayer:
                        {
                            return true;
                        }
                }
                return UnityEngine.Random.Range(0, 2) > 0;
            }
        }
    }
}
