/*
 * Bridges purchase, query and consume calls to the Java class tj.IAP.ExApi on Android. Param2Json
 * flattens a Param into JSON, registering its CallbackInfo with CallbackManager and writing the
 * order date as a tick count. QueryAll reverses that shape when the JSON reply arrives. Off
 * Android, Purchase fires Reward handlers at once and the other calls do nothing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VELMENEX.IAP
{
    public class Param
    {
        public CallbackInfo cbi = new CallbackInfo();
        public Product product = new Product();
        public Order order = new Order();
    }

    public class Product
    {
        public string id;
        public string name;
        public string description;
        public float price;

        public bool restore;
        public bool subs;
    }

    public class Order
    {
        public string id;
        public DateTime date;


    }

    public class Api
    {
        private class Args_Order
        {
            public string id;
            public string date;
        }
        private class Args
        {
            public string cbi;
            public Product product;
            public Args_Order order = new Args_Order();
        }
        private static string Param2Json(Param param)
        {
            // The order = { ... } form fills the Args_Order already created by Args's field
            // initializer rather than making a new one. The date goes out as Ticks in decimal, so
            // a DateTime with Ticks 5 is sent as "5".
            return JsonConvert.SerializeObject(
                new Args
                {
                    cbi = CallbackManager.Set(param.cbi),
                    product = param.product,
                    order = 
                    {
                        id = param.order.id,
                        date =   "" + param.order.date.Ticks,
                    }
                });
        }

        public static void Purchase(Param param)
        {
            Debug.Log("IAP.Purchase");
            switch (Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    {
                        var cls = new AndroidJavaClass("tj.IAP.ExApi");
                        cls.CallStatic("Purchase", Param2Json(param));
                    }
                    break;
                default:
                    {
                        // Off Android only the Reward handlers fire, with no argument and before
                        // Purchase returns.
                        param.cbi.Run(EventType.Reward);
                    }
                    break;
            }
        }

        public static void QueryAll(Param param)
        {
            Debug.Log("IAP.QueryAll");
            switch (Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    {
                        var cls = new AndroidJavaClass("tj.IAP.ExApi");
                        // Cloning must come first. Set<string> below overwrites the one-argument
                        // Complete entry, the same slot that holds a caller's List<Param> handler,
                        // so afterwards only the clone still holds that handler.
                        var cbi = param.cbi.Clone();
                        param.cbi.Set<string>(EventType.Complete, (json) => {
                            var list = new List<Param>();
                            // Expects a JSON array in the Args shape. Each date string goes
                            // through long.Parse back into ticks, so "5" becomes new DateTime(5)
                            // with Kind Unspecified.
                            var array = JsonConvert.DeserializeObject<List<Args>>(json);
                            foreach(var v in array)
                            {
                                var param_ = new Param();
                                param_.product = v.product;
                                param_.order.id = v.order.id;
                                param_.order.date = new DateTime(long.Parse(v.order.date));
                                list.Add(param_);
                            }
                            // Handlers must be registered on Complete as Set<List<Param>> or
                            // Add<List<Param>>; this Run does not find a handler registered with
                            // any other type argument.
                            cbi.Run(EventType.Complete, list);
                        });
                        // The wrapper has to be in place before Param2Json, because Param2Json
                        // passes param.cbi to CallbackManager at that moment.
                        cls.CallStatic("QueryAll", Param2Json(param));
                    }
                    break;
            }
        }

        public static void Consume(Param param)
        {
            Debug.Log("IAP.Consume");
            switch (Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    {
                        var cls = new AndroidJavaClass("tj.IAP.ExApi");
                        cls.CallStatic("Consume", Param2Json(param));
                    }
                    break;
            }
        }

        public static bool exist
        {
            get
            {
                switch (UnityEngine.Application.platform)
                {
                    case UnityEngine.RuntimePlatform.Android:
                        {
                            var cls = new UnityEngine.AndroidJavaClass("tj.IAP.ExApi");
                            return cls.CallStatic<bool>("Exist");
                        }
                }
                // Off Android this is a 0-or-1 coin flip from Random.Range, so repeated reads can
                // disagree.
                return UnityEngine.Random.Range(0, 2) > 0;
            }
        }


    }
}
