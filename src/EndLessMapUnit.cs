/*
 * Builds one road section from a roadData row. The row's Block1 to Block30 columns name
 * gridgroupData entries, whose grids are placed end to end as child objects in runs along +x or
 * -z. After placement, the children's meshes are merged into this object's own mesh and collider,
 * and at most one coin pickup is spawned. The creator calls Init once per section,
 * ChangeEnvironment later for scenery changes and DestroyRoads to tear down every piece and the
 * coin.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndLessMapUnit : MonoBehaviour
{
    /// <summary>
    /// 当前节点索引
    /// </summary>
    public int MapIndex = 0;
    /// <summary>
    /// 当前节点出生位置
    /// </summary>
    public Vector3 mapStartPos;

    /// <summary>
    /// 当前节点结束位置
    /// </summary>
    public Vector3 mapEndPos;
    /// <summary>
    /// 当前节点下所有结构体
    /// </summary>
    public List<GameObject> roadObjs = new List<GameObject>();

    /// <summary>
    /// Top-level objects made for this section, one per grid group plus the end marker holder;
    /// destroying them in DestroyRoads also removes every piece placed under them.
    /// </summary>
    public List<GameObject> roadParents = new List<GameObject>();


    /// <summary>
    /// The section's single coin pickup, or null; it is created without a parent, so DestroyRoads
    /// destroys it separately.
    /// </summary>
    public GameObject needDescoins;

    public List<Vector3> safePoints = new List<Vector3>();
    public int RoadID = 1;
    public Dictionary<string, GameObject> objsDic;
    /// <summary>
    /// 初始化
    /// </summary>
    public void Init(int _MapIndex, Vector3 _mapStartPos)
    {
        // Prefabs from the creator's objs list, keyed by object name; Dictionary.Add throws if two
        // prefabs share a name.
        objsDic = new Dictionary<string, GameObject>();
        foreach (var item in EndLessMapCreater.Instance.objs)
        {
            objsDic.Add(item.name, item);
        }
        // Indexes above 148 are clamped, so all later sections keep drawing from road rows 2961 to
        // 2980.
        if (_MapIndex > 148)
            _MapIndex = 148;
        MapIndex = _MapIndex;
        mapStartPos = _mapStartPos;
        CreateRoad(GetRoadByIndex());
        if (_MapIndex == 0)
        {
            // The first section also sets the car's spawn point. It takes the first placed piece's
            // position and moves it 12 along x, 0.5 up, and back along z by half the piece's z
            // scale in 12 m units; a z scale of 1 gives -6.
            EndLessMapCreater.Instance.startPos = roadObjs[0].transform.position + new Vector3(12, 0.5f, -roadObjs[0].transform.localScale.z * 12 * 0.5f);
        }
    }
    /// <summary>
    /// Scans the 20 road rows of this index band, ids MapIndex*20+1 to (MapIndex+1)*20, so index 2
    /// gives 41 to 60. Each row's Block1 to Block30 columns are read by reflection, and a row is
    /// kept when the last grid of its last group has dir 1. One kept row is chosen at random; if
    /// none is kept, 53 is returned.
    /// </summary>
    public int GetRoadByIndex()
    {
        List<int> clist = new List<int>();
        roadData m_roadData;
        List<gridgroupData> m_gridGroup = new List<gridgroupData>();
        for (int i = MapIndex * 20; i < (MapIndex + 1) * 20; i++)
        {
            m_roadData = Table<roadData>.Find(i + 1);
            m_gridGroup = new List<gridgroupData>();
            for (int j = 1; j <= 30; j++)
            {
                int block = (int)m_roadData.GetType().GetProperty("Block" + j).GetValue(m_roadData, null);
                if (block != 0)
                {
                    gridgroupData m_gridgroup = Table<gridgroupData>.Find(block);
                    if (m_gridgroup != null)
                    {
                        m_gridGroup.Add(m_gridgroup);
                    }
                }
            }
            //只显示最后方向朝向上的路
            if (m_gridGroup.Count > 0)
            {
                m_gridGroup[m_gridGroup.Count - 1].InitGrids();
                if (m_gridGroup[m_gridGroup.Count - 1].m_grids.Count > 0 && m_gridGroup[m_gridGroup.Count - 1].m_grids[m_gridGroup[m_gridGroup.Count - 1].m_grids.Count - 1].dir == 1)
                {
                    clist.Add(i + 1);
                }
            }
        }
        if (clist.Count > 0)
        {
            // Random.Range with int arguments excludes the upper bound, so every candidate can be
            // picked and the index stays in range.
            return clist[UnityEngine.Random.Range(0, clist.Count)];
        }
        return 53;
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    [HideInInspector]
    public roadData m_roadData;
    /// <summary>
    /// Grid groups for the chosen row, filled by Initgridgroup and laid out by _create.
    /// </summary>
    List<gridgroupData> m_gridGroup;
    private static int _RoadID = -1;
    Material material;
    /// <summary>
    /// 根据结构体生成固定结构路
    /// </summary>
    public void CreateRoad(int roadID)
    {
        m_gridGroup = new List<gridgroupData>();
        m_roadData = Table<roadData>.Find(roadID);
        if (m_roadData == null)
        {
            Debug.Log("没有这条路:" + roadID);
            return;
        }
        if (MapIndex == 0)
        {//设置默认环境
            GameController.Instance.colorHelper.LoadEnvironment(m_roadData.sceneColor);
        }
        // The road material is cloned for each section so that LoadEnvironmentMaterial tints only
        // this section's copy.
        material = Instantiate(GameController.Instance.colorHelper.m_roadMat);
        GetComponent<MeshRenderer>().material = material;
        GameController.Instance.colorHelper.LoadEnvironmentMaterial(material, m_roadData.sceneColor);
        Initgridgroup();
        _create();
        CombineMesh();
    }
    /// <summary>
    /// 读取结构体信息
    /// </summary>
    void Initgridgroup()
    {
        // Zero blocks and ids with no gridgroupData row are skipped; InitGrids fills m_grids,
        // which _create reads.
        for (int i = 1; i <= 30; i++)
        {
            int block = (int)m_roadData.GetType().GetProperty("Block" + i).GetValue(m_roadData, null);
            if (block != 0)
            {
                gridgroupData m_gridgroup = Table<gridgroupData>.Find(block);
                if (m_gridgroup != null)
                {
                    m_gridgroup.InitGrids();
                    m_gridGroup.Add(m_gridgroup);
                }
            }
        }
        Debug.Log("m_gridGroup.Count:" + m_gridGroup.Count);
    }
    public void DestroyRoads()
    {
        // hasDes makes repeated calls harmless, since the creator can reach the same section both
        // through its list sweep and through PassRemoveTrigger.
        if (hasDes)
            return;
        hasDes = true;
        for (int i = 0; i < roadParents.Count; i++)
        {
            Destroy(roadParents[i]);
        }
        roadParents.Clear();
        roadObjs.Clear();
        safePoints.Clear();
        if (needDescoins != null)
        {
            Destroy(needDescoins);
        }
        if (material != null)
        {
            Destroy(material);
        }
        Destroy(gameObject);
    }
    bool hasDes = false;
    /// <summary>
    /// Lays grids out in this object's local space. startX and startZ hold the current group's
    /// origin; inside a group, length grows along +x for dir 0 and width grows more negative along
    /// z for dir 1. cutPos carries the previous grid's dir across groups, so a turn piece whose dir
    /// differs from the one before gets an extra lu01 connector square. The very first turn piece
    /// always gets one, because cutPos starts at -1.
    /// </summary>
    public void _create()
    {
        float startX = mapStartPos.x;
        float startZ = mapStartPos.z;
        int cutPos = -1;
        float orgeWidth = 0f;
        safePoints.Clear();
        for (int groupIndex = 0; groupIndex < m_gridGroup.Count; groupIndex++)
        {
            GameObject gridGroupGO = new GameObject(m_gridGroup[groupIndex].UID.ToString());
            gridGroupGO.transform.SetParent(transform, false);
            gridGroupGO.transform.localPosition = new Vector3(startX, 0f, startZ);
            roadParents.Add(gridGroupGO);
            int length = 0;
            int width = 0;
            bool m_isAllStand = true;
            int FirstDir = -1;
            for (int gridIndex = 0; gridIndex < m_gridGroup[groupIndex].m_grids.Count; gridIndex++)
            {
                if (m_gridGroup[groupIndex].m_grids[gridIndex].resId == 11//拐弯路
                    || m_gridGroup[groupIndex].m_grids[gridIndex].resId == 4//拐弯路
                    || m_gridGroup[groupIndex].m_grids[gridIndex].resId == 12//拐弯路
                    || m_gridGroup[groupIndex].m_grids[gridIndex].resId == 5//拐弯路
                    || m_gridGroup[groupIndex].m_grids[gridIndex].resId == 9
                    || m_gridGroup[groupIndex].m_grids[gridIndex].resId == 2
                    || m_gridGroup[groupIndex].m_grids[gridIndex].resId == 14
                    || m_gridGroup[groupIndex].m_grids[gridIndex].resId == 7
                    || m_gridGroup[groupIndex].m_grids[gridIndex].resId == 6
                    || m_gridGroup[groupIndex].m_grids[gridIndex].resId == 13
                )
                {
                    //只有当方向发生改变的时候额外添加一排方块进行衔接
                    if (cutPos != m_gridGroup[groupIndex].m_grids[gridIndex].dir)
                    {
                        Debug.Log("NeedAdd:" + m_gridGroup[groupIndex].m_grids[gridIndex].id);
                        //注意大方块是12*12米 边长1米为1
                        GameObject go = Object.Instantiate(objsDic["lu01"]);
                        go.transform.SetParent(gridGroupGO.transform, false);
                        go.transform.localPosition = new Vector3(length, 0f, width);
                        if (m_gridGroup[groupIndex].m_grids[gridIndex].dir == 0)
                        {
                            length += m_gridGroup[groupIndex].m_grids[gridIndex].width;
                            go.transform.localScale = new Vector3(m_gridGroup[groupIndex].m_grids[gridIndex].width / 12f, 1f, m_gridGroup[groupIndex].m_grids[gridIndex].width / 12f);
                        }
                        else
                        {
                            width -= m_gridGroup[groupIndex].m_grids[gridIndex].width;
                            go.transform.localScale = new Vector3(m_gridGroup[groupIndex].m_grids[gridIndex].width / 12f, 1f, m_gridGroup[groupIndex].m_grids[gridIndex].width / 12f);
                        }
                        go.SetActive(true);
                        roadObjs.Add(go);
                    }
                }
                GameObject gridGO;
                //生成单个的路
                if (objsDic.ContainsKey(m_gridGroup[groupIndex].m_grids[gridIndex].m_gridresData.name))
                {
                    gridGO = Object.Instantiate(objsDic[m_gridGroup[groupIndex].m_grids[gridIndex].m_gridresData.name]);
                }
                else
                {
                    // A grid whose resource name has no prefab gets an empty placeholder, which
                    // still moves the layout on but draws nothing.
                    gridGO = new GameObject();
                }
                gridGO.name = (m_gridGroup[groupIndex].m_grids[gridIndex].UID).ToString();
                gridGO.transform.SetParent(gridGroupGO.transform, false);
                gridGO.transform.localPosition = new Vector3(length, 0f, width);
                // m_isAllStand stays true only while every grid of the group has resId 1 or 8.
                m_isAllStand &= m_gridGroup[groupIndex].m_grids[gridIndex].resId == 1 || m_gridGroup[groupIndex].m_grids[gridIndex].resId == 8;
                if (FirstDir == -1)
                {
                    FirstDir = m_gridGroup[groupIndex].m_grids[gridIndex].dir;
                }
                if (m_gridGroup[groupIndex].m_grids[gridIndex].dir == 0)
                {
                    // The scale maps table sizes onto the prefab's own size: a grid 60 long on a
                    // resource 12 long gets an x scale of 5 and moves the run 60 along x. For dir
                    // 1 the axes are swapped.
                    length += m_gridGroup[groupIndex].m_grids[gridIndex].length;
                    gridGO.transform.localScale = new Vector3(m_gridGroup[groupIndex].m_grids[gridIndex].length * 1.0f / m_gridGroup[groupIndex].m_grids[gridIndex].m_gridresData.length, 1f, m_gridGroup[groupIndex].m_grids[gridIndex].width * 1.0f / m_gridGroup[groupIndex].m_grids[gridIndex].m_gridresData.width);
                }
                else
                {
                    width -= m_gridGroup[groupIndex].m_grids[gridIndex].length;
                    gridGO.transform.localScale = new Vector3(m_gridGroup[groupIndex].m_grids[gridIndex].width * 1.0f / m_gridGroup[groupIndex].m_grids[gridIndex].m_gridresData.width, 1f, m_gridGroup[groupIndex].m_grids[gridIndex].length * 1.0f / m_gridGroup[groupIndex].m_grids[gridIndex].m_gridresData.length);
                }

                orgeWidth = m_gridGroup[groupIndex].m_grids[gridIndex].width;
                cutPos = m_gridGroup[groupIndex].m_grids[gridIndex].dir;
                gridGO.SetActive(true);
                roadObjs.Add(gridGO);
                if (m_gridGroup[groupIndex].m_grids[gridIndex].resId == 1 || m_gridGroup[groupIndex].m_grids[gridIndex].resId == 8)
                {
                    // Coin rule per grid: the grid must have resId 1 or 8, head along x and lie
                    // more than 30 units into the group. It also needs a 3 in 10 roll
                    // (Random.Range(0, 10) yields 0 to 9), and the section must have no coin yet.
                    // The pickup is placed half a width along x and half a width back along z from
                    // the grid origin, and only where that point's world x exceeds 20.
                    if (length > 30 && m_gridGroup[groupIndex].m_grids[gridIndex].dir == 0 && UnityEngine.Random.Range(0, 10) < 3 && needDescoins == null)
                    {
                        if ((gridGO.transform.position + new Vector3(orgeWidth / 2, 0, -orgeWidth / 2)).x > 20)
                        {
                            needDescoins = Object.Instantiate(EndLessMapCreater.Instance.coins[UnityEngine.Random.Range(0, EndLessMapCreater.Instance.coins.Count)]);
                            needDescoins.transform.position = gridGO.transform.position + new Vector3(orgeWidth / 2, 0, -orgeWidth / 2);
                        }
                    }
                }
            }
            // Group-level fallback with the same odds and limits, placed off the group origin, for
            // groups made only of resId 1 or 8 grids that start along x.
            if (m_isAllStand && FirstDir == 0)
            {
                if (length > 30)
                {
                    if ((gridGroupGO.transform.position + new Vector3(orgeWidth / 2, 0, -orgeWidth / 2)).x > 20)//根据宽度算出中心点的位置,并且判断是否为安全区
                    {
                        if (UnityEngine.Random.Range(0, 10) < 3 && needDescoins == null)
                        {
                            needDescoins = Object.Instantiate(EndLessMapCreater.Instance.coins[UnityEngine.Random.Range(0, EndLessMapCreater.Instance.coins.Count)]);
                            needDescoins.transform.position = gridGroupGO.transform.position + new Vector3(orgeWidth / 2, 0, -orgeWidth / 2);
                        }
                    }
                }
            }
            // The next group starts where this one ended; width is zero or negative, so dir 1 runs
            // move the origin toward -z.
            startX += length;
            startZ += width;
        }
        // mapEndPos is local to this section; CreatNext passes it on as the next section's
        // mapStartPos.
        mapEndPos = new Vector3(startX, 0f, startZ);
        GameObject createEndPoint = new GameObject("StepEndPoint");
        createEndPoint.transform.SetParent(transform, false);
        createEndPoint.transform.localPosition = new Vector3(startX, 0f, startZ);
        roadParents.Add(createEndPoint);

        GameObject endPoint = Object.Instantiate(objsDic["StepEndPoint"]);
        endPoint.transform.SetParent(createEndPoint.transform, false);
        endPoint.transform.localPosition = new Vector3(0, 0, 0);
        // The end marker is sized from the last grid's width: its offset is 0.75 of that width and
        // its scale is 2.5 of it divided by 12, so a width of 12 gives an offset of 9 and a scale
        // of 2.5. The offset goes along +z when the last grid ran along x, and along -x otherwise.
        float endZero = orgeWidth * 0.75f;//终点偏移量
        orgeWidth *= 2.5f;
        if (cutPos == 0)
        {
            endPoint.transform.localScale = new Vector3(orgeWidth / 12, 1f, orgeWidth / 12);
            endPoint.transform.localPosition = new Vector3(0, 0, endZero);
        }
        else
        {
            endPoint.transform.localPosition = new Vector3(-endZero, 0, 0);
            endPoint.transform.localScale = new Vector3(orgeWidth / 12, 1f, orgeWidth / 12);
        }
        endPoint.SetActive(true);
        roadObjs.Add(endPoint);
    }

    /// <summary>
    /// Merges child meshes into this object's MeshFilter so the section renders with its one cloned
    /// material. Pieces with an EndPoint component, meshes already named Combined and filters
    /// without a renderer are left out, and the merged pieces' renderers are turned off. Each
    /// transform applies the child's local-to-world matrix and then this object's world-to-local
    /// matrix, which puts every vertex in this object's space. mergeSubMeshes true yields one
    /// submesh, and any MeshCollider here gets the merged mesh.
    /// </summary>
    private void CombineMesh()
    {
        var targetMeshFilter = GetComponent<MeshFilter>();
        if (targetMeshFilter.mesh != null)
        {
            Destroy(targetMeshFilter.mesh);
            targetMeshFilter.mesh = null;
        }

        var meshFilters = GetComponentsInChildren<MeshFilter>();
        var combine = new CombineInstance[meshFilters.Length];
        var materials = new Material[meshFilters.Length];
        var parentMatrix = transform.worldToLocalMatrix;
        for (int i = 0; i < meshFilters.Length; ++i)
        {
            if (meshFilters[i].GetComponent<EndPoint>())
                continue;//不加入合并
            if (meshFilters[i].sharedMesh == null || meshFilters[i].sharedMesh.name.Contains("Combined"))
                continue;//不加入合并
            var filter = meshFilters[i];
            var renderer = meshFilters[i].GetComponent<MeshRenderer>();
            if (renderer == null)
            {
                continue;
            }
            // 1) mesh を設定
            //    + Mesh の transform (原点位置？)を考慮させる
            combine[i].mesh = filter.sharedMesh;
            combine[i].transform = parentMatrix * filter.transform.localToWorldMatrix;

            // 2) 使われてた material も記憶しつつ
            //    renderer は disabled する
            renderer.enabled = false;
            materials[i] = renderer.sharedMaterial;
        }

        var meshf = GetComponent<MeshFilter>();
        if (meshf.mesh != null)
        {
            DestroyImmediate(meshf.mesh);
        }

        var mesh = new Mesh();
        mesh.name = "Combined";
        meshf.mesh = mesh;
        mesh.CombineMeshes(combine, true);

        var canbinMeshRenderer = GetComponent<MeshRenderer>();
        canbinMeshRenderer.enabled = true;

        var canbinMeshCollider = GetComponent<MeshCollider>();
        if (canbinMeshCollider != null)
            canbinMeshCollider.sharedMesh = mesh;
    }
    public void ChangeEnvironment()
    {
        // The creator calls this on the second listed section to switch the scenery colors to this
        // row's sceneColor.
        GameController.Instance.colorHelper.ChangeEnvironment(m_roadData.sceneColor);
    }
}
