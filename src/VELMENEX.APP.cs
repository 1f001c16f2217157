/*
 * App helpers: channel and Quit forward to VELMENEX.APP.Api, while ShowToast calls the Android
 * helper class on Android and only logs the message on other platforms.
 */
using VELMENEX;
using UnityEngine;

// 应用相关方法
// 应用相关方法采用接口的方式直接调用

public static class TJApp
{
    // 获取渠道号
    public static string channel {
        get { return VELMENEX.APP.Api.channel; }
    }
    
    // 退出应用
    public static void Quit()
    {
        VELMENEX.APP.Api.Quit();
    }

    // 弹出消息
    public static void ShowToast(string msg)
    {
        if (Application.platform == RuntimePlatform.Android) {
            using(AndroidJavaClass jc = new AndroidJavaClass("tj.tools.unity.AppHelper"))
                jc.CallStatic("ShowToast", msg);
        } else {
            Debug.Log("ShowToast = " + msg);
        }
    }
}
