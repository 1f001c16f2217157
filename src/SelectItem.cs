using UnityEngine;
using UnityEngine.UI;

public class SelectItem : MonoBehaviour
{
    public CarItem carItem;
    public RectTransform recttrans;
    public Image Img;
    public Image lockImg;

    bool isLock;

    public void SetItem(Sprite sprite,bool islock,Vector2 pos, CarItem caritem)
    {
        this.gameObject.SetActive(true);
        this.Img.sprite = sprite;
        this.isLock = islock;
        this.carItem = caritem;
        float bili = sprite.rect.height / sprite.rect.width;
        Img.SetNativeSize();
        recttrans.sizeDelta = new Vector2(190, 190 * (bili));
        recttrans.anchoredPosition = pos;

        if (islock)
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
        isLock = true;
        lockImg.enabled = false;
        Img.color = Color.white;
    }
}
