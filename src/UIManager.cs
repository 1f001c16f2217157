/*
 * A lazily created singleton that loads each panel prefab once from Resources and returns the
 * cached BasePanel after that. The constructor builds a path for every PanelType value: "UI/" plus
 * the enum name.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIManager
{
    private static UIManager _instance;

    private Transform canvasTransform;

    private Dictionary<PanelType, BasePanel> panelDic;
    private Dictionary<PanelType, string> panelPath;

    public UIManager()
    {
        panelPath = new Dictionary<PanelType, string>();
        foreach (var item in System.Enum.GetValues(typeof(PanelType)))
        {
            panelPath.Add((PanelType)item, "UI/" + item.ToString());
        }
    }
    public static UIManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UIManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Found once by the "Canvas/Panel" path and cached; if no such object exists, reading
    /// .transform throws.
    /// </summary>
    private Transform CanvasTransform
    {
        get
        {
            if (canvasTransform == null)
            {
                canvasTransform = GameObject.Find("Canvas/Panel").transform;
            }
            return canvasTransform;
        }
    }

    public bool IsGetPanel(PanelType paneltype)
    {
        // Returns false until GetPanel has created at least one panel.
        if (panelDic == null)
        {
            return false;
        }
        return panelDic.ContainsKey(paneltype);
    }
    public BasePanel GetPanel(PanelType paneltype,Transform parent = null)
    {
        if(panelDic == null)
        {
            panelDic = new Dictionary<PanelType, BasePanel>();
        }
        BasePanel panelobj = panelDic.TryGetValue(paneltype);
        // The prefab is instantiated only when nothing is cached, and worldPositionStays false
        // keeps its local layout under the new parent. After that, the parent argument is ignored.
        if (panelobj == null)
        {
            GameObject instpanel = (GameObject.Instantiate(Resources.Load(panelPath.TryGetValue(paneltype))) as GameObject);
            if (parent != null)
            {
                instpanel.transform.SetParent(parent,false);
            }
            else
            {
                instpanel.transform.SetParent(CanvasTransform,false);
            }
            panelobj =  instpanel.GetComponent<BasePanel>();
            panelDic[paneltype] = panelobj;
            return panelobj;
        }
        else
        {
            return panelobj;
        }
    }
}
