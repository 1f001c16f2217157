/*
 * Shop and economy: the bottom tabs, shop cars and cards, the speed-up, the time
 * prop, the VIP daily diamonds, and the real-money shop (MoneyPanel) and pack popups, which a lost
 * versus race opens. The phone answers every purchase unpaid: nothing may be delivered.
 */
using System;
using System.Collections.Generic;
using Xunit;

/// <summary>
/// Tests seed PlayerPrefs and drive the shop, speed-up, time prop, VIP and real-money screens
/// through text commands. They then check coins, diamonds, slots and entitlement prefs, and read
/// each price off the change in balance.
/// </summary>
public class ShopTests
{
    const string M = "Canvas/Panel/MainPanel(Clone)";
    /// <summary>
    /// Relative paths such as Cars/Car1/BuyBtn or Items/Item1/UnlockBtn are appended to this list
    /// root.
    /// </summary>
    const string ShopList = M + "/PanelParent/ShopPanel(Clone)/Scroll/Content/";

    /// <summary>
    /// Arguments are key, value pairs applied over the level-2 default, so a later pair or an
    /// explicit GameData.currentLevelID wins. A trailing key with no value is ignored because the
    /// loop needs i + 1 in range; Garage("GameData.coinNum", "1000") seeds level 2 and 1000 coins.
    /// </summary>
    static PlayerRun Garage(params object[] keyValues)
    {
        Dictionary<string, object> all = new Dictionary<string, object> { { "GameData.currentLevelID", 2 } };
        for (int i = 0; i + 1 < keyValues.Length; i += 2) all[(string)keyValues[i]] = keyValues[i + 1];
        return PlayerRun.Veteran(all);
    }

    /// <summary>Opens the shop, taps a button in its list, then looks.</summary>
    static void TapInShop(PlayerRun run, string path)
    {
        run.Play("tap " + M + "/Bottom/ShopBtn", "tap " + ShopList + path, "look");
    }

    /// <summary>
    /// Returns the text from the first occurrence of from up to, but not including, the next
    /// occurrence of to after it, or to the end if to never follows. It fails the test when from is
    /// missing; Between("aXbYc", "X", "Y") gives "Xb".
    /// </summary>
    static string Between(string text, string from, string to)
    {
        int i = text.IndexOf(from);
        Assert.True(i >= 0, from + " not found");
        int j = text.IndexOf(to, i + from.Length);
        return j < 0 ? text.Substring(i) : text.Substring(i, j - i);
    }

    [Fact]
    public void TheBottomTabsSwitchBetweenShopLotteryAndGarage()
    {
        PlayerRun run = Garage();
        run.Play("tap " + M + "/Bottom/ShopBtn", "look", "tap " + M + "/Bottom/LuckyBtn", "look",
            "tap " + M + "/Bottom/ComposeBtn", "look");
        // Each slice holds only the look that followed one tab tap, since the next tab's command
        // name ends the slice.
        Assert.Contains("ShopPanel(Clone)", Between(run.Output, "ShopBtn\n", "LuckyBtn\n"));
        string lucky = Between(run.Output, "LuckyBtn\n", "ComposeBtn\n");
        Assert.Contains("LotteryPanel(Clone)", lucky);
        Assert.DoesNotContain("ShopPanel(Clone)", lucky);
        // The text after the last look, taken once the garage tab is back, must show neither
        // panel.
        string garage = run.After("look");
        Assert.DoesNotContain("LotteryPanel(Clone)", garage);
        Assert.DoesNotContain("ShopPanel(Clone)", garage);
    }

    [Fact]
    public void TheCheckInTabOpensTheCheckIn()
    {
        PlayerRun run = Garage();
        // The check-in under Canvas/QianDao is open at launch, so it is closed first to prove the
        // tab reopens it.
        run.Play("tap Canvas/QianDao/Panel/Bg/CloseBtn", "look", "tap " + M + "/Bottom/QianDaoBtn", "look");
        Assert.DoesNotContain("SingleBtn", Between(run.Output, "CloseBtn\n", "QianDaoBtn\n"));
        Assert.Contains("SingleBtn", run.After("look"));
    }

    [Fact]
    public void ACoinCarFromTheShopGoesIntoASlot()
    {
        // The run starts with 1000 coins and empty slots; Car1 costs 100, leaving 900, and its
        // purchase count pref becomes "1".
        PlayerRun run = Garage("GameData.slots", "0,0,0,0", "GameData.coinNum", "1000");
        TapInShop(run, "Cars/Car1/BuyBtn");
        Assert.Contains("购买成功", run.After("look"));
        Assert.Equal(900, run.Number("GameData.coinNum"));
        Assert.Equal("1", run.Pref("CarBuyCount1"));
        Assert.Contains("1", run.Pref("GameData.slots").Split(','));
    }

    [Fact]
    public void ADiamondCarFromTheShopCostsItsDiamonds()
    {
        // A max car level of 8 makes Car7 buyable, and the fall from 100 to 72 shows it costs 28
        // diamonds.
        PlayerRun run = Garage("GameData.slots", "0,0,0,0", "GameData.maxCarLevel", 8, "GameData.diamondsNum", "100");
        TapInShop(run, "Cars/Car7/BuyBtn");
        Assert.Contains("购买成功", run.After("look"));
        Assert.Contains("7", run.Pref("GameData.slots").Split(','));
        Assert.Equal(72, run.Number("GameData.diamondsNum"));
    }

    [Fact]
    public void ADiamondCarWithoutEnoughDiamondsTips()
    {
        // Ten diamonds is under Car7's 28, so nothing is spent and no slot fills.
        PlayerRun run = Garage("GameData.slots", "0,0,0,0", "GameData.maxCarLevel", 8, "GameData.diamondsNum", "10");
        TapInShop(run, "Cars/Car7/BuyBtn");
        Assert.Contains("钻石不足", run.After("look"));
        Assert.Equal("0,0,0,0", run.Pref("GameData.slots"));
        Assert.Equal(10, run.Number("GameData.diamondsNum"));
    }

    [Fact]
    public void AShopCarIntoAFullGarageTipsAndKeepsTheCoins()
    {
        // All four slots are taken, so even with plenty of coins the purchase must be refused
        // without charging.
        PlayerRun run = Garage("GameData.slots", "1,2,3,4", "GameData.maxCarLevel", 5, "GameData.coinNum", "100000");
        TapInShop(run, "Cars/Car1/BuyBtn");
        Assert.Contains("没有多余空位", run.After("look"));
        Assert.Equal(100000, run.Number("GameData.coinNum"));
    }

    [Fact]
    public void TheBonusCarIsFreeAfterAnAd()
    {
        // With no coins and no diamonds, only the ad button can pay for the car.
        PlayerRun run = Garage("GameData.slots", "0,0,0,0", "GameData.maxCarLevel", 8, "GameData.coinNum", "0", "GameData.diamondsNum", "0");
        TapInShop(run, "Cars/Car5/AdBtn");
        Assert.Contains("免费领取成功", run.After("look"));
        Assert.Contains("5", run.Pref("GameData.slots").Split(','));
        // The listing from Car6 up to Car7 must still show a Diamond element after the free claim.
        Assert.Contains("Diamond", Between(run.After("look"), "Car6", "Car7"));
    }

    [Fact]
    public void AnIncomeCardRaisesTheIncomeForItsPrice()
    {
        // Item1 costs 10000, so 100000 becomes 90000, and the first dash field of activeItem turns
        // to 1.
        PlayerRun run = Garage("GameData.coinNum", "100000");
        TapInShop(run, "Items/Item1/UnlockBtn");
        Assert.Equal(90000, run.Number("GameData.coinNum"));
        Assert.StartsWith("1-", run.Pref("GameData.activeItem"));
        Assert.Contains("收益x110%", run.After("look"));
        // Item2's section still offers UnlockBtn, so one tap unlocks only one card.
        Assert.Contains("UnlockBtn", Between(run.After("look"), "Item2", "Item3"));
    }

    [Fact]
    public void ADiscountCardLowersTheCarPrices()
    {
        PlayerRun run = Garage("GameData.coinNum", "100000", "GameData.slots", "0,0,0,0");
        // Item6 costs 20000, after which Car1 costs 95 instead of the 100 seen in
        // ACoinCarFromTheShopGoesIntoASlot.
        run.Play("tap " + M + "/Bottom/ShopBtn", "tap " + ShopList + "Items/Item6/UnlockBtn", "tap " + ShopList + "Cars/Car1/BuyBtn");
        // The expected balance is 100000 − 20000 − 95 = 79905, compared to two decimal places.
        Assert.Equal(100000 - 20000 - 95, run.Number("GameData.coinNum"), 2);
    }

    [Fact]
    public void ACardWithoutEnoughCoinsTips()
    {
        // 5000 is below Item1's 10000 price, so activeItem keeps 0 in its first field.
        PlayerRun run = Garage("GameData.coinNum", "5000");
        TapInShop(run, "Items/Item1/UnlockBtn");
        Assert.Contains("金币不足", run.After("look"));
        Assert.Equal(5000, run.Number("GameData.coinNum"));
        Assert.StartsWith("0-", run.Pref("GameData.activeItem"));
    }

    [Fact]
    public void SavedCardsAreActiveAtBoot()
    {
        // With two active cards the look shows 120%, where one card alone shows 110%.
        PlayerRun run = Garage("GameData.activeItem", "1-1-0-0-0-0-0-0-0-0");
        run.Play("wait 1", "look");
        Assert.Contains("收益x120%", run.After("look"));
    }

    [Fact]
    public void TheSpeedUpForDiamondsStartsTheDoubleBoost()
    {
        // The drop from 10 to 7 shows the speed-up costs 3 diamonds.
        PlayerRun run = Garage("GameData.diamondsNum", "10");
        run.Play("tap " + M + "/Right/SpeedBtn", "tap Canvas/Panel/UpSpeedPanel(Clone)/Panel/RewardBtn", "wait 2", "look");
        Assert.Equal(7, run.Number("GameData.diamondsNum"));
        long end = long.Parse(run.Pref("up2RateSpeedTarget"));
        // The saved end is a tick count; after the 2 s wait it must lie between four and five
        // minutes ahead.
        Assert.InRange(new DateTime(end) - DateTime.Now, TimeSpan.FromMinutes(4), TimeSpan.FromMinutes(5));
        Assert.Contains("收益x300%", run.After("look"));
    }

    [Fact]
    public void TheSpeedUpWithoutEnoughDiamondsTips()
    {
        // Two diamonds is one short of the 3-diamond price, so the end-time pref is never written.
        PlayerRun run = Garage("GameData.diamondsNum", "2");
        run.Play("tap " + M + "/Right/SpeedBtn", "tap Canvas/Panel/UpSpeedPanel(Clone)/Panel/RewardBtn", "look");
        Assert.Contains("钻石不足", run.After("look"));
        Assert.Equal(2, run.Number("GameData.diamondsNum"));
        Assert.Null(run.Pref("up2RateSpeedTarget"));
    }

    [Fact]
    public void TheTimePropTurnsDiamondsIntoHoursOfIncome()
    {
        // One level-1 car sets the income rate. Buy1 costs 55 diamonds (100 to 45) and adds about
        // 14400 coins, and the range absorbs passive income earned during the run.
        PlayerRun run = Garage("GameData.slots", "1,0,0,0", "GameData.coinNum", "1000", "GameData.diamondsNum", "100");
        run.Play("tap " + M + "/Left/TimePropBtn", "tap Canvas/Panel/TimePropPanel(Clone)/Panel/Buy1");
        Assert.Equal(45, run.Number("GameData.diamondsNum"));
        Assert.InRange(run.Number("GameData.coinNum"), 15400, 15410);
    }

    [Fact]
    public void TheTimePropWithoutEnoughDiamondsTips()
    {
        // Buy2 costs more than the 100 diamonds held, so coins may rise only by the few coins of
        // passive income.
        PlayerRun run = Garage("GameData.coinNum", "1000", "GameData.diamondsNum", "100");
        run.Play("tap " + M + "/Left/TimePropBtn", "tap Canvas/Panel/TimePropPanel(Clone)/Panel/Buy2", "look");
        Assert.Contains("钻石不足", run.After("look"));
        Assert.Equal(100, run.Number("GameData.diamondsNum"));
        Assert.InRange(run.Number("GameData.coinNum"), 1000, 1010);
    }

    /// <summary>
    /// A purchase time one hour ago, in the text format the entitlement prefs use, makes a card
    /// count as bought and still running.
    /// </summary>
    static string HourAgo => DateTime.Now.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss");

    [Fact]
    public void EntitlementHoldersGetTheirDailyDiamondsOnLaunch()
    {
        // Holding both entitlements pays 40 and 30 diamonds, announced together as 70.
        PlayerRun run = Garage("BuyMonthCardTime", HourAgo, "BuyNewPackageTime", HourAgo, "GameData.diamondsNum", "0");
        run.Play("look");
        Assert.Equal(40 + 30, run.Number("GameData.diamondsNum"));
        Assert.Contains("今日会员奖励70钻石已到账", run.After("look"));
        // The claim pref holds today's date as DateTime.Date.ToString() renders it, the value the
        // next test seeds to mean already claimed.
        Assert.Equal(DateTime.Now.Date.ToString(), run.Pref("MonthCardUserGetDiamondsRewardTimes"));
    }

    [Fact]
    public void TheDailyDiamondsComeOnceADay()
    {
        // A claim pref already holding today's date must block a second payout on the same day.
        PlayerRun run = Garage("BuyMonthCardTime", HourAgo,
            "MonthCardUserGetDiamondsRewardTimes", DateTime.Now.Date.ToString(), "GameData.diamondsNum", "0");
        run.Play("look");
        Assert.Equal(0, run.Number("GameData.diamondsNum"));
    }

    [Fact]
    public void AnExpiredCardGivesNoDiamonds()
    {
        // A day card bought two days ago has run out, so launch pays nothing.
        PlayerRun run = Garage("BuyDayCardTime", DateTime.Now.AddDays(-2).ToString("yyyy-MM-dd HH:mm:ss"), "GameData.diamondsNum", "0");
        run.Play("look");
        Assert.Equal(0, run.Number("GameData.diamondsNum"));
    }

    /// <summary>Loses a versus race (the car is not steered), then runs these commands on its result.</summary>
    static PlayerRun AfterAVersusLoss(params string[] commands)
    {
        // The run starts from level 8 rather than Garage's level 2, and the 40 s wait lets the
        // race end before the given commands run.
        PlayerRun run = PlayerRun.Veteran(new Dictionary<string, object> { { "GameData.currentLevelID", 8 } });
        List<string> all = new List<string> { "tap " + M + "/Bottom/MultiBtn", "wait 40" };
        all.AddRange(commands);
        run.Play(all.ToArray());
        return run;
    }

    const string Money = "Canvas/Panel/MoneyPanel(Clone)/Panel/";
    /// <summary>
    /// PayShop already includes the tap verb, so it is passed as a whole command.
    /// </summary>
    const string PayShop = "tap Canvas/Panel/MultiResultPanel(Clone)/Panel/FailRoot/ShopBtn";

    [Fact] // the "+" beside the currencies opens the diamond shop
    public void AnUnpaidDiamondPackDeliversNothing()
    {
        PlayerRun run = Garage();
        // The Pay1 pack is sent to the purchase call by name; the unpaid answer must raise the
        // failure toast and leave diamonds at 0.
        run.Play("tap " + M + "/Top/AddCurrencyBtn", "tap " + Money + "Shop/Pay1", "wait 1");
        Assert.Contains("[phone] tj.IAP.ExApi.Purchase", run.Output);
        Assert.Contains("\"name\":\"钻石180\"", run.Output);
        Assert.Contains("ShowToast 支付失败", run.Output);
        Assert.Equal(0, run.Number("GameData.diamondsNum"));
    }

    [Fact]
    public void AnUnpaidVipCardGivesNoCardAndNoDiamonds()
    {
        // An unpaid Vip2 must not write BuyMonthCardTime, the pref
        // EntitlementHoldersGetTheirDailyDiamondsOnLaunch seeds to earn daily diamonds, and Vip2
        // must still show UnGet.
        PlayerRun run = AfterAVersusLoss(PayShop, "tap " + Money + "Property/Vip2", "wait 1", "look");
        Assert.Contains("\"name\":\"月卡\"", run.Output);
        Assert.Null(run.Pref("BuyMonthCardTime"));
        Assert.Equal(0, run.Number("GameData.diamondsNum"));
        Assert.DoesNotContain("今日会员奖励", run.Output);
        Assert.Contains("Vip2  [button]\n            UnGet", run.After("look"));
    }

    [Fact] // the versus result's revive-pack popup
    public void AnUnpaidPackFromItsPopupGivesNothing()
    {
        // FuHuoBtn on the loss screen opens the pack popup; after an unpaid purchase the popup
        // stays open and neither FuHuoPackage pref is written.
        PlayerRun run = AfterAVersusLoss("tap Canvas/Panel/MultiResultPanel(Clone)/Panel/FailRoot/FuHuoBtn",
            "tap Canvas/Panel/FuHuoPanel(Clone)/Panel/BuyBtn", "wait 1", "look");
        Assert.Contains("\"name\":\"复活大礼包\"", run.Output);
        Assert.Contains("\"id\":\"pay_revive\"", run.Output);
        Assert.Contains("购买失败", run.Output);
        Assert.Null(run.Pref("FuHuoPackage"));
        Assert.Null(run.Pref("FuHuoPackageBuyTime"));
        Assert.Equal(0, run.Number("GameData.diamondsNum"));
        Assert.Contains("FuHuoPanel(Clone)", run.After("look"));
    }
}
