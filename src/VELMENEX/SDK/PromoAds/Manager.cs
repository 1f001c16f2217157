/*
 * A single persistent object that fetches promotion lists from a server, hands them out one at a
 * time, decides whether promos may show, and reports events. Init runs before the first scene
 * loads and creates the "PromoAds" object, which survives scene changes. OnInit installs the
 * TJReYunAPI tracking and preloads the icon list. GetIcon and GetInters pass on the first cached
 * promo, or fetch the list and try again. adReady combines config switches, a once-per-day limit
 * that OpenUrl records, and a minimum number of seconds since startup.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;

namespace VELMENEX.SDK.PromoAds
{
    /// <summary>
    /// 批量推广
    /// </summary>
    public class Manager : VELMENEX.DevKit.KBI<Manager>
    {
        /// <summary>
        /// Stays null until Init has run; while it is null, GetIcon and GetInters do nothing and
        /// their callbacks are not called.
        /// </summary>
        static Manager ins;
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void Init()
        {
            if (ins == null)
            {
                ins = new GameObject("PromoAds").AddComponent<Manager>();
                DontDestroyOnLoad(ins);
            }
        }

        public const string version = "1.0.3";

        /// <summary>
        /// Rebuilt on every read, with the current os, version and deviceId in the query string.
        /// </summary>
        static string iconURL { get { return string.Format("https://console.belvinia.example:8089/api/promo/icon?os={0}&version={1}&deviceId={2}", os, version, deviceId); } }
        static string intersURL { get { return string.Format("https://console.belvinia.example:8089/api/promo/inters?os={0}&version={1}&deviceId={2}", os, version, deviceId); } }

        static string os
        {
            get
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.Android: return "android";
                    case RuntimePlatform.IPhonePlayer: return "ios";
                    default: return "other";
                }
            }
        }
        static string deviceId { get { return SystemInfo.deviceUniqueIdentifier; } }

        public bool useReward;

        /// <summary>
        /// These static caches are shared by every caller. LoadPromo appends to them and GetPromo
        /// removes from the front.
        /// </summary>
        static List<D_promo> iconPromoList = new List<D_promo>();
        static List<D_promo> intersPromoList = new List<D_promo>();
        /// <summary>
        /// A null response body, or the JSON literal null, deserializes to null and is treated as
        /// an empty list. The end callback runs even when nothing was added.
        /// </summary>
        void LoadPromo(string url, IList<D_promo> ilist, System.Action end)
        {
            UnityWebRequestHelper.Get(url, res =>
            {
                var dPromos = JsonConvert.DeserializeObject<List<D_promo>>(res.downloadHandler.text);
                foreach (var item in dPromos ?? new List<D_promo>())
                {
                    ilist.Add(item);
                }
                end?.Invoke();
            });
        }

        /// <summary>
        /// Each promo is handed out only once: the first item goes to the action and is then
        /// removed. When the cache is empty, the list is fetched and the method runs again, but
        /// only if the fetch added items; after an empty fetch the action is not called at all.
        /// </summary>
        void GetPromo(string url, IList<D_promo> ilist, System.Action<D_promo> action)
        {
            if (ilist.Count > 0)
            {
                // With a null action nothing is removed, so the item stays for the next caller.
                if (action != null)
                {
                    action(ilist[0]);
                    ilist.RemoveAt(0);
                }
            }
            else
            {
                LoadPromo(url, ilist, () =>
                {
                    if (ilist.Count > 0)
                        GetPromo(url, ilist, action);
                });
            }
        }

        public static void GetIcon(System.Action<D_promo> action)
        {
            if (ins != null)
            {
                ins.GetPromo(iconURL, iconPromoList, action);
            }
        }

        public static void GetInters(System.Action<D_promo> action)
        {
            if (ins != null)
            {
                ins.GetPromo(intersURL, intersPromoList, action);
            }
        }

        /// <summary>
        /// Returns its input unchanged, so the channel starts with the plain application
        /// identifier.
        /// </summary>
        static string ReplacePackageName(string name)
        {
            return name;
        }

        /// <summary>
        /// Reads as "&lt;identifier&gt;-&lt;TJApp.channel&gt;", e.g. "com.a.b-xyz". It prefixes
        /// every tracking event.
        /// </summary>
        static string channel
        {
            get
            {
                return ReplacePackageName(Application.identifier) + "-" + TJApp.channel;
            }
        }

        public override void OnInit()
        {
            TJReYunAPI.Install(reyunAppid, SystemInfo.deviceUniqueIdentifier, channel);
            // Preloading means the first GetIcon can be answered from the cache without waiting
            // for a request.
            LoadPromo(iconURL, iconPromoList, null);
        }

        private void Start()
        {
            DoInit();
        }

        /// <summary>
        /// Written with DateTime.ToString and read with Convert.ToDateTime, both in the current
        /// culture. When nothing is stored, the default date is earlier than today, so the daily
        /// check passes.
        /// </summary>
        static DateTime showTime
        {
            get { return Convert.ToDateTime(PlayerPrefs.GetString("PromoAds.showTime", "1970/1/1")); }
            set { PlayerPrefs.SetString("PromoAds.showTime", value.ToString()); }
        }

        public static void Event(string what)
        {
            // The event name sent is "<channel>-<what>", e.g. "com.a.b-xyz-icon-show-7-X".
            TJReYunAPI.Event(reyunAppid, SystemInfo.deviceUniqueIdentifier, channel, SystemInfo.deviceUniqueIdentifier, channel + "-" + what);
        }

        /// <summary>
        /// Filled from the server JSON by Newtonsoft's default member matching. The code shown
        /// reads only id, title, iconPicUrl, portraitPicUrl and clickUrl.
        /// </summary>
        public class D_promo
        {
            public string appCtatext;// 按钮文案
            public string appDescription;//应用描述
            public string appTitle;//应用名
            public string clickUrl;//连接跳转地址
            public string enable;//禁用开关,true为启用
            public string iconPicUrl;//原生插屏上的图片
            public int id;//编号
            public string landscapePicUrl;//横屏图片
            public string packages;//推广的应用信息，json字符串格式
            public string portraitPicUrl;//竖屏图片
            public string title;//积分墙大标题
            public string urlType;//跳转类型,inner为app内部,external为app外部跳转地址
            public string videoUrl;//视频地址
        }

        const string reyunAppid = "YOUR_REYUN_APPID";

        /// <summary>
        /// The checks run in order and the first failure returns false. A promo shows only when ads
        /// are open, the module switch is on, no promo was opened today, and enough real seconds
        /// have passed since startup.
        /// </summary>
        public static bool adReady
        {
            get
            {
                if (!TJCfg.adOpen)//防止审核时弹出
                {
                    return false;
                }
                if (!TJCfg.GetModuleState(TJCfg.ModuleType.hutui))
                {
                    return false;
                }
                if (showTime.Date >= DateTime.Now.Date)//当天已经点击过
                {
                    return false;
                }
                // The delay defaults to 180 s. float.TryParse sets f to 0 when the config string
                // does not parse, which removes the delay; "60" gives a 60 s wait.
                float f = 180;
                if (VELMENEX.SDK.redsystem.Manager.config != null && VELMENEX.SDK.redsystem.Manager.config.promoStartTime != null)
                {
                    float.TryParse(VELMENEX.SDK.redsystem.Manager.config.promoStartTime, out f);
                }
                if (Time.realtimeSinceStartup < f)
                {
                    return false;
                }
                return true;
            }
        }

        public static void OpenUrl(D_promo promo)
        {
            // Recorded before the link opens, so the once-per-day limit in adReady applies from
            // this moment.
            showTime = DateTime.Now;
            if (Application.platform == RuntimePlatform.Android)
            {
                // On Android the link goes through the Java helper's LoadUrl; every other platform
                // uses Application.OpenURL.
                using (AndroidJavaClass jo = new AndroidJavaClass("tj.tools.unity.AppHelper"))
                {
                    jo.CallStatic("LoadUrl", promo.clickUrl);
                }
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Application.OpenURL(promo.clickUrl);
            }
            else
            {
                Application.OpenURL(promo.clickUrl);
            }
        }
    }
}
