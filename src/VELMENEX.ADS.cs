/*
 * Static facade over VELMENEX.ADS.Api for banner, normal and reward ads. Each parameterless method
 * builds a default Param and calls its Param overload, which forwards to Api, logging a warning
 * first for show and remove calls. Param supplies the key-converting CallbackInfo and accepts a
 * TJAds.Place. tags reads click-source tags from the Android layer, and freeAd keeps a switch in
 * PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using VELMENEX.ADS;
using UnityEngine;

// 採用實例化廣告對象的方式展示廣告
// 由廣告對像處理顯示回來的平台回調依賴的數據

public static class TJAds
{
    // 自定义参数上下文，可继续扩展新的数据类型
    public class Param : VELMENEX.ADS.Param
    {
        // 必须调用并填充回调信息
        public new CallbackInfo cbi {
            // Any base callback object that is not this subclass, including null, is replaced by a
            // new empty one, so callers always get the converting type but lose whatever the
            // replaced object held.
            get {
                if (!(base.cbi is CallbackInfo))
                    base.cbi = new CallbackInfo();
                return base.cbi as CallbackInfo;
            }
        }
        // 重写新类型
        public new Place place { set { base.place = (VELMENEX.ADS.Place)value; } }
    }

    public enum Place
    {
        LEFT = 3,
        RIGHT = 5,
        CENTER = 17,
        TOP = 48,
        BOTTOM = 80,
        /// <summary>
        /// BOTTOM | CENTER is 80 | 17 = 81.
        /// </summary>
        place11 = BOTTOM | CENTER
    }

    public enum Tag
    {
        none,
        channel,
        gdt,
        ttad,
    }

    #region 广告部分

    // 展示横幅广告
    public static void ShowBanner()
    {
        // Default banner placement is 81, the same value as place11.
        ShowBanner(new Param { place = Place.BOTTOM | Place.CENTER });
    }

    public static void ShowBanner(Param param)
    {
        Debug.LogWarning("TJAds.ShowBanner");
        Api.ShowBanner(param);
    }

    // 移除横幅广告
    public static void RemoveBanner()
    {
        RemoveBanner(new Param());
    }

    public static void RemoveBanner(Param param)
    {
        Debug.LogWarning("TJAds.RemoveBanner");
        Api.RemoveBanner(param);
    }

    // 普通奖励广告是否准备
    public static bool NormalReady()
    {
        return NormalReady(new Param());
    }

    public static bool NormalReady(Param param)
    {
        return Api.NormalReady(param);
    }

    // 展示普通奖励广告
    public static void ShowNormal()
    {
        ShowNormal(new Param());
    }

    public static void ShowNormal(Param param)
    {
        Debug.LogWarning("TJAds.ShowNormal");
        Api.ShowNormal(param);
    }

    // 视频奖励广告是否准备
    public static bool RewardReady()
    {
        return RewardReady(new Param());
    }

    public static bool RewardReady(Param param)
    {
        return Api.RewardReady(param);
    }

    // 展示视频奖励广告
    public static void ShowReward()
    {
        ShowReward(new Param());
    }

    public static void ShowReward(Param param)
    {
        Debug.LogWarning("TJAds.ShowReward");
        Api.ShowReward(param);
    }
    
    // 点击来源标记
    public static List<Tag> tags {
        get {
            List<Tag> ret = new List<Tag>();
            // Off Android the result is an empty list; on Android every read makes a fresh Java
            // call and parses the returned JSON array into Tag values.
            if (Application.platform == RuntimePlatform.Android) {
                AndroidJavaClass jc = new AndroidJavaClass("tj.ADS.ExApi");
                string json = jc.CallStatic<string>("ADTags");
                Debug.Log("ADTags = " + json);
                ret = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Tag>>(json);
            }
            return ret;
        }
    }

    // 广告手动开关
    public static bool freeAd {
        get {
            // Defaults to true when nothing is stored; the value is saved as bool.ToString text,
            // which Boolean.Parse reads back.
            return System.Boolean.Parse(PlayerPrefs.GetString("TJAds.freeAd", System.Boolean.TrueString));
        }
        set {
            PlayerPrefs.SetString("TJAds.freeAd", value.ToString());
        }
    }

    #endregion
}
