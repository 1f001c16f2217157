/*
 * Lists up to twelve promoted games on a board that slides in and out, picking the entries with
 * the lowest accumulated show weight. ShowBoard and HideBoard only set a target x, and Update
 * moves the board toward it at 3000 units per second. Opening swaps the show and hide buttons at
 * once, but they swap back only when the board reaches x 0. Startup follows the same pattern: the
 * object is hidden, then filled when TJCfg delivers data, or destroyed if ads or the "cp3" module
 * are off or the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VELMENEX.SDK.redsystem
{
    /** 游戏推荐列表(12款小游戏) */
    public class ChannelPromo3 : ChannelPromo
    {
        public RectTransform bgContent;
        public GameObject itemPrefab;
        const string eventTag = "CP3";
        public Transform board;
        public GameObject showButton;
        public GameObject hideButton;

        /** 显示统计字典 */
        static Dictionary<string, float> showDic;

        private void Awake()
        {
            ChannelPromoData.Install();
            ChannelPromoData.Event("CP3-Awake");
        }

        private void Start()
        {
            gameObject.SetActive(false);
            TJCfg.WaitForData(OnConfigData);
        }

        void ShowIcons(List<ChannelPromoData> channelPromoList)
        {

            List<KeyValuePair<string, float>> orderList = new List<KeyValuePair<string, float>>();
            foreach (var pair in showDic) orderList.Add(pair);
            // Ascending by weight, so the least-shown entries come first.
            orderList.Sort((a, b) =>
            {
                if (a.Value > b.Value) return 1;
                if (a.Value < b.Value) return -1;
                return 0;
            });

            // Maps each key (the id, or the package name if the id is empty) to its entry; a
            // duplicate key keeps the later entry.
            var dic = new Dictionary<string, ChannelPromoData>();
            for (int i = 0; i < channelPromoList.Count; i++)
            {
                var key = channelPromoList[i].id;
                if (string.IsNullOrEmpty(key))
                    key = channelPromoList[i].promoPackageName;
                dic[key] = channelPromoList[i];
            }

            // At most twelve; weight keys without a matching current entry are skipped, not
            // replaced.
            for (int i = 0; i < Mathf.Min(12, orderList.Count); i++)
            {
                if (dic.ContainsKey(orderList[i].Key))
                {
                    var channelPromoData = dic[orderList[i].Key];
                    var go = Instantiate(itemPrefab).GetComponent<ChannelPromoItem>();
                    go.transform.SetParent(bgContent, false);
                    go.gameObject.SetActive(true);
                    go.SetTag(eventTag);
                    go.Show(channelPromoData);
                    var key = channelPromoData.id;
                    if (string.IsNullOrEmpty(key))
                        key = channelPromoData.promoPackageName;
                    // Each display adds 1/promoValue to the weight, so value 3 adds about 0.333.
                    showDic[key] += 1 / float.Parse(channelPromoData.promoValue, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        public void ShowBoard()
        {
            // 640 is the open position in the board's local units; Update slides the board there.
            targetX = 640;
            showButton.SetActive(false);
            hideButton.SetActive(true);
            ChannelPromoData.Event("CP3-ShowBoard");
        }
        public void HideBoard()
        {
            // The buttons are left as they are here; Update swaps them back once the board arrives
            // at 0.
            targetX = 0;
            ChannelPromoData.Event("CP3-HideBoard");
        }
        /// <summary>
        /// Defaults to 0, so until ShowBoard runs, Update holds the board at x 0.
        /// </summary>
        float targetX;
        private void Update()
        {
            // The exact float comparison works because each step is clamped to targetX with Min or
            // Max, so the board lands exactly on it.
            if (board.transform.localPosition.x != targetX)
            {
                var s = targetX - board.transform.localPosition.x;
                // At 60 fps d is 50, so a 640-unit slide takes 13 frames, about 0.21 s.
                var d = 3000 * Time.deltaTime;
                if (s > 0)
                {
                    s = Mathf.Min(board.transform.localPosition.x + d, targetX);
                }
                else
                {
                    s = Mathf.Max(board.transform.localPosition.x - d, targetX);
                }
                // Writes the whole local position as (s, 0, 0), so any y or z offset on the board
                // is reset to 0.
                board.transform.localPosition = Vector3.right * s;
                // True on the frame a hide finishes, which restores the show button.
                if (board.transform.localPosition.x == 0)
                {
                    showButton.SetActive(true);
                    hideButton.SetActive(false);
                }
            }
        }

        void OnConfigData()
        {
            // Skips the work if the object was destroyed before config arrived.
            if (this == null)
                return;
            var channelPromoList = ChannelPromoData.GetList();
            if (TJCfg.adOpen && TJCfg.GetModuleState(eventTag.ToLower()) && channelPromoList.Count > 0)
            {
                // The weights are static and created once, so they carry across panel instances.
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

                ChannelPromoData.Event("CP3-Start");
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
