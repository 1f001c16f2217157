/*
 * A persistent singleton, created before the first scene loads, that fetches remote config and
 * applies it. On Android it waits for CFG.Api.WaitSync, then reads a result string from a static
 * field of a Java class. Other platforms request it over HTTP. redsystem_OnCallback deserializes
 * the result into the static config, pushes module states, test price, ad and policy flags and
 * online params into TJCfg and CFG.Api, then sets synced and calls TJCfg.WaitForData(null).
 */
using VELMENEX.DevKit;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VELMENEX.SDK.redsystem
{
    public class Manager : KBI<Manager>
    {
        private static Manager ins;
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void Init()
        {
            // synced is cleared before anything else, so code gated on it waits until the callback
            // sets it again.
            VELMENEX.CFG.Api.synced = false;
            if (ins == null)
            {
                // The static ins guard stops a second call from creating a second object.
                ins = new GameObject("redsystem").AddComponent<Manager>();
                // DontDestroyOnLoad keeps the object across scene changes, so the callback and
                // config survive them.
                DontDestroyOnLoad(ins);
            }
        }

        public override void OnInit()
        {
            switch (Application.platform)
            {
                // Covers every non-Android platform, the editor included.
                default: StartCoroutine(RequestTest()); break;
                case RuntimePlatform.Android:
                    VELMENEX.CFG.Api.WaitSync(() =>
                    {
                        try
                        {
                            using (AndroidJavaClass ajc = new AndroidJavaClass("tj.sdk.redsystem.launch"))
                            {
                                // The Java side supplies the raw config JSON; any exception is
                                // logged and config stays as it was.
                                var result = ajc.GetStatic<string>("result");
                                redsystem_OnCallback(result);
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    });
                    break;
            }
        }

        IEnumerator RequestTest()
        {
            WWW www = new WWW("http://console.example/redsystem/api/check?appId=YOUR_APP_ID&locationInfo=1&netType=wifi&version=1.0.0&&&appVersion=" + UnityEngine.Application.version);
            // On an error the message is only logged, so config and synced stay unchanged.
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                redsystem_OnCallback(www.text);
            }
            else
            {
                Debug.LogError(www.error);
            }
        }

        void Start()
        {
            DoInit();
        }

        public void redsystem_OnCallback(string result)
        {
            Debug.Log("redsystem_OnCallback = " + result);
            // Replaces config on every call; moduleState, test and channelPromo are JSON text
            // nested inside it and are parsed again on their own.
            config = JsonConvert.DeserializeObject<ConfigData>(result);

            if (config.moduleState != null)
            {
                try
                {
                    var data = JsonConvert.DeserializeObject<List<D_moduleState>>(config.moduleState);
                    foreach (var item in data)
                    {
                        // Each type, such as "cp1", is what the promo panels look up with their
                        // lower-cased tags.
                        TJCfg.SetModuleState(item.type, item.state);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            if (config.test != null)
            {
                try
                {
                    var data = JsonConvert.DeserializeObject<D_test>(config.test);
                    if (data.mode == "on")
                    {
                        // Applies only when mode is "on"; float.TryParse writes 0 on failure, so
                        // an unparseable price sets testPrice to 0.
                        float.TryParse(data.price, out TJCfg.testPrice);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            // Only the value "on" turns shield off; any other value leaves it as it was.
            if (config.ad == "on")
            {
                VELMENEX.CFG.Api.shield = false;
            }

            if (config.policyEnable == "off")
            {
                // Only "off" disables policy; other values leave it untouched.
                VELMENEX.CFG.Api.policy = false;
            }

            TJCfg.onlineParam = config.onlineParam;

            // Set after all fields are applied, so anything gated on synced sees the final values.
            VELMENEX.CFG.Api.synced = true;
            TJCfg.WaitForData(null);
        }

        #region 解析json对象类
        class D_promos
        {
            public string promoName;
            public string promoState;
            public string showStyle;
            public string promoImgLinks;
            public string promoLink;
        }
        class D_extra
        {
            public string adType;
            public string adRate;
        }
        class D_aliRed
        {
            public string aliRedState;
            public string aliRedCode;
            public string aliRedImgLink;
        }
        class D_adRate
        {
            public string adType;
            public string adRate;
        }
        /// <summary>
        /// The shape of each element in the moduleState array.
        /// </summary>
        class D_moduleState
        {
            public string type;
            public string state;
        }
        /// <summary>
        /// The shape of the test object; this class reads only mode and price.
        /// </summary>
        class D_test
        {
            public string mode;
            public string ad;
            public string price;
        }
        #endregion
        /// <summary>
        /// Every field is a string; nested structures arrive as JSON text and are parsed where they
        /// are used.
        /// </summary>
        public class ConfigData
        {
            public string promoIntersRate;
            public string promos;
            public string extra;
            public string aliRed;
            public string adRate;
            public string moduleState;
            public string channelPromo;
            public string adPlatformRate;
            public string promoStartTime;
            /** 在线参数 Json */
            public string onlineParam;
            /** 测试模式 */
            public string test;
            /** 广告开关 */
            public string ad;
            /** 玩家协议开关 */
            public string policyEnable;
        }
        /// <summary>
        /// Static and null until the first callback; ChannelPromoData.GetList reads whatever was
        /// stored last.
        /// </summary>
        public static ConfigData config;
    }
}
