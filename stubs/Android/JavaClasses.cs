// Stand-in for the phone's Java SDK: the Java classes behind AndroidJavaClass, as small C# classes.
// Ads are always ready; a rewarded ad answers Reward then Close, an interstitial Expose then Close, an OPPO native
// ad fills. Every purchase answers not paid. The channel and the config answer are the phone's settings
// (Phone.Settings); config is synced. Everything else is only recorded (Phone.Log).
using System;
using System.Text.Json;
using UnityEngine;

namespace PhoneSdk
{
    /// <summary>Records the call only (analytics, log, toasts, URLs, rating, ...).</summary>
    public class Recorder : JavaSide
    {
        public Recorder(string className) : base(className) { }
    }

    /// <summary>tj.ADS.ExApi</summary>
    public class Ads : JavaSide
    {
        public Ads(string className) : base(className) { }

        public override object Call(string method, object[] args)
        {
            switch (method)
            {
                case "Exist":
                case "NormalReady":
                case "RewardReady": return true;
                case "ADTags": return "[]";
                case "ShowReward":
                    {
                        string cbi = Phone.CallbackId(args);
                        Phone.Answer(cbi, "Reward");
                        Phone.Answer(cbi, "Close");
                        return null;
                    }
                case "ShowNormal":
                    {
                        // An interstitial that shows is exposed (the game pays and paces on Expose), then closes.
                        string cbi = Phone.CallbackId(args);
                        Phone.Answer(cbi, "Expose");
                        Phone.Answer(cbi, "Close");
                        return null;
                    }
                default: return null; // ShowBanner, RemoveBanner: recorded only
            }
        }
    }

    /// <summary>tj.IAP.ExApi. Every purchase answers not paid: NoReward, Failure, then Close.</summary>
    public class Billing : JavaSide
    {
        /// <summary>
        /// Null by default, and nothing outside tests may set it: a test sets it to decide a purchase
        /// (given the wrapper's JSON) as paid (true: Reward, then Close).
        /// </summary>
        public static Func<string, bool> PayOverride;

        public Billing(string className) : base(className) { }

        public override object Call(string method, object[] args)
        {
            string cbi = Phone.CallbackId(args);
            switch (method)
            {
                case "Exist": return true;
                case "Purchase":
                    {
                        var pay = PayOverride;
                        if (pay != null && pay(args[0] as string))
                        {
                            Phone.Answer(cbi, "Reward");
                        }
                        else
                        {
                            Phone.Answer(cbi, "NoReward");
                            Phone.Answer(cbi, "Failure");
                        }
                        Phone.Answer(cbi, "Close");
                        return null;
                    }
                case "QueryAll": Phone.Answer(cbi, "Complete", "[]"); return null;
                default: return null; // Consume
            }
        }
    }

    /// <summary>tj.CFG.Api (fields) and tj.CFG.ExApi (WaitSync). Ads are shielded unless the config answer has
    /// "ad":"on"; the policy shows unless it has "policyEnable":"off".</summary>
    public class Config : JavaSide
    {
        public static bool Synced = true;

        public Config(string className) : base(className) { }

        public override object Get(string field)
        {
            switch (field)
            {
                case "synced": return Synced;
                case "shield": return Phone.Settings.ConfigValue("ad") != "on";
                case "policy": return Phone.Settings.ConfigValue("policyEnable") != "off";
                default: return null;
            }
        }

        public override object Call(string method, object[] args)
        {
            if (method == "WaitSync") Phone.Answer(Phone.CallbackId(args), "Complete");
            return null;
        }
    }

    /// <summary>tj.APP.Api and tj.APP.ExApi: app information; Quit, UserAgreement, PrivacyPolicy are recorded.</summary>
    public class AppInfo : JavaSide
    {
        public AppInfo(string className) : base(className) { }

        public override object Call(string method, object[] args)
        {
            switch (method)
            {
                case "AppGuid": return "00000000000000000000000000000000";
                case "CompanyName": return "Company";
                case "ProductName": return "Game";
                case "PackageName": return Application.identifier;
                case "VersionName": return "1.0";
                case "VersionCode": return 1;
                case "Channel": return Phone.Settings.Channel;
                default: return null;
            }
        }
    }

    /// <summary>tj.sdk.oppo.mobad.Act: a native ad always fills, a plain one whose images are web addresses
    /// (offline, their downloads fail); its show and click are recorded.</summary>
    public class OppoMobAd : JavaSide
    {
        static int count;

        public OppoMobAd(string className) : base(className) { }

        public override object Call(string method, object[] args)
        {
            if (method != "GetNativeCustom") return null; // ShowNativeCustom, ClickNativeCustom: recorded only
            int n = ++count;
            string url = "https://ads.example/native/" + n + "/";
            return JsonSerializer.Serialize(new
            {
                guid = "native-" + n, title = "Ad " + n, desc = "A native ad",
                iconUrl = url + "icon.png", logoUrl = url + "logo.png", imgUrl = url + "image.jpg"
            });
        }
    }

    /// <summary>tj.sdk.redsystem.launch: the remote config result, from the phone's settings.</summary>
    public class RedSystem : JavaSide
    {
        public RedSystem(string className) : base(className) { }
        public override object Get(string field) => field == "result" ? Phone.Settings.Config : null;
    }

    /// <summary>com.nearme.game.sdk.GameCenterSDK (OPPO): getInstance gives an object whose jumps are recorded.</summary>
    public class GameCenterSdk : JavaSide
    {
        public GameCenterSdk(string className) : base(className) { }
        public override object Call(string method, object[] args)
            => method == "getInstance" ? new AndroidJavaObject(new Recorder(ClassName)) : null;
    }

    /// <summary>com.unity3d.player.UnityPlayer: currentActivity, whose system services are recorded.</summary>
    public class UnityPlayer : JavaSide
    {
        public UnityPlayer(string className) : base(className) { }
        public override object Get(string field)
            => field == "currentActivity" ? new AndroidJavaObject(new Activity()) : null;
    }

    public class Activity : JavaSide
    {
        public Activity() : base("android.app.Activity") { }
        public override object Call(string method, object[] args)
        {
            if (method != "getSystemService" || args.Length == 0) return null;
            switch (args[0] as string)
            {
                case "vibrator": return new AndroidJavaObject(new Recorder("android.os.Vibrator"));
                case "phone": return new AndroidJavaObject(new Telephony());
                default: return null;
            }
        }
    }

    public class Telephony : JavaSide
    {
        public Telephony() : base("android.telephony.TelephonyManager") { }
        public override object Call(string method, object[] args) => method == "getDeviceId" ? "000000000000000" : null;
    }
}
