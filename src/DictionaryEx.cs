/*
 * A Dictionary that also records its keys in mList in the order they were first added, so the keys
 * can be walked in insertion order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Add, Remove, the indexer, ContainsKey and Clear hide the base members rather than override them,
/// so calls through a Dictionary or IDictionary reference skip mList; use this type directly.
/// </summary>
public class DictionaryEx<TKey, TValue> : Dictionary<TKey, TValue>
{
    /// <summary>
    /// 字典的主键列表，用于保存添加进来的主键
    /// </summary>
    public List<TKey> mList = new List<TKey>();

    /// <summary>
    /// 当向字典中添加数据的时候，保存添加进来的主键
    /// </summary>
    /// <param name="tkey"></param>
    /// <param name="tvalue"></param>
    public void Add(TKey tkey, TValue tvalue)
    {
        mList.Add(tkey);
        base.Add(tkey, tvalue);
    }

    /// <summary>
    /// 当字典中的数据被删除的时候，同时删除有序列表中的主键
    /// </summary>
    /// <param name="tkey"></param>
    /// <returns></returns>
    public bool Remove(TKey tkey)
    {
        mList.Remove(tkey);
        return base.Remove(tkey);
    }

    /// <summary>
    /// 直接设置字典中某个键的值的时候，首先检查这个键在不在字典中
    /// 如果原本就有这个键就是说是修改了这个键对应的值
    /// </summary>
    /// <param name="tkey"></param>
    /// <returns></returns>
    public new TValue this[TKey tkey]
    {
        get
        {
            return base[tkey];
        }
        set
        {
            if (this.ContainsKey(tkey))
            {
                // Overwriting an existing key keeps its place in mList.
                base[tkey] = value;
            }
            else
            {
                Add(tkey, value);
            }
        }
    }

    /// <summary>
    /// 检查主键在不在有序的列表中，而不是检查在不在字典
    /// </summary>
    /// <param name="tkey"></param>
    /// <returns></returns>
    public new bool ContainsKey(TKey tkey)
    {
        // Searches the list, so the cost grows linearly with the number of keys.
        return mList.Contains(tkey);
    }

    /// <summary>
    /// 清除按照字典的相关的存储
    /// </summary>
    public new void Clear()
    {
        mList.Clear();
        base.Clear();
    }
}
