/*
 * Synchronous Resources loaders that call back at once on success and never call back when the
 * asset is missing or, for LoadGameObject, is not a GameObject.
 */
using UnityEngine;

public class ResourceManager
{
    public static void LoadGameObject(string path, System.Action<GameObject> callback)
    {
        Object obj = Resources.Load(path);
        GameObject gameObject = obj as GameObject;
        if (gameObject != null)
        {
            callback(gameObject);
        }
    }
    public static void LoadRes(string path, System.Action<object[]> callback)
    {
        object obj = Resources.Load(path);
        if (obj != null)
        {
            callback(new object[] { obj });
        }
    }
}
