/*
 * Extension methods the game calls on GameObject and Transform.
 */
using UnityEngine;

/// <summary>
/// Extension helpers on GameObject and Transform: getting a component or adding it when it is
/// missing, a depth-first search of all descendants by name, and reparenting with an optional reset
/// of the local position, rotation and scale.
/// </summary>
public static class GameExtensions
{
    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        if (component == null)
        {
            component = go.AddComponent<T>();
        }
        return component;
    }

    /// <summary> 按名字查找子孙物体（递归），找不到返回null </summary>
    public static GameObject FindChild(this GameObject go, string name)
    {
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (child.name == name)
            {
                return child.gameObject;
            }
            // Each child's whole subtree is searched before its next sibling, so when names
            // repeat, the first match in that order is returned.
            GameObject found = child.gameObject.FindChild(name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary> 挂到parent下，resetLocal时归零本地位置、旋转和缩放 </summary>
    public static void AttachTo(this Transform child, Transform parent, bool resetLocal)
    {
        // SetParent keeps the world position, so without resetLocal the child stays where it was
        // in the world.
        child.SetParent(parent);
        if (resetLocal)
        {
            child.localPosition = Vector3.zero;
            child.localRotation = Quaternion.identity;
            child.localScale = Vector3.one;
        }
    }
}
