/*
 * Holds one row of level data, set once through the constructor: the player level, the experience
 * needed to level up, a slot cap, and the coin and diamond cost of levelling up.
 */
using UnityEngine;
using Newtonsoft.Json;

// 玩家等级和最大上阵宠物 和 升级消耗
public class LevelData {

    public LevelData(int userlevel, int levelexp, int maxslot, decimal levelcoin, int leveldiamond)
    {
        user_level = userlevel;
        levelup_exp = levelexp;
        max_slot = maxslot;
        levelup_coin = levelcoin;
        levelup_diamond = leveldiamond;
    }

    public int user_level { get; set; }
    public int levelup_exp { get; set; }
    public int max_slot { get; set; }
    public decimal levelup_coin { get; set; }
    public int levelup_diamond { get; set; }
}
