/*
 * Keeps a deduplicated pool of promos for one panel and hands them out by weighted random draw.
 * Load excludes entries already in loaded and, unless reuse is set, marks the chosen entry as
 * loaded; Unload returns an entry to the draw. Get builds a pool from the style-filtered list that
 * LoadList delivers.
 */
using System;
using System.Collections.Generic;

public class PromoList
{
    private List<PromoData> datas = new List<PromoData>();
    /// <summary>
    /// Entries handed out by Load and not yet returned by Unload.
    /// </summary>
    private List<PromoData> loaded = new List<PromoData>();

    public void Add(PromoData data)
    {
        if (data == null) return;
        var found = datas.IndexOf(data);
        if (found < 0) datas.Add(data);
    }

    public void Remove(PromoData data)
    {
        if (data == null) return;
        var found = datas.IndexOf(data);
        if (found >= 0) datas.RemoveAt(found);
    }

    public int count
    {
        get { return datas.Count; }
    }

    /// <summary>
    /// Returns null when the pool is empty or every entry in datas is already loaded.
    /// </summary>
    public PromoData Load(bool reuse = false)
    {
        PromoData data = null;
        var available = new List<PromoData>();
        foreach (var item in datas)
        {
            var found = loaded.IndexOf(item);
            if (found < 0)
            {
                available.Add(item);
            }
        }
        if (available.Count > 0)
        {
            var weights = new List<float>();
            foreach (var item in available)
            {
                weights.Add(item.weight);
            }
            var index = Random(weights.ToArray());
            data = available[index];
        }

        if (data != null)
        {
            data.Load();
            if (!reuse)
            {
                var found = loaded.IndexOf(data);
                if (found < 0)
                {
                    loaded.Add(data);
                }
            }
        }
        return data;
    }

    public void Unload(PromoData data)
    {
        if (data == null) return;
        var found = loaded.IndexOf(data);
        if (found >= 0) loaded.RemoveAt(found);
    }

    /// <summary>
    /// Walks cumulative weights until they exceed a random value scaled to the total. Weights 1 and
    /// 3 with a random value of 0.5 give 2, so index 1 is chosen; all-zero weights fall through to
    /// 0.
    /// </summary>
    static int Random(float[] ratios)
    {
        if (ratios != null)
        {
            float total = 0;
            float current = 0;

            foreach (float ratio in ratios)
            { total += ratio; }

            float value = UnityEngine.Random.value * total;

            for (int i = 0; i < ratios.Length; i++)
            {
                current += ratios[i];
                if (current > value) return i;
            }
        }

        return 0;
    }

    public static void Get(string style = null, Action<PromoList> callback = null)
    {
        PromoData.LoadList(style, list_ =>
        {
            var result = new PromoList();
            foreach (var item in list_)
            {
                result.Add(item);
            }
            if (callback != null)
                callback(result);
        });
    }
}
