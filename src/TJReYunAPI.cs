/*
 * Builds a JSON body for each player event and posts it to a fixed analytics endpoint in the
 * background. Every public method fills a body dictionary with the app id and a nested context
 * dictionary holding the device and channel ids. Most methods also add a who value, and some add
 * event fields. Each then hands the body to Send with an endpoint name. Send serializes the body
 * and starts the Request coroutine on a lazily created, scene-persistent instance, so callers need
 * no setup and never wait. Request posts the bytes and only logs an error, so callers never learn
 * whether a send failed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class TJReYunAPI : MonoBehaviour
{
    /// <summary>
    /// Endpoint names are appended directly after the trailing slash, for example "install" or
    /// "heartbeat".
    /// </summary>
    private const string Url = "http://log.reyun.com/receive/rest/";
    private static TJReYunAPI _instance;
    /// <summary>
    /// When true, every endpoint name and JSON body is written to the Unity log before posting; it
    /// is public and static, so any code can switch it.
    /// </summary>
    public static bool log = true;

    /// <summary>
    /// Passing a body array makes WWW send a POST; yielding on it suspends the coroutine until the
    /// response arrives, and only then is error checked.
    /// </summary>
    static IEnumerator Request(string api, string data)
    {
        if (log)
            UnityEngine.Debug.Log(api + " = " + data);
        WWW www = new WWW(Url + api, System.Text.UTF8Encoding.UTF8.GetBytes(data));
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            UnityEngine.Debug.Log(www.error);
        }
    }
    /// <summary>
    /// Serialization runs here, before the coroutine starts, so the JSON is fixed at call time and
    /// later changes to the dictionary are not sent.
    /// </summary>
    static void Send(string api, object data)
    {
        instance.StartCoroutine(Request(api, JsonConvert.SerializeObject(data)));
    }
    static TJReYunAPI instance
    {
        get
        {
            // Unity's bool check on the component is false both for null and for a destroyed
            // object, so a fresh GameObject is created in either case.
            if (!_instance)
            {
                _instance = new GameObject("TJReYunAPI").AddComponent<TJReYunAPI>();
                // Keeps the object across scene loads, so coroutines running on it are not stopped
                // by a scene change.
                DontDestroyOnLoad(_instance);
            }
            return _instance;
        }
    }
        
    /// <summary>
    /// Example: Install("a","d","c") posts a body with appid "a" and a context object holding
    /// deviceid "d" and channelid "c" to the install endpoint.
    /// </summary>
    public static void Install(string appid, string deviceid, string channelid)
    {
        Dictionary<string, object> body=new Dictionary<string, object>();
        Dictionary<string, object> context = new Dictionary<string, object>();
        context["deviceid"] = deviceid;
        context["channelid"] = channelid;
        body["appid"] = appid;
        body["context"] = context;
        Send("install", body);  
    }        

    public static void Startup(string appid, string deviceid, string channelid)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        Dictionary<string, object> context = new Dictionary<string, object>();
        context["deviceid"] = deviceid;
        context["channelid"] = channelid;
        body["appid"] = appid;
        body["context"] = context;
        Send("startup", body);
    }

    public static void Register(string appid, string deviceid, string channelid, string who)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        Dictionary<string, object> context = new Dictionary<string, object>();
        context["deviceid"] = deviceid;
        context["channelid"] = channelid;
        body["appid"] = appid;
        body["context"] = context;
        body["who"] = who;
        Send("register", body);
    }

    public static void Loggedin(string appid, string deviceid, string channelid, string who)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        Dictionary<string, object> context = new Dictionary<string, object>();
        context["deviceid"] = deviceid;
        context["channelid"] = channelid;
        body["appid"] = appid;
        body["context"] = context;
        body["who"] = who;
        Send("loggedin", body);
    }

    public static void Payment(string appid, string deviceid, string channelid, string who, string currencyAmount, string currencytype,
        string iapamount, string iapname, string paymenttype, string transactionid, string virtualcoinamount)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        Dictionary<string, object> context = new Dictionary<string, object>();
        context["deviceid"] = deviceid;
        context["channelid"] = channelid;
        body["appid"] = appid;
        // The context is stored in body by reference, so keys added to it after this line still
        // appear in the serialized JSON.
        body["context"] = context;
        body["who"] = who;
        context["currencyAmount"] = currencyAmount;
        context["currencytype"] = currencytype;
        context["iapamount"] = iapamount;
        context["iapname"] = iapname;
        context["paymenttype"] = paymenttype;
        context["transactionid"] = transactionid;
        context["virtualcoinamount"] = virtualcoinamount;
        Send("payment", body);
    }

    public static void Economy(string appid, string deviceid, string channelid, string who, string itemamount, string itemname, string itemtotalprice)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        Dictionary<string, object> context = new Dictionary<string, object>();
        context["deviceid"] = deviceid;
        context["channelid"] = channelid;
        body["appid"] = appid;
        body["context"] = context;
        body["who"] = who;
        context["itemamount"] = itemamount;
        context["itemname"] = itemname;
        context["itemtotalprice"] = itemtotalprice;
        Send("economy", body);
    }

    public static void Quest(string appid, string deviceid, string channelid, string who, string questid, string queststatus, string questtype)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        Dictionary<string, object> context = new Dictionary<string, object>();
        context["deviceid"] = deviceid;
        context["channelid"] = channelid;
        body["appid"] = appid;
        body["context"] = context;
        body["who"] = who;
        context["questid"] = questid;
        context["queststatus"] = queststatus;
        context["questtype"] = questtype;
        Send("quest", body);
    }

    /// <summary>
    /// Here what sits at the top level of the body beside who, while the extra fields in Economy
    /// and Quest go inside context.
    /// </summary>
    public static void Event(string appid, string deviceid, string channelid, string who, string what)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        Dictionary<string, object> context = new Dictionary<string, object>();
        context["deviceid"] = deviceid;
        context["channelid"] = channelid;
        body["appid"] = appid;
        body["context"] = context;
        body["who"] = who;
        body["what"] = what;
        Send("event", body);      
    }

    /// <summary>
    /// The body matches the one Loggedin builds; only the endpoint name differs.
    /// </summary>
    public static void Heartbeat(string appid, string deviceid, string channelid, string who)
    {
        Dictionary<string, object> body = new Dictionary<string, object>();
        Dictionary<string, object> context = new Dictionary<string, object>();
        context["deviceid"] = deviceid;
        context["channelid"] = channelid;
        body["appid"] = appid;
        body["context"] = context;
        body["who"] = who;
        Send("heartbeat", body);
    }


}
