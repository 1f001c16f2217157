/*
 * Config state with two paths. On Android, synced, shield and policy read static fields of a Java
 * class, and WaitSync registers the action as a Complete callback with CallbackManager and passes
 * only its key to Java as JSON. Elsewhere the public _synced, _shield and _policy fields answer,
 * and _WaitSync runs queued actions locally. The setters write only these fields, which the
 * Android getters never read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VELMENEX.CFG
{
    // 配置接口，安卓平台调用原生实现，其它平台使用本地数据
    public class Api
    {
        // 等待同步完成的回调
        private static List<Action> waitList = new List<Action>();

        /// <summary>
        /// All start true, so off Android the config counts as synced, ads as shielded and the
        /// policy as shown until changed.
        /// </summary>
        public static bool _synced = true;
        public static bool _shield = true;
        public static bool _policy = true;

        // 传给原生层的参数
        private class Args
        {
            public string cbi;
        }

        // 本地执行等待中的回调
        public static void _WaitSync(Action action)
        {
            // The action is queued even when not synced; a later call, even with a null action,
            // after _synced becomes true runs the whole queue.
            if (action != null)
                waitList.Add(action);
            if (_synced) {
                // Copying and clearing first means each action runs at most once, and an action
                // that calls _WaitSync again does not change the array being looped over.
                Action[] actions = waitList.ToArray();
                waitList.Clear();
                foreach (Action a in actions) {
                    // A failing action is logged and the remaining actions still run.
                    try {
                        a();
                    }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }

        // 等待后台同步结束并执行回调
        public static void WaitSync(Action action)
        {
            if (Application.platform == RuntimePlatform.Android) {
                CallbackInfo cbi = new CallbackInfo();
                cbi.Set(EventType.Complete, action);
                Args args = new Args();
                // The Java side receives only the key string that CallbackManager.Set returns, not
                // the callback itself.
                args.cbi = CallbackManager.Set(cbi);
                using (AndroidJavaClass jc = new AndroidJavaClass("tj.CFG.ExApi"))
                    jc.CallStatic("WaitSync", JsonUtility.ToJson(args));
            } else {
                _WaitSync(action);
            }
        }

        // 后台是否同步完成
        public static bool synced {
            get {
                if (Application.platform == RuntimePlatform.Android) {
                    using (AndroidJavaClass jc = new AndroidJavaClass("tj.CFG.Api"))
                        return jc.GetStatic<bool>("synced");
                }
                return _synced;
            }
            set { _synced = value; }
        }

        // 是否屏蔽广告
        public static bool shield {
            get {
                if (Application.platform == RuntimePlatform.Android) {
                    using (AndroidJavaClass jc = new AndroidJavaClass("tj.CFG.Api"))
                        return jc.GetStatic<bool>("shield");
                }
                return _shield;
            }
            set { _shield = value; }
        }

        // 是否显示隐私政策
        public static bool policy {
            get {
                if (Application.platform == RuntimePlatform.Android) {
                    using (AndroidJavaClass jc = new AndroidJavaClass("tj.CFG.Api"))
                        return jc.GetStatic<bool>("policy");
                }
                return _policy;
            }
            set { _policy = value; }
        }
    }
}
