/*
 * Holds one promo entry deserialized from a JSON config, and handles fetching that config and
 * reporting events. LoadList downloads the config, keeps the finished request in a static field
 * and replays its text to later callers, while callers that arrive during the download are queued
 * in callbackList. Instance methods pick an icon for the entry, report promo, icon, app and style
 * events through the kit's Event call, and open the promoted app on Android.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PromoData
{
    static UnityEngine.Networking.UnityWebRequest uwr;
    static Action<UnityEngine.Networking.UnityWebRequest> waitSend;

    static string dataUrl
    {
        get
        {
            return string.Format("https://h5.promo-host.example/res/{0}/promo/config.json"
                , VELMENEX.APP.Api.appGuid
                );
        }
    }

    static List<Action<List<PromoData>>> callbackList = new List<Action<List<PromoData>>>();
    public string promoGuid;
    public string appGuid;
    public string appPackageName;
    public int weight;
    public string title;
    public string describe;
    public int tag;
    public Dictionary<string, bool> promoStyle;
    public string[] iconList;

    public string appId;
    public string channelPackageName;
    public string channelRule;

    string style;

    string iconMD5;

    public static void LoadList(string style = null, Action<List<PromoData>> callback = null)
    {
        // The filter drops an entry only when its promoStyle maps the requested style to false; a
        // null style, a null map or a missing key keeps the entry.
        if (callback != null)
            callbackList.Add(all => callback(all.FindAll(item => style == null || item.promoStyle == null || !item.promoStyle.ContainsKey(style) || item.promoStyle[style])));

        Action<string> getList = json =>
        {
            var list = new List<PromoData>();
            if (json != null)
            {
                var raw = Newtonsoft.Json.JsonConvert.DeserializeObject<List<PromoData>>(json);
                if (raw != null)
                {
                    list.AddRange(raw);
                }
            }
            // Each queued callback runs in its own try, so one failure is logged without blocking
            // the others. The list is then cleared, so each callback fires once.
            foreach (var item in callbackList)
            {
                try
                {
                    item(list);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            callbackList.Clear();
        };

        // A non-null waitSend marks a request in flight, so further calls during the download only
        // add their callback and share the same result.
        if (uwr == null || uwr.downloadHandler.text == null)
        {
            if (waitSend == null)
            {
                waitSend = req =>
                {
                    uwr = req;
                    waitSend = null;
                    getList(req.downloadHandler.text);
                };
                UnityWebRequestHelper.Get(dataUrl, waitSend);
            }
        }
        else
        {
            getList(uwr.downloadHandler.text);
        }
    }

    public string icon
    {
        get
        {
            return string.Format("{0}/{1}", "https://h5.promo-host.example/png", iconMD5 + ".png");
        }
    }

    static string formatLogApp
    {
        get
        {
            // Doubled braces are literal, so an app guid g yields app{g}. The other log helpers
            // follow the same name{value} pattern and treat null as empty.
            return string.Format("{0}{{{1}}}", "app", VELMENEX.APP.Api.appGuid ?? string.Empty);
        }
    }

    static string FormatLogStyle(string style)
    {
        return string.Format("{0}{{{1}}}", "style", style ?? string.Empty);
    }

    string formatLogStyle
    {
        get
        {
            return FormatLogStyle(style);
        }
    }

    string formatLogPromo
    {
        get
        {
            return string.Format("{0}{{{1}}}", "promo", promoGuid ?? string.Empty);
        }
    }

    string formatLogIcon
    {
        get
        {
            return string.Format("{0}{{{1}}}", "icon", iconMD5 ?? string.Empty);
        }
    }

    static string FormatLogEvent(string event_)
    {
        return string.Format("{0}{{{1}}}", "event", event_ ?? string.Empty);
    }

    public static void ReportAwake(string style = null)
    {
        Event(style, "Awake");
    }

    public static void ReportStart(string style = null)
    {
        Event(style, "Start");
    }

    public void ReportLoad()
    {
        Event("Load");
    }

    public void ReportShow()
    {
        Event("Show");
    }

    public void ReportHide()
    {
        Event("Hide");
    }

    public void ReportClick()
    {
        Event("Click");
    }

    public void ReportOpen()
    {
        Event("Open");
    }

    /// <summary>
    /// Sends four events per action, keyed by promo, icon, app and icon alone. For example,
    /// Event("Show") first sends [promo]-app{g}-promo{p}-event{Show}.
    /// </summary>
    void Event(string event_)
    {
        VELMENEX.DevKit.ReYun.Event(reyunData, string.Format("[{0}]-{1}-{2}-{3}", "promo", formatLogApp,
            formatLogPromo, FormatLogEvent(event_)));
        VELMENEX.DevKit.ReYun.Event(reyunData, string.Format("[{0}]-{1}-{2}-{3}", "icon", formatLogApp,
            formatLogIcon, FormatLogEvent(event_)));
        VELMENEX.DevKit.ReYun.Event(reyunData, string.Format("[{0}]-{1}-{2}", "app", formatLogApp,
            FormatLogEvent(event_)));
        VELMENEX.DevKit.ReYun.Event(reyunData, string.Format("[{0}]-{1}-{2}", "global-icon", formatLogIcon,
            FormatLogEvent(event_)));
    }

    static void Event(string style, string event_)
    {
        VELMENEX.DevKit.ReYun.Event(reyunData, string.Format("{0}-{1}-{2}", formatLogApp,
            FormatLogStyle(style), FormatLogEvent(event_)));
    }

    public static VELMENEX.DevKit.ReYun.Data reyunData
    {
        get
        {
            // A new data object is built on every access, with the app guid as the channel and the
            // device identifier as the user.
            return new VELMENEX.DevKit.ReYun.Data
            {
                appid = "YOUR_REYUN_APP_ID",
                channelid = VELMENEX.APP.Api.appGuid,
                who = SystemInfo.deviceUniqueIdentifier,
                log = false,
            };
        }
    }

    public void Load()
    {
        if (iconList.Length > 0)
        {
            // Picks an icon uniformly. With three icons, a random value of 0.7 gives 2.1, which is
            // floored to index 2.
            var rand = UnityEngine.Random.value * iconList.Length;
            rand = Mathf.Floor(rand);
            iconMD5 = iconList[(int)rand];
        }
        else
        {
            iconMD5 = null;
        }
        ReportLoad();
    }

    public void Click()
    {
        ReportClick();
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                using (var unity = new AndroidJavaClass("tj.tools.App"))
                    unity.CallStatic("StartUri", string.Format(channelRule, appPackageName),
                        channelPackageName);
                ReportOpen();
                break;
            case RuntimePlatform.IPhonePlayer:
                break;
        }
    }
}
