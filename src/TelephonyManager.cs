/*
 * Wraps the Android telephony system service, fetched once from Unity's current activity at
 * construction, so it works only on Android; getDeviceId forwards directly to that service's Java
 * method.
 */
using UnityEngine;

public class TelephonyManager
{
    private AndroidJavaObject telephonyManager;

    private AndroidJavaClass UnityPlayerClass =  new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
    private AndroidJavaObject currentActivity{
        get{
            return UnityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
        }
    }


    public TelephonyManager()
    {
        telephonyManager = currentActivity.Call<AndroidJavaObject>("getSystemService", "phone");
    }

    public string getDeviceId()
    {
        return telephonyManager.Call<string>("getDeviceId");
    }
}
