/*
 * Describes one cross-promotion entry, deserialized from the config's channelPromo JSON text. It
 * also holds static helpers that send analytics events labelled with the app identifier and
 * channel. Install registers with the analytics API once, and Event reports named events. GetList
 * parses the current config and drops entries whose promoValue is not a positive integer.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VELMENEX.SDK.redsystem
{
    public class ChannelPromoData
    {
        public string promoName;
        public string promoPackageName;
        public string promoIconUrl;
        public string iconName;
        public string promoValue;
        public string channelPackage;
        public string channelRule;
        /** ID */
        public string id;
        /** 读云统计AppID */
        public const string reyunAppid = "YOUR_REYUN_APP_ID";
        /** 游戏分析AppID */
        public const string talkingdataAppid = "YOUR_TALKINGDATA_APP_ID";

        public static string channel
        {
            get
            {
                // For example, identifier "a.b" and channel "x" give "a.b-x".
                return ReplacePackageName(Application.identifier) + "-" + TJApp.channel;
            }
        }

        public static string ReplacePackageName(string name)
        {
            // Returns the name unchanged; callers still route package names through it when
            // building event names.
            return name;
        }

        static bool isInit = false;
        public static void Install()
        {
            if (!isInit)
            {
                // The static flag means that when several promo panels call this in Awake, only
                // the first one installs.
                isInit = true;
                TJReYunAPI.Install(reyunAppid, SystemInfo.deviceUniqueIdentifier, channel);
            }
        }

        public static void Event(string what)
        {
            // The event name is the channel, a dash and what, such as "a.b-x-CP1-Awake".
            TJReYunAPI.Event(reyunAppid, SystemInfo.deviceUniqueIdentifier, channel, SystemInfo.deviceUniqueIdentifier, channel + "-" + what);
        }

        /** 获取交叉推广配置 */
        public static List<ChannelPromoData> GetList()
        {
            List<ChannelPromoData> list = null;
            if (Manager.config != null
                && Manager.config.channelPromo != null)
            {
                // channelPromo is itself a JSON string holding an array, so it is parsed
                // separately from the outer config.
                list = JsonConvert.DeserializeObject<List<ChannelPromoData>>(Manager.config.channelPromo);
            }

            if (list != null)
            {
                // 将无效数据排除
                List<ChannelPromoData> removeItem = new List<ChannelPromoData>();// 待删除项
                foreach (var item in list)
                {
                    // TryParse leaves 0 on failure, so "0", "-1", "abc", "1.5" or null are all
                    // removed; this keeps the later 1/promoValue weight steps finite and positive.
                    var intVal = 0;
                    int.TryParse(item.promoValue, out intVal);
                    if (intVal <= 0)
                    {
                        // 无效数据直接排除
                        removeItem.Add(item);
                    }
                }
                // Removal happens in a second pass because changing a List inside its own foreach
                // throws.
                foreach (var item in removeItem)
                {
                    list.Remove(item);
                }

                return list;
            }

            // An empty list, not null, when config or its channelPromo field is missing.
            return new List<ChannelPromoData>();
        }
    }
}
