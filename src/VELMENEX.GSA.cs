/*
 * Static statistics facade: each method hands its Param to the method of the same name on
 * VELMENEX.GSA.Api, and Event(string) builds a Param with only id set. The facade keeps no state
 * between Begin and End, or Start and Finish/Fail, calls, so pairing them rests with the caller
 * and the Api.
 */
using VELMENEX;
using UnityEngine;

// 采用实例化数据的方式运行需要的统计功能
// 由对像在运行统计后由使用者处理

public static class TJGsa
{
    // 自定义参数上下文，可继续扩展新的数据类型
    public class Param : VELMENEX.GSA.Param
    {
        // 需要为新的参数类型实现对应的填充字段
    }

    // 普通事件统计
    public static void Event(string id)
    {
        Event(new Param { id = id });
    }
    public static void Event(Param param)
    {
        VELMENEX.GSA.Api.Event(param);
    }

    // 带参数的事件统计---开始
    public static void EventBegin(Param param)
    {
        VELMENEX.GSA.Api.EventBegin(param);
    }

    // 带参数的事件统计---结束
    public static void EventEnd(Param param)
    {
        VELMENEX.GSA.Api.EventEnd(param);
    }

    // 页面停留时间统计---开始
    public static void PageBegin(Param param)
    {
        VELMENEX.GSA.Api.PageBegin(param);
    }

    // 页面停留时间统计---结束
    public static void PageEnd(Param param)
    {
        VELMENEX.GSA.Api.PageEnd(param);
    }

    // 关卡开始
    public static void LevelStart(Param param)
    {
        VELMENEX.GSA.Api.LevelStart(param);
    }

    // 关卡完成
    public static void LevelFinish(Param param)
    {
        VELMENEX.GSA.Api.LevelFinish(param);
    }

    // 关卡失败
    public static void LevelFail(Param param)
    {
        VELMENEX.GSA.Api.LevelFail(param);
    }

    // 玩家充值
    public static void Pay(Param param)
    {
        VELMENEX.GSA.Api.Pay(param);
    }

    // 玩家消费（购买）
    public static void Buy(Param param)
    {
        VELMENEX.GSA.Api.Buy(param);
    }

    // 玩家消费（使用道具）
    public static void Use(Param param)
    {
        VELMENEX.GSA.Api.Use(param);
    }

    // 活动赠送
    public static void Bonus(Param param)
    {
        VELMENEX.GSA.Api.Bonus(param);
    }
}
