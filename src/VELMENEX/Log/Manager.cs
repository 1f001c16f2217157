/*
 * Sends two startup markers to Unity's log and, on Android only, to a Java logging class. Unity
 * calls both hooks itself, one before and one after the first scene loads.
 */
using UnityEngine;
using System;

namespace VELMENEX.Log
{
    public class Manager
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void BeforeSceneLoad()
        {
            Event("unity_BeforeSceneLoad");
        }

        [RuntimeInitializeOnLoadMethod]
        static void AfterSceneLoad()
        {
            Event("unity_AfterSceneLoad");
        }

        static void Event(string what)
        {
            Debug.Log(what);
            // A failure reaching the Java class is swallowed, so a logging problem does not stop
            // startup.
            try
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                        using (AndroidJavaClass ajc = new AndroidJavaClass("tj.log.Api"))
                        {
                            ajc.CallStatic("Event", what);
                        }
                        break;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
