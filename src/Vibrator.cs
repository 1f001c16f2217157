/*
 * Calls Android's vibrator system service through JNI. The service is fetched once from the
 * current activity in the constructor, so this class only works on an Android device.
 */
using UnityEngine;

public class Vibrator{
    AndroidJavaObject currentActivity{
        get{
            return UnityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
        }
    }
    AndroidJavaObject vibrator;
    AndroidJavaClass UnityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    public Vibrator(){
        vibrator = currentActivity.Call<AndroidJavaObject>("getSystemService","vibrator");
    }

    public void vibrate(long milliseconds){
        vibrator.Call("vibrate",milliseconds);
    }

    /// <summary>
    /// repeat goes to Android unchanged, where -1 plays the pattern once.
    /// </summary>
    public void vibrate(long[] pattern,int repeat) {
        vibrator.Call("vibrate",pattern,repeat);
    }

    public void cancel(){
        vibrator.Call("cancel");
    }
}
