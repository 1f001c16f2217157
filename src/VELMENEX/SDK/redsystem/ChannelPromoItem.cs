/*
 * Shows one promoted game as an icon with an optional name, and opens that game's link when
 * tapped. Show hides the icon and makes it untappable until FileCache returns the image bytes. It
 * then draws an animated GIF or a static texture based on the file extension and reports show
 * events under the tag set by SetTag. A click reports events, waits a frame, asks an Android
 * helper to open the link, waits another frame, then invokes onClick.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VELMENEX.SDK.redsystem
{
    public class ChannelPromoItem : MonoBehaviour
    {
        public GifImage gifImage;
        public System.Action<ChannelPromoItem> onClick;
        public Text nameText;
        private ChannelPromoData promoData;
        private string eventTag;

        public void SetTag(string tag)
        {
            eventTag = tag;
        }

        public void Show(ChannelPromoData data)
        {
            promoData = data;
            // Clear and not a raycast target, so the item cannot be tapped before its icon
            // appears.
            gifImage.color = Color.clear;
            gifImage.raycastTarget = false;
            if (nameText != null)
                nameText.text = null;
            FileCache.Get(promoData.promoIconUrl, (bytes) =>
            {
                var splits = new string[0];
                // Takes the extension from iconName when set, otherwise from the URL; "icon.GIF"
                // ends in "gif" after lower-casing and takes the animated path.
                if (promoData.iconName != null)
                {
                    splits = promoData.iconName.Split('.');
                }
                else
                {
                    splits = promoData.promoIconUrl.Split('.');
                }
                // Stops any animation from a previous Show before loading the new image.
                gifImage.Stop();
                if (splits.Length > 0 && splits[splits.Length - 1].ToLower() == "gif")
                {
                    gifImage.SetGifFromBytes(bytes, true);
                }
                else
                {
                    // 100x100 is only a starting size; LoadImage resizes the texture to the
                    // decoded image.
                    var tex = new Texture2D(100, 100);
                    tex.LoadImage(bytes);
                    gifImage.texture = tex;
                }

                gifImage.color = Color.white;
                gifImage.raycastTarget = true;
                if (nameText != null)
                    nameText.text = promoData.promoName;
                // Show events are sent only once the icon has loaded, not when Show is called; an
                // id adds a second event.
                ChannelPromoData.Event(eventTag + "-Show-" + ChannelPromoData.ReplacePackageName(promoData.promoPackageName));
                if (!string.IsNullOrEmpty(promoData.id))
                {
                    ChannelPromoData.Event(eventTag + "-Show-id." + promoData.id);
                }
            });
        }

        public void OnClick()
        {
            ChannelPromoData.Event(eventTag + "-Click-" + ChannelPromoData.ReplacePackageName(promoData.promoPackageName));
            if (!string.IsNullOrEmpty(promoData.id))
            {
                ChannelPromoData.Event(eventTag + "-Click-id." + promoData.id);
            }
            StartCoroutine(delayOpen());
        }

        IEnumerator delayOpen()
        {
            // Waits one frame before handing control to another app.
            yield return 1;
            try
            {
                using (AndroidJavaClass ajc = new AndroidJavaClass("tj.tools.unity.AppHelper"))
                {
                    // A rule containing "http" is opened as a URL. Otherwise it is a format string
                    // where {0} becomes the package name, so "scheme:{0}" with package "p.q" gives
                    // "scheme:p.q", passed with channelPackage.
                    if (promoData.channelRule.Contains("http"))
                    {
                        ajc.CallStatic("LoadUrl", promoData.channelRule);
                        ChannelPromoData.Event(eventTag + "-Open-" + ChannelPromoData.ReplacePackageName(promoData.promoPackageName) + "-http");
                    }
                    else
                    {
                        ajc.CallStatic("StartUri", string.Format(promoData.channelRule, promoData.promoPackageName), promoData.channelPackage);
                        ChannelPromoData.Event(eventTag + "-Open-" + ChannelPromoData.ReplacePackageName(promoData.promoPackageName));
                    }
                    if (!string.IsNullOrEmpty(promoData.id))
                    {
                        ChannelPromoData.Event(eventTag + "-Open-id." + promoData.id);
                    }
                }
            }
            catch (System.Exception e)
            {
                // Exceptions, such as a missing Java class off Android, are logged, and onClick
                // still runs afterwards.
                Debug.LogException(e);
            }

            yield return 1;
            // The callback comes one more frame later; the single-icon panel uses it to rotate to
            // its next entry.
            if (onClick != null)
                onClick(this);
        }

        /** 图片缓存 */
        static Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
        /** 获取图片 */
        IEnumerator GetSprite(string url, System.Action<Sprite> action)
        {
            // A cached sprite is returned after one frame; otherwise the URL is downloaded and
            // either a new sprite or null is passed on.
            if (sprites.ContainsKey(url))
            {
                yield return 1;
                action(sprites[url]);
                yield break;
            }

            WWW www = new WWW(url);
            yield return www;
            if (string.IsNullOrEmpty(www.error) && www.texture != null)
            {
                sprites[url] = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
                action(sprites[url]);
            }
            else
            {
                action(null);
            }
        }
    }
}
