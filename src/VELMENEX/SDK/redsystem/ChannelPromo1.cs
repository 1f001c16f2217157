/*
 * Shows one promoted game at a time in a single item. It picks the entry with the lowest
 * accumulated show weight, so entries with a higher promoValue come up more often. The object
 * stays hidden until TJCfg delivers config data. It then shows an icon, or destroys itself when
 * ads or its module are off or the list is empty. Clicking the item runs the pick again, and while
 * the object is enabled it wobbles every 2.5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VELMENEX.SDK.redsystem
{
    /** 游戏推荐列表(4款小游戏 * n 个图标) */
    public class ChannelPromo1 : ChannelPromo
    {
        /** 用于按频率显示偏后的游戏图标 */
        public ChannelPromoItem promoItem;
        /** 显示统计字典 */
        static Dictionary<string, float> showDic;
        /// <summary>
        /// Filled from ChannelPromoData.GetList when config arrives and read again by ShowIcon on
        /// every click.
        /// </summary>
        List<ChannelPromoData> channelPromoList;
        const string eventTag = "CP1";

        private void Awake()
        {
            ChannelPromoData.Install();
            ChannelPromoData.Event("CP1-Awake");

            // The tag prefixes every show, click and open event the item reports, so it is set
            // here, before OnConfigData first calls Show.
            promoItem.SetTag(eventTag);
        }

        private void Start()
        {
            // Deactivating also stops the CycleAnim coroutine that OnEnable started. Reactivating
            // in OnConfigData fires OnEnable again, which restarts it.
            gameObject.SetActive(false);
            TJCfg.WaitForData(OnConfigData);
        }

        private void ShowIcon()
        {
            List<KeyValuePair<string, float>> orderList = new List<KeyValuePair<string, float>>();
            foreach (var pair in showDic) orderList.Add(pair);
            // Sorts ascending by weight, so index 0 is the least-shown key; List.Sort is unstable,
            // so the order among equal weights is not fixed.
            orderList.Sort((a, b) =>
            {
                if (a.Value > b.Value) return 1;
                if (a.Value < b.Value) return -1;
                return 0;
            });

            foreach (var t in channelPromoList)
            {
                var key = t.id;
                if (string.IsNullOrEmpty(key))
                    key = t.promoPackageName;
                // Only the first entry whose key matches the lowest-weight key is shown, and the
                // break stops after it.
                if (key == orderList[0].Key)
                {
                    promoItem.Show(t);
                    // Each pick sets a new handler, and ChannelPromoItem calls it after its open
                    // attempt, so a tap opens the game and then rotates to the next lowest-weight
                    // entry.
                    promoItem.onClick = (a) =>
                    {
                        ShowIcon();
                    };
                    // The weight grows by 1/promoValue. With A at value 1 and B at value 4, one
                    // show of A adds 1 while B needs four shows (0.25 each) to reach the same
                    // weight, so B appears about four times per A.
                    showDic[key] += 1 / float.Parse(t.promoValue, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                }
            }
        }

        /** 图片缓存 */
        static Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
        /** 获取图片 */
        IEnumerator GetSprite(string url, System.Action<Sprite> action)
        {
            if (sprites.ContainsKey(url))
            {
                // Even on a cache hit it waits one frame, so the callback always runs after
                // GetSprite returns.
                yield return 1;
                action(sprites[url]);
                yield break;
            }

            WWW www = new WWW(url);
            yield return www;
            if (string.IsNullOrEmpty(www.error) && www.texture != null)
            {
                // The sprite is cached by URL in a static dictionary that every instance shares.
                sprites[url] = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
                action(sprites[url]);
            }
            else
            {
                action(null);
            }
            www.Dispose();
        }

        /** 动画激活后 */
        private void OnEnable()
        {
            StartCoroutine(CycleAnim());
        }

        /** 隔2.5秒开始 */
        IEnumerator CycleAnim()
        {
            while (true)
            {
                StartCoroutine(ShakeAmin());
                // A new shake starts every 2.5 s; each shake lasts 0.75 s, so two shakes do not
                // overlap.
                yield return new WaitForSeconds(2.5f);
            }
        }

        /**
        在0.75秒的摆动
        */
        IEnumerator ShakeAmin()
        {
            float t = 0;
            while (t <= 0.75f)
            {
                // sin(6πt) gives 3 swings per second, so about 2.25 swings in 0.75 s. The
                // 25-degree amplitude fades linearly, and at t = 0.375 it is 12.5 degrees.
                transform.localEulerAngles = Vector3.forward * Mathf.Sin(t * 6 * Mathf.PI) * 25 * (1 - t / 0.75f);
                yield return 1;
                t += Time.deltaTime;
            }
            // Resets the angle to exactly zero, because the last frame's t does not land exactly
            // on 0.75.
            transform.localEulerAngles = Vector3.zero;
        }

        void OnConfigData()
        {
            // Unity's == treats a destroyed component as null, so the callback does nothing if the
            // object was destroyed before config arrived.
            if (this == null)
                return;
            channelPromoList = ChannelPromoData.GetList();
            if (TJCfg.adOpen && TJCfg.GetModuleState(eventTag.ToLower()) && channelPromoList.Count > 0)
            {
                // showDic is static, so its weights come only from the first list seen and carry
                // over to later instances and scenes; keys missing from it are never candidates.
                if (showDic == null)
                {
                    showDic = new Dictionary<string, float>();
                    foreach (var t in channelPromoList)
                    {
                        // The key is the id, or the package name when the id is empty; ShowIcon
                        // uses the same rule, so the lookups match.
                        var key = t.id;
                        if (string.IsNullOrEmpty(key))
                            key = t.promoPackageName;
                        showDic[key] = 0;
                    }
                }

                ChannelPromoData.Event("CP1-Start");
                gameObject.SetActive(true);
                ShowIcon();
            }
            else
            {
                // The module is checked as "cp1", the lower-cased tag.
                Destroy(gameObject);
            }
        }
    }
}
