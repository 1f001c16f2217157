/*
 * Displays one car, either in a slot or as the copy that follows the pointer, and periodically
 * credits coins for it. SetItem loads the car data and sprite and sizes the image. Update, skipped
 * for the pick copy, counts elapsed time and calls ShowOutputCoin, which floats a coin label, adds
 * the amount to GameData and announces the new total.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ItemUI : MonoBehaviour
{

    public Image Img;
    public RectTransform recttrans;
    public Sprite ItemSprite;
    public Text levelTxt;
    public Text outputcoin_text;
    private RectTransform outputcoin_recttrans;
    public bool isFirstItem;
    public bool isPickItemUI;
    private float timer = 0;
    private float timeRate;
    public void Start()
    {
        // Only non-pick items look up the output label, matching Update, which never pays out for
        // the pick copy.
        if (!isPickItemUI)
        {
            outputcoin_recttrans = outputcoin_text.GetComponent<RectTransform>();
        }
        if (isFirstItem)
        {
            item = SlotManager.Instance.GetCarItemById(1);
            SetItem(item);
            GameController.EventDispatcher.DispatchEvent<decimal>("event_outputspeed", SlotPanel.Instance.UpdateOutccputSpeed());
        }

    }

    private void Update()
    {
        if (isPickItemUI)
        {
            return;
        }
        timer += Time.deltaTime;
        // The payout interval is 3 seconds at speeds up to 1 and shrinks with higher speed, e.g.
        // coinSpeed 2 gives one payout every 1.5 seconds.
        if (BuyCarManager.Instance.coinSpeed <= 1)
        {
            timeRate = 3;
        }
        else
        {
            timeRate = 3 / BuyCarManager.Instance.coinSpeed;
        }
        if (timer >= timeRate)
        {
            ShowOutputCoin(timer);
            timer = 0;
        }
    }

    public CarItem item { get; private set; }

    public void SetItem(ItemUI itemUI)
    {
        Img.sprite = itemUI.ItemSprite;
        ItemSprite = itemUI.ItemSprite;
        item = itemUI.item;
        // Width is fixed at 187 and height follows the sprite's aspect ratio, e.g. a 100×50 sprite
        // gives 187×93.5; the sizeDelta that follows overrides SetNativeSize.
        float scale = itemUI.ItemSprite.rect.height / itemUI.ItemSprite.rect.width;
        Img.SetNativeSize();
        recttrans.sizeDelta = new Vector2(187, 187 * scale);
        if (levelTxt != null)
        {
            levelTxt.text = item.ID.ToString();
        }
    }
    public void SetItem(CarItem carItem)
    {
        ItemSprite = Resources.Load<Sprite>(carItem.SpritePath);
        item = carItem;
        Img.sprite = ItemSprite;
        float scale = ItemSprite.rect.height / ItemSprite.rect.width;
        Img.SetNativeSize();
        recttrans.sizeDelta = new Vector2(187, 187 * scale);
        if (levelTxt != null)
        {
            levelTxt.text = carItem.ID.ToString();
        }
    }
    /// <summary>
    /// 显示车辆
    /// </summary>
    public void Show()
    {
        this.gameObject.SetActive(true);
    }
    /// <summary>
    /// 隐藏车辆
    /// </summary>
    public void Hide()
    {
        this.gameObject.SetActive(false);
    }
    /// <summary>
    /// 设置车辆位置
    /// </summary>
    /// <param name="position"></param>
    public void SetLocalPosition(Vector3 position)
    {
        transform.localPosition = position;
        if (isPickItemUI)
        {
            // Clamps the anchored position to fixed bounds; the pick copy gets a wider, lower
            // range (x ±384, y −677 to 7) than a slot item (x ±320, y −310 to 260).
            recttrans.anchoredPosition = new Vector2(Mathf.Clamp(recttrans.anchoredPosition.x, -384f, 384f), Mathf.Clamp(recttrans.anchoredPosition.y, -677f, 7f));
        }
        else
        {
            recttrans.anchoredPosition = new Vector2(Mathf.Clamp(recttrans.anchoredPosition.x, -320f, 320f), Mathf.Clamp(recttrans.anchoredPosition.y, -310f, 260f));
        }
    }

    /// <summary>
    /// 拾取状态
    /// </summary>
    public void PickedState()
    {
        Img.color = new Color(1, 1, 1, 0f);
    }

    /// <summary>
    /// 还原拾取
    /// </summary>
    public void RevertPickState()
    {
        Img.color = Color.white;
    }

    /// <summary>
    /// 展示产出
    /// </summary>
    private void ShowOutputCoin(float time)
    {
        // Killing any running tween first makes the label restart its float from zero instead of
        // letting the old move continue.
        outputcoin_recttrans.DOKill();
        outputcoin_recttrans.localPosition = Vector3.zero;
        outputcoin_text.enabled = true;
        // The amount is per-second output × elapsed seconds × speed (at least 1): output 10, 1.5
        // seconds, speed 2 gives 30.
        decimal valueUI = item.OutputGold_second * (decimal)(time * Mathf.Max(1, BuyCarManager.Instance.coinSpeed));
        outputcoin_text.text = "+$" + MyExtension.FormatNum(valueUI, 2);
        outputcoin_recttrans.DOAnchorPosY(112.4f, 1).SetEase(Ease.Linear).OnComplete(() => { outputcoin_text.enabled = false; });
        GameData.Instance.OutputCoin(valueUI);
        GameController.EventDispatcher.DispatchEvent<double>("event_updatecoin", GameData.Instance.coinNum);
    }
}
