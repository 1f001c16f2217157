/*
 * Runs HTTP GET requests as coroutines on one shared MonoBehaviour, because static code cannot
 * start coroutines itself. The helper instance is found or created on first use and then reused by
 * every request.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System;

public class UnityWebRequestHelper:MonoBehaviour {
    static UnityWebRequestHelper _ins = null;
    static UnityWebRequestHelper ins{
        get{
            if (_ins == null) {
                foreach (GameObject go in Resources.FindObjectsOfTypeAll<GameObject>()) {
                    if (go.name == typeof(UnityWebRequestHelper).Name) {
                        // Skips objects that are not placed in a scene.
                        if (go.scene.name != null) {
                            _ins = go.GetComponent<UnityWebRequestHelper>();
                            break;
                        }  
                    }
                }
            }

            if (_ins == null) {
                // Kept across scene loads only while playing, so an edit-time instance is not
                // marked.
                _ins = new GameObject (typeof(UnityWebRequestHelper).Name).AddComponent<UnityWebRequestHelper> ();
                if (Application.isPlaying)
                    DontDestroyOnLoad (_ins);
            }

            return _ins;
        }
    }
    public UnityWebRequestHelper (){
    }


    static IEnumerator _Get(string url,Action<UnityWebRequest> action){
        UnityWebRequest request = UnityWebRequest.Get (url);
        yield return request.SendWebRequest();

        if (!string.IsNullOrEmpty (request.error)) {
            Debug.LogError (request.error);
        }

        // The callback also runs when the request failed, so callers must check the request's
        // error themselves.
        if (action != null) {
            action (request);
        }
    }

    public static void Get(string url,Action<UnityWebRequest> action){
        // A null or empty URL is dropped silently, and its callback never runs.
        if (!string.IsNullOrEmpty (url)) {
            ins.StartCoroutine (_Get (url, action));
        }
    }
}
