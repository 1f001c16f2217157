/*
 * Stores named callbacks and fires them on demand. Handlers live in five Hashtables split by
 * parameter count, from zero to four, each keyed by any object, so one key can hold unrelated
 * handlers of different arities side by side. Set replaces a handler, Add chains onto the existing
 * delegate, and Run invokes each chained handler in turn behind its own exception guard. Clone
 * copies the tables so a second instance can diverge from the first, which the IAP query flow
 * relies on.
 */
using System;
using System.Collections;
using UnityEngine;

namespace VELMENEX
{
    /// <summary>
    /// 回调信息
    /// </summary>
    public class CallbackInfo
    {
        /// <summary>
        /// 方法
        /// </summary>
        private Hashtable callbacks = new Hashtable();
        /// <summary>
        /// 方法1
        /// </summary>
        private Hashtable callbacks1 = new Hashtable();
        /// <summary>
        /// 方法2
        /// </summary>
        private Hashtable callbacks2 = new Hashtable();
        /// <summary>
        /// 方法3
        /// </summary>
        private Hashtable callbacks3 = new Hashtable();
        /// <summary>
        /// 方法4
        /// </summary>
        private Hashtable callbacks4 = new Hashtable();
        /// <summary>
        /// Hashtable.Clone is shallow, but delegates are immutable. A later Set or Add on either
        /// copy therefore replaces only its own table entry and leaves the other copy's handlers
        /// unchanged.
        /// </summary>
        public CallbackInfo Clone()
        {
            return new CallbackInfo()
            {
                callbacks = callbacks.Clone() as Hashtable,
                callbacks1 = callbacks1.Clone() as Hashtable,
                callbacks2 = callbacks2.Clone() as Hashtable,
                callbacks3 = callbacks3.Clone() as Hashtable,
                callbacks4 = callbacks4.Clone() as Hashtable
            };
        }
        /// <summary>
        /// 取得方法
        /// </summary>
        public Action Get(object key)
        {
            // A null key is read as the empty-string key, so Get(null) and Get(string.Empty)
            // return the same entry.
            if (key == null)
            {
                key = string.Empty;
            }
            // The as cast returns null both when the key is absent and when the stored delegate
            // has another type. A handler stored under one argument type is therefore invisible to
            // a lookup with a different type.
            return callbacks[key] as Action;
        }
        /// <summary>
        /// 设置方法
        /// </summary>
        public void Set(object key, Action value)
        {
            // Replaces whatever was stored under this key; storing a null value makes later Gets
            // return null. Unlike Get, a null key is not remapped here, and Hashtable rejects a
            // null key with ArgumentNullException.
            callbacks[key] = value;
        }
        public void Add(object key, Action value)
        {
            // Delegate + treats a null left side as empty, so the first Add stores value alone and
            // later Adds append after existing handlers. Adding the same handler twice makes it
            // run twice.
            Set(key, Get(key) + value);
        }
        /// <summary>
        /// 运行方法
        /// </summary>
        public void Run(object key)
        {
            var list = Get(key);
            if (list == null)
            {
                return;
            }
            // GetInvocationList splits a chained delegate so each handler gets its own try/catch.
            // If the first of three handlers throws, the exception is logged and the other two
            // still run.
            var array = list.GetInvocationList();
            foreach (var v in array)
            {
                try
                {
                    (v as Action)();
                }
                catch (Exception e)
                {
                    // Exceptions are logged and never rethrown, so Run itself does not fail
                    // because of a handler.
                    Debug.LogException(e);
                }
            }
        }
        /// <summary>
        /// 取得方法
        /// </summary>
        public Action<T1> Get<T1>(object key)
        {
            if (key == null)
            {
                key = string.Empty;
            }
            // One-argument handlers live in a separate table, so Set<T1>(k, ...) never overwrites
            // a zero-argument handler under the same key k.
            return callbacks1[key] as Action<T1>;
        }
        /// <summary>
        /// 设置方法
        /// </summary>
        public void Set<T1>(object key, Action<T1> value)
        {
            callbacks1[key] = value;
        }
        public void Add<T1>(object key, Action<T1> value)
        {
            // Type arguments must match exactly across Set, Add and Run. For example, Add<int>
            // after Set<string> on one key gets null from Get<int> and then replaces the string
            // handler.
            Set(key, Get<T1>(key) + value);
        }
        /// <summary>
        /// 运行方法
        /// </summary>
        public void Run<T1>(object key, T1 t1)
        {
            var list = Get<T1>(key);
            if (list == null)
            {
                return;
            }
            var array = list.GetInvocationList();
            foreach (var v in array)
            {
                try
                {
                    (v as Action<T1>)(t1);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
        /// <summary>
        /// 取得方法
        /// </summary>
        public Action<T1, T2> Get<T1, T2>(object key)
        {
            if (key == null)
            {
                key = string.Empty;
            }
            // The two-, three- and four-argument overloads follow the same Get, Set, Add and Run
            // rules, each with its own table.
            return callbacks2[key] as Action<T1, T2>;
        }
        /// <summary>
        /// 设置方法
        /// </summary>
        public void Set<T1, T2>(object key, Action<T1, T2> value)
        {
            callbacks2[key] = value;
        }
        public void Add<T1, T2>(object key, Action<T1, T2> value)
        {
            Set(key, Get<T1, T2>(key) + value);
        }
        /// <summary>
        /// 运行方法
        /// </summary>
        public void Run<T1, T2>(object key, T1 t1, T2 t2)
        {
            var list = Get<T1, T2>(key);
            if (list == null)
            {
                return;
            }
            var array = list.GetInvocationList();
            foreach (var v in array)
            {
                try
                {
                    (v as Action<T1, T2>)(t1, t2);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// 取得方法
        /// </summary>
        public Action<T1, T2, T3> Get<T1, T2, T3>(object key)
        {
            if (key == null)
            {
                key = string.Empty;
            }
            return callbacks3[key] as Action<T1, T2, T3>;
        }
        /// <summary>
        /// 设置方法
        /// </summary>
        public void Set<T1, T2, T3>(object key, Action<T1, T2, T3> value)
        {
            callbacks3[key] = value;
        }
        public void Add<T1, T2, T3>(object key, Action<T1, T2, T3> value)
        {
            Set(key, Get<T1, T2, T3>(key) + value);
        }
        /// <summary>
        /// 运行方法
        /// </summary>
        public void Run<T1, T2, T3>(object key, T1 t1, T2 t2, T3 t3)
        {
            var list = Get<T1, T2, T3>(key);
            if (list == null)
            {
                return;
            }
            var array = list.GetInvocationList();
            foreach (var v in array)
            {
                try
                {
                    (v as Action<T1, T2, T3>)(t1, t2, t3);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
        /// <summary>
        /// 取得方法
        /// </summary>
        public Action<T1, T2, T3, T4> Get<T1, T2, T3, T4>(object key)
        {
            if (key == null)
            {
                key = string.Empty;
            }
            return callbacks4[key] as Action<T1, T2, T3, T4>;
        }
        /// <summary>
        /// 设置方法
        /// </summary>
        public void Set<T1, T2, T3, T4>(object key, Action<T1, T2, T3, T4> value)
        {
            callbacks4[key] = value;
        }
        public void Add<T1, T2, T3, T4>(object key, Action<T1, T2, T3, T4> value)
        {
            Set(key, Get<T1, T2, T3, T4>(key) + value);
        }
        /// <summary>
        /// 运行方法
        /// </summary>
        public void Run<T1, T2, T3, T4>(object key, T1 t1, T2 t2, T3 t3, T4 t4)
        {
            var list = Get<T1, T2, T3, T4>(key);
            if (list == null)
            {
                return;
            }
            var array = list.GetInvocationList();
            foreach (var v in array)
            {
                try
                {
                    (v as Action<T1, T2, T3, T4>)(t1, t2, t3, t4);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
