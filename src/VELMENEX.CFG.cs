/*
 * Static facade over VELMENEX.CFG.Api for sync state and ad shielding, plus module switches and
 * online parameters held in memory. GetOnlineParam turns the JSON list of key/value objects in
 * onlineParam into one object and re-parses it as T.
 */
using System;
using System.Collections.Generic;
using VELMENEX.CFG;
using UnityEngine;

// 采用实例化数据的方式获取配置
// 由对像在指定Api时并处理后续情况

// 公共部分采用接口直接调用

public static class TJCfg
{
    // 模块类型
    public enum ModuleType
    {
        hutui,
        wugan,
        lockscreen,
        gdt,
        yixin,
        taokouling
    }

    // 存放Online参数
    public static string onlineParam;

    // 后台是否同步完成
    public static bool config {
        get { return VELMENEX.CFG.Api.synced; }
    }

    // 插屏广告和Banner广告开关
    public static bool adOpen {
        // Open means not shielded, so with Api's local default of shield true, ads count as closed
        // off Android.
        get { return !VELMENEX.CFG.Api.shield; }
    }

    //增加了模块的开关状态
    private static Dictionary<string, string> moduleStates = new Dictionary<string, string>();
    public static bool GetModuleState(ModuleType type)
    {
        return GetModuleState(type.ToString());
    }
    public static bool GetModuleState(string type)
    {
        // An unset module counts as on; only the exact string "off" turns it off, so "OFF" or "0"
        // leave it on.
        return (moduleStates.ContainsKey(type)) ? (moduleStates[type] != "off") : true;
    }
    public static void SetModuleState(string type,string state)
    {
        moduleStates[type] = state;
    }

    // 获取申明类型的在线参数
    public static T GetOnlineParam<T>() where T : new()
    {
        if (!string.IsNullOrEmpty(onlineParam))
        {
            try {
                // 解析服务端大整形格式
                Dictionary<object, object> _dic = new Dictionary<object, object>();
                // Expects an array like [{"key":"a","value":1}]; a repeated key keeps its last
                // value, and the merged dictionary is serialized as one JSON object for T.
                foreach(var dic in Newtonsoft.Json.JsonConvert.DeserializeObject<IList<System.Collections.IDictionary>>(onlineParam)) {
                    _dic[dic["key"]] = dic["value"];
                }
                // 反序列化类型
                return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(Newtonsoft.Json.JsonConvert.SerializeObject(_dic));
            }
            catch (Exception e) { Debug.LogException(e); }
        }
        // Empty input or any parse error gives a default-constructed T.
        return new T();
    }

    // 等待后台同步结束并执行回调
    public static void WaitForData(Action action)
    {
        VELMENEX.CFG.Api.WaitSync(action);
    }

    // 强制价格
    public static float testPrice = 0f;
}
