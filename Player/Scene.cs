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
        gc.mapCreater = Get<MapCreater>(world, "Map");
        gc.guidePanel = Get<GuidePanel>(canvas, "GuidePanel");
        gc.guidePanelB = Get<GuidePanelB>(canvas, "GuidePanelB");
        gc.qianDaoPanel = Get<Transform>(canvas, "QianDao/Panel");
        gc.firstStart = Get<FirstStart>(canvas, "FirstStart");
        gc.previewCam = Get<PreviewCam>(world, "PreviewCam");
        SlotManager slots = scripts.GetComponent<SlotManager>();
        slots.pickItem = Get<ItemUI>(canvas, "PickItem");
        slots.canvaRecttrans = canvas.GetComponent<RectTransform>();
        slots.UICamera = Get<Camera>(world, "UICamera");
        scripts.GetComponent<ColorHelper>().m_camera = Get<Camera>(world, "GameCamera/Main Camera");
        GuidePanel guide = gc.guidePanel;
        guide.guideTriggers = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            guide.guideTriggers[i] = world.transform.Find("GuideTriggers/" + (i + 1)).gameObject;
            guide.guideTriggers[i].GetComponent<GuideTrigger>().guidePanel = guide;
        }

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

    static T Get<T>(GameObject root, string path) where T : Component
    {
        return root.transform.Find(path).GetComponent<T>();
    }
}
