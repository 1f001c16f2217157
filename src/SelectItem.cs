/*
 * Shows one selectable car tile: SetItem activates and places it, sets its sprite at a width of
 * 190 that keeps the sprite's aspect ratio, and blacks out the image behind a lock icon while
 * locked; UnLockCar switches it to the unlocked look.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectItem : MonoBehaviour
{
    public CarItem carItem;
    public RectTransform recttrans;
    public Image Img;
    public Image lockImg;

    bool isUnlocked;

    public void SetItem(Sprite sprite,bool isUnlocked,Vector2 pos, CarItem caritem)
    {
        this.gameObject.SetActive(true);
        this.Img.sprite = sprite;
        this.isUnlocked = isUnlocked;
        this.carItem = caritem;
        float bili = sprite.rect.height / sprite.rect.width;
        Img.SetNativeSize();
        // The height follows the sprite ratio, e.g. a 100x50 sprite gives 190x95; this overrides
        // the native size set just above.
        recttrans.sizeDelta = new Vector2(190, 190 * (bili));
        recttrans.anchoredPosition = pos;

        if (isUnlocked)
        {
            lockImg.enabled = false;
            Img.color = Color.white;
        }
        else
        {
            lockImg.enabled = true;
            Img.color = Color.black;
        }
    }
    public void UnLockCar()
    {
        isUnlocked = true;
        lockImg.enabled = false;
        Img.color = Color.white;
    }
}
