/*
 * The player's save: money, levels, unlocked cars, lottery and challenge counters, offline time,
 * shop cards and the cars in the garage slots, kept in PlayerPrefs. Instance finds the component
 * on "Scripts" and loads the save the first time anyone asks (SlotPanel.Awake may be first).
 * SaveData writes everything back; it also runs when the app is paused or quits.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A single save component on "Scripts". Load fills the fields from PlayerPrefs once, and SaveData
/// writes them all back. The garage slots are stored separately, as a list of car IDs.
/// </summary>
public class GameData : MonoBehaviour
{
    /// <summary>
    /// The values are stored as plain ints, Open as 0 and Close as 1.
    /// </summary>
    public enum OpenOrClose
    {
        Open,
        Close
    }

    /// <summary> 音效/音乐开关（OpenOrClose），启动时从PlayerPrefs读取 </summary>
    public static int SoundOpen = (int)OpenOrClose.Open;
    public static int MusicOpen = (int)OpenOrClose.Open;

    private static GameData _instance;
    public static GameData Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.Find("Scripts").GetComponent<GameData>();
            }
            // Loading on first access means any caller, even one that runs before this Awake, sees
            // the saved values and not the defaults.
            if (!_instance.loaded)
            {
                _instance.Load();
            }
            return _instance;
        }
    }

    // PlayerPrefs keys
    private const string KeyCoin = "GameData.coinNum";
    private const string KeyDiamonds = "GameData.diamondsNum";
    private const string KeyCurrency = "GameData.currencyNum";
    private const string KeyLevel = "GameData.currentLevelID";
    private const string KeyMaxCar = "GameData.maxCarLevel";
    private const string KeyUserLevel = "GameData.currentUserLevel";
    private const string KeyUserExp = "GameData.currentUserHadExp";
    private const string KeyFreeLottery = "GameData.freeLotteryCount";
    private const string KeyRestoreFree = "GameData.restorefreeTime";
    private const string KeyChallengTimes = "GameData.challengTimes";
    private const string KeyMultFinish = "GameData.multLevelFinishTimes";
    private const string KeyMultDifficulty = "GameData.multLevelDifficulty";
    private const string KeyLastTime = "GameData.lastTime";
    private const string KeyActiveItem = "GameData.activeItem";
    private const string KeyRoadLength = "GameData.roadLength";
    private const string KeySlots = "GameData.slots";
    private const string KeySound = "GameData.SoundOpen";
    private const string KeyMusic = "GameData.MusicOpen";
    private const string KeyChallengDistance = "ChallengDistance"; // MainPanel shows it (best distance)
    private const string KeyChallengDayTime = "ChallengDayTime";   // MainPanel writes it

    /// <summary> 新玩家的身价 </summary>
    private const double StartCoin = 1000;

    /// <summary>
    /// Load runs once per component, through whichever of Instance or Awake comes first.
    /// </summary>
    private bool loaded;

    /// <summary>
    /// StartCoin applies only until Load runs, or when the saved coin value cannot be read.
    /// </summary>
    public double coinNum = StartCoin;
    public decimal diamondsNum;
    public decimal currencyNum;
    /// <summary> 每秒收益（含加成），由MainPanel.UpdateOutputSpeed设置，不存档 </summary>
    public decimal coinSpeed;
    public int currentLevelID = 1;
    public int maxCarLevel = 1;
    public int currentUserLevel = 1;
    public int currentUserHadExp;
    public int freeLotteryCount = 3;
    public string restorefreeTime = "";
    public int challengTimes = 3;
    public string challengTimeStr = "";
    public int multLevelFinishTimes;
    public string lastTime = "";
    public float roadLength;

    /// <summary> 对战关卡用的路，与普通关卡相同（MapCreater.MultiPlayStarGame按currentLevelID建路） </summary>
    public int currentMultLevelID
    {
        // The same value is returned, so a multiplayer race builds the road of the current level.
        get { return currentLevelID; }
    }

    private int _multLevelDifficulty = 3;
    /// <summary> 对战难度 1..5（MapCreater的难度表只有这些键） </summary>
    public int multLevelDifficulty
    {
        get { return _multLevelDifficulty; }
        // 0 becomes 1 and 9 becomes 5. Load assigns through this setter, so out-of-range saved
        // values are clamped as well.
        set { _multLevelDifficulty = Mathf.Clamp(value, 1, 5); }
    }

    private string _activeItem = "";
    /// <summary> 商店卡片的激活状态，每个itemData一项"0"/"1"，以'-'连接 </summary>
    public string activeItem
    {
        get
        {
            // Missing entries are filled with "0" up to one per item table row. With 3 rows and
            // "1-0" stored, the result is "1-0-0". A stored list that is as long or longer is
            // returned unchanged. The getter never changes the stored value.
            int rows = Table<itemData>.values != null ? Table<itemData>.values.Count : 0;
            List<string> parts = new List<string>();
            if (!string.IsNullOrEmpty(_activeItem))
            {
                parts.AddRange(_activeItem.Split('-'));
            }
            if (parts.Count >= rows && parts.Count > 0)
            {
                return _activeItem;
            }
            while (parts.Count < rows)
            {
                parts.Add("0");
            }
            return string.Join("-", parts.ToArray());
        }
        set { _activeItem = value; }
    }

    void Awake()
    {
        // The first GameData to wake becomes the instance, unless Instance has already set it.
        if (_instance == null)
        {
            _instance = this;
        }
        if (!loaded)
        {
            Load();
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            SaveData();
        }
    }

    void OnApplicationQuit()
    {
        SaveData();
    }

    private void Load()
    {
        // The flag is set before reading, so an access to Instance during Load does not start a
        // second load.
        loaded = true;
        SoundOpen = PlayerPrefs.GetInt(KeySound, (int)OpenOrClose.Open);
        MusicOpen = PlayerPrefs.GetInt(KeyMusic, (int)OpenOrClose.Open);
        coinNum = GetDouble(KeyCoin, StartCoin);
        diamondsNum = GetDecimal(KeyDiamonds, 0);
        currencyNum = GetDecimal(KeyCurrency, 0);
        // Saved values are clamped: level to 1..3000, top car to 1..50, and user level to at least
        // 1.
        currentLevelID = Mathf.Clamp(PlayerPrefs.GetInt(KeyLevel, 1), 1, 3000);
        maxCarLevel = Mathf.Clamp(PlayerPrefs.GetInt(KeyMaxCar, 1), 1, 50);
        currentUserLevel = Mathf.Max(1, PlayerPrefs.GetInt(KeyUserLevel, 1));
        currentUserHadExp = PlayerPrefs.GetInt(KeyUserExp, 0);
        freeLotteryCount = PlayerPrefs.GetInt(KeyFreeLottery, 3);
        restorefreeTime = PlayerPrefs.GetString(KeyRestoreFree, "");
        challengTimes = PlayerPrefs.GetInt(KeyChallengTimes, 3);
        challengTimeStr = PlayerPrefs.GetString(KeyChallengDayTime, "");
        multLevelFinishTimes = PlayerPrefs.GetInt(KeyMultFinish, 0);
        multLevelDifficulty = PlayerPrefs.GetInt(KeyMultDifficulty, 3);
        lastTime = PlayerPrefs.GetString(KeyLastTime, "");
        _activeItem = PlayerPrefs.GetString(KeyActiveItem, "");
        roadLength = PlayerPrefs.GetFloat(KeyRoadLength, 0f);
    }

    /// <summary> 存档 </summary>
    public void SaveData()
    {
        // lastTime is the save moment in ticks.
        lastTime = DateTime.Now.Ticks.ToString();
        BuyCarManager buyCarManager = BuyCarManager.Instance;
        if (buyCarManager != null)
        {
            string items = buyCarManager.GetItemString();
            if (!string.IsNullOrEmpty(items))
            {
                _activeItem = items;
            }
        }

        PlayerPrefs.SetInt(KeySound, SoundOpen);
        PlayerPrefs.SetInt(KeyMusic, MusicOpen);
        // Coin is stored as a string in round-trip form, and diamonds and currency as invariant
        // decimal strings, so reloading gives the same numbers.
        SetDouble(KeyCoin, coinNum);
        PlayerPrefs.SetString(KeyDiamonds, diamondsNum.ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.SetString(KeyCurrency, currencyNum.ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.SetInt(KeyLevel, currentLevelID);
        PlayerPrefs.SetInt(KeyMaxCar, maxCarLevel);
        PlayerPrefs.SetInt(KeyUserLevel, currentUserLevel);
        PlayerPrefs.SetInt(KeyUserExp, currentUserHadExp);
        PlayerPrefs.SetInt(KeyFreeLottery, freeLotteryCount);
        PlayerPrefs.SetString(KeyRestoreFree, restorefreeTime ?? "");
        PlayerPrefs.SetInt(KeyChallengTimes, challengTimes);
        PlayerPrefs.SetString(KeyChallengDayTime, challengTimeStr ?? "");
        PlayerPrefs.SetInt(KeyMultFinish, multLevelFinishTimes);
        PlayerPrefs.SetInt(KeyMultDifficulty, multLevelDifficulty);
        PlayerPrefs.SetString(KeyLastTime, lastTime);
        PlayerPrefs.SetString(KeyActiveItem, _activeItem ?? "");
        PlayerPrefs.SetFloat(KeyRoadLength, roadLength);
        // 挑战模式最远距离
        if (roadLength > PlayerPrefs.GetFloat(KeyChallengDistance, 0f))
        {
            PlayerPrefs.SetFloat(KeyChallengDistance, roadLength);
        }
        // The slots are written before the single flush to disk.
        SaveSlots();
        PlayerPrefs.Save();
    }

    /// <summary> 车位里的车：每个车位一个车ID，空车位（或宝箱）为0 </summary>
    private void SaveSlots()
    {
        SlotPanel slotPanel = SlotPanel.Instance;
        // With no slots, the earlier saved slot string is left as it was.
        if (slotPanel == null || slotPanel.slotList == null || slotPanel.slotList.Count == 0)
        {
            return;
        }
        string[] ids = new string[slotPanel.slotList.Count];
        for (int i = 0; i < ids.Length; i++)
        {
            Slot slot = slotPanel.slotList[i];
            // A null slot and any negative ID are both stored as 0, giving strings like "3,0,5,0".
            ids[i] = slot != null ? Mathf.Max(0, slot.GetItemId()).ToString() : "0";
        }
        PlayerPrefs.SetString(KeySlots, string.Join(",", ids));
    }

    /// <summary> 产出身价 </summary>
    public void OutputCoin(decimal amount)
    {
        // This changes memory only. The coin reaches the save at the next SaveData.
        coinNum += (double)amount;
    }

    /// <summary> 当前玩家等级的数据 </summary>
    public LevelData GetUserData()
    {
        return SlotManager.Instance.GetLevelDataById(currentUserLevel);
    }

    /// <summary> 按存档重建车位；新玩家得到当前等级的车位数，第一个车位里有一辆1级车 </summary>
    public void InitSlotPanel()
    {
        SlotPanel slotPanel = SlotPanel.Instance;
        if (slotPanel == null)
        {
            return;
        }
        if (slotPanel.slotList == null)
        {
            slotPanel.slotList = new List<Slot>();
        }
        LevelData data = GetUserData();
        // When there is no level data, 4 slots are assumed.
        int levelSlots = data != null ? data.max_slot : 4;

        List<int> ids = new List<int>();
        string saved = PlayerPrefs.GetString(KeySlots, "");
        if (!string.IsNullOrEmpty(saved))
        {
            foreach (string s in saved.Split(','))
            {
                int id;
                // TryParse leaves 0 on failure. With 4 level slots, "3,x,60" becomes 3, 0, 50, 0.
                int.TryParse(s, out id);
                ids.Add(Mathf.Clamp(id, 0, 50));
            }
        }
        else
        {
            // A new player starts with one level-1 car in the first slot.
            ids.Add(1);
        }
        // A saved list that is longer than the level's slot count is kept in full.
        while (ids.Count < levelSlots)
        {
            ids.Add(0);
        }

        for (int i = 0; i < ids.Count; i++)
        {
            // Existing slots are filled only if empty. Each ID beyond them spawns a new slot
            // holding that car.
            if (i < slotPanel.slotList.Count)
            {
                if (ids[i] > 0 && slotPanel.slotList[i].isEmpty())
                {
                    slotPanel.slotList[i].CreateCarItem(SlotManager.Instance.GetCarItemById(ids[i]));
                }
            }
            else
            {
                slotPanel.SpawnNewSlotProFinal(ids[i]);
            }
        }
        // GameController.Awake clears this flag on every scene load.
        SlotPanel.hasInited = true;
    }

    /// <summary> 挑战次数是否该刷新：上次记录的日期不是今天 </summary>
    public bool IsSecondDay()
    {
        DateTime now = DateTime.Now;
        // The year, month and day are joined by commas without padding. An empty stored string
        // always counts as a new day.
        string today = now.Year + "," + now.Month + "," + now.Day;
        return challengTimeStr != today;
    }

    private static double GetDouble(string key, double defaultValue)
    {
        double value;
        if (double.TryParse(PlayerPrefs.GetString(key, ""), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
        {
            return value;
        }
        return defaultValue;
    }

    private static void SetDouble(string key, double value)
    {
        PlayerPrefs.SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
    }

    private static decimal GetDecimal(string key, decimal defaultValue)
    {
        decimal value;
        if (decimal.TryParse(PlayerPrefs.GetString(key, ""), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
        {
            return value;
        }
        return defaultValue;
    }
}
