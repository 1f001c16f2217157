/*
 * Fills a container with up to four promoted games, one item instantiated from a prefab per entry.
 * It chooses the four entries with the lowest accumulated show weight. Start hides the object;
 * when TJCfg delivers data, the panel is activated and filled, or destroyed if ads or its "cp2"
 * module are off or the list is empty. The weights live in a static dictionary that outlives
 * instances, so each new build of the panel moves entries already shown behind less-shown ones.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VELMENEX.SDK.redsystem
{
    /** 游戏推荐列表(4款小游戏) */
    public class ChannelPromo2 : ChannelPromo
    {
        public RectTransform bgContent;
        public GameObject itemPrefab;
        const string eventTag = "CP2";

        /** 显示统计字典 */
        static Dictionary<string, float> showDic;

        private void Awake()
        {
            ChannelPromoData.Install();
            ChannelPromoData.Event("CP2-Awake");
        }

        private void Start()
        {
            gameObject.SetActive(false);
            TJCfg.WaitForData(OnConfigData);
        }

        private void ShowIcons(List<ChannelPromoData> channelPromoList)
        {

            List<KeyValuePair<string, float>> orderList = new List<KeyValuePair<string, float>>();
            foreach (var pair in showDic) orderList.Add(pair);
            // Ascending weight, so the first keys are the entries shown least relative to their
            // promoValue.
            orderList.Sort((a, b) =>
            {
                if (a.Value > b.Value) return 1;
                if (a.Value < b.Value) return -1;
                return 0;
            });

            // Maps each key to its current entry; when two entries share a key, the later one
            // wins.
            var dic = new Dictionary<string, ChannelPromoData>();
            for (int i = 0; i < channelPromoList.Count; i++)
            {
                var key = channelPromoList[i].id;
                if (string.IsNullOrEmpty(key))
                    key = channelPromoList[i].promoPackageName;
                dic[key] = channelPromoList[i];
            }

            // The bound is min(4, number of weights). A weight key missing from the current list
            // is skipped and not replaced, so fewer than four items can appear.
            for (int i = 0; i < Mathf.Min(4, orderList.Count); i++)
            {
                if (dic.ContainsKey(orderList[i].Key))
                {
                    var channelPromoData = dic[orderList[i].Key];
                    var go = Instantiate(itemPrefab).GetComponent<ChannelPromoItem>();
                    // Passing false keeps the prefab's local layout under the container instead of
                    // its world position.
                    go.transform.SetParent(bgContent, false);
                    go.gameObject.SetActive(true);
                    go.SetTag(eventTag);
                    go.Show(channelPromoData);
                    var key = channelPromoData.id;
                    if (string.IsNullOrEmpty(key))
                        key = channelPromoData.promoPackageName;
                    // promoValue "2" adds 0.5 per build; the invariant culture keeps parsing the
                    // same on every device locale.
                    showDic[key] += 1 / float.Parse(channelPromoData.promoValue, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        void OnConfigData()
        {
            // Returns early if the component was destroyed while waiting for config.
            if (this == null)
                return;
            var channelPromoList = ChannelPromoData.GetList();
            if (TJCfg.adOpen && TJCfg.GetModuleState(eventTag.ToLower()) && channelPromoList.Count > 0)
            {
                // The dictionary is built only once per process, from the first list seen.
                if (showDic == null)
                {
                    showDic = new Dictionary<string, float>();
                    foreach (var t in channelPromoList)
                    {
                        var key = t.id;
                        if (string.IsNullOrEmpty(key))
                            key = t.promoPackageName;
                        showDic[key] = 0;
                    }
                }

                ChannelPromoData.Event("CP2-Start");
                gameObject.SetActive(true);
                ShowIcons(channelPromoList);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
