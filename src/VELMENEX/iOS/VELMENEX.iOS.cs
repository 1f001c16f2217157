/*
 * Declares the native iOS entry points used by the ADS bridge. DllImport("__Internal") binds them
 * to symbols linked into the app binary itself, and each takes the request as one JSON string.
 */
using System.Runtime.InteropServices;

namespace VELMENEX.iOS
{
    public class Extern
    {
        [DllImport("__Internal")]
        public static extern void TJ_ADS_Api_ShowBanner(string json);
        [DllImport("__Internal")]
        public static extern void TJ_ADS_Api_RemoveBanner(string json);
        [DllImport("__Internal")]
        public static extern void TJ_ADS_Api_ShowNormal(string json);
        [DllImport("__Internal")]
        public static extern bool TJ_ADS_Api_NormalReady(string json);
        [DllImport("__Internal")]
        public static extern void TJ_ADS_Api_ShowReward(string json);
        [DllImport("__Internal")]
        public static extern bool TJ_ADS_Api_RewardReady(string json);
    }
}
