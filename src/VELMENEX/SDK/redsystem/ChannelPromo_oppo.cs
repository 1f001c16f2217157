/*
 * Removes itself in Awake unless the app channel string contains the marker checked there. On
 * click, it asks a game-center SDK through the Android bridge to open its game recommendation
 * page.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VELMENEX.SDK.redsystem
{
    /** OPPO 游戏中心入口 */
    public class ChannelPromo_oppo : MonoBehaviour
    {
        private void Awake()
        {
            if (!VELMENEX.APP.Api.channel.Contains("oppo"))
            {
                // 非opp渠道自动去除
                Destroy(gameObject);
            }
        }

        public void OnClick()
        {
            using (AndroidJavaClass ajc = new AndroidJavaClass("com.nearme.game.sdk.GameCenterSDK"))
            using (var aje = ajc.CallStatic<AndroidJavaObject>("getInstance"))
                aje.Call("jumpGameRecommend", null, null);
        }
    }
}
