/*
 * Keeps a chain of EndLessMapUnit road sections under this object, each one starting where the
 * previous one ended. StartNewRun clears the old sections, builds three new ones and readies the
 * car on the first. PassRemoveTrigger then retires a passed section and adds a new one at the end,
 * so the chain stays ahead of the car. UpdateWeather switches between a scenery change and a
 * random weather change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EndLessMapCreater : MonoBehaviour
{
    /// <summary>
    /// 需要生成的无尽地图
    /// </summary>
    public GameObject prefab;
    /// <summary>
    /// 生成的地图根节点
    /// </summary>
    public List<EndLessMapUnit> mapRoot;

    public List<GameObject> coins;
    public List<GameObject> objs;
    /// <summary>
    /// 初始生成地图大小(节点)
    /// </summary>
    public int MapIndex = 0;
    /// <summary>
    /// 起始出生位置
    /// </summary>
    public Vector3 startPos;
    /// <summary>
    /// 汽车
    /// </summary>
    public GameObject carRoot;

    public GameCameraFllow carCam;
    public CarChallengeControl carChallenge;
    CarController car;
    /// <summary>
    /// 单例
    /// </summary>
    private static EndLessMapCreater _instance;
    int roadTimes = 0;
    public static EndLessMapCreater Instance
    {
        get
        {
            if (_instance == null)
            {
                // Looked up lazily by the scene object name EndLessMapCreater; if no object has
                // that name, Find returns null and GetComponent throws.
                _instance = GameObject.Find("EndLessMapCreater").GetComponent<EndLessMapCreater>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// 添加下一个节点
    /// </summary>
    public void CreatNext()
    {
        if (mapRoot == null)
            mapRoot = new List<EndLessMapUnit>();
        //获取地图最后一个节点位置初始化本次生成
        Vector3 mapEndPos = Vector3.zero;
        if (mapRoot.Count != 0)
            mapEndPos = mapRoot[mapRoot.Count - 1].mapEndPos;

        GameObject createGo = Instantiate(prefab, transform);
        EndLessMapUnit m_unit = createGo.AddComponent<EndLessMapUnit>();
        // The new unit's index is the current count, and it starts at the previous unit's
        // mapEndPos, or at zero for the first unit; Init clamps the index.
        m_unit.Init(mapRoot.Count, mapEndPos);
        mapRoot.Add(m_unit);
    }
    /// <summary>
    /// Coin and diamond totals for the run, set back to zero by StartNewRun.
    /// </summary>
    public decimal getCoin = 0;
    public decimal getDiamond = 0;
    public void StartNewRun()
    {
        getCoin = 0;
        getDiamond = 0;
        //先清理地图
        if (mapRoot != null)
        {
            for (int i = 0; i < mapRoot.Count; i++)
            {
                mapRoot[i].DestroyRoads();
            }
            mapRoot.Clear();
        }
        //初始生成一定的长度
        CreatNext();
        CreatNext();
        CreatNext();
        StartCoroutine(DelayShow());
        //生成小车
        carRoot.SetActive(true);
        carRoot.transform.position = startPos;
        carCam.Init();
        car = carRoot.GetComponent<CarController>();
        car.InfiniteGameReady(mapRoot[0].m_roadData);
        GamePanel panel = (GamePanel)UIManager.Instance.GetPanel(PanelType.GamePanel, null);
        panel.InitGrogress(startPos, Vector3.zero, carRoot.transform, GameModel.Infinite);
    }
    IEnumerator DelayShow()
    {
        yield return new WaitForSeconds(0.1f);
        carRoot.gameObject.SetActive(true);
    }
    public void SureCarStart()
    {
        if (car != null)
            car.CarStart();
    }
    EndLessMapUnit needremove;
    /// <summary>
    /// 通过所在大的节点判读是否移动移除过的节点
    /// </summary>
    public void PassRemoveTrigger(EndLessMapUnit _needremove)
    {
        // Destruction lags one call behind: the unit passed in is only remembered here and is
        // destroyed on the next call, so the section just left stays in place until then.
        if (needremove != null)
        {
            needremove.DestroyRoads();
            mapRoot.Remove(needremove);
        }
        needremove = _needremove;
        CreatNext();
        // After each swap, the car's top speed follows the speedmax of the oldest section still in
        // the list.
        car.roadMaxSpeed = mapRoot[0].m_roadData.speedmax;
    }
    public void DestroyCoinObj()
    {
        if (mapRoot != null)
        {
            for (int i = 0; i < mapRoot.Count; i++)
            {
                mapRoot[i].DestroyRoads();
            }
            mapRoot.Clear();
        }
    }
    public void UpdateWeather()
    {
        roadTimes++;
        // roadTimes counts calls. Every second call picks a random WeatherType from
        // Random.Range(1, 5), which gives 1 to 4. The other calls restyle the second section's
        // scenery and reset the weather to normal.
        if (roadTimes >= 2)
        {
            roadTimes = 0;
            carChallenge.ChangeWeather((WeatherType)Random.Range(1, 5));
        }
        else
        {//只改变环境
            mapRoot[1].ChangeEnvironment();
            carChallenge.ChangeWeather(WeatherType.normal);
            carChallenge.UpdateWeather(0, true);
        }
    }
}
