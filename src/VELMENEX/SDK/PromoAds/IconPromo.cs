/*
 * Shows one icon-style promotion that pulses. Start hides the object and waits for config through
 * TJCfg.WaitForData. If Manager.adReady is false it destroys itself; otherwise it takes one icon
 * promo from Manager, shows itself, loads the picture through FileCache and reports a show event.
 * A click reports click and open events around Manager.OpenUrl. Each asynchronous callback first
 * tests `this == null`, because Unity's overloaded equality treats a destroyed component as null,
 * and touching it after destruction would throw.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VELMENEX.SDK.PromoAds
{
    /// <summary>
    /// 展示IconPromo
    /// </summary>
    public class IconPromo : MonoBehaviour
    {
        /// <summary>
        /// Displays both GIF and still pictures, and is the transform that the pulse animation
        /// scales.
        /// </summary>
        public GifImage gifImage;

        /// <summary>
        /// Stays null until Manager delivers a promo, which lets OnClick ignore clicks that arrive
        /// before that.
        /// </summary>
        Manager.D_promo d_promo;

        private void Start()
        {
            Debug.Log("IconPromo Awake");
            // Deactivating stops any coroutine already started by OnEnable. The later
            // SetActive(true) calls OnEnable again, which restarts the pulse only once a promo has
            // arrived.
            gameObject.SetActive(false);
            TJCfg.WaitForData(delegate
            {
                if (this == null)
                {
                    return;
                }
                Debug.Log("IconPromo adReady = " + Manager.adReady);
                if (Manager.adReady)
                {
                    Manager.GetIcon(delegate (Manager.D_promo promo) {
                        if (this == null)
                            return;
                        Debug.Log("IconPromo Start");
                        d_promo = promo;
                        gameObject.SetActive(true);
                        FileCache.Get(promo.iconPicUrl, delegate (byte[] bytes) {
                            if (this == null)
                                return;
                            // The type is taken from the text after the last dot, e.g. "a/b.GIF"
                            // splits to "GIF", lower-cased to "gif", and takes the GIF path.
                            string[] typeList = promo.iconPicUrl.Split('.');
                            // Stops any playing GIF before the picture is replaced, so old frames
                            // do not keep overwriting the new one.
                            gifImage.Stop();
                            if (typeList.Length > 0 && typeList[typeList.Length - 1].ToLower() == "gif")
                            {
                                gifImage.SetGifFromBytes(bytes);
                            }
                            else
                            {
                                // The 0×0 size is only a placeholder; LoadImage resizes the
                                // texture to the decoded picture.
                                Texture2D texture = new Texture2D(0, 0);
                                texture.LoadImage(bytes);
                                gifImage.texture = texture;
                            }
                            // The event reads "icon-show-<id>-<title>", e.g. id 7 and title "X"
                            // give "icon-show-7-X"; Manager.Event adds the channel prefix.
                            Manager.Event("icon-show-" + d_promo.id + "-" + d_promo.title);
                        });
                    });
                }
                else
                {
                    // When ads are not allowed, the icon removes itself instead of staying hidden.
                    Destroy(gameObject);
                }
            });
        }

        public void OnClick()
        {
            if (d_promo == null)
            {
                return;
            }
            Manager.Event("icon-click-" + d_promo.id + "-" + d_promo.title);
            // OpenUrl also records the current time, which makes Manager.adReady false for the
            // rest of the day.
            Manager.OpenUrl(d_promo);
            Manager.Event("icon-open-" + d_promo.id + "-" + d_promo.title);
        }

        public void Close()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Runs on every enable, so each reactivation starts a new CycleAnim loop.
        /// </summary>
        private void OnEnable()
        {
            StartCoroutine(CycleAnim());
        }

        /// <summary>
        /// Starts one pulse every 1.5 s. Each pulse lasts about 0.4 s, so pulses do not overlap.
        /// </summary>
        IEnumerator CycleAnim()
        {
            while (true)
            {
                StartCoroutine(ScaleAmin());
                yield return new WaitForSeconds(1.5f);
            }
        }

        IEnumerator ScaleAmin()
        {
            float t = 0;
            const float mt = 0.4f;
            while (t <= mt)
            {
                // The amplitude grows slightly over the pulse: 0.15 at t = 0, rising to about 0.17
                // at t = 0.4.
                float f = 0.15f * (1f + t / 3f);
                // The sine argument runs from -0.5π to 3.5π, two full waves in 0.4 s. At t = 0,
                // sin is -1, so the scale is 1 - f + f = 1. At t = 0.1, sin is 1, so the scale is
                // about 1 + 2f ≈ 1.31. The scale stays between 1 and 1 + 2f, giving two bounces.
                gifImage.transform.localScale = Vector3.one * (1f + Mathf.Sin((t * (4f / mt) - 0.5f) * Mathf.PI) * f + f);
                // Yielding a plain value waits exactly one frame.
                yield return 1;
                t += Time.deltaTime;
            }
            // The last frame can stop partway through a wave, so the scale is reset to 1 exactly.
            gifImage.transform.localScale = Vector3.one;
        }
    }
}
