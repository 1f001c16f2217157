/*
 * Decides how and at what price the player can buy each car level, picks levels for quick-buy,
 * free and ad rewards, and turns owned items into a coin-speed multiplier and a purchase discount.
 * Start waits one frame, then InitActiveItem reads the saved item string, marks each item active
 * or not, records the highest owned speed and discount levels, and calls SyncDisCount and
 * SyncSpeed to derive discount and coinSpeed from them. getCarCoinPrice applies that discount, so
 * a price read before the first sync is undiscounted. GetCanBuyState compares a level with
 * GameData.maxCarLevel and is the rule behind GetQuickCarID, GetFreeLevelUp and CheckUpgradeCar.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuyCarManager : MonoBehaviour
{
	/// <summary>
	/// On first access, finds the component on the scene object named "Scripts" and caches it.
	/// Later calls return the cached instance.
	/// </summary>
	public static BuyCarManager Instance{
		get
		{
			if (_instance == null)
			{ 
				_instance = GameObject.Find("Scripts").GetComponent<BuyCarManager>();
			}
			return _instance;
		}
	}

	private static BuyCarManager _instance;

    /// <summary>
    /// Rows of the item table, whose active flags InitActiveItem overwrites by position. Their
    /// order must match the positions in the saved '-'-separated string.
    /// </summary>
    public List<itemData> activeItems;
    public int MaxSpeedlevel; //最大购买的车速等级，初值为0
    public int MaxDiscountlevel; //最大购买的折扣等级，初值为0
    /// <summary>
    /// SyncSpeed rebuilds this as 1, plus the speed item bonus, plus 2 or 5 for the rate flags.
    /// </summary>
    public float coinSpeed = 1; //当前产币速度
    /// <summary>
    /// Set by SyncDisCount to item value / 100. For example, value 20 gives 0.2, and coin prices
    /// are multiplied by 0.8.
    /// </summary>
    public float discount; //当前折扣

    private static Dictionary<string, int> sk = null;

    public enum CanBuyState //可购买状态
    {
        locked, diamon, coin, ad,pay,pay_4,pay_6
    }

	void Awake()
	{
    }

	/// <summary>
	/// Yields one frame, so InitActiveItem runs on the frame after this object starts rather than
	/// during it.
	/// </summary>
	System.Collections.IEnumerator Start()
	{
		yield return 1;
		InitActiveItem();
    }

    /// <summary>
    /// 获取购买此等级汽车的金币数量
    /// </summary>
    /// <returns></returns>
    public double getCarCoinPrice(int carLevel)
    {
        // Per-level purchase count is kept in PlayerPrefs under "CarBuyCount" plus the level. It
        // is 0 if never saved.
        int buycnt = PlayerPrefs.GetInt("CarBuyCount" + carLevel, 0);
		var carItem = SlotManager.Instance.GetCarItemById(carLevel);
		// Price grows geometrically with each purchase. For example, Buy_Gold 100, Add_Gold 1.2,
		// count 2 and discount 0.1 give 100 * 1.44 * 0.9 = 129.6.
		double gold = (double)carItem.Buy_Gold*Mathf.Pow(carItem.Add_Gold, buycnt) * (1-discount);
		return gold;
    }

    /// <summary>
    /// 获取购买该等级汽车的钻石数量
    /// </summary>
    /// <param name="carLevel"></param>
    /// <returns></returns>
    public int getCarDiamondPrice(int carLevel)
    {
		// The diamond price is a fixed table value, with no purchase-count growth and no discount.
		var carItem = SlotManager.Instance.GetCarItemById(carLevel);
		return carItem.buy_diamond;
    }

    /// <summary>
    /// 获取汽车可购买状态
    /// </summary>
    /// <param name="carLevel"></param>
    /// <returns></returns>
    public CanBuyState GetCanBuyState(int carLevel)
    {
        // Level 0 or below is always locked. Callers that count down from maxCarLevel rely on
        // this.
        if (carLevel <= 0)
        {
            return CanBuyState.locked;
        }
        int maxAccessibleCarLevel = GameData.Instance.maxCarLevel;
        var maxCarItem = SlotManager.Instance.GetCarItemById(maxAccessibleCarLevel);
        // The row for the highest reached level names a bonus level, and that level is handled
        // before the distance rules below.
        if(carLevel == maxCarItem.bonusCar_level)
        {
            // This package type always sells the bonus car for coins. Otherwise it becomes an ad
            // reward when TJCfg.adOpen is set or the channel is one of the listed strings, and a
            // coin purchase in every other case.
            if(GameController.Instance.packageType == PackageType.评测包)
            {
                return CanBuyState.coin;
            }else if(TJCfg.adOpen)
            {
                // The event is sent every time this branch returns, including each call made in
                // GetQuickCarID's loop.
                MrAdManager.Event("findadvcarz");
                return CanBuyState.ad;
            }else{
				switch(TJApp.channel){
					case "jinli":
					case "baidu":
					case "oppo":
					case "lenovo":
                    case "xiaomi":
					case "4399":
					case "meizu":
					case "jiuyou":
					case "uc":
						MrAdManager.Event("findadvcarz");
						return CanBuyState.ad;
					}
                return CanBuyState.coin;
            }
        } else if (maxAccessibleCarLevel < 6 && carLevel == 1)
        {
            return CanBuyState.coin;
        } else if (maxAccessibleCarLevel - carLevel < 0)
        {
            return CanBuyState.locked;
        } else if (maxAccessibleCarLevel - carLevel >= 4)
        {
            return CanBuyState.coin;
        } else if (maxAccessibleCarLevel >= 6 && maxAccessibleCarLevel - carLevel < 3 && maxAccessibleCarLevel - carLevel >= 0)
        {
            return CanBuyState.diamon;
        }
        return CanBuyState.locked;
    }

    /// <summary>
    /// 获得快速购买的汽车ID
    /// </summary>
    public int GetQuickCarID()
    {
        // Collects the coin- or ad-buyable levels among the top level and the seven below it.
        // Levels at 0 or below come back locked and are skipped.
        List<int> canbuyid = new List<int>();
		for(int i=0;i<=7;i++) //取初始汽车以下8种车，从中取出被高级车解锁的汽车
        {
            CanBuyState curState = GetCanBuyState(GameData.Instance.maxCarLevel - i);
            if (curState == CanBuyState.coin || curState == CanBuyState.ad)
            {
                canbuyid.Add(GameData.Instance.maxCarLevel - i);
            }
        }
        // Compares coin price per 2^(level-1). For example, level 3 at 400 coins (100 per unit)
        // beats level 1 at 150 (150 per unit). The strict < keeps the earlier entry on a tie,
        // which is the higher level.
        double bestUnitPrice = getCarCoinPrice(canbuyid[0]) / Mathf.Pow(2, canbuyid[0] - 1);
        int bestId = canbuyid[0];
        foreach(int tmp in canbuyid)
        {
            double unitPrice = getCarCoinPrice(tmp) / Mathf.Pow(2, tmp - 1);
            if(unitPrice < bestUnitPrice)
            {
                bestUnitPrice = unitPrice;
                bestId = tmp;
            }
        }
        return bestId;
    }

	/// <summary>
	/// 获取免费救济金礼包汽车ID
	/// </summary>
	public int GetFreeCarID()
    {
        // Weighted pick between two levels in the FreeCarsData row for the top level. Integer
        // Random.Range returns 0 to sum-1, so weights 3 and 1 pick random_level_01 three times in
        // four.
        FreeCarsData carData = Table<FreeCarsData>.Find(GameData.Instance.maxCarLevel);
        if(Random.Range(0, carData.random_weight_01 + carData.random_weight_02) < carData.random_weight_01)
        {
            return carData.random_level_01;
        }else{
            return carData.random_level_02;
        }
    }

	/// <summary>
	/// 获取广告完整礼包汽车ID
	/// </summary>
	public int GetADCarID()
    {
        // Same weighted two-way pick, read from the ADCarsData row for the top level.
        ADCarsData carData = Table<ADCarsData>.Find(GameData.Instance.maxCarLevel);
        if (Random.Range(0, carData.random_weight_01 + carData.random_weight_02) < carData.random_weight_01)
        {
            return carData.random_level_01;
        }
        else{
            return carData.random_level_02;
        }
    }

	/// <summary>
	/// 初始化当前技能状态
	/// </summary>
	public void InitActiveItem()
	{
        activeItems = Table<itemData>.values;

        // The saved string holds one flag per item in table order, and "1" marks an owned item.
        // For example, "1-0-1" marks items 0 and 2.
        string[] strs = GameData.Instance.activeItem.Split('-');
		for (int i = 0; i < activeItems.Count; i++)
		{
			activeItems[i].active = strs[i];
			if (strs[i].Equals("1")){
				// Type 1 items raise MaxSpeedlevel and every other type raises MaxDiscountlevel.
				// Mathf.Max means a second run never lowers either level.
				if(activeItems[i].type == 1){
					MaxSpeedlevel = Mathf.Max(MaxSpeedlevel, activeItems[i].level);
				}else{
					MaxDiscountlevel = Mathf.Max(MaxDiscountlevel, activeItems[i].level);
				}
			}
		}
		// Discount and speed are derived only after both max levels are final.
		SyncDisCount();
		SyncSpeed();
    }

	/// <summary>
	/// 同步折扣，在购买物品或者上传数据时调用
	/// </summary>
	public void SyncDisCount(){
		// Level 0 means no discount item is owned, so no item lookup is made.
		if (MaxDiscountlevel == 0){
			discount = 0;
		}else{
			discount = GetDataByMaxDiscountlevel().value / 100f;
		}
		// Refreshes the quick-buy car on the main panel when that panel is open, because
		// GetQuickCarID's unit prices depend on the discount.
		if (UIManager.Instance.IsGetPanel(PanelType.MainPanel))
			((MainPanel)UIManager.Instance.GetPanel(PanelType.MainPanel)).RefreshQuickCar();
	}

	/// <summary>
	/// 得到最大等级的折扣
	/// </summary>
	/// <returns></returns>
	private itemData GetDataByMaxDiscountlevel(){
		// Returns the first type-2 item whose level equals MaxDiscountlevel, or null when none
		// matches.
		for (int i = 0; i < activeItems.Count; i++)
		{
			if (activeItems[i].type == 2 && MaxDiscountlevel == activeItems[i].level){
				return activeItems[i];
			}
		}
		return null;
	}

	/// <summary>
	/// 同步速度，在购买物品时调用
	/// </summary>
	public void SyncSpeed(){
		// Example: speed item value 50 with up2RateSpeed set gives 1 + 0.5 + 2 = 3.5. With neither
		// flag set it gives 1.5.
		float addspeed = 1;
		if (MaxSpeedlevel == 0){
            addspeed = 1;
		}
		else{
            addspeed += GetDataByMaxSpeedlevel().value / 100f;
        }
		if(GameController.Instance.up2RateSpeed){
			addspeed += 2;
		}
		if(GameController.Instance.up5RateSpeed){
			addspeed += 5;
		}

        coinSpeed = addspeed;

        // The output speed passed to listeners is computed by SlotPanel after coinSpeed has been
        // assigned.
        GameController.EventDispatcher.DispatchEvent("event_outputspeed", SlotPanel.Instance.UpdateOutccputSpeed());
	}

	/// <summary>
	/// 得到最大等级的速度
	/// </summary>
	/// <returns></returns>
	private itemData GetDataByMaxSpeedlevel(){
		// Returns the first type-1 item whose level equals MaxSpeedlevel, or null when none
		// matches.
		for (int i = 0; i < activeItems.Count; i++)
		{
			if (activeItems[i].type == 1 && MaxSpeedlevel == activeItems[i].level){
				return activeItems[i];
			}
		}
		return null;
	}

	/// <summary>
	/// 得到技能字符串，用来上传到服务器
	/// </summary>
	/// <returns></returns>
	public string GetItemString(){
		// Joins the active flags with '-' in item order, matching the split in InitActiveItem. A
		// null list gives an empty string.
		if (activeItems == null){
			return string.Empty;
		}
		string result = string.Empty;
		foreach (var item in activeItems)
		{
			if (string.IsNullOrEmpty(result))
			{
				result += item.active;
			}
			else{
				result = result + "-" + item.active;
			}
		}
		return result;
	}

    public int GetFreeLevelUp()
    {
        // Scans down from the top level and returns the highest coin-buyable level, or -1 if there
        // is none.
        int reLevel = -1;
        for (int i = GameData.Instance.maxCarLevel; i > 0; i--)
        {
            if (GetCanBuyState(i) == CanBuyState.coin)
            {
                reLevel = i;
                break;
            }
        }
        return reLevel;
    }

    /// <summary>
    /// 自动合并获取升级的概率
    /// </summary>
    /// <returns></returns>
    public int CheckUpgradeCar(int currentCar)
    {
        int rtLevel = -1;
        int maxLevel = GetFreeLevelUp();
		// A gap above 5 between the best coin level and currentCar never upgrades, and -1 means no
		// upgrade.
		if (maxLevel - currentCar > 5){
			return rtLevel;
		}

        // The row is keyed by the gap, and it succeeds with its chance divided by the sum of all
        // rows' chances. For example, with chances 10, 20 and 70 and a gap row of 20, it succeeds
        // 20% of the time and returns plus_level.
        FreeCarsLevelUpData upData = Table<FreeCarsLevelUpData>.Find(maxLevel - currentCar);
        
        int totalChance = 0;
        List<FreeCarsLevelUpData> allData = Table<FreeCarsLevelUpData>.values;
        foreach (FreeCarsLevelUpData data in allData)
        {
            totalChance += data.freelevelup_chance;
        }

        if (upData != null && Random.Range(0, totalChance) < upData.freelevelup_chance)
        {
            return upData.plus_level;
        }
        return rtLevel;
    }
}
