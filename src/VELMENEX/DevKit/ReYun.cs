/*
 * Static wrappers that forward calls to the matching TJReYunAPI methods. Each method takes a Data,
 * and a null Data is replaced by a default with empty appid and channelid and the device unique
 * identifier as who. Before forwarding, each method copies data.log into TJReYunAPI.log. The
 * device id argument is always SystemInfo.deviceUniqueIdentifier, whatever the Data holds. Only
 * Install and Startup leave who out.
 */
namespace VELMENEX.DevKit
{
    public class ReYun
    {
        /// <summary>
        /// Call settings: appid and channelid identify the app and channel, who identifies the
        /// user, and log switches TJReYunAPI logging.
        /// </summary>
        public class Data
        {
            public string appid;
            public string channelid;
            public string who;
            public bool log;
        }

        /// <summary>
        /// log is not set here, so the default Data has logging off (false).
        /// </summary>
        static Data GetData()
        {
            return new Data()
            {
                appid = string.Empty,
                channelid = string.Empty,
                who = UnityEngine.SystemInfo.deviceUniqueIdentifier,
            };
        }

        public static void Install(Data data)
        {
            if (data == null)
            {
                data = GetData();
            }

            // log is a static setting on TJReYunAPI, so it keeps the value from the most recent
            // call until another call changes it.
            TJReYunAPI.log = data.log;
            TJReYunAPI.Install(data.appid, UnityEngine.SystemInfo.deviceUniqueIdentifier, data.channelid);
        }

        public static void Startup(Data data)
        {
            if (data == null)
            {
                data = GetData();
            }

            TJReYunAPI.log = data.log;
            TJReYunAPI.Startup(data.appid, UnityEngine.SystemInfo.deviceUniqueIdentifier, data.channelid);
        }

        public static void Register(Data data)
        {
            if (data == null)
            {
                data = GetData();
            }

            TJReYunAPI.log = data.log;
            TJReYunAPI.Register(data.appid, UnityEngine.SystemInfo.deviceUniqueIdentifier, data.channelid, data.who);
        }

        public static void Loggedin(Data data)
        {
            if (data == null)
            {
                data = GetData();
            }

            TJReYunAPI.log = data.log;
            TJReYunAPI.Loggedin(data.appid, UnityEngine.SystemInfo.deviceUniqueIdentifier, data.channelid, data.who);
        }

        /// <summary>
        /// The payment fields are strings and are passed through unchanged; nothing is parsed or
        /// checked here.
        /// </summary>
        public static void Payment(Data data, string currencyAmount, string currencytype, string iapamount, string iapname, string paymenttype, string transactionid, string virtualcoinamount)
        {
            if (data == null)
            {
                data = GetData();
            }

            TJReYunAPI.log = data.log;
            TJReYunAPI.Payment(data.appid, UnityEngine.SystemInfo.deviceUniqueIdentifier, data.channelid, data.who, currencyAmount, currencytype, iapamount, iapname, paymenttype, transactionid, virtualcoinamount);
        }

        /// <summary>
        /// Item amount, name and total price are forwarded as given.
        /// </summary>
        public static void Economy(Data data, string itemamount, string itemname, string itemtotalprice)
        {
            if (data == null)
            {
                data = GetData();
            }

            TJReYunAPI.log = data.log;
            TJReYunAPI.Economy(data.appid, UnityEngine.SystemInfo.deviceUniqueIdentifier, data.channelid, data.who, itemamount, itemname, itemtotalprice);
        }

        /// <summary>
        /// Quest id, status and type are passed straight through.
        /// </summary>
        public static void Quest(Data data, string questid, string queststatus, string questtype)
        {
            if (data == null)
            {
                data = GetData();
            }

            TJReYunAPI.log = data.log;
            TJReYunAPI.Quest(data.appid, UnityEngine.SystemInfo.deviceUniqueIdentifier, data.channelid, data.who, questid, queststatus, questtype);
        }

        /// <summary>
        /// The caller's what string is forwarded unchanged after the shared identity arguments.
        /// </summary>
        public static void Event(Data data, string what)
        {
            if (data == null)
            {
                data = GetData();
            }

            TJReYunAPI.log = data.log;
            TJReYunAPI.Event(data.appid, UnityEngine.SystemInfo.deviceUniqueIdentifier, data.channelid, data.who, what);
        }

        /// <summary>
        /// Heartbeat sends only the identity arguments, with the same null-Data fallback as the
        /// other calls.
        /// </summary>
        public static void Heartbeat(Data data)
        {
            if (data == null)
            {
                data = GetData();
            }

            TJReYunAPI.log = data.log;
            TJReYunAPI.Heartbeat(data.appid, UnityEngine.SystemInfo.deviceUniqueIdentifier, data.channelid, data.who);
        }
    }
}
