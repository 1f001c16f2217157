// Stand-in for the phone's Java SDK: the call log, the registry of the Java classes the game names,
// and the asynchronous answers. As the real SDK does (UnitySendMessage), answers are queued and
// delivered on the next UnityEngine.Engine.Tick to CallbackManager.ExternCallback("id|Event|data").
// The phone's settings (store channel, network, remote config answer) are read from phone.json in the save folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace PhoneSdk
{
    /// <summary>A Java class (static members) or Java object of the phone's SDK.</summary>
    public abstract class JavaSide
    {
        public readonly string ClassName;
        protected JavaSide(string className) { ClassName = className; }
        public virtual object Call(string method, object[] args) => null;
        public virtual object Get(string field) => null;
        public virtual void Set(string field, object value) { }
    }

    public static class Phone
    {
        /// <summary>Every call made into the Java side, as "class.member args".</summary>
        public static readonly List<string> Log = new List<string>();

        static readonly Queue<string> answers = new Queue<string>();
        static readonly Dictionary<string, JavaSide> classes = new Dictionary<string, JavaSide>();

        /// <summary>Answers queued for the next tick.</summary>
        public static int Pending => answers.Count;

        /// <summary>Forgets the log and the answers not yet delivered; the Java side's values go back to their defaults.</summary>
        public static void Reset()
        {
            Log.Clear();
            answers.Clear();
            Billing.PayOverride = null;
            Config.Synced = true;
            Settings.Reload();
        }

        internal static void Record(string className, string member, object[] args)
        {
            var parts = new List<string> { className + "." + member };
            foreach (var a in args) parts.Add(Format(a));
            string line = string.Join(" ", parts);
            Log.Add(line);
            Debug.Log("[phone] " + line);
        }

        static string Format(object a)
        {
            if (a == null) return "null";
            if (a is long[] pattern) return "[" + string.Join(",", pattern) + "]";
            return Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture);
        }

        internal static JavaSide ClassFor(string name)
        {
            if (classes.TryGetValue(name, out var side)) return side;
            switch (name)
            {
                case "tj.ADS.ExApi": side = new Ads(name); break;
                case "tj.IAP.ExApi": side = new Billing(name); break;
                case "tj.CFG.Api":
                case "tj.CFG.ExApi": side = new Config(name); break;
                case "tj.APP.Api":
                case "tj.APP.ExApi": side = new AppInfo(name); break;
                case "tj.GSA.ExApi":
                case "tj.log.Api":
                case "tj.tools.App":
                case "tj.tools.unity.AppHelper": side = new Recorder(name); break;
                case "tj.sdk.oppo.mobad.Act": side = new OppoMobAd(name); break;
                case "tj.sdk.redsystem.launch": side = new RedSystem(name); break;
                case "com.nearme.game.sdk.GameCenterSDK": side = new GameCenterSdk(name); break;
                case "com.unity3d.player.UnityPlayer": side = new UnityPlayer(name); break;
                default: throw new Exception("java.lang.ClassNotFoundException: " + name);
            }
            classes[name] = side;
            return side;
        }

        internal static JavaSide NewObject(string name, object[] args)
        {
            Record(name, "<init>", args);
            switch (name)
            {
                case "com.tjutil.JumpRate": return new Recorder(name);
                default: throw new Exception("java.lang.ClassNotFoundException: " + name);
            }
        }

        /// <summary>
        /// The phone's settings: phone.json in the save folder (Application.persistentDataPath), read again when
        /// the folder changes. "channel" is the store channel (default "google", a channel with no branch of
        /// its own in the game); "config" is the remote config answer, the JSON object that
        /// tj.sdk.redsystem.launch gives as its result (default DefaultConfig: ads on, the online parameters
        /// that ClgResultPanel starts from).
        /// </summary>
        public static class Settings
        {
            public const string FileName = "phone.json";
            public const string DefaultConfig =
                """{"ad":"on","onlineParam":"[{\"key\":\"StartLevel\",\"value\":\"1\"},{\"key\":\"Interval\",\"value\":\"3\"}]"}""";

            static string loadedFrom;
            static JsonObject values;

            static JsonObject Values
            {
                get
                {
                    string path = Path.Combine(Application.persistentDataPath, FileName);
                    if (loadedFrom != path)
                    {
                        loadedFrom = path;
                        values = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)).AsObject() : new JsonObject();
                    }
                    return values;
                }
            }

            public static string Channel => (string)Values["channel"] ?? "google";

            /// <summary>"network": "off" leaves the phone unconnected; otherwise it is on its local network.</summary>
            public static bool Network => (string)Values["network"] != "off";

            static readonly JsonObject Default = JsonNode.Parse(DefaultConfig).AsObject();
            static JsonNode Answer => Values["config"] ?? Default;

            /// <summary>The remote config answer, as the SDK gives it (a JSON text).</summary>
            public static string Config => Answer.ToJsonString(AsWritten);

            static readonly JsonSerializerOptions AsWritten = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

            /// <summary>A value of the remote config answer ("ad", "policyEnable", ...), or null.</summary>
            public static string ConfigValue(string key)
                => Answer[key] is JsonValue v && v.TryGetValue(out string s) ? s : null;

            internal static void Reload() { loadedFrom = null; }
        }

        /// <summary>The "cbi" callback id that a wrapper put in its JSON argument.</summary>
        internal static string CallbackId(object[] args)
        {
            if (args.Length == 0 || !(args[0] is string json) || string.IsNullOrEmpty(json)) return null;
            try
            {
                using (var doc = JsonDocument.Parse(json))
                {
                    if (doc.RootElement.ValueKind == JsonValueKind.Object
                        && doc.RootElement.TryGetProperty("cbi", out var cbi)
                        && cbi.ValueKind == JsonValueKind.String)
                        return cbi.GetString();
                }
            }
            catch (JsonException) { }
            return null;
        }

        /// <summary>Queues "id|Event|data" for CallbackManager.ExternCallback on the next tick.</summary>
        internal static void Answer(string cbi, string evt, string data = "")
        {
            if (string.IsNullOrEmpty(cbi)) return;
            answers.Enqueue(cbi + "|" + evt + "|" + (data ?? ""));
            Engine.Tick -= Deliver;
            Engine.Tick += Deliver;
        }

        static void Deliver()
        {
            if (answers.Count == 0) return;
            var batch = answers.ToArray();
            answers.Clear();
            GameObject manager = null;
            foreach (var go in Engine.SceneRoots)
                if (go != null && go.name == "CallbackManager") { manager = go; break; }
            foreach (var msg in batch)
            {
                if (manager == null) { Debug.LogWarning("[phone] no CallbackManager, answer dropped: " + msg); continue; }
                Debug.Log("[phone] answer " + msg);
                try { Engine.SendMessageTo(manager, "ExternCallback", msg); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
