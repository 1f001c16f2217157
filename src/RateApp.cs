/*
 * Sends the player to an app store page so they can rate the game. The static constructor fills a
 * table once, keyed by channel string. Each entry holds the store's shown name, the Android
 * package name of the store app and a download URL. RateGame looks up the current TJApp.channel in
 * that table and passes a market details URI for this app, plus that store's package name, to a
 * Java helper. RateGameAndroid skips the table: the caller passes the three values, and they go to
 * a Java object that is created on first use and then kept.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RateApp
{
    /// <summary>
    /// One store entry: the name shown to the player, the package of the store app handed to the
    /// Java side, and a download URL. The fields are public so the static constructor can fill each
    /// entry with an object initializer.
    /// </summary>
    public class MarketInfo
    {
        public string marketName;
        public string marketPackageName;
        public string downloadUrl;
    }

    /// <summary>
    /// Filled only in the static constructor and read by RateGame through the indexer, so a channel
    /// string that is not a key makes that lookup throw KeyNotFoundException.
    /// </summary>
    static Dictionary<string, MarketInfo> marketMap;
    /// <summary>
    /// Kept as a string because PlayerPrefs has no long setter. When the key is absent, the default
    /// "0" parses to 0, and a stored value that is not a number makes long.Parse throw
    /// FormatException.
    /// </summary>
    static long OriginTime
    {
        get { return long.Parse(PlayerPrefs.GetString("OriginTime", "0")); }
        set { PlayerPrefs.SetString("OriginTime", value.ToString()); }
    }

    /// <summary>
    /// Stored as an int because PlayerPrefs has no bool setter: Convert.ToInt32 writes 0 or 1, and
    /// Convert.ToBoolean reads any non-zero int as true, so an absent key reads as false.
    /// </summary>
    static bool HasRate
    {
        get { return Convert.ToBoolean(PlayerPrefs.GetInt("HasRate", 0)); }
        set { PlayerPrefs.SetInt("HasRate", Convert.ToInt32(value)); }
    }

    /// <summary>
    /// Runs once, before the first use of any static member, so the table is complete before
    /// RateGame reads it. Dictionary.Add throws ArgumentException on a repeated key, so each new
    /// channel needs a key not used above.
    /// </summary>
    static RateApp()
    {
        marketMap = new Dictionary<string, MarketInfo>();
        // The fallback entry has an empty store package name, so RateGame passes an empty string
        // as the second argument for this channel.
        marketMap.Add("unknown", new MarketInfo()
        {
            marketName = "未知",
            marketPackageName = string.Empty,
            downloadUrl = "https://com.baidu.com"
        });

        marketMap.Add("google", new MarketInfo()
        {
            marketName = "Google Play商店",
            marketPackageName = "com.android.vending",// 应用商店包名
            downloadUrl = "https://play.google.com/store/apps"
        });

        marketMap.Add("oppo", new MarketInfo()
        {
            marketName = "OPPO软件商店",
            marketPackageName = "com.oppo.market",
            downloadUrl = "http://storedl1.nearme.com.cn/apk/inner/cd4b93724d6e2c34471d9dc844fa0f05.apk?n=com.oppo.market_5.2.1"
        });

        marketMap.Add("vivo", new MarketInfo()
        {
            marketName = "VIVO应用商店",
            marketPackageName = "com.bbk.appstore",
            downloadUrl = "http://apk.wsdl.vivo.com.cn/appstore/developer/soft/201708/201708011455237413492.apk"
        });

        marketMap.Add("huawei", new MarketInfo()
        {
            marketName = "华为应用市场",
            marketPackageName = "com.huawei.appmarket",
            downloadUrl = "http://imtt.dd.qq.com/16891/7593393BF9EC08378B91163A2F8F26D7.apk?fsname=com.huawei.appmarket_8.0.3.303_80003303.apk&csr=2097&_track_d99957f7=cdc0db17-faaa-4a94-a9a6-627da1d27059"
        });

        marketMap.Add("meizu", new MarketInfo()
        {
            marketName = "魅族游戏中心",
            marketPackageName = "com.meizu.flyme.gamecenter",
            downloadUrl = "http://xza.mqego.com/mzgame.apk"
        });

        marketMap.Add("jinli", new MarketInfo()
        {
            marketName = "金立软件商店",
            marketPackageName = "com.gionee.aora.market",
            downloadUrl = "http://tencent.myaora.net/test/apkfile_new/9f828bb9e2d29424340af447a5588248.apk"
        });

        marketMap.Add("lenovo", new MarketInfo()
        {
            marketName = "联想应用中心",
            marketPackageName = "com.lenovo.leos.appstore",
            downloadUrl = "http://ams.lenovomm.com/ams/3.0/appdownaddress.do?ic=0&dt=1&ty=2&pn=com.lenovo.leos.appstore&cid=17148&tcid=12346"
        });

        marketMap.Add("coolpad", new MarketInfo()
        {
            marketName = "酷派应用商店",
            marketPackageName = "com.yulong.android.coolmart",
            downloadUrl = "http://appstorecos.coolyun.com/group4/share_upload/7c/7cf12802fb3cab4b4fd3948fcf78c14c.apk"
        });

        marketMap.Add("yyb", new MarketInfo()
        {
            marketName = "应用宝",
            marketPackageName = "com.tencent.android.qqdownloader",
            downloadUrl = "http://157.0.149.49/download.sj.qq.com/upload/connAssitantDownload/upload/MobileAssistant_1.apk?mkey=5acb6ddc820e7785&f=4cae&c=0&p=.apk"
        });

        marketMap.Add("qihoo", new MarketInfo()
        {
            marketName = "360手机助手",
            marketPackageName = "com.qihoo.appstore",
            downloadUrl = "http://hot.m.shouji.360tpcdn.com/180131/61152b225d5eca823886569b17cba6ad/com.qihoo.appstore_300070176.apk"
        });

        marketMap.Add("xiaomi", new MarketInfo()
        {
            marketName = "小米应用商店",//小米
            marketPackageName = "com.xiaomi.market",
            downloadUrl = "https://www.baidu.com"
        });

        marketMap.Add("xiaomiGame", new MarketInfo()
        {
            marketName = "小米游戏中心",//小米
            marketPackageName = "com.xiaomi.gamecenter",
            downloadUrl = "https://www.baidu.com"
        });

        marketMap.Add("4399", new MarketInfo()
        {
            marketName = "4399游戏盒",
            marketPackageName = "com.m4399.gamecenter",
            downloadUrl = "http://sj2.img4399.com/v/3.9.1.37/4399Game_3.9.1.37.a4399.f04f.apk?from=5acb4cfdea187"
        });

        marketMap.Add("jiuyou", new MarketInfo()
        {
            marketName = "九游",
            marketPackageName = "cn.ninegame.gamemanager",
            downloadUrl = "http://downali.game.uc.cn/wm/5/21/ninegame_v5.1.1.2_build_1804031911_release_16540981_2033057051d8.apk"
        });

        // This single instance is added under two keys just below, so both channels resolve to the
        // same object, and a change to one of its fields shows under both keys.
        MarketInfo baidu = new MarketInfo()
        {
            marketName = "百度手机助手",
            marketPackageName = "com.baidu.appsearch",
            downloadUrl = "http://downapp.baidu.com/appsearch/AndroidPhone/1.0.69.109/1/1012271b/20180326145558/appsearch_AndroidPhone_1-0-69-109_1012271b.apk?responseContentDisposition=attachment%3Bfilename%3D%22appsearch_AndroidPhone_1012271b.apk%22&responseContentType=application%2Fvnd.android.package-archive&request_id=1523273006_3155363225&type=static"
        };
        marketMap.Add("baidu", baidu);
        marketMap.Add("baidu2", baidu);

        marketMap.Add("nby", new MarketInfo()
        {
            marketName = "努比亚应用中心",
            marketPackageName = "cn.nubia.neostore",
            downloadUrl = "http://ui.nubia.cn/download/download_app/41"
        });

        marketMap.Add("samsung", new MarketInfo()
        {
            marketName = "三星应用商店",
            marketPackageName = "com.sec.android.app.samsungapps",
            downloadUrl = "https://www.baidu.com"
        });

        marketMap.Add("taptap", new MarketInfo()
        {
            marketName = "TapTap",
            marketPackageName = "com.taptap",
            downloadUrl = "https://d.taptap.com/latest"
        });

        marketMap.Add("haoyou", new MarketInfo()
        {
            marketName = "好游快爆",
            marketPackageName = "com.xmcy.hykb",
            downloadUrl = "http://d.4399.cn/Ci"
        });

        marketMap.Add("xiaoqi", new MarketInfo()
        {
            marketName = "小7手游中心",
            marketPackageName = "com.smwl.x7center",
            downloadUrl = "https://dl.x7sy.com/market/android/3-3-5/x7market_3-3-5_1.apk"
        });

        marketMap.Add("youyi", new MarketInfo()
        {
            marketName = "优亿市场",
            marketPackageName = "com.eoemobile.netmarket",
            downloadUrl = "http://d2.eoemarket.com/app0/30/30970/apk/1859582.apk?channel_id=426"
        });

        marketMap.Add("sougou", new MarketInfo()
        {
            marketName = "搜狗手机助手",
            marketPackageName = "com.sogou.androidtool",
            downloadUrl = "http://download.zhushou.sogou.com/zhushou/android/6.4.1.8/57baccf122ae319bd06b2633f3286e8f_zhuzhan_6.4.1.8.apk"
        });

        marketMap.Add("anzhi", new MarketInfo()
        {
            marketName = "安智市场",
            marketPackageName = "cn.goapk.market",
            downloadUrl = "http://wap.apk.anzhi.com/data1/apk/201802/12/8719ceef5de32626c098ba66c2b9cfa0_86207900.apk"
        });

        marketMap.Add("ppzs", new MarketInfo()
        {
            marketName = "PP助手",
            marketPackageName = "com.pp.assistant",
            downloadUrl = "https://www.baidu.com"
        });

        marketMap.Add("mmy", new MarketInfo()
        {
            marketName = "木蚂蚁市场",
            marketPackageName = "com.mumayi.market.ui",
            downloadUrl = "down.mumayi.com/1"
        });

        marketMap.Add("dangle", new MarketInfo()
        {
            marketName = "当乐",
            marketPackageName = "com.diguayouxi",
            downloadUrl = "https://res9.d.cn/m/yxzx.apk"
        });

        marketMap.Add("cczs", new MarketInfo()
        {
            marketName = "虫虫助手",
            marketPackageName = "com.lion.market",
            downloadUrl = "http://p2.resource.ccplay.cc/media/packages/2018/03/22/1105-43-761/market_ccplay.apk"
        });

        marketMap.Add("guopan", new MarketInfo()
        {
            marketName = "果盘游戏",
            marketPackageName = "com.flamingo.gpgame",
            downloadUrl = "http://downapk.guopan.cn/2018-01-19/b16681a6b87c82ff317bdc00875a4aeb.apk"
        });

        marketMap.Add("yyh", new MarketInfo()
        {
            marketName = "应用汇",
            marketPackageName = "com.yingyonghui.market",
            downloadUrl = "http://cps.yingyonghui.com/cps/yyh/channel/ac.union.m2/com.yingyonghui.market_1_30062413.apk"
        });

        marketMap.Add("mzw", new MarketInfo()
        {
            marketName = "拇指玩",
            marketPackageName = "com.muzhiwan.market",
            downloadUrl = "http://xiazai.muzhiwan.com/mzw/Market_WEBINDEX.apk"
        });

        marketMap.Add("tongbu", new MarketInfo()
        {
            marketName = "同步推",
            marketPackageName = "com.tongbu.tui",
            downloadUrl = "http://qd.appdown.info/qd/androidtui/qd/tongbutui_v2.1.0_PCgw.apk"
        });

        marketMap.Add("yiwan", new MarketInfo()
        {
            marketName = "益玩手游中心",
            marketPackageName = "com.cw.ywsyzx",
            downloadUrl = "http://download.app.123cw.cn/3040/EwanMobileApp_V30401028.apk"
        });

        marketMap.Add("zhongxing", new MarketInfo()
        {
            marketName = "中兴应用商店",
            marketPackageName = "zte.com.market",
            downloadUrl = "http://imtt.dd.qq.com/16891/862879A44AF0CECA5F163B37444770E5.apk"
        });
    }

    /// <summary>
    /// 为游戏评论
    /// <para>安卓根据不同渠道跳转到不同的应用商店链接</para>
    /// </summary>
    public static void RateGame()
    {
        // Only Android performs the jump; every other platform just logs the channel, so the call
        // can run in the editor without the Java side.
        if (Application.platform == RuntimePlatform.Android)
        {
            // The using block releases the Java class handle as soon as the single static call
            // returns.
            using (AndroidJavaClass jc = new AndroidJavaClass("tj.tools.unity.AppHelper"))
            {
                jc.CallStatic("StartUri", string.Format("market://details?id={0}", Application.identifier), marketMap[TJApp.channel].marketPackageName);
            }
        }
        else
        {
            Debug.Log("RateGame:" + TJApp.channel);
        }
    }

    /// <summary>
    /// Created on the first Android call to RateGameAndroid and reused for every later call. It is
    /// not released anywhere in this class.
    /// </summary>
    static AndroidJavaObject jo;
    /// <summary>
    /// Does not read the channel table; the caller supplies the name, store package and download
    /// URL, for example copied from one MarketInfo entry.
    /// </summary>
    public static void RateGameAndroid(string marketName, string marketPackageName, string downloadUrl)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // Lazy creation means the Java constructor runs only once, on the first rating
            // request, not when the class loads.
            if (jo == null)
            {
                jo = new AndroidJavaObject("com.tjutil.JumpRate");
            }

            // Calls the instance method "rate" with the three strings in the same order as this
            // method's parameters.
            jo.Call("rate", marketName, marketPackageName, downloadUrl);
        }
        else
        {
            // Off Android only the market name is logged; the package and URL are ignored.
            Debug.Log("RateGame:" + marketName);
        }
    }
}
