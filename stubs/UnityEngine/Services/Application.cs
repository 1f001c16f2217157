// Stand-in for Unity's Application, RuntimePlatform, NetworkReachability and the
// [RuntimeInitializeOnLoadMethod] attribute, with RuntimeHooks running those methods.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// Resolved against the working directory when the class initialises, unlike Unity, which
        /// gives a fixed per-application folder. SetPersistentDataPath replaces it.
        /// </summary>
        static string persistent = Path.GetFullPath("save");

        // Always the game's own platform: other platforms take the SDK wrappers' editor branches.
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isPlaying { get { return true; } }
        public static string persistentDataPath { get { return persistent; } }
        /// <summary>
        /// Fixed values here. Unity reads both the version and the identifier from the player
        /// settings.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static string identifier { get { return "com.example.cargame"; } }
        // The phone's network setting (phone.json "network"); web requests still fail offline.
        public static NetworkReachability internetReachability
        {
            get { return PhoneSdk.Phone.Settings.Network ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }

        /// <summary>Every URL the game asked to open, in order.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        /// <summary>Set by the start: rebuilds the scene after Application.LoadLevel has destroyed it.</summary>
        public static Action SceneLoader;

        public static void SetPersistentDataPath(string path)
        {
            persistent = Path.GetFullPath(path);
        }

        /// <summary>
        /// Only recorded in OpenedUrls. Unity hands the URL to the operating system to open.
        /// </summary>
        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
        }

        public static void Quit()
        {
            Engine.Quit();
        }

        /// <summary>
        /// index is ignored. The scene is destroyed and then rebuilt by SceneLoader, or left empty
        /// when SceneLoader is null. Unity loads the scene with that build index.
        /// </summary>
        public static void LoadLevel(int index)
        {
            Engine.DestroyScene();
            if (SceneLoader != null) SceneLoader();
        }
    }

    public enum RuntimeInitializeLoadType
    {
        AfterSceneLoad = 0, BeforeSceneLoad = 1, AfterAssembliesLoaded = 2, BeforeSplashScreen = 3, SubsystemRegistration = 4
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; set; }
        public RuntimeInitializeOnLoadMethodAttribute() { loadType = RuntimeInitializeLoadType.AfterSceneLoad; }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
    }

    /// <summary>Runs the static [RuntimeInitializeOnLoadMethod] methods of the loaded assemblies (and "Game").</summary>
    public static class RuntimeHooks
    {
        public static void Run(RuntimeInitializeLoadType when)
        {
            try { Assembly.Load(new AssemblyName("Game")); } catch (Exception) { }
            foreach (Type t in Types.All())
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (a != null && a.loadType == when && m.GetParameters().Length == 0 && !m.ContainsGenericParameters)
                        m.Invoke(null, null);
                }
            }
        }
    }

    /// <summary>Type lookup over the loaded assemblies (component types named in views, hooks).</summary>
    internal static class Types
    {
        static readonly Dictionary<string, Type> byName = new Dictionary<string, Type>();

        static bool Skip(Assembly a)
        {
            if (a.IsDynamic) return true;
            string n = a.GetName().Name;
            return n.StartsWith("System") || n.StartsWith("Microsoft") || n == "mscorlib" || n == "netstandard"
                || n.StartsWith("xunit") || n == "Newtonsoft.Json";
        }

        public static IEnumerable<Type> All()
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (Skip(a)) continue;
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                foreach (Type t in types) yield return t;
            }
        }

        public static Type Find(string name)
        {
            Type found;
            if (byName.TryGetValue(name, out found)) return found;
            try { Assembly.Load(new AssemblyName("Game")); } catch (Exception) { }
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic) continue;
                found = a.GetType(name, false);
                if (found != null) break;
            }
            if (found != null) byName[name] = found;
            return found;
        }
    }
}
