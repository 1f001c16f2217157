/*
 * Builds a driving track from table data and runs the start, respawn and cleanup steps for
 * single-player and multiplayer races. CreateRoad looks up a roadData row and loads up to thirty
 * grid groups. _create lays out connector and grid pieces along runs that alternate between +X and
 * −Z, and records respawn points, corner records and speed cubes as it goes. It then adds an end
 * piece and passes the corner points to musicEff and buildCreater, and CombineMesh merges the
 * child meshes into this object's mesh. StarGame and MultiPlayStarGame tear down the old road and
 * rebuild it, place the player car, and work out the finish position and angle; multiplayer also
 * spawns AI cars, and Update keeps a crown over the car nearest the finish. The continue methods
 * respawn a car at a nearby earlier safe point, and OnExit and OnDisable undo what a race created.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Needs a MeshFilter and MeshRenderer on the same object because CombineMesh writes the merged
/// road mesh into them; a MeshCollider is optional and gets the same mesh.
/// </summary>
public class MapCreater : MonoBehaviour {
    public GameObject carRoot;
    public GameCameraFllow carCam;
    public List<GameObject> objs;
    /// <summary>
    /// Filled in Start from objs and keyed by GameObject name, so two prefabs with the same name
    /// make Dictionary.Add throw. _create looks up "Connect", "Connect_r" and "EndPoint" directly,
    /// so those names must be present.
    /// </summary>
    public Dictionary<string, GameObject> objsDic = null;
    /// <summary>
    /// Every connector, grid piece and end piece in build order. StarGame reads the first, last and
    /// second-to-last entries, so a built road needs at least two pieces.
    /// </summary>
    public List<GameObject> roadObjs = new List<GameObject>();
    /// <summary>
    /// One container per grid group plus the "End" container. Destroying these in DestroyRoads also
    /// removes every piece parented under them.
    /// </summary>
    public List<GameObject> roadParents = new List<GameObject>();
    /// <summary>
    /// Respawn candidates in world space, rebuilt by each _create and searched by the three
    /// continue methods.
    /// </summary>
    public List<Vector3> safePoints = new List<Vector3>();
    /// <summary>
    /// One record per direction change, plus one for the first grid, in road order. CreateAICar
    /// reads roadWidth from entry 0, and CreateMusicObj and Createbuilds walk the list in pairs.
    /// </summary>
    public List<RoadCorner> roadCornerList = new List<RoadCorner>();

    roadData m_roadData = null;
    /// <summary>
    /// Only used when AutioNext is set and the static _RoadID has not been seeded yet.
    /// </summary>
    public int RoadID = 1;

    /// <summary>
    /// When true, Start builds a road at once and TestLoad reloads the scene with the next road id
    /// after ten seconds.
    /// </summary>
    public bool AutioNext = false;

    private CarController car;

    public Vector3 startPos;
    public Vector3 finishPos;
    //奖杯
    public GameObject crownObj;
    /// <summary>
    /// Update shows the crown only while this is true and multiCars is non-empty.
    /// </summary>
    public bool isCrown=false;

    //狂热
    public GameObject speedCubePerfab;
    public GameObject speedCubePerfabLeft;
    public GameObject speedCubePerfabMid;
    /// <summary>
    /// Parent for the speed cubes; _create destroys and recreates it so cubes from the previous
    /// road never remain.
    /// </summary>
    Transform speedCubeParent;

    //leve guide
    public GameObject[] levelGuides;

    //安全墙
    public bool openOutsideSafeWall = false;
    public bool openInsideSafeWall = false;

    //Multiplayer

    //dif dic
    private Dictionary<int,List<char>> multiLevelDifficultyDic = new Dictionary<int, List<char>>();

    //AICar
    public GameObject aiCarPrefab;
    /// <summary>
    /// Holds the AI car transforms in spawn order, with the player's transform appended last by
    /// CreateAICar.
    /// </summary>
    private List<Transform> multiCars = new List<Transform>();     //multiplayer
    /// <summary>
    /// The letters picked for this race; entry i becomes the AILevel of AI car i.
    /// </summary>
    List<char> selectMultiDifDic = new List<char>();
    private List<CarControllerAI> aiCarList = new List<CarControllerAI>();

    /// <summary>
    /// Start slots for multiplayer. Entry 0 is the player's start; for levels 8 and up one slot per
    /// AI follows, and the list is later shuffled.
    /// </summary>
    private List<Vector3> carpoints = new List<Vector3>();
    List<GameObject> cubes = new List<GameObject>();
    private Vector3 multiTempDis;
    /// <summary>
    /// Index into multiCars of the car the crown follows, updated every frame in Update.
    /// </summary>
    private int crownParentIndex;

    List<gridgroupData> m_gridGroup = null;
    public MusicEff musicEff;

    //建模
    public BuildCreater buildCreater;

    GameObject _gridGroupObj;
    /// <summary>
    /// Direction of the previously placed grid: 0 advances +X and 1 advances −Z, with −1 meaning
    /// nothing placed yet. Its value after _create picks the final-segment branch in CreateMusicObj
    /// and Createbuilds and the end piece's orientation.
    /// </summary>
    private int lastDir = -1;

    void Start () {
        // The dictionary must exist before CreateRoad runs below, because _create instantiates
        // every piece through it.
        objsDic = new Dictionary<string, GameObject>();
        foreach (var item in objs) {
            objsDic.Add(item.name, item);
        }
        if (AutioNext) {
            StartCoroutine(TestLoad());
            // _RoadID is static, so it survives the scene reload in TestLoad. The first load seeds
            // it from RoadID and each reload uses the incremented value.
            if (_RoadID == -1)
                _RoadID = RoadID;
            CreateRoad(_RoadID);
        }

        // Filled on every Start, so a scene reload rebuilds the same pools instead of adding to
        // them.
        multiLevelDifficultyDic.Clear();
        multiLevelDifficultyDic.Add(1, new List<char> {'C','C','C','C','C', 'D','D','D','D','D'});

        multiLevelDifficultyDic.Add(2, new List<char> { 'B', 'B', 'C', 'C', 'C', 'C', 'D', 'D', 'D', 'D' });

        multiLevelDifficultyDic.Add(3, new List<char> { 'A', 'A', 'B', 'B', 'B', 'C', 'C', 'C', 'C', 'C' });

        multiLevelDifficultyDic.Add(4, new List<char> { 'S', 'A', 'A', 'B', 'B', 'B', 'B', 'B', 'B', 'B'});

        multiLevelDifficultyDic.Add(5, new List<char> { 'S', 'S', 'S', 'A', 'A', 'A', 'A', 'A', 'A', 'B' });
    }

    /// <summary>
    /// Test cycle: waits ten seconds, moves the static road id on by one and reloads scene 0, whose
    /// Start then builds the next road.
    /// </summary>
    IEnumerator TestLoad () {
        yield return new WaitForSeconds(10);
        _RoadID++;
        Application.LoadLevel(0);
    }

    /// <summary>
    /// Sentinel −1 means no road id has been chosen yet in this process.
    /// </summary>
    private static int _RoadID = -1;
    /// <summary>
    /// Weather type stored by the start methods; ContinueGame calls SetLightNoTweener when it
    /// equals 1.
    /// </summary>
    private int normalModelWeatherType;
    void Update () {
        // Picks the car with the smallest |dx|+|dz| to finishPos. The <= comparison lets a later
        // index win a tie, and the player is last in multiCars. Example: an AI at (10,0,−5) and
        // the player at (3,0,−4) with the finish at the origin score 15 and 7, so the crown goes
        // to the player.
        if (isCrown&&multiCars.Count>0) {

            float max = float.MaxValue;
            for (int i = 0; i < multiCars.Count; i++) {
                multiTempDis =multiCars[i].position-finishPos;
                if (Mathf.Abs(multiTempDis.x)+Mathf.Abs(multiTempDis.z)<= max) {
                    max = Mathf.Abs(multiTempDis.x) + Mathf.Abs(multiTempDis.z);
                    crownParentIndex = i;
                }
            }
            // SetActive is only called when the state changes, not every frame.
            if (!crownObj.activeInHierarchy) {
                crownObj.SetActive(true);
            }
            crownObj.transform.position = multiCars[crownParentIndex].position+Vector3.up*2;
        } else {
            if (crownObj.activeInHierarchy) {
                crownObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Rebuilds the road for roadID. Guides are hidden first and only shown again for level 2. If
    /// the table has no row, it logs and returns before building, so roadObjs and safePoints keep
    /// whatever they already held.
    /// </summary>
    public void CreateRoad(int roadID, bool isSpeed=false) {
        for (int i = 0; i < levelGuides.Length; i++) {
            levelGuides[i].gameObject.SetActive(false);
        }
        m_gridGroup = new List<gridgroupData>();
        m_roadData = Table<roadData>.Find(roadID);
        if (null == m_roadData) {
            Debug.Log("没有这条路:" + roadID);
            return;
        }
        // Order matters: groups must be loaded before _create lays them out, and CombineMesh must
        // run after every piece exists so it can gather their meshes.
        Initgridgroup();
        _create(isSpeed);
        CombineMesh();

        if (GameData.Instance.currentLevelID == 2) {
            for (int i = 0; i < levelGuides.Length; i++) {
                levelGuides[i].gameObject.SetActive(true);
            }
        }
        // carRoot is activated 0.1 s later; StarGame and MultiPlayStarGame also activate it
        // directly.
        StartCoroutine(DelayShow());
    }

    IEnumerator DelayShow() {
        yield return new WaitForSeconds(0.1f);
        carRoot.gameObject.SetActive(true);
    }
    /// <summary>
    /// Inits the grids.
    /// </summary>
    void Initgridgroup() {
        for (int i = 1; i <= 30; i++) {
            int gridgroupID = (int)m_roadData.GetType().GetProperty("Block" + i).GetValue(m_roadData, null);
            if (gridgroupID != 0) {
                gridgroupData m_gridgroup = Table<gridgroupData>.Find(gridgroupID);
                if (null != m_gridgroup) {
                    m_gridgroup.InitGrids();
                    m_gridGroup.Add(m_gridgroup);
                }
            }
        }
        Debug.Log("m_gridGroup.Count:" + m_gridGroup.Count);
    }

    /// <summary>
    /// Starts a single-player race: clears the crown flag, rebuilds the current level's road,
    /// applies its scene colours and weather, readies the player car at the start and returns the
    /// first road piece's position.
    /// </summary>
    public Vector3 StarGame() {
        isCrown = false;
        DestroyRoads();
        CreateRoad(GameData.Instance.currentLevelID);
        GameController.Instance.colorHelper.LoadEnvironment(m_roadData.sceneColor);
        normalModelWeatherType = EndLessMapCreater.Instance.carChallenge.NormalModelWeather(GameData.Instance.currentLevelID);
        carRoot.SetActive(true);
        Debug.Log(roadObjs[0].transform.localScale.z * 12);
        // Start is 12 to the side in X, 0.1 up, and back along Z by half the first piece's Z scale
        // times 12. Example: localScale.z of 2 moves it 12 units in −Z from the piece's origin.
        startPos = roadObjs[0].transform.position + new Vector3(12, 0.1f, -roadObjs[0].transform.localScale.z * 12 * 0.5f);
        carRoot.transform.position = startPos;
        carCam.Init();
        car = carRoot.GetComponent<CarController>();
        //bgIndex
        car.bgIndex = Random.Range(1, 6);
        car.GameReady(GameModel.normal);
        car.continueTimes = 2;
        car.originPos = car.transform.position;
        //车子的终点角度
        Vector3 endPos = roadObjs[roadObjs.Count - 1].transform.position;
        Vector3 endFinshPos = endPos + new Vector3(0, 0, -roadObjs[roadObjs.Count - 1].transform.localScale.z * 12 * 0.5f);
        Vector3 PPos = roadObjs[roadObjs.Count - 2].transform.position;
        Vector3 PFinish = PPos + new Vector3(0, 0, -roadObjs[roadObjs.Count - 2].transform.localScale.z * 12 * 0.5f);
        Vector3 pos = endFinshPos - PFinish;
        finishPos = endFinshPos;
        if (Mathf.Abs(pos.x) > Mathf.Abs(pos.z)) {
            car.finishAngle = 90;
        } else {
            car.finishAngle = 180;
        }
        Debug.Log("终点角度：" + car.finishAngle);
        GamePanel gamepanel =(GamePanel)UIManager.Instance.GetPanel(PanelType.GamePanel);
        gamepanel.InitGrogress(startPos, finishPos, carRoot.transform, GameModel.normal);
        Debug.Log("多人模式路面宽度：" + roadCornerList[0].roadWidth);
        return roadObjs[0].transform.position;
    }

    #region Multiplay

    /// <summary>
    /// Multiplayer version of StarGame. It also resets MultiRank, puts the player on layer 0, takes
    /// the weather from the multiplayer level id and spawns AI cars last.
    /// </summary>
    public void MultiPlayStarGame() {
        DestroyRoads();
		CreateRoad (GameData.Instance.currentLevelID,true);
        GameController.Instance.MultiRank = 1;
        GameController.Instance.colorHelper.LoadEnvironment(m_roadData.sceneColor);
        carRoot.SetActive(true);
        Debug.Log(roadObjs[0].transform.localScale.z * 12);
        startPos = roadObjs[0].transform.position + new Vector3(12, 0.1f, -roadObjs[0].transform.localScale.z * 12 * 0.5f);
        carRoot.transform.position = startPos;
        // Sets only the root's layer; UtilTools.SetLayer below is applied to the car component's
        // object.
        carRoot.layer = 0;
        carCam.Init();
        car = carRoot.GetComponent<CarController>();

        //bgIndex
        car.bgIndex = Random.Range(1, 6);
        car.GameReady(GameModel.Multiplayer);
        normalModelWeatherType= EndLessMapCreater.Instance.carChallenge.NormalModelWeather(GameData.Instance.currentMultLevelID);
        car.continueTimes = 2;
        UtilTools.SetLayer(car.gameObject, 0);
        //车子的终点角度
        Vector3 endPos = roadObjs[roadObjs.Count - 1].transform.position;
        Vector3 endFinshPos = endPos + new Vector3(0, 0, -roadObjs[roadObjs.Count - 1].transform.localScale.z * 12 * 0.5f);
        Vector3 PPos = roadObjs[roadObjs.Count - 2].transform.position;
        Vector3 PFinish = PPos + new Vector3(0, 0, -roadObjs[roadObjs.Count - 2].transform.localScale.z * 12 * 0.5f);
        Vector3 pos = endFinshPos - PFinish;
        finishPos = endFinshPos;
        if (Mathf.Abs(pos.x) > Mathf.Abs(pos.z)) {
            car.finishAngle = 90;
        } else {
            car.finishAngle = 180;
        }

        GamePanel gamepanel = (GamePanel)UIManager.Instance.GetPanel(PanelType.GamePanel);
        gamepanel.InitGrogress(startPos, finishPos, carRoot.transform, GameModel.Multiplayer);
        //多人模式
        car.originPos = car.transform.position;
        // Must come after startPos and car.finishAngle are set, because each AI is placed relative
        // to startPos and copies car.finishAngle.
        CreateAICar(roadCornerList[0].roadWidth);
    }

    /// <summary>
    /// Resets the race lists and name lists, adjusts difficulty from the finish history, then
    /// spawns, places and readies each AI car and registers it with the GamePanel.
    /// </summary>
    void CreateAICar(float roadwidth) {
        carpoints = new List<Vector3>();
        GameController.Instance.isDiaplayResult = false;
        GameController.Instance.rankNameList.Clear();
        GameController.Instance.aiNames.Clear();
        multiCars.Clear();
        aiCarList.Clear();
        // Two or more recorded finishes raise the difficulty key by one, and −2 or less lowers it.
        // The result indexes multiLevelDifficultyDic, which holds only keys 1 to 5.
        if (GameData.Instance.multLevelFinishTimes>=2) {
            GameData.Instance.multLevelDifficulty++;
        }
        if (GameData.Instance.multLevelFinishTimes <= -2) {
            GameData.Instance.multLevelDifficulty--;
        }
        MrAdManager.Event("multi_play", GameData.Instance.multLevelDifficulty.ToString(), string.Empty);
        carpoints.Add(car.transform.position);
        // Half the first corner's road width minus one, clamped to 2..10, and below level 8 capped
        // at the level id. Example: width 18 gives 9−1=8, and at level 3 only 3 AI cars spawn.
        int aiCount = (int)(roadCornerList[0].roadWidth /2f) - 1;
        aiCount = Mathf.Clamp(aiCount, 2, 10);
        if (GameData.Instance.currentLevelID<8) {
            aiCount = Mathf.Min(aiCount, GameData.Instance.currentLevelID);
        }
        int right = aiCount / 2;
        // left gets the larger half when aiCount is odd, e.g. 5 gives right 2 and left 3.
        int left = aiCount - right;

        selectMultiDifDic = MyExtension.GetRandomList(multiLevelDifficultyDic[GameData.Instance.multLevelDifficulty], aiCount);
        // One name per AI is fetched up front; the loop indexes aiNames by car index, so
        // NameCreater must return at least aiCount names.
        GameController.Instance.aiNames=NameCreater.GetName(aiCount, aiCount/2);
        for (int i = 0; i < aiCount; i++) {
            CarControllerAI carAiCopy = GameObject.Instantiate(aiCarPrefab).GetComponent<CarControllerAI>();
            // The car id range is centred on the player's best car level and clamped to 1..50.
            // Example: maxCarLevel 10 gives Random.Range(5,16), so ids 5 to 15.
            int minIndex = GameData.Instance.maxCarLevel - 5;
            int maxIndex = GameData.Instance.maxCarLevel + 6;

            minIndex=Mathf.Clamp(minIndex, 1, 50);
            maxIndex=Mathf.Clamp(maxIndex, 1, 50);
            CarItem carItem = SlotManager.Instance.GetCarItemById(Random.Range(minIndex, maxIndex));
            GameObject gameCar = GameObject.Instantiate(LoadCarItem(carItem));
            carAiCopy.carItem = carItem;
            carAiCopy.mapCreater = this;
            carAiCopy.aiName = GameController.Instance.aiNames[i];
            gameCar.transform.SetParent(carAiCopy.transform, false);
            UtilTools.SetLayer(carAiCopy.gameObject,0);

            gameCar.transform.localPosition = Vector3.zero;

            aiCarList.Add(carAiCopy);
            multiCars.Add(carAiCopy.transform);
            carAiCopy.ChangePeople();
            carAiCopy.carBox = gameCar.GetComponentInChildren<BoxCollider>().transform.GetComponentInChildren<MeshRenderer>().transform;
            carAiCopy.carFBXRoot = gameCar.transform;
            GameObject m_DriftTrailRoot = new GameObject("DriftTrailRoot");
            m_DriftTrailRoot.transform.SetParent(carAiCopy.carFBXRoot, false);
            carAiCopy.DriftTrailRoot = m_DriftTrailRoot;
            // Reads the model's local rotation 0.1 s later. The timer name carries i so the timers
            // in one call do not share a key, and the lambda captures this iteration's carAiCopy
            // and gameCar.
            TimerManager.AddDelayTimer("SetStartRotate" + i, 0.1f, (args) => {
                carAiCopy.startRotate = gameCar.transform.localEulerAngles;
            });
            if (GameData.Instance.currentLevelID < 8) {
                // Below level 8 each AI sits 7·(i+1) ahead of startPos in X and alternates sides
                // in Z: even i gets z−3 and odd i gets z+3.
                carAiCopy.transform.position = new Vector3(startPos.x + 7 * (i + 1), startPos.y, startPos.z - Mathf.Pow(-1, i) * 3);
            } else{
                // From level 8 the AI only contributes a slot here; its real position and
                // originPos are assigned after the shuffle below.
                carpoints.Add(new Vector3(startPos.x + 7 * (i + 1), startPos.y, startPos.z - ((left / 2 - 1) * 2 + 1)));
            }
            carAiCopy.originPos = carAiCopy.transform.position;
            // Levels 1 to 5 always use 'D' AI and ignore the picked pool letters.
            if (GameData.Instance.currentLevelID <=5 ) {
                carAiCopy.AILevel = 'D';
            } else {
                carAiCopy.AILevel = selectMultiDifDic[i];
            }
            carAiCopy.finishAngle = car.finishAngle;
            carAiCopy.GameReady();
            GamePanel gamepanel = (GamePanel)UIManager.Instance.GetPanel(PanelType.GamePanel);
            gamepanel.AddNPC(carAiCopy.gameObject.transform,carAiCopy.carItem);
        }
        // Appended after the loop so that multiCars index i matches aiCarList index i for every
        // AI, with the player last.
        multiCars.Add(car.transform);
        // carpoints and multiCars both hold aiCount+1 entries here. Each slot's Z is set to one of
        // three lanes by i%3, then the slots are drawn at random without replacement so every car,
        // the player included, gets a distinct lane slot. Example: roadwidth 10 gives lanes at z
        // −7, −5 and −3.
        if (GameData.Instance.currentLevelID>=8) {
            List<Vector3> newCarPos = new List<Vector3>();
            List<int> cheshu = new List<int>();
            for (int i = 0; i < carpoints.Count; i++) {
                Vector3 v = carpoints[i];
                if (i%3==0) {
                    v.z = -roadwidth / 5 - roadwidth / 2;
                } else if (i % 3 == 1) {
                    v.z = -roadwidth / 2;
                } else if (i % 3 == 2) {
                    v.z = roadwidth / 5 - roadwidth / 2;
                }
                carpoints[i] = v;
                cheshu.Add(i);
            }
            for (int i = 0; i < carpoints.Count; i++) {
                int a = Random.Range(0, cheshu.Count);
                int b = cheshu[a];
                newCarPos.Add(carpoints[b]);
                cheshu.RemoveAt(a);
            }
            
            for (int i = 0; i < multiCars.Count; i++) {
                multiCars[i].transform.position = newCarPos[i];
                if (i < aiCarList.Count) aiCarList[i].originPos = newCarPos[i];
            }
        }
        // Turns off collisions between two objects that are both on layer 13. This is a global
        // physics setting and stays in force until something changes it.
        Physics.IgnoreLayerCollision(13,13, true);
    }

    /// <summary>
    /// Loads the prefab at "Cars/&lt;car_path&gt;/&lt;car_path&gt;" from Resources; Resources.Load
    /// returns null when nothing is found there.
    /// </summary>
    public GameObject LoadCarItem(CarItem carItem) {
        string path = "Cars/" + carItem.car_path + "/" + carItem.car_path;
        return Resources.Load<GameObject>(path);
    }

    /// <summary>
    /// Starts every AI car first, then the player.
    /// </summary>
    public void MultiSureStart() {
        if (aiCarList.Count > 0) {
            for (int i = 0; i < aiCarList.Count; i++) {
                aiCarList[i].CarStart();
            }
        }
        car.CarStart();
    }

    public void SureCarStart() {
		if (car != null) {
			car.CarStart();
		}
    }

    #endregion

    /// <summary>
    /// Single-player respawn. Among safe points with x ≤ the car's last leave x and z greater than
    /// its z, i.e. earlier along a track that runs +X and −Z, it takes the nearest by squared
    /// distance, falling back to originPos if none qualifies. Example: leaving at (50,0,−20), a
    /// point at (40,0,−10) qualifies and one at (60,0,−10) does not.
    /// </summary>
    public void ContinueGame() {
        car = carRoot.GetComponent<CarController>();
        float minDis = float.MaxValue;
        int minIndex = -1;
        for (int i = 0; i < safePoints.Count; i++) {
            float num = Vector3.SqrMagnitude(safePoints[i] - car.lastLeavePos);
            if (num < minDis) {
                if (safePoints[i].x <= car.lastLeavePos.x) {
                    if (safePoints[i].z > car.lastLeavePos.z) {
                        minDis = num;
                        minIndex = i;
                    }
                }
            }
        }
        if (minIndex == -1) {
            car.continuePos = car.originPos;
        } else {
            car.continuePos = safePoints[minIndex];
        }
        carRoot.SetActive(true);
        carRoot.transform.position = car.continuePos;
        carCam.Init();
        car.ContinueGame();
        // Weather type 1, stored at race start, re-applies the lighting without a tween after the
        // respawn.
        if (normalModelWeatherType==1) {
            car.carChallenge.SetLightNoTweener(true);
        }

        GamePanel gamepanel = (GamePanel)UIManager.Instance.GetPanel(PanelType.GamePanel, null);
        gamepanel.StartTimer();
    }

    /// <summary>
    /// Multiplayer respawn with the same safe-point search. The car is moved before being activated
    /// and re-armed with CarBoxGetBack(false), then flashes before it restarts. The coroutine is
    /// started by name so OnExit can stop it with StopCoroutine("MultiCarFlash").
    /// </summary>
    public void MultiContinueGame() {
        car = carRoot.GetComponent<CarController>();
        float minDis = float.MaxValue;
        int minIndex = -1;
        for (int i = 0; i < safePoints.Count; i++) {
            float num = Vector3.SqrMagnitude(safePoints[i] - car.lastLeavePos);
            if (num < minDis) {
                if (safePoints[i].x <= car.lastLeavePos.x) {
                    if (safePoints[i].z > car.lastLeavePos.z) {
                        minDis = num;
                        minIndex = i;
                    }
                }
            }
        }
        if (minIndex == -1) {
            car.continuePos = car.originPos;
            carRoot.transform.position = car.originPos;   
        } else {
            car.continuePos = safePoints[minIndex];
            
            carRoot.transform.position = safePoints[minIndex];
        }
        carRoot.SetActive(true);
        carCam.Init();
        car.ContinueGame();
        car.CarBoxGetBack(false);
        StartCoroutine("MultiCarFlash");
    }

    /// <summary>
    /// Three 0.3 s off/on cycles, 1.8 s in all, before SureCarStart lets the car drive again.
    /// </summary>
    IEnumerator MultiCarFlash () {
        for (int i = 0; i < 3; i++) {
            car.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.3f);
            car.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.3f);
        }
        SureCarStart();
    }

    /// <summary>
    /// The AI car can be destroyed by OnExit while this coroutine waits, so it is re-checked after
    /// every yield; the comparison uses Unity's overloaded null test for destroyed objects. Three
    /// 0.2 s cycles, then CarStart.
    /// </summary>
    IEnumerator MultiAICarFlash(CarControllerAI aicar) {
        if (aicar == null) {
            yield break;
        }
        for (int i = 0; i < 3; i++) {
            if (aicar == null) {
                yield break;
            }
            if (aicar.gameObject != null) {
                aicar.gameObject.SetActive(false);
            }      
            yield return new WaitForSeconds(0.2f);
            if (aicar == null) {
                yield break;
            }
            if (aicar.gameObject != null) {
                aicar.gameObject.SetActive(true);
            }      
            yield return new WaitForSeconds(0.2f);
        }
        if (aicar == null) {
            yield break;
        }
        aicar.CarStart();
    }

    /// <summary>
    /// Same earlier-safe-point search as the player, using the AI's own last leave and origin
    /// positions; the AI is then reactivated, continued and flashed before it restarts.
    /// </summary>
    public void MultiAIContinue(CarControllerAI aiCar) {
        float minDis = float.MaxValue;
        int minIndex = -1;
        for (int i = 0; i < safePoints.Count; i++) {
            float num = Vector3.SqrMagnitude(safePoints[i] - aiCar.lastLeavePos);
            if (num < minDis) {
                if (safePoints[i].x <= aiCar.lastLeavePos.x) {
                    if (safePoints[i].z > aiCar.lastLeavePos.z) {
                        minDis = num;
                        minIndex = i;
                    }
                }
            }
        }
        if (minIndex == -1) {
            aiCar.continuePos = aiCar.originPos;
            aiCar.transform.position = aiCar.originPos;
        } else {
            aiCar.continuePos = safePoints[minIndex];
            aiCar.transform.position = safePoints[minIndex];
        }

        aiCar.gameObject.SetActive(true);
        aiCar.ContinueGame();
        aiCar.CarBoxGetBack(false);
        StartCoroutine(MultiAICarFlash(aiCar));
    }

    /// <summary>
    /// DestroyImmediate removes the old pieces at once, so the CreateRoad that follows in the same
    /// frame neither lays out nor combines leftover children. It also clears roadObjs and the music
    /// and panel markers.
    /// </summary>
    public void DestroyRoads() {
        for (int i = 0; i < roadParents.Count; i++) {
            DestroyImmediate(roadParents[i]);
        }
        roadParents.Clear();
        roadObjs.Clear();
        musicEff.ClearAll();
        GamePanel gamepanel = (GamePanel)UIManager.Instance.GetPanel(PanelType.GamePanel);
        gamepanel.ClearAll();
    }

    /// <summary>
    /// Lays out every grid group in order. Each group container starts where the previous group
    /// ended, and inside a group a cursor moves +X for dir 0 and −Z for dir 1. A connector is
    /// placed at each direction change, corners are recorded, and safe points and speed cubes are
    /// added. The end piece is placed last, then the music and building points are created.
    /// </summary>
    public void _create(bool isSpeed) {
        float gridGroupNextPosX = 0;
        float gridGroupNextPosZ = 0;
        float gridWidth = 0;
        lastDir = -1;
        safePoints.Clear();
        roadCornerList.Clear();
        if (speedCubeParent!=null) {
            DestroyImmediate(speedCubeParent.gameObject);
        }
        speedCubeParent = new GameObject("SpeedCubes").transform;
        // index counts grids placed so far and is compared with roadNum, the total count, to tell
        // the first half of the road from the second.
        int index = 0;
        int roadNum = 0;
        // Flipped once per connector in the level 31–40 band so that IN and OUT alternate along
        // the road.
        bool outinLoop = true;
        foreach (gridgroupData m_gridgroup in m_gridGroup) {
            foreach (var varTmp in m_gridgroup.m_grids) {
                roadNum++;
            }
        }
        foreach (gridgroupData m_gridgroup in m_gridGroup) {
            GameObject m_gridgroupObj = new GameObject(m_gridgroup.UID.ToString());
            m_gridgroupObj.transform.SetParent(transform, false);
            m_gridgroupObj.transform.localPosition = new Vector3(gridGroupNextPosX, 0, gridGroupNextPosZ);
            roadParents.Add(m_gridgroupObj);
            float gridNextPosX = 0;
            float gridNextPosZ = 0;
            bool hasHigh = true;
            int lastht = -1;
			foreach (gridData m_grid in m_gridgroup.m_grids) {                
                index++;
                // Levels below 30 widen the road as the level falls: width 10 at level 10 becomes
                // 10×1.4=14, while level 30 and above use ×1.2.
                float width = m_grid.width * 1.2f;
                if (GameData.Instance.currentLevelID<30) {
					width = m_grid.width * (1.5f - 0.01f * GameData.Instance.currentLevelID);
                }
                
                GameObject gridobj;
                GameObject temp1=null;
                GameObject temp2=null;
                //connect
                if (lastDir != m_grid.dir && lastDir != -1) {

                    GameObject objconnect=null;
                    if (m_grid.dir==0) {
                         objconnect = Instantiate(objsDic["Connect_r"]);
                    } else {
                        objconnect = Instantiate(objsDic["Connect"]);
                    }
                    // Which IN and OUT children show depends on the level band, the road half and
                    // the stored FailCount and SuccessCount: both for levels up to 10, fewer as
                    // the level rises, and none above 40.
                    if (GameData.Instance.currentLevelID<=10) {
                        objconnect.FindChild("OUT").transform.gameObject.SetActive(true);
                        objconnect.FindChild("IN").transform.gameObject.SetActive(true);
                    }else if (GameData.Instance.currentLevelID <= 20) {
                        if (index < roadNum / 2) {
                            objconnect.FindChild("IN").transform.gameObject.SetActive(true);
                        } else {
                            int countfail = PlayerPrefs.GetInt("FailCount", 0);
                            if (countfail >0) {
                                objconnect.FindChild("IN").transform.gameObject.SetActive(true);
                            } else {
                                objconnect.FindChild("IN").transform.gameObject.SetActive(false);
                            }
                        }
                        
                        objconnect.FindChild("OUT").transform.gameObject.SetActive(true);
                    } else if (GameData.Instance.currentLevelID <= 30) {
                        
                        int countfail = PlayerPrefs.GetInt("FailCount", 0);
                        if (index < roadNum / 2) {
                            if (countfail>0) {
                                objconnect.FindChild("OUT").transform.gameObject.SetActive(true);

                            } else {
                                objconnect.FindChild("OUT").transform.gameObject.SetActive(false);
                            }
                            objconnect.FindChild("IN").transform.gameObject.SetActive(true);
                        } else {
                            if (countfail > 1) {
                                objconnect.FindChild("IN").transform.gameObject.SetActive(true);
                            } else {
                                objconnect.FindChild("IN").transform.gameObject.SetActive(false);
                            }
                            objconnect.FindChild("OUT").transform.gameObject.SetActive(true);
                        }
                    } else if (GameData.Instance.currentLevelID <= 40) {
                        int cfail = PlayerPrefs.GetInt("FailCount", 0);
                        int csuccess = PlayerPrefs.GetInt("SuccessCount", 0);
                        // Levels 31–40: two or more successes alternate IN and OUT. Otherwise
                        // FailCount 0 hides both through the last check, 1 hides OUT and shows IN
                        // on alternate connectors, and 2 or more hides both.
                        if (csuccess>=2) {
                            objconnect.FindChild("IN").transform.gameObject.SetActive(!outinLoop);
                            objconnect.FindChild("OUT").transform.gameObject.SetActive(outinLoop);
                        } else {
                            if (cfail > 0) {
                                objconnect.FindChild("OUT").transform.gameObject.SetActive(false);

                            } else {
                                objconnect.FindChild("OUT").transform.gameObject.SetActive(outinLoop);
                            }
                            if (cfail > 1) {
                                objconnect.FindChild("IN").transform.gameObject.SetActive(false);
                            } else {
                                objconnect.FindChild("IN").transform.gameObject.SetActive(!outinLoop);
                            }
                            if (cfail == 0) {
                                objconnect.FindChild("IN").transform.gameObject.SetActive(false);
                                objconnect.FindChild("OUT").transform.gameObject.SetActive(false);
                            }
                        }
                        
                        outinLoop = !outinLoop;
                    }else {
                        objconnect.FindChild("IN").transform.gameObject.SetActive(false);
                        objconnect.FindChild("OUT").transform.gameObject.SetActive(false);
                    }
                    

                    objconnect.transform.SetParent(m_gridgroupObj.transform, false);
                    objconnect.transform.localPosition = new Vector3(gridNextPosX, 0, gridNextPosZ);
                    
                    // The connector advances the cursor by the previous grid's width, is scaled
                    // from the previous and new widths over 12, and then shifts the cursor by
                    // 4·scale.x in X and 2·scale.z in −Z. Example, dir 0 with both widths 12:
                    // scale (1,1,1), X grows by 12+4 and Z falls by 2.
                    if (m_grid.dir==0) {
						gridNextPosX += gridWidth;
                        objconnect.transform.localScale = new Vector3(gridWidth/12, 1, width/12);
					
						gridNextPosX += 4 * objconnect.transform.localScale.x;
                        gridNextPosZ -= 2 * objconnect.transform.localScale.z;
                    } else {
						gridNextPosZ -= gridWidth;
                        objconnect.transform.localScale = new Vector3(width/12, 1, gridWidth/12);
						gridNextPosX += 4 * objconnect.transform.localScale.x;
						gridNextPosZ -= 2 * objconnect.transform.localScale.z;
                    }
                    objconnect.SetActive(true);
                    roadObjs.Add(objconnect);
                    //创建conncet转折墙体
                    if (lastDir != m_grid.dir) {
                        if (m_grid.dir == 1) {
                            temp1 = new GameObject(m_gridgroup.UID.ToString() + "-" + m_grid.UID.ToString());
                            temp1.transform.position = objconnect.transform.position + new Vector3(0, 0, -gridWidth);
                            temp1.transform.position+=Vector3.right*4*objconnect.transform.localScale.x;
                        } else {
                            temp1 = new GameObject(m_gridgroup.UID.ToString() + "-" + m_grid.UID.ToString());
                            temp1.transform.position = objconnect.transform.position + new Vector3(gridWidth, 0, 0);
                            temp1.transform.position += Vector3.back * 2 * objconnect.transform.localScale.z;
                        }
                    }
                    

                    if (lastDir != m_grid.dir) {
                        if (m_grid.dir == 1) {
                            temp2 = new GameObject(m_gridgroup.UID.ToString() + "-" + m_grid.UID.ToString());
                            temp2.transform.position = objconnect.transform.position + new Vector3(width, 0,0);
                            temp2.transform.position += Vector3.right * 4 * objconnect.transform.localScale.x;
                        } else {
                            temp2 = new GameObject(m_gridgroup.UID.ToString() + "-" + m_grid.UID.ToString());
                            temp2.transform.position = objconnect.transform.position + new Vector3(0, 0,-width);
                            temp2.transform.position += Vector3.back * 2 * objconnect.transform.localScale.z;
                        }
                    }

                    if (temp1 != null && temp2 != null) {
                        Debug.Log(temp1.name + temp2.name);
                        // Type 0 when the outside point is not behind the inside point in Z,
                        // otherwise 1.
                        int type = temp2.transform.position.z >= temp1.transform.position.z ? 0 : 1;
                        roadCornerList.Add(new RoadCorner() {
                            isSlope=true, 
                            insidePoint=temp1.transform.position,
                            outsidePoint=temp2.transform.position,
                            roadWidth=width,
                            turnCornerType=type,
                            isAddSpeedPot=true
                        });
                        if (temp1 != null) {
                            Destroy(temp1);
                            temp1 = null;
                        }
                        if (temp2 != null) {
                            Destroy(temp2);
                            temp2 = null;
                        }
                    }
                    // Setting lastDir here stops the grid check below from recording a second
                    // corner for the same turn. For the first grid lastDir is still −1, so that
                    // check records roadCornerList[0] with gridWidth 0, putting its inside point
                    // at the piece's own position.
                    lastDir = m_grid.dir;
                }
                // A resource name missing from objsDic yields an empty GameObject, so the cursor
                // still advances by the grid's length.
                if (objsDic.ContainsKey(m_grid.m_gridresData.name)) {
                    gridobj = Instantiate(objsDic[m_grid.m_gridresData.name]);
                } else {
                    gridobj = new GameObject();
                }
                
                gridobj.name = m_grid.UID.ToString();
                gridobj.transform.SetParent(m_gridgroupObj.transform, false);
                gridobj.transform.localPosition = new Vector3(gridNextPosX, 0, gridNextPosZ);
                // Stays true only if every grid in the group has resId 1 or 8; it gates the
                // group's safe point and speed cube.
                hasHigh = hasHigh && (m_grid.resId == 1 || m_grid.resId == 8);
                // Keeps the direction of the group's first grid.
                if (lastht == -1) {
                    lastht = m_grid.dir;
                }
                // Length runs along the travel axis and width across it, both as ratios of the
                // resource's base size. Example: length 60 on a resource of length 12 gives scale
                // 5 along travel.
                if (m_grid.dir == 0) {
					gridNextPosX += m_grid.length;
                    gridobj.transform.localScale =
                        new Vector3((float)m_grid.length / (float)m_grid.m_gridresData.length, 1,
                            width / m_grid.m_gridresData.width);
                } else {
					gridNextPosZ -= m_grid.length;
                    gridobj.transform.localScale =
                        new Vector3(width / m_grid.m_gridresData.width, 1,
                            (float)m_grid.length / (float)m_grid.m_gridresData.length);
                }
                if (lastDir != m_grid.dir) {
                    if (m_grid.dir == 1) {
                        temp1 = new GameObject(m_gridgroup.UID.ToString() + "-" + m_grid.UID.ToString());
                        temp1.transform.position = gridobj.transform.position + new Vector3(0, 0, -gridWidth);
                    } else {
                        temp1 = new GameObject(m_gridgroup.UID.ToString() + "-" + m_grid.UID.ToString());
                        temp1.transform.position = gridobj.transform.position + new Vector3(gridWidth, 0, 0);
                    }
                }

                if (lastDir != m_grid.dir) {
                    if (m_grid.dir == 1) {
                        temp2 = new GameObject(m_gridgroup.UID.ToString() + "-" + m_grid.UID.ToString());
                        temp2.transform.position = gridobj.transform.position + new Vector3(width, 0, 0);
                    } else {
                        temp2 = new GameObject(m_gridgroup.UID.ToString() + "-" + m_grid.UID.ToString());
                        temp2.transform.position = gridobj.transform.position + new Vector3(0, 0, -width);
                    }
                }
                if (temp1 != null && temp2 != null) {
                    int type = temp2.transform.position.z >= temp1.transform.position.z ? 0 : 1;
                    roadCornerList.Add(new RoadCorner() {
                        isSlope = false,
                        insidePoint = temp1.transform.position,
                        outsidePoint = temp2.transform.position,
                        roadWidth = width,
                        turnCornerType = type,
                        isAddSpeedPot=true
                    });

                    

                }
                if (temp1 != null) {
                    Destroy(temp1);
                    temp1 = null;
                }
                if (temp2 != null) {
                    Destroy(temp2);
                    temp2 = null;
                }
                gridWidth = width;
                
                lastDir = m_grid.dir;
                gridobj.SetActive(true);
                roadObjs.Add(gridobj);
                //中线路标
                if (m_grid.resId == 1 || m_grid.resId == 8) {
                    if (gridNextPosX > 30 && m_grid.dir == 0) {
                        safePoints.Add(gridobj.transform.position + new Vector3(gridWidth / 2, 0, -gridWidth / 2));
                    }
                }
            }
            
            if (hasHigh) {
                if (lastht == 0 && gridNextPosX > 30) {
                    safePoints.Add(m_gridgroupObj.transform.position + new Vector3(gridWidth / 2, 0, -gridWidth / 2));
                }
                // No speed cube for a group whose origin has Z of exactly 0, such as the first
                // group, and only for runs longer than 40 in their direction.
                if (m_gridgroupObj.transform.position.z != 0)
                    if (lastht == 0 && gridNextPosX > 40 || lastht != 0 && gridNextPosZ < -40) {
					GameObject speedCube = null;
					if (lastht == 0) {
                            speedCube = GameObject.Instantiate(speedCubePerfab);
						Vector3 pos = m_gridgroupObj.transform.position + new Vector3(gridWidth / 2 + 16, 0, -gridWidth / 2 - 2);
						speedCube.transform.position = pos;
					} else {
						speedCube = GameObject.Instantiate(speedCubePerfabLeft);
						Vector3 pos = m_gridgroupObj.transform.position + new Vector3(gridWidth / 2 + 2, 0, -gridWidth / 2 - 10);
						speedCube.transform.position = pos;
					}
					// The cube faces X for dir 0 groups and is turned 90° about Y for dir 1
					// groups.
					speedCube.transform.eulerAngles = lastht == 0 ? new Vector3(0, 0, 0) : new Vector3(0, 90, 0);
					speedCube.transform.parent = speedCubeParent;
                }
            }
            
            // The next group's container starts where this group's cursor stopped.
            gridGroupNextPosX += gridNextPosX;
            gridGroupNextPosZ += gridNextPosZ;
        }

        //制造终点终点
        _gridGroupObj = new GameObject("End");
        _gridGroupObj.transform.SetParent(transform, false);
        _gridGroupObj.transform.localPosition = new Vector3(gridGroupNextPosX, 0, gridGroupNextPosZ);
        roadParents.Add(_gridGroupObj);
        GameObject objend = Instantiate(objsDic["EndPoint"]);
        objend.transform.SetParent(_gridGroupObj.transform, false);
        objend.transform.localPosition = new Vector3(0, 0, 0);
        // The end piece is sized from the last road width: width 12 gives scale 30/12=2.5 and an
        // offset of 9, in +Z after a dir 0 run and in −X after a dir 1 run.
        float otherWidth = gridWidth* 0.75f;
        gridWidth = gridWidth * 2.5f;
        if (lastDir==0) {
            objend.transform.localScale = new Vector3(gridWidth/12,1,gridWidth/12);
            objend.transform.localPosition = new Vector3(0, 0, otherWidth);
        } else {
            objend.transform.localPosition = new Vector3(-otherWidth, 0, 0);
            objend.transform.localScale = new Vector3(gridWidth/12, 1, gridWidth/12);
        }
        objend.SetActive(true);
        roadObjs.Add(objend);

        // Both calls read roadCornerList and the End container, so they must follow the end piece.
        CreateMusicObj();
        //create
        Createbuilds();
    }

    /// <summary>
    /// Turns consecutive corners into segments for musicEff. Corners exist only at direction
    /// changes between two directions, so segments alternate; the Dir0/Dir1 choice by parity takes
    /// the first run as dir 0. A non-empty list must hold at least two corners, since entry 1 is
    /// read.
    /// </summary>
    void CreateMusicObj() {
        if (null == roadCornerList || roadCornerList.Count == 0) {
            return;
        }
        Vector3 offsetleftpos1 = 5 * Vector3.right + Vector3.forward * 5;
        Vector3 offsetleftpos2 = 5 * Vector3.right + Vector3.forward * 5;
        Vector3 offsetrightpos1 = -Vector3.forward * 5 ;
        Vector3 offsetrightpos2 = -5 * Vector3.right;

        musicEff.AddPointLeftDir0(roadCornerList[0].insidePoint + Vector3.forward*5, roadCornerList[1].outsidePoint + offsetleftpos2);
        musicEff.AddPointRightDir0(roadCornerList[0].outsidePoint + offsetrightpos1, roadCornerList[1].insidePoint + offsetrightpos2);


        for (int i = 1; i < roadCornerList.Count - 1; i++) {
            if (i % 2 == 1) {
                musicEff.AddPointLeftDir1( roadCornerList[i].outsidePoint + offsetleftpos2 ,roadCornerList[i + 1].insidePoint + offsetleftpos1 );
                musicEff.AddPointRightDir1(roadCornerList[i].insidePoint - 6 * Vector3.right - Vector3.forward * 6, roadCornerList[i + 1].outsidePoint + offsetrightpos2 + offsetrightpos1);
            } else {
                musicEff.AddPointLeftDir0(roadCornerList[i].insidePoint + Vector3.forward * 5 + 5 * Vector3.right, roadCornerList[i + 1].outsidePoint + offsetleftpos2);
                musicEff.AddPointRightDir0(roadCornerList[i].outsidePoint + offsetrightpos1 - 6 * Vector3.right, roadCornerList[i + 1].insidePoint + offsetrightpos2);
            }
        }

        // The last segment runs from the final corner to the End container, picked by the road's
        // final direction.
        if (lastDir == 0) {
            musicEff.AddPointLeftDir0(roadCornerList[roadCornerList.Count - 1].insidePoint + Vector3.forward * 5 + 5 * Vector3.right,
                _gridGroupObj.transform.position);
            musicEff.AddPointRightDir0(roadCornerList[roadCornerList.Count - 1].outsidePoint + offsetrightpos1 - 6 * Vector3.right,
                _gridGroupObj.transform.position);
        } else {
            musicEff.AddPointLeftDir1(roadCornerList[roadCornerList.Count - 1].outsidePoint + offsetleftpos2, _gridGroupObj.transform.position - Vector3.forward);
            musicEff.AddPointRightDir1(roadCornerList[roadCornerList.Count - 1].insidePoint - 6 * Vector3.right - Vector3.forward * 6, _gridGroupObj.transform.position);
        }
    }

    /// <summary>
    /// Sends the same corner segments and offsets as CreateMusicObj to buildCreater.
    /// </summary>
    void Createbuilds() {
        if (null == roadCornerList || roadCornerList.Count == 0) {
            return;
        }
        Vector3 offsetleftpos1 = 5 * Vector3.right + Vector3.forward * 5;
        Vector3 offsetleftpos2 = 5 * Vector3.right + Vector3.forward * 5;
        Vector3 offsetrightpos1 = -Vector3.forward * 5;
        Vector3 offsetrightpos2 = -5 * Vector3.right;

        buildCreater.AddPointLeftDir0(roadCornerList[0].insidePoint + Vector3.forward * 5, roadCornerList[1].outsidePoint + offsetleftpos2);
        buildCreater.AddPointRightDir0(roadCornerList[0].outsidePoint + offsetrightpos1, roadCornerList[1].insidePoint + offsetrightpos2);


        for (int i = 1; i < roadCornerList.Count - 1; i++) {
            if (i % 2 == 1) {
                buildCreater.AddPointLeftDir1(roadCornerList[i].outsidePoint + offsetleftpos2, roadCornerList[i + 1].insidePoint + offsetleftpos1);
                buildCreater.AddPointRightDir1(roadCornerList[i].insidePoint - 6 * Vector3.right - Vector3.forward * 6, roadCornerList[i + 1].outsidePoint + offsetrightpos2 + offsetrightpos1);
            } else {
                buildCreater.AddPointLeftDir0(roadCornerList[i].insidePoint + Vector3.forward * 5 + 5 * Vector3.right, roadCornerList[i + 1].outsidePoint + offsetleftpos2);
                buildCreater.AddPointRightDir0(roadCornerList[i].outsidePoint + offsetrightpos1 - 6 * Vector3.right, roadCornerList[i + 1].insidePoint + offsetrightpos2);
            }
        }

        if (lastDir == 0) {
            buildCreater.AddPointLeftDir0(roadCornerList[roadCornerList.Count - 1].insidePoint + Vector3.forward * 5 + 5 * Vector3.right,
                 _gridGroupObj.transform.position);
            buildCreater.AddPointRightDir0(roadCornerList[roadCornerList.Count - 1].outsidePoint + offsetrightpos1 - 6 * Vector3.right,
                 _gridGroupObj.transform.position);
        } else {
            buildCreater.AddPointLeftDir1(roadCornerList[roadCornerList.Count - 1].outsidePoint + offsetleftpos2, _gridGroupObj.transform.position - Vector3.forward);
            buildCreater.AddPointRightDir1(roadCornerList[roadCornerList.Count - 1].insidePoint - 6 * Vector3.right - Vector3.forward * 6, _gridGroupObj.transform.position);
        }

    }

    /// <summary>
    /// Merges the road pieces' meshes into this object's MeshFilter in its local space and disables
    /// their renderers. Skipped entries include EndPoint pieces, filters with no mesh or with this
    /// method's own "Combined" mesh (this object is included by GetComponentsInChildren), and
    /// pieces with no renderer or with a BoxCollider.
    /// </summary>
    void CombineMesh() {
        MeshFilter filter = GetComponent<MeshFilter>();
        if (filter.mesh != null) {
            Destroy(filter.mesh);
            filter.mesh = null;
        }
        MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();

        CombineInstance[] combine = new CombineInstance[meshFilters.Length];
        Material[] materials = new Material[meshFilters.Length];
        Matrix4x4 paretMatrix = transform.worldToLocalMatrix;
        for (int i = 0; i < meshFilters.Length; i++) {
            if (meshFilters[i].GetComponent<EndPoint>()) {
                continue;
            }
            if (meshFilters[i].sharedMesh == null || meshFilters[i].sharedMesh.name.Contains("Combined")) {
                continue;
            }
			MeshFilter f = meshFilters[i];
			MeshRenderer m = meshFilters[i].GetComponent<MeshRenderer>();
			if (m == null || meshFilters[i].GetComponent<BoxCollider>() != null) {
                continue;
            }
			combine[i].mesh = f.sharedMesh;
			// Maps each piece from world into this object's local space, so the merged mesh lines
			// up when rendered by this transform.
			combine[i].transform = paretMatrix * f.transform.localToWorldMatrix;
			m.enabled = false;
			materials[i] = m.sharedMaterial;
        }
        MeshFilter newFilter = GetComponent<MeshFilter>();
        if (newFilter.mesh != null) {
            DestroyImmediate(newFilter.mesh);
        }
		Mesh mesheFinal = new Mesh();
        mesheFinal.name = "Combined";
        newFilter.mesh = mesheFinal;
		// mergeSubMeshes is true, so the result is a single submesh drawn with this object's own
		// renderer material.
		mesheFinal.CombineMeshes(combine, true);
        MeshRenderer thisMeshRenderer = GetComponent<MeshRenderer>();
        thisMeshRenderer.enabled = true;
        MeshCollider thisCollider = GetComponent<MeshCollider>();
        if (thisCollider != null) {
			thisCollider.sharedMesh = mesheFinal;
        }
    }

    /// <summary>
    /// Ends a race: clears the crown, stops the player flash, moves the crown to this object's
    /// parent, destroys every AI car after stopping its turn and clearing its trail, and clears
    /// music and buildings. The road itself is left in place.
    /// </summary>
    public void OnExit() {
        isCrown = false;
        StopCoroutine("MultiCarFlash");
        crownObj.transform.SetParent(transform.parent);
        crownObj.SetActive(false);
        multiCars.Clear();
        if (aiCarList.Count > 0) {
            for (int i = 0; i < aiCarList.Count; i++) {
                aiCarList[i].StopCarTurn();
                aiCarList[i].ClearDriftTrail();
                Destroy(aiCarList[i].gameObject);
            }
            aiCarList.Clear();
        }

        musicEff.ClearAll();
        buildCreater.ClearAll();
    }

    /// <summary>
    /// Disabling the object also clears the road, the music points and the GamePanel markers
    /// through DestroyRoads.
    /// </summary>
    private void OnDisable() {
        isCrown = false;
        DestroyRoads();
    }

}
