/*
 * Picks scene colours. It gives the camera background and the road material's _Color a matching
 * pair from two parallel lists, using one random index for both. It also indexes road textures by
 * name at startup. It looks up scene colour schemes by id, and when the lookup returns null it
 * falls back to a random pair.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 背景颜色切换
/// </summary>
public class ColorHelper : MonoBehaviour {
    private static ColorHelper _instance;

    /// <summary>
    /// The first access finds the GameObject named Scripts and caches its ColorHelper, so later
    /// calls skip the search.
    /// </summary>
    public static ColorHelper Instance {
        get {
            if(_instance == null) {
                _instance = GameObject.Find("Scripts").GetComponent<ColorHelper>();
            }
            return _instance;
        }
    }
    public List<Color> camColor;
    public List<Color> roadColor;
    public List<Texture2D> roadTextures;
    private Dictionary<string, Texture2D> roadTextureDic;

    public Camera m_camera;
    public Material m_roadMat;
    public Material m_boxMat;
    public scenecolorData m_scenecolorData;

    public GameObject water;

    private void Awake() {
        roadTextureDic = new Dictionary<string, Texture2D>();
        roadTextureDic.Clear();

        // Keys are texture names, so two textures with the same name make Add throw.
        for(int i = 0; i < roadTextures.Count; i++) {
            roadTextureDic.Add(roadTextures[i].name, roadTextures[i]);
        }
    }




    public void RandomColor() {
        // The int overload of Random.Range excludes its upper bound, so the index fits camColor.
        // roadColor needs at least as many entries, because the same index picks both colours.
        int random = Random.Range(0, camColor.Count);
        m_camera.backgroundColor = camColor[random];
        m_roadMat.SetColor("_Color", roadColor[random]);
    }

    public void LoadEnvironment(int scenecolorId) {
        m_scenecolorData = Table<scenecolorData>.Find(scenecolorId);
        if(m_scenecolorData == null) {
            RandomColor();
            Debug.Log("没有该场景方案");
            return;
        }
    }

    public void LoadEnvironmentMaterial(Material m_roadMat, int scenecolorId) {
        m_scenecolorData = Table<scenecolorData>.Find(scenecolorId);
        if(m_scenecolorData == null) {
            RandomColor();
            Debug.Log("没有该场景方案");
            return;
        }
    }

    public void ChangeEnvironment(int scenecolorId) {
        m_scenecolorData = Table<scenecolorData>.Find(scenecolorId);
        if(m_scenecolorData == null) {
            RandomColor();
            Debug.Log("没有该场景方案");
            return;
        }
    }
}
