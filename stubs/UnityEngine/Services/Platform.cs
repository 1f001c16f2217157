// Stand-in for Unity's Screen, SystemInfo, Debug and JsonUtility.
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    public static class SystemInfo
    {
        /// <summary>Stable for one data folder: derived from the full persistentDataPath.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(Application.persistentDataPath));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    /// <summary>Writes to Console.Out with a prefix per kind.</summary>
    public static class Debug
    {
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Console.Out.WriteLine("[Log] " + Text(message)); }
        public static void LogWarning(object message) { Console.Out.WriteLine("[Warning] " + Text(message)); }
        public static void LogError(object message) { Console.Out.WriteLine("[Error] " + Text(message)); }
        public static void LogException(Exception exception) { Console.Out.WriteLine("[Exception] " + exception); }
    }

    /// <summary>Serialises public and [SerializeField] fields, as Unity's serializer does.</summary>
    public static class JsonUtility
    {
        class FieldsOnly : DefaultContractResolver
        {
            protected override System.Collections.Generic.List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var list = new System.Collections.Generic.List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (Assets.IsSerialized(f)) list.Add(f);
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            Culture = System.Globalization.CultureInfo.InvariantCulture
        };

        public static string ToJson(object obj) { return obj == null ? "" : JsonConvert.SerializeObject(obj, settings); }
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }
    }
}
