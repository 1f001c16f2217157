/*
 * Static purchase facade: Purchase, QueryAll and Consume log a warning and pass their Param to
 * VELMENEX.IAP.Api.
 */
using VELMENEX;
using VELMENEX.IAP;
using UnityEngine;

// 采用实例化数据的方式进行内购
// 由对像在指定Api时并处理后续情况

public static class TJIap
{
    // 负载的自定义参数上下文，可继续扩展新的数据类型
    public class Param : VELMENEX.IAP.Param
    {
        // 必须调用并填充回调信息
        public new CallbackInfo cbi {
            get {
                // Same replacement as TJAds.Param: a null or base-typed callback object gives way
                // to a new converting one.
                if(!(base.cbi is CallbackInfo))
                    base.cbi = new CallbackInfo();
                return base.cbi as CallbackInfo;
            }
        }
    }

    // 付费
    public static void Purchase(Param param)
    {
        // A positive TJCfg.testPrice overwrites the product price in the caller's Param before
        // sending, for example 0.01 makes every purchase 0.01.
        Debug.LogWarning("TJIap.Purchase");
        //强制支付测试价格
        if(TJCfg.testPrice > 0)
            param.product.price = TJCfg.testPrice;
        VELMENEX.IAP.Api.Purchase(param);
    }

    // 查询商品和订单
    public static void QueryAll(Param param)
    {
        Debug.LogWarning("TJIap.QueryAll");
        VELMENEX.IAP.Api.QueryAll(param);
    }

    // 消耗商品
    public static void Consume(Param param)
    {
        Debug.LogWarning("TJIap.Consume");
        VELMENEX.IAP.Api.Consume(param);
    }
}
