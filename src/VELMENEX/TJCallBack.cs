/*
 * Lets native code call back into the game by keeping CallbackInfo handlers in a static table
 * under fresh identifiers from Set. ExternCallback takes "identifier|event|data" messages and runs
 * the stored handler. Init makes one persistent object named CallbackManager before the first
 * scene loads.
 */
using System.Collections;
using UnityEngine;

namespace VELMENEX
{
    public class Guid
    {
        public static string New()
        {
            // The "n" format gives 32 hex digits with no hyphens, so an identifier never contains
            // the '|' separator.
            return System.Guid.NewGuid().ToString("n");
        }
    }
    public class CallbackManager : MonoBehaviour
    {
        static System.Collections.Hashtable callbacks = new System.Collections.Hashtable();

        static CallbackManager ins;
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void Init()
        {
            if (ins == null)
            {
                ins = new GameObject("CallbackManager").AddComponent<CallbackManager>();
                DontDestroyOnLoad(ins);
            }
        }
        void ExternCallback(string msg)
        {
            // Fewer than three parts makes the indexing throw, and an unknown event name makes
            // Enum.Parse throw.
            string[] ss = msg.Split('|');
            string guid = ss[0];
            string evt = ss[1];
            string data = ss[2];

            Debug.Log("ExternCallback = " + guid + " - " + evt + " - " + data);

            if (string.IsNullOrEmpty(data))
            {
                Get(guid).Run(System.Enum.Parse(typeof(EventType), evt));
            }
            else
            {
                Get(guid).Run(System.Enum.Parse(typeof(EventType), evt), data);
            }

        }
        public static string Set(CallbackInfo cbi)
        {
            string guid = Guid.New();
            callbacks[guid] = cbi;
            return guid;
        }
        public static CallbackInfo Get(string guid)
        {
            CallbackInfo cbi = callbacks[guid] as CallbackInfo;

            // An unknown identifier yields an empty CallbackInfo rather than null.
            if (cbi == null)
                cbi = new CallbackInfo();

            return cbi;
        }
    }
}
