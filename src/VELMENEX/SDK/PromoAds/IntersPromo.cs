/*
 * Shows one interstitial promo picture that responds only to clicks on its non-transparent pixels.
 * Start hides the object, takes a promo from Manager.GetInters and loads the portrait picture
 * through FileCache. It sizes the RectTransform to the texture and only then connects IPointer's
 * click callback, so clicks before the picture loads do nothing. IPointer records each click as an
 * offset from its own transform, scaled to a 720×1280 reference, and OnClick maps that offset to a
 * texture pixel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace VELMENEX.SDK.PromoAds
{
    /// <summary>
    /// 展示IntersPromo
    /// </summary>
    public class IntersPromo : MonoBehaviour
    {
        public IPointer pointer;
        public GifImage gifImage;

        Manager.D_promo promo;

        private void Start()
        {
            gameObject.SetActive(false);
            Manager.GetInters(delegate (Manager.D_promo p) {
                if (this == null)
                    return;
                promo = p;
                gameObject.SetActive(true);
                FileCache.Get(promo.portraitPicUrl, delegate (byte[] bytes) {
                    if (this == null)
                        return;
                    string[] strList = promo.portraitPicUrl.Split('.');
                    if (strList.Length > 0 && strList[strList.Length - 1].ToLower() == "gif")
                    {
                        gifImage.SetGifFromBytes(bytes);
                    }
                    else
                    {
                        Texture2D texture = new Texture2D(0, 0);
                        texture.LoadImage(bytes);
                        gifImage.texture = texture;
                    }
                    // Sizing the rect to the texture's own pixel size makes one local unit equal
                    // one texel, which the pixel lookup in OnClick relies on.
                    gifImage.rectTransform.sizeDelta = new Vector2(gifImage.texture.width, gifImage.texture.height);
                    // Connected only after the picture has loaded, because OnClick reads the
                    // texture.
                    pointer.onClick = OnClick;
                });
            });
        }

        public void OnClick()
        {
            // The pointer offset is measured from the rect's center. Undoing the scale and adding
            // half the size moves the origin to the bottom-left corner: for a 400×600 texture at
            // scale 1, a click on the center gives pixel (200, 300).
            var position = pointer.position;
            position.x /= gifImage.rectTransform.localScale.x;
            position.y /= gifImage.rectTransform.localScale.y;
            position += gifImage.rectTransform.sizeDelta / 2f;
            // Only pixels with alpha above zero count, so clicks on transparent margins do not
            // open the link.
            if ((gifImage.texture as Texture2D).GetPixel((int)position.x, (int)position.y).a > 0)
            {
                Debug.Log("IntersPromo OnClick");
                Manager.OpenUrl(promo);
            }
        }

        public void Close()
        {
            Destroy(gameObject);
        }
    }
}

/// <summary>
/// Intres
/// </summary>
public class IPointer : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Offset of the latest click from this transform's position, in 720×1280 reference units.
    /// </summary>
    public Vector2 position;
    public System.Action onClick;
    public void OnPointerClick(PointerEventData eventData)
    {
        // Converts from screen pixels to the reference size, e.g. on a screen 1080 wide an offset
        // of 300 px becomes 300 × 720/1080 = 200.
        var position = eventData.position - (Vector2)transform.position;
        position.x *= 720f / Screen.width;
        position.y *= 1280f / Screen.height;
        this.position = position;
        // Position is stored before the callback, so the handler reads the current click.
        onClick?.Invoke();
    }
}
