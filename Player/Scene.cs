/*
 * The game's scene, which is not in the repository: the start creates the objects it held from
 * three views (Resources/Scene/Scripts, World and Canvas), sets the references that cross from
 * one to another, and activates them as a scene load would. The tests build it with this code too.
 */
using System.IO;
using UnityEngine;

public static class Scene
{
    /// <summary>Sets the save folder, runs the load hooks and builds the scene.</summary>
    public static void Start(string dataFolder)
    {
        Application.SetPersistentDataPath(Path.GetFullPath(dataFolder));
        Application.SceneLoader = Load;
        RuntimeHooks.Run(RuntimeInitializeLoadType.BeforeSceneLoad);
        Load();
        RuntimeHooks.Run(RuntimeInitializeLoadType.AfterSceneLoad);
        Engine.Frame();
    }

    /// <summary>Creates the scene's objects; Application.LoadLevel calls it again.</summary>
    public static void Load()
    {
        GameObject scripts = Create("Scripts");
        GameObject world = Create("World");
        GameObject canvas = Create("Canvas");

        GameController gc = scripts.GetComponent<GameController>();
        gc.mapCreater = world.GetComponentInChildren<MapCreater>(true);
        gc.guidePanel = canvas.GetComponentInChildren<GuidePanel>(true);
        gc.guidePanelB = canvas.GetComponentInChildren<GuidePanelB>(true);
        gc.qianDaoPanel = canvas.GetComponentInChildren<MrQianDao>(true).qiandaoPanel;
        scripts.GetComponent<ColorHelper>().m_camera = Find(world, "Main Camera").GetComponent<Camera>();

        scripts.SetActive(true);
        world.SetActive(true);
        canvas.SetActive(true);
    }

    static GameObject Create(string name)
    {
        GameObject go = Object.Instantiate(Resources.Load<GameObject>("Scene/" + name));
        go.name = name;
        return go;
    }

    static GameObject Find(GameObject root, string name)
    {
        foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
        {
            if (t.name == name)
            {
                return t.gameObject;
            }
        }
        return null;
    }
}
