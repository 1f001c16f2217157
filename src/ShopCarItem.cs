/*
 * Represents one car row in the shop. Init loads the car for a level, then SyncItemState asks
 * BuyCarManager for the purchase state and shows the matching buttons, prices and discount badge.
 * Buy acts on the state cached by the last sync: coin and diamond purchases spend currency only
 * after SlotPanel accepts the new car, the ad state grants the car after a rewarded ad, and the
 * three pay states start an in-app purchase whose success callback adds the car, raises
 * maxCarLevel by 1, 2 or 3 and opens the new-car panel. Each Buy ends by broadcasting the coin
 * count and saving GameData.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopCarItem : MonoBehaviour
{
    public Image carImage;
    public Text carName;
    public Text carLevelText;
    public Button canBuy;
    public GameObject adBuy;
    public GameObject payBuy;
    public GameObject canNotBuy;
    public Text diamondPrice;
    public Text coinPrice;

    private int carLevel;
    public Image payImg;
    public Sprite[] paySprites;
    public Text recducePrice;
    private CarItem carItem;

    /// <summary>
    /// The level doubles as the car ID for lookup and pricing; returning this lets the caller chain
    /// the row.
    /// </summary>
    public ShopCarItem Init(int _carLevel)
    {
        carLevel = _carLevel;
        carLevelText.text = carLevel.ToString();
        carItem = SlotManager.Instance.GetCarItemById(carLevel);
        carName.text = carItem.Name;
        carImage.sprite = Resources.Load<Sprite>(carItem.SpritePath);
        SyncItemState();
        this.gameObject.SetActive(true);
        return this;
    }
    /// <summary>
    /// Set by SyncItemState and read by Buy, so a purchase always acts on the state from the most
    /// recent sync.
    /// </summary>
    BuyCarManager.CanBuyState canBuyState;

    /// <summary>
    /// 同步条目状态
    /// </summary>
    public void SyncItemState()
    {
        canBuyState = BuyCarManager.Instance.GetCanBuyState(carLevel);

        // The enum's default value counts as not buyable: no buy button, and the image is blacked
        // out further down.
        canBuy.gameObject.SetActive(canBuyState != default(BuyCarManager.CanBuyState) && canBuyState != BuyCarManager.CanBuyState.ad);
        adBuy.gameObject.SetActive(canBuyState == BuyCarManager.CanBuyState.ad);
        canNotBuy.gameObject.SetActive(canBuyState == BuyCarManager.CanBuyState.locked);
        // The pay panel is hidden first and then shown only for one of the three pay states, using
        // sprite index 0 for pay, 1 for pay_4 and 2 for pay_6.
        payBuy.SetActive(false);
        if (canBuyState == BuyCarManager.CanBuyState.pay_4)
        {
            payBuy.SetActive(canBuyState == BuyCarManager.CanBuyState.pay_4);
            payImg.sprite = paySprites[1];
            payImg.SetNativeSize();
        }
        else if (canBuyState == BuyCarManager.CanBuyState.pay_6)
        {
            payBuy.SetActive(canBuyState == BuyCarManager.CanBuyState.pay_6);
            payImg.sprite = paySprites[2];
            payImg.SetNativeSize();
        }
        else if (canBuyState == BuyCarManager.CanBuyState.pay)
        {
            payBuy.SetActive(canBuyState == BuyCarManager.CanBuyState.pay);
            payImg.sprite = paySprites[0];
            payImg.SetNativeSize();
        }
        diamondPrice.transform.parent.gameObject.SetActive(canBuyState == BuyCarManager.CanBuyState.diamon);
        coinPrice.transform.parent.gameObject.SetActive(canBuyState == BuyCarManager.CanBuyState.coin);
        carImage.color = canBuyState == default(BuyCarManager.CanBuyState) ? Color.black : Color.white;
        // The discount badge stays hidden unless the coin case below turns it on.
        recducePrice.transform.parent.gameObject.SetActive(false);
        switch (canBuyState)
        {
            case BuyCarManager.CanBuyState.coin:
                coinPriceCost = BuyCarManager.Instance.getCarCoinPrice(carLevel);
                coinPrice.text = MyExtension.FormatNum((decimal)coinPriceCost, 2);
                // The button is enabled only when coins cover the price; Buy itself does not
                // recheck the coin balance.
                canBuy.interactable = coinPriceCost <= GameData.Instance.coinNum;

                // The discount becomes a whole percent, and a value not divisible by 5 is raised
                // by one, e.g. 12 becomes 13 while 20 stays 20.
                int discountPercent = (int)(BuyCarManager.Instance.discount * 100);
                if (discountPercent % 5 != 0)
                {
                    discountPercent++;
                }
                recducePrice.transform.parent.gameObject.SetActive(discountPercent > 0);
                recducePrice.text = UtilTools.StringBuilder(discountPercent, "%");
                break;
            case BuyCarManager.CanBuyState.diamon:
                diamondPriceCost = BuyCarManager.Instance.getCarDiamondPrice(carLevel);
                diamondPrice.text = diamondPriceCost.ToString();
                break;
        }
    }


    /// <summary>
    /// Prices cached by the last sync and charged in Buy.
    /// </summary>
    double coinPriceCost;
    int diamondPriceCost;

    public void Buy()
    {
        switch (canBuyState)
        {
            case BuyCarManager.CanBuyState.coin:

                // The car is placed first, and coins are deducted only if the placement succeeds.
                bool buysucc = SlotPanel.Instance.CreateCarItemByID(carLevel);
                if (buysucc)
                {
                    GameData.Instance.coinNum -= coinPriceCost;
                    TipManager.ins.ShowText("购买成功");
                    // A per-level purchase count is kept in PlayerPrefs.
                    int buyCount = PlayerPrefs.GetInt("CarBuyCount" + carLevel, 0);
                    buyCount++;
                    PlayerPrefs.SetInt("CarBuyCount" + carLevel, buyCount);

                    SyncItemState();
                    SoundControl.Instance.PlaySoundUI("BuyCar");
                    // A return of -1 means no upgrade. Otherwise the upgrade panel opens; the
                    // mission event fires only when no upgrade happens and the level is above 2.
                    int upgradeLevel = BuyCarManager.Instance.CheckUpgradeCar(carLevel);
                    if (upgradeLevel != -1)
                    {
                        (UIManager.Instance.GetPanel(PanelType.UpgradeCarPanel) as UpgradeCarPanel).SetCar(carLevel, upgradeLevel);
                    }
                    else
                    {
                        if (carLevel > 2)
                            GameController.EventDispatcher.DispatchEvent<int>("event_updatemission", carLevel);
                    }

                    MrAdManager.Event("car_level", "buylevel", carLevel.ToString());
                }
                break;
            case BuyCarManager.CanBuyState.diamon:
                // The balance is checked before placement here, and diamonds are deducted only
                // when placement succeeds.
                if (GameData.Instance.diamondsNum < (decimal)diamondPriceCost)
                {
                    TipManager.ins.ShowText("钻石不足");
                }
                else
                {
                    if (SlotPanel.Instance.CreateCarItemByID(carLevel))
                    {
                        GameData.Instance.diamondsNum -= (decimal)diamondPriceCost;
                        SyncItemState();
                        SoundControl.Instance.PlaySoundUI("BuyCar");
                        TipManager.ins.ShowText("购买成功");
                        MrAdManager.Event("car_level", "buylevel", carLevel.ToString());
                        MrAdManager.Event("dia_buy", "buycar", diamondPriceCost.ToString());
                    }
                }

                break;
            case BuyCarManager.CanBuyState.ad:
                // The car is created inside the ad callback, and the analytics event fires whether
                // or not a slot took the car.
                MrAdManager.Instance.ShowIncent(() =>
                {
                    if (SlotPanel.Instance.CreateCarItemByID(carLevel))
                    {
                        TipManager.ins.ShowText("免费领取成功");
                        SyncItemState();
                        SoundControl.Instance.PlaySoundUI("BuyCar");
                    }
                    MrAdManager.Event("getadvcarz", string.Empty, string.Empty);
                }, null, true);

                break;
            case BuyCarManager.CanBuyState.pay:
                // A free slot is required before the purchase starts. Inside the success callback,
                // maxCarLevel rises by one whether or not CreateCarItemByID succeeds.
                if (SlotPanel.Instance.CheckHaveEmpty())
                {
                    TJIap.Param sParam = new TJIap.Param();
                    sParam.product.price = (float)2;
                    sParam.product.name = "解锁新车";
                    sParam.product.description = "解锁新车";
                    sParam.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, () =>
                    {
                        if (SlotPanel.Instance.CreateCarItemByID(carLevel))
                        {
                            SyncItemState();
                            SoundControl.Instance.PlaySoundUI("BuyCar");
                            // Records the last car level bought through this price tier.
                            PlayerPrefs.SetInt("BuyCarItemId", carLevel);
                        }
                        // Clamped to 0..50, so adding 1 at 50 leaves 50.
                        GameData.Instance.maxCarLevel = Mathf.Clamp(GameData.Instance.maxCarLevel + 1, 0, 50);
                        MrAdManager.Event("pay_unlock1", "success" + (carLevel), "购买成功");
                        // The shop panel closes and the new-car panel opens showing the purchased
                        // level's car.
                        UIManager.Instance.GetPanel(PanelType.ShopPanel).OnExit();
                        TipManager.ins.ShowText("购买成功！");
                        UIManager.Instance.GetPanel(PanelType.NewCarPanel).OnEnter();
                        (UIManager.Instance.GetPanel(PanelType.NewCarPanel) as NewCarPanel).SetNewCar(SlotManager.Instance.GetCarItemById(carLevel));
                    });
                    // A failed purchase only logs an analytics event; nothing is granted or
                    // charged in game currency.
                    sParam.cbi.Add(VELMENEX.DevKit.EventType.不发奖励, () =>
                    {
                        MrAdManager.Event("pay_unlock1", "fail" + (carLevel), "购买失败");
                    });
                    TJIap.Purchase(sParam);
                    MrAdManager.Instance.DelayWakeUp();
                }
                else
                {
                    TipManager.ins.ShowText("没有多余空位,请稍后购买！");
                }

                break;
            case BuyCarManager.CanBuyState.pay_4:
                // Same flow as the price-2 tier, at price 4, with its own PlayerPrefs key and
                // analytics name.
                if (SlotPanel.Instance.CheckHaveEmpty())
                {
                    TJIap.Param sParam = new TJIap.Param();
                    sParam.product.price = (float)4;
                    sParam.product.name = "解锁高级车";
                    sParam.product.description = "解锁高级车";
                    sParam.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, () =>
                    {
                        if (SlotPanel.Instance.CreateCarItemByID(carLevel))
                        {
                            SyncItemState();
                            SoundControl.Instance.PlaySoundUI("BuyCar");
                            PlayerPrefs.SetInt("BuyCarItemId_4", carLevel);
                        }
                        // Raises the cap by two, clamped to 50, e.g. 49 becomes 50.
                        GameData.Instance.maxCarLevel = Mathf.Clamp(GameData.Instance.maxCarLevel + 2, 0, 50);
                        MrAdManager.Event("pay_unlock2", "success" + (carLevel), "购买成功");
                        UIManager.Instance.GetPanel(PanelType.ShopPanel).OnExit();
                        TipManager.ins.ShowText("购买成功！");
                        UIManager.Instance.GetPanel(PanelType.NewCarPanel).OnEnter();
                        (UIManager.Instance.GetPanel(PanelType.NewCarPanel) as NewCarPanel).SetNewCar(SlotManager.Instance.GetCarItemById(carLevel));
                    });
                    sParam.cbi.Add(VELMENEX.DevKit.EventType.不发奖励, () =>
                    {
                        MrAdManager.Event("pay_unlock2", "fail" + (carLevel), "购买失败");
                    });
                    TJIap.Purchase(sParam);
                    MrAdManager.Instance.DelayWakeUp();
                }
                else
                {
                    TipManager.ins.ShowText("没有多余空位,请稍后购买！");
                }

                break;
            case BuyCarManager.CanBuyState.pay_6:
                // Same flow again at price 6, with its own key and analytics name.
                if (SlotPanel.Instance.CheckHaveEmpty())
                {
                    TJIap.Param sParam = new TJIap.Param();
                    sParam.product.price = (float)6;
                    sParam.product.name = "解锁更高级车";
                    sParam.product.description = "解锁更高级车";
                    sParam.cbi.Add(VELMENEX.DevKit.EventType.发放奖励, () =>
                    {
                        if (SlotPanel.Instance.CreateCarItemByID(carLevel))
                        {
                            SyncItemState();
                            SoundControl.Instance.PlaySoundUI("BuyCar");
                            PlayerPrefs.SetInt("BuyCarItemId_6", carLevel);
                        }

                        // Raises the cap by three, clamped to 50, e.g. 48 becomes 50.
                        GameData.Instance.maxCarLevel = Mathf.Clamp(GameData.Instance.maxCarLevel + 3, 0, 50);
                        MrAdManager.Event("pay_unlock3", "success" + (carLevel), "购买成功");
                        UIManager.Instance.GetPanel(PanelType.ShopPanel).OnExit();
                        TipManager.ins.ShowText("购买成功！");
                        UIManager.Instance.GetPanel(PanelType.NewCarPanel).OnEnter();
                        (UIManager.Instance.GetPanel(PanelType.NewCarPanel) as NewCarPanel).SetNewCar(SlotManager.Instance.GetCarItemById(carLevel));
                    });
                    sParam.cbi.Add(VELMENEX.DevKit.EventType.不发奖励, () =>
                    {
                        MrAdManager.Event("pay_unlock3", "fail" + (carLevel), "购买失败");
                    });
                    TJIap.Purchase(sParam);
                    MrAdManager.Instance.DelayWakeUp();
                }
                else
                {
                    TipManager.ins.ShowText("没有多余空位,请稍后购买！");
                }

                break;
        }
        // Runs after every branch, even when nothing was bought; changes made inside the ad or
        // purchase callbacks are covered here only if those callbacks have already run.
        GameController.EventDispatcher.DispatchEvent<double>("event_updatecoin", GameData.Instance.coinNum);
        GameData.Instance.SaveData();
    }
}
