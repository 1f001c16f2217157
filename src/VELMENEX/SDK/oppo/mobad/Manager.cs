/*
 * Keeps a small buffer of native ad records and forwards show and click reports to a Java class,
 * identifying each ad by its guid. While fewer than three records are queued, Update polls once a
 * second and adds at most one record per poll. Off Android it builds sample records with fixed
 * text and pictures, so the UI can be tried in the editor. Init creates the persistent object on
 * Android only when the channel matches the literal it checks, and on every other platform always.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace VELMENEX.SDK.oppo.mobad
{
    /// <summary>
    /// 接入择机ADNtive广告
    /// </summary>
    public class Manager : VELMENEX.DevKit.KBI<Manager>
    {
        static Manager ins;
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void Init()
        {
            // Without the object, Update never runs, so GetNative returns null every time on
            // Android builds for other channels.
            if (Application.platform == RuntimePlatform.Android && VELMENEX.APP.Api.channel != "oppo")
            {
                return;
            }

            if (ins == null)
            {
                ins = new GameObject("oppo.mobad").AddComponent<Manager>();
                DontDestroyOnLoad(ins);
            }
        }

        /// <summary>
        /// A static queue shared by every caller; Update stops adding records once it holds 3.
        /// </summary>
        static Queue<NativeData> natives = new Queue<NativeData>();
        /// <summary>
        /// Seconds gathered since the last poll.
        /// </summary>
        float time;
        void Update()
        {
            time += Time.deltaTime;
            if (time > 1f)
            {
                // Keeping the remainder holds the polls near one per second, e.g. 1.02 becomes
                // 0.02 rather than 0.
                time %= 1f;
                if (natives.Count < 3)
                {
                    NativeData data = null;
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        using (AndroidJavaClass jo = new AndroidJavaClass("tj.sdk.oppo.mobad.Act"))
                        {
                            // A null or empty string means no ad is ready, and nothing is queued
                            // for this poll.
                            string json = jo.CallStatic<string>("GetNativeCustom");
                            Debug.Log("native json = " + json);
                            if (!string.IsNullOrEmpty(json))
                            {
                                data = JsonConvert.DeserializeObject<NativeData>(json);
                            }
                        }
                    }
                    else
                    {
                        // Editor sample: every record gets a fresh guid and the same logo, and the
                        // switch below fills in the rest.
                        data = new NativeData()
                        {
                            guid = Guid.New(),
                            logoUrl = "https://adsfs.oppomobile.com/union/adlogo/o_1512387525231.png",
                        };
                        // Random.Range with int arguments excludes the maximum, so it yields 0 to
                        // 4, and one of the five cases always fills title, desc, iconUrl and
                        // imgUrl.
                        switch (UnityEngine.Random.Range(0, 5))
                        {
                            case 0:
                                data.title = "抖音短视频";
                                data.desc = "牙膏皮不要扔，这样做秒变神器";
                                data.iconUrl = "https://cdopic0.oppomobile.com/img/201903/26/d3c4a61494b0bc3dadbf31e9cf3d7109.png";
                                data.imgUrl = "https://adsfs.oppomobile.com/res/v2/default/mat_pic/201907/25/1000055198_1564038648505.jpg";
                                break;
                            case 1:
                                data.title = "快手短视频";
                                data.desc = "菜农实拍，你吃过这种菜吗？";
                                data.iconUrl = "https://apissl.ksapisrv.com/rest/n/promotion/image/45e2363e389c43db92bc7dc1c413a67e.jpg";
                                data.imgUrl = "https://apissl.ksapisrv.com/rest/n/promotion/image/45e2363e389c43db92bc7dc1c413a67e.jpg";
                                break;
                            case 2:
                                data.title = "西瓜视频";
                                data.desc = "现在农村6大怪，几乎村村都有";
                                data.iconUrl = "https://cdopic0.oppomobile.com/img/201904/17/63f3859bcf5c9780de12eb2c6395538d.png";
                                data.imgUrl = "https://adsfs.oppomobile.com/res/v2/default/mat_pic/201908/08/1000052344_1565249874692.jpg";
                                break;
                            case 3:
                                data.title = "火山小视频";
                                data.desc = "苍蝇最怕啥？农村奶奶教你一招";
                                data.iconUrl = "https://cdopic0.oppomobile.com/img/201901/15/a0a537626daa88466c73e4d288e78474.png";
                                data.imgUrl = "https://adsfs.oppomobile.com/res/v2/default/mat_pic/201908/08/1000052343_1565243196315.jpg";
                                break;
                            case 4:
                                data.title = "今日头条";
                                data.desc = "戴上草帽割麦子，美滋滋";
                                data.iconUrl = "https://cdopic0.oppomobile.com/img/201902/13/8f03a800c5cdede26e69eca83fb0b7bf.png";
                                data.imgUrl = "https://adsfs.oppomobile.com/res/v2/default/mat_pic/201906/06/1000052385_1559802631206.jpg";
                                break;
                        }
                    }
                    if (data != null)
                    {
                        natives.Enqueue(data);
                    }
                }
            }
        }

        /// <summary>
        /// Dequeues, so each record goes to one caller only. It returns null while the queue is
        /// empty, e.g. during the first second after start.
        /// </summary>
        public static NativeData GetNative()
        {
            if (natives.Count > 0)
            {
                return natives.Dequeue();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Only the record's guid crosses to Java; off Android the call is just logged.
        /// </summary>
        public static void ShowNative(NativeData data)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                using (AndroidJavaClass jo = new AndroidJavaClass("tj.sdk.oppo.mobad.Act"))
                {
                    jo.CallStatic("ShowNativeCustom", data.guid);
                }
            }
            else
            {
                Debug.Log("ShowNativeCustom = " + data.guid);
            }
        }

        /// <summary>
        /// Sends a click by the same guid used for the show.
        /// </summary>
        public static void ClickNative(NativeData data)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                using (AndroidJavaClass jo = new AndroidJavaClass("tj.sdk.oppo.mobad.Act"))
                {
                    jo.CallStatic("ClickNativeCustom", data.guid);
                }
            }
            else
            {
                Debug.Log("ClickNativeCustom = " + data.guid);
            }
        }
    }

    /// <summary>
    /// One native ad, filled from the Java JSON by Newtonsoft or by the editor sample.
    /// </summary>
    public class NativeData
    {
        public string guid;//通过GUID获取广告 每次调用成功后就消耗掉
        public string iconUrl;//ICON小图URL
        public string logoUrl;//LOGO小图URL
        public string imgUrl;//展示大图URL
        public string title;//标题
        public string desc;//描述

        /// <summary>
        /// Lets UI code report a show or click on the record itself instead of calling the Manager.
        /// </summary>
        public void OnShow()
        {
            Manager.ShowNative(this);
        }

        public void OnClick()
        {
            Manager.ClickNative(this);
        }
    }
}
