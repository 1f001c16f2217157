/*
 * Lets callers key callbacks with VELMENEX.DevKit.EventType values by translating them through E2E
 * before every call to the VELMENEX.CallbackInfo base. Each Get, Set, Add and Run overload handles
 * actions of zero to four arguments, converts the key and forwards to the base method with the
 * same signature. Keys of any other type pass through unchanged, so base-style keys still work.
 * These members hide the base ones with new rather than override, so the translation happens only
 * when the object is used through this type.
 */
using System;
using System.Collections;
using VELMENEX;
using VELMENEX.IAP;

// 回调参数数据集，可继续扩展
public class CallbackInfo : VELMENEX.CallbackInfo
{
    // 新接口兼容
    private new Hashtable callbacks1 = new Hashtable();
    private new Hashtable callbacks2 = new Hashtable();
    private new Hashtable callbacks3 = new Hashtable();
    private new Hashtable callbacks4 = new Hashtable();
    // key改为c#风格
    public new System.Action Get(object key) { return base.Get(E2E(key)); }
    public new void Set(object key, System.Action value) { base.Set(E2E(key), value); }
    public new void Add(object key, System.Action value) { base.Add(E2E(key), value); }
    public new void Run(object key) { base.Run(E2E(key)); }

    // 转换类型
    private object E2E(object key)
    {
        // Only DevKit.EventType keys are translated, one member to one EventType value, for
        // example 点击 becomes EventType.Click and 结束 becomes EventType.Complete.
        if(key is VELMENEX.DevKit.EventType) {
            switch((VELMENEX.DevKit.EventType)key) {
            case VELMENEX.DevKit.EventType.点击: return EventType.Click;
            case VELMENEX.DevKit.EventType.关闭: return EventType.Close;
            case VELMENEX.DevKit.EventType.曝光: return EventType.Expose;
            case VELMENEX.DevKit.EventType.没有广告: return EventType.NoAds;
            case VELMENEX.DevKit.EventType.发放奖励: return EventType.Reward;
            case VELMENEX.DevKit.EventType.不发奖励: return EventType.NoReward;
            case VELMENEX.DevKit.EventType.成功: return EventType.Success;
            case VELMENEX.DevKit.EventType.失败: return EventType.Failure;
            case VELMENEX.DevKit.EventType.错误: return EventType.Error;
            case VELMENEX.DevKit.EventType.取消: return EventType.Cancel;
            case VELMENEX.DevKit.EventType.结束: return EventType.Complete;
            case VELMENEX.DevKit.EventType.统计: return EventType.Statistic;
            }
        }
        // Everything else returns as is: an EventType, a string or other object, or a DevKit
        // member not listed in the switch above.
        return key;
    }
    // key改为c#风格
    public new System.Action<T1> Get<T1>(object key) { return base.Get<T1>(E2E(key)); }
    public new void Set<T1>(object key, System.Action<T1> value) { base.Set<T1>(E2E(key), value); }
    public new void Add<T1>(object key, System.Action<T1> value) { base.Add<T1>(E2E(key), value); }
    public new void Run<T1>(object key, T1 t1) { base.Run<T1>(E2E(key), t1); }
    // key改为c#风格
    public new System.Action<T1, T2> Get<T1, T2>(object key) { return base.Get<T1, T2>(E2E(key)); }
    public new void Set<T1, T2>(object key, System.Action<T1, T2> value) { base.Set<T1, T2>(E2E(key), value); }
    public new void Add<T1, T2>(object key, System.Action<T1, T2> value) { base.Add<T1, T2>(E2E(key), value); }
    public new void Run<T1, T2>(object key, T1 t1, T2 t2) { base.Run<T1, T2>(E2E(key), t1, t2); }
    // key改为c#风格
    public new System.Action<T1, T2, T3> Get<T1, T2, T3>(object key) { return base.Get<T1, T2, T3>(E2E(key)); }
    public new void Set<T1, T2, T3>(object key, System.Action<T1, T2, T3> value) { base.Set<T1, T2, T3>(E2E(key), value); }
    public new void Add<T1, T2, T3>(object key, System.Action<T1, T2, T3> value) { base.Add<T1, T2, T3>(E2E(key), value); }
    public new void Run<T1, T2, T3>(object key, T1 t1, T2 t2, T3 t3) { base.Run<T1, T2, T3>(E2E(key), t1, t2, t3); }
    // key改为c#风格
    public new System.Action<T1, T2, T3, T4> Get<T1, T2, T3, T4>(object key) { return base.Get<T1, T2, T3, T4>(E2E(key)); }
    public new void Set<T1, T2, T3, T4>(object key, System.Action<T1, T2, T3, T4> value) { base.Set<T1, T2, T3, T4>(E2E(key), value); }
    public new void Add<T1, T2, T3, T4>(object key, System.Action<T1, T2, T3, T4> value) { base.Add<T1, T2, T3, T4>(E2E(key), value); }
    public new void Run<T1, T2, T3, T4>(object key, T1 t1, T2 t2, T3 t3, T4 t4) { base.Run<T1, T2, T3, T4>(E2E(key), t1, t2, t3, t4); }
}
