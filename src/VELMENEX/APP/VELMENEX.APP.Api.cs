/*
 * Exposes app-level values and actions that live on the Java side on Android. Each member calls a
 * static method of tj.APP.ExApi, except appGuid, which calls tj.APP.Api. On other platforms the
 * string properties return an empty string, versionCode returns 0 and channel returns "test".
 * Quit, UserAgreement and PrivacyPolicy fall back to Unity's own Application calls there. Every
 * property read makes a fresh JNI call, and nothing is cached here.
 */
namespace VELMENEX.APP
{
    public class Api
    {
        public static void Quit()
        {
            // Off Android, Unity's Application.Quit is used, which the Unity editor ignores. On
            // Android quitting is handed to the Java method instead, and Application.Quit is not
            // called.
            if (UnityEngine.Application.platform != UnityEngine.RuntimePlatform.Android)
            {
                UnityEngine.Application.Quit();
                return;
            }
            var cls = new UnityEngine.AndroidJavaClass("tj.APP.ExApi");
            cls.CallStatic("Quit");
        }
        public static string appGuid
        {
            get
            {
                switch (UnityEngine.Application.platform)
                {
                    case UnityEngine.RuntimePlatform.Android:
                        {
                            // Unlike every other member, this reads from tj.APP.Api rather than
                            // tj.APP.ExApi.
                            var cls = new UnityEngine.AndroidJavaClass("tj.APP.Api");
                            return cls.CallStatic<string>("AppGuid");
                        }
                }
                // iOS and the editor both land here, so an empty value means the GUID was not
                // available on this platform rather than that a call failed.
                return string.Empty;
            }
        }
        /// <summary>
        /// The name properties share one pattern: a synchronous Java call on Android, otherwise an
        /// empty string.
        /// </summary>
        public static string companyName
        {
            get
            {
                switch (UnityEngine.Application.platform)
                {
                    case UnityEngine.RuntimePlatform.Android:
                        {
                            var cls = new UnityEngine.AndroidJavaClass("tj.APP.ExApi");
                            return cls.CallStatic<string>("CompanyName");
                        }
                }
                return string.Empty;
            }
        }

        public static string productName
        {
            get
            {
                switch (UnityEngine.Application.platform)
                {
                    case UnityEngine.RuntimePlatform.Android:
                        {
                            var cls = new UnityEngine.AndroidJavaClass("tj.APP.ExApi");
                            return cls.CallStatic<string>("ProductName");
                        }
                }
                return string.Empty;
            }
        }

        public static string packageName
        {
            get
            {
                switch (UnityEngine.Application.platform)
                {
                    case UnityEngine.RuntimePlatform.Android:
                        {
                            var cls = new UnityEngine.AndroidJavaClass("tj.APP.ExApi");
                            return cls.CallStatic<string>("PackageName");
                        }
                }
                return string.Empty;
            }
        }

        public static string versionName
        {
            get
            {
                switch (UnityEngine.Application.platform)
                {
                    case UnityEngine.RuntimePlatform.Android:
                        {
                            var cls = new UnityEngine.AndroidJavaClass("tj.APP.ExApi");
                            return cls.CallStatic<string>("VersionName");
                        }
                }
                return string.Empty;
            }
        }

        public static int versionCode
        {
            get
            {
                switch (UnityEngine.Application.platform)
                {
                    case UnityEngine.RuntimePlatform.Android:
                        {
                            var cls = new UnityEngine.AndroidJavaClass("tj.APP.ExApi");
                            // CallStatic<int> expects the Java method to return an int. With the 0
                            // fallback below, numeric version comparisons treat every non-Android
                            // platform as version 0.
                            return cls.CallStatic<int>("VersionCode");
                        }
                }
                return 0;
            }
        }

        public static string channel
        {
            get
            {
                switch (UnityEngine.Application.platform)
                {
                    case UnityEngine.RuntimePlatform.Android:
                        {
                            var cls = new UnityEngine.AndroidJavaClass("tj.APP.ExApi");
                            return cls.CallStatic<string>("Channel");
                        }
                } 
                // A fixed non-empty fallback, so code that branches on channel still gets a value
                // outside Android.
                return "test";
            }
        }

        public static void UserAgreement()
        {
            switch (UnityEngine.Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    {
                        var cls = new UnityEngine.AndroidJavaClass("tj.APP.ExApi");
                        cls.CallStatic("UserAgreement");
                    }
                    break;
                default:
                    {
                        // Off Android, the agreement and the privacy policy both open the same
                        // fixed address through Application.OpenURL.
                        UnityEngine.Application.OpenURL("www.baidu.com");
                    }
                    break;
            }
        }

        public static void PrivacyPolicy()
        {
            switch (UnityEngine.Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    {
                        var cls = new UnityEngine.AndroidJavaClass("tj.APP.ExApi");
                        cls.CallStatic("PrivacyPolicy");
                    }
                    break;
                default:
                    {
                        // Same fallback address as UserAgreement.
                        UnityEngine.Application.OpenURL("www.baidu.com");
                    }
                    break;
            }
        }
    }
}
