/*
 * Rewards and events: check-in, tasks, lottery, airbag, time profit, offline reward,
 * level-up, redeem codes, rating prompt and red-point badges.
 */
using System;
using System.Collections.Generic;
using Xunit;

/// <summary>
/// Each test seeds PlayerPrefs through Garage or PlayerRun.Veteran, then plays text commands such
/// as tap, wait, look, type and prefs. It then checks the printed output, numeric prefs through
/// Number and string prefs through Pref.
/// </summary>
public class RewardTests
{
    const string Main = "Canvas/Panel/MainPanel(Clone)";
    /// <summary>
    /// CheckIn, Lottery and Redeem end in a slash, so a child name such as SingleBtn can be
    /// appended directly.
    /// </summary>
    const string CheckIn = Main + "/PanelParent/Panel/Bg/";
    const string Lottery = Main + "/PanelParent/LotteryPanel(Clone)/Panel/";
    const string Redeem = "Canvas/AdManager/RedeemPanel/Bg/";

    /// <summary>
    /// Joins year, month and day with commas and no zero padding, the same shape the tests seed for
    /// QianDaoTime and CommentTime, so it can be compared with what is saved today.
    /// </summary>
    static string Today => DateTime.Now.Year + "," + DateTime.Now.Month + "," + DateTime.Now.Day;

    /// <summary>
    /// Gives a moment offset from now as a DateTime tick count in text; a negative argument gives a
    /// past moment, so Ticks(-2) is two hours ago.
    /// </summary>
    static string Ticks(double hoursFromNow) => DateTime.Now.AddHours(hoursFromNow).Ticks.ToString();

    static PlayerRun Garage(Dictionary<string, object> prefs)
    {
        // This writes into the caller's dictionary and overrides any level the caller set, which
        // is why RatingPromptAfterTheFourthWin calls PlayerRun.Veteran itself.
        prefs["GameData.currentLevelID"] = 2; // past the first-race tutorial
        return PlayerRun.Veteran(prefs);
    }

    [Theory] // day 1 of the week pays 20 diamonds, day 2 pays 30, without the ad
    [InlineData("0,0,0,0,0,0,0", 20, "1,0,0,0,0,0,0")]
    [InlineData("1,0,0,0,0,0,0", 30, "1,1,0,0,0,0,0")]
    public void CheckInPaysTodaysDiamonds(string claimed, int diamonds, string after)
    {
        // A long-past QianDaoTime leaves today unclaimed; each of the seven comma fields is one
        // day, and the claim turns the first 0 into 1.
        PlayerRun run = Garage(new Dictionary<string, object> { { "QianDao", claimed }, { "QianDaoTime", "2000,1,1" } });
        run.Play("tap " + Main + "/Bottom/QianDaoBtn", "look", "tap " + CheckIn + "SingleBtn");
        // The WatchAd toggle starts off, so SingleBtn pays the plain amount;
        // RewardedAdPaysTheDoubledCheckIn turns the toggle on and gets double.
        Assert.Contains("WatchAd  [off]", run.After("look"));
        Assert.Equal(diamonds, run.Number("GameData.diamondsNum"));
        Assert.Equal(after, run.Pref("QianDao"));
        Assert.Equal(Today, run.Pref("QianDaoTime"));
        Assert.Contains("\"id\":\"sign\"", run.Output);
    }

    [Theory] // one check-in claim a day, whichever button
    [InlineData("SingleBtn")]
    [InlineData("DoubleBtn")]
    public void CheckInRefusedWhenAlreadyClaimedToday(string button)
    {
        // A QianDaoTime equal to Today marks today as already claimed, so neither button may pay
        // or change the flags.
        PlayerRun run = Garage(new Dictionary<string, object> { { "QianDao", "1,0,0,0,0,0,0" }, { "QianDaoTime", Today } });
        run.Play("tap " + Main + "/Bottom/QianDaoBtn", "tap " + CheckIn + button, "look");
        Assert.Contains("\"今天已签到\"", run.After("look"));
        Assert.Equal(0, run.Number("GameData.diamondsNum"));
        Assert.Equal("1,0,0,0,0,0,0", run.Pref("QianDao"));
    }

    [Fact] // both daily tasks done; items share a name, so the tap reaches the last one (watch 3 ads: 5 diamonds)
    public void ClaimADailyTask()
    {
        PlayerRun run = Garage(new Dictionary<string, object>
        {
            { "missionData1", "5-1-0" }, { "missionData2", "3-1-0" }, { "missionDataSingle", Today }
        });
        run.Play("tap " + Main + "/Left/TaskBtn", "tap Canvas/Panel/TaskPanel(Clone)/Panel/TaskScroll/Content/MissionItem(Clone)/GetBtn");
        // Only the second record's last field flips from 0 to 1; the first record is left
        // unclaimed.
        Assert.Equal("3-1-1", run.Pref("missionData2"));
        Assert.Equal("5-1-0", run.Pref("missionData1"));
        Assert.Equal(5, run.Number("GameData.diamondsNum"));
        Assert.Contains("\"id\":\"everydtask12\"", run.Output);
    }

    [Fact]
    public void LotterySpinForFiveDiamonds()
    {
        // Six diamonds cover one five-diamond spin with one left over.
        PlayerRun run = Garage(new Dictionary<string, object> { { "GameData.diamondsNum", "6" } });
        // The wait of 8 lets the wheel stop, so the GetReward panel is up before the look.
        run.Play("tap " + Main + "/Bottom/LuckyBtn", "tap " + Lottery + "RewardBtn", "wait 8", "look",
            "tap " + Main + "/PanelParent/LotteryPanel(Clone)/GetReward/Root/GetBtn", "wait 1", "tap " + Lottery + "CloseBtn", "look");
        Assert.Contains("\"id\":\"diaturnz\"", run.Output);
        Assert.Contains("GetReward", run.After("wait 8"));
        Assert.DoesNotContain("LotteryPanel", run.After("look"));
        // A spin takes 6 − 5, leaving 1; if the wheel lands on the 20-diamond prize the total is 1
        // + 20 = 21.
        Assert.True(run.Number("GameData.diamondsNum") is 1 or 21); // 20 diamonds is one of the prizes
    }

    [Theory]
    [InlineData("RewardBtn", 4, 3, "钻石不足")]
    [InlineData("DoubleBtn", 0, 0, "免费次数不足")]
    public void LotteryRefusedWithoutDiamondsOrFreeSpins(string button, int diamonds, int free, string tip)
    {
        // Four diamonds is one short of the five a paid spin needs, and the free button's row has
        // zero free spins. A refill time two hours ahead keeps a free spin from being restored
        // during the run.
        PlayerRun run = Garage(new Dictionary<string, object>
        {
            { "GameData.diamondsNum", diamonds.ToString() }, { "GameData.freeLotteryCount", free }, { "GameData.restorefreeTime", Ticks(2) }
        });
        run.Play("tap " + Main + "/Bottom/LuckyBtn", "tap " + Lottery + button, "look");
        Assert.Contains("\"" + tip + "\"", run.After("look"));
        // The balance is unchanged and no reward panel appears, so a refused spin takes nothing.
        Assert.Equal(diamonds, run.Number("GameData.diamondsNum"));
        Assert.DoesNotContain("GetReward", run.After("look"));
    }

    [Theory] // the bag pops up after 60 s; its gift costs 3 diamonds
    [InlineData(6, 3, "diaairz")]
    [InlineData(2, 2, "钻石不足")]
    public void AirbagGiftForThreeDiamonds(int diamonds, int left, string sign)
    {
        // With 6 diamonds the gift leaves 6 − 3 = 3 and prints the diaairz event; with 2 the
        // balance stays 2 and the tip text is printed instead.
        PlayerRun run = Garage(new Dictionary<string, object> { { "GameData.diamondsNum", diamonds.ToString() } });
        // Waiting 65 s passes the 60 s at which the bag appears, with a few seconds of margin.
        run.Play("wait 65", "tap " + Main + "/AirBag", "wait 1", "tap Canvas/Panel/AirBagPanel(Clone)/Panel/RewardBtn", "look");
        // The findairz event is expected in both rows, whether the gift is then paid or refused.
        Assert.Contains("\"id\":\"findairz\"", run.Output);
        Assert.Contains(sign, run.Output);
        Assert.Equal(left, run.Number("GameData.diamondsNum"));
    }

    [Fact]
    public void TimeProfitGivesHalfAnHourOfIncomeAfterAnAd()
    {
        // Level 3 sets the income rate behind the 1.80k shown, which is 1800 coins.
        PlayerRun run = Garage(new Dictionary<string, object> { { "GameData.currentUserLevel", 3 } });
        run.Play("wait 3", "tap " + Main + "/ThreeRewardBtn", "wait 1", "look", "tap Canvas/Panel/RewardPanel(Clone)/Panel/GetBtn");
        Assert.Contains("tj.ADS.ExApi.ShowReward", run.Output);
        Assert.Contains("Reward  \"1.80k\"", run.After("look"));
        // RedeemACoinCode shows a plain run starts at 1000 coins, and the "at least" comparison
        // leaves room for income earned during the waits.
        Assert.True(run.Number("GameData.coinNum") >= 1000 + 1800);
    }

    [Theory] // two hours away pays; five minutes away shows nothing
    [InlineData(-2, true)]
    [InlineData(-0.08, false)]
    public void OfflineRewardOnReturn(double hours, bool paid)
    {
        // Minus 0.08 h is about five minutes. Two level-5 cars give the income that the
        // over-100000 check measures the payout against.
        PlayerRun run = Garage(new Dictionary<string, object> { { "GameData.lastTime", Ticks(hours) }, { "GameData.slots", "5,5,0,0" } });
        run.Play("wait 3", "look", "tap Canvas/Panel/OfflineRewardPanel(Clone)/Panel/RewardBtn");
        // The panel line must appear at this indentation in the look tree only when the absence
        // was long enough.
        Assert.Equal(paid, run.After("look").Contains("\n    OfflineRewardPanel(Clone)"));
        // Only a paid return pushes the coins past 100000.
        Assert.Equal(paid, run.Number("GameData.coinNum") > 100000);
    }

    [Fact] // a merge (here by auto-compose) fills the exp bar to level 2: 1000 coins, 6 diamonds
    public void LevelUpRewardAfterAMerge()
    {
        // Two level-1 cars can merge, and 4 exp already held lets the merge's exp reach level 2.
        PlayerRun run = Garage(new Dictionary<string, object> { { "GameData.slots", "1,1,0,0" }, { "GameData.currentUserHadExp", 4 } });
        run.Play("tap " + Main + "/Right/AutoComposeBtn", "wait 5", "tap Canvas/Panel/LevelUpPanel(Clone)/Panel/RewardBtn");
        Assert.Equal(2, run.Number("GameData.currentUserLevel"));
        Assert.Equal(6, run.Number("GameData.diamondsNum"));
        Assert.Contains("\"id\":\"person_level\"", run.Output);
    }

    [Fact]
    public void RedeemACoinCode()
    {
        PlayerRun run = Garage(new Dictionary<string, object>());
        run.Play("tap " + Main + "/Left/RedeemBtn", "type " + Redeem + "Input AQMPY123456", "tap " + Redeem + "RedeemBtn", "look");
        Assert.Contains("\"恭喜获得10K金币\"", run.After("look"));
        // The expected 11000 is 1000 starting coins plus 10000 from the code, compared at
        // precision 0.
        Assert.Equal(11000, run.Number("GameData.coinNum"), 0);
        // The pref goes from unset to "ynn" once the code is accepted.
        Assert.Equal("ynn", run.Pref("REDEEM"));
    }

    /// <summary>
    /// The rows are an empty field, a code one character shorter than the accepted AQMPY123456, one
    /// with a different first letter, and one ending in a letter. The last row is a well-formed
    /// code that the seeded REDEEM value "nyn" refuses with its own tip.
    /// </summary>
    [Theory]
    [InlineData("", "兑换码不能为空")]
    [InlineData("AQMPY12345", "无效的兑换码")]
    [InlineData("ZQMPY123456", "无效的兑换码")]
    [InlineData("BQMPY12345x", "无效的兑换码")]
    [InlineData("BQMPY999999", "该兑换码已失效")]
    public void RedeemRefusesBadOrUsedCodes(string code, string tip)
    {
        PlayerRun run = Garage(new Dictionary<string, object> { { "REDEEM", "nyn" } });
        // Trim drops the trailing space left when the code is empty, so that row types nothing
        // after the field path.
        run.Play("tap " + Main + "/Left/RedeemBtn", ("type " + Redeem + "Input " + code).Trim(), "tap " + Redeem + "RedeemBtn", "look");
        Assert.Contains("\"" + tip + "\"", run.After("look"));
        Assert.Equal(0, run.Number("GameData.diamondsNum"));
        // A refusal leaves the REDEEM flags as seeded.
        Assert.Equal("nyn", run.Pref("REDEEM"));
    }

    [Fact] // on a day that allows it, the 4th won level brings the rating prompt; rating pays 5 diamonds
    public void RatingPromptAfterTheFourthWin()
    {
        // PlayerRun.Veteran is called directly because Garage would force level 2, while
        // WinFromLevel3 plays from level 3.
        PlayerRun run = PlayerRun.Veteran(new Dictionary<string, object>
        {
            { "GameData.currentLevelID", 3 }, { "TodayIsComment", 1 }, { "CommentTime", "2000,1,1" }
        });
        run.Seed = 1;
        List<string> commands = RaceTests.WinFromLevel3(4);
        // The added commands follow the four wins: a look to see the prompt, prefs to print the
        // balance before rating, the tap on CommitBtn, and looks around a 1 s wait to see the
        // panel close.
        commands.AddRange(new[] { "look", "prefs", "tap Canvas/AdManager/CommitPanel/Bg/CommitBtn", "look", "wait 1", "look" });
        run.Play(commands.ToArray());
        // The prompt text starts at the first look command, which comes right after the wins.
        string prompt = run.Output.Substring(run.Output.IndexOf("> look"));
        // Cutting at the prefs command limits this check to that first look's tree.
        Assert.Contains("CommitPanel\n      Bg\n        CommitBtn", prompt.Substring(0, prompt.IndexOf("> prefs")));
        Assert.Contains("market://details?id=", run.After("tap Canvas/AdManager"));
        Assert.Contains("\"恭喜获得5钻石\"", run.After("tap Canvas/AdManager"));
        Assert.DoesNotContain("CommitBtn", run.After("look"));
        Assert.Equal(Today, run.Pref("CommentTime"));
        // This reads the diamond count that the prefs command printed, up to the line end; if it
        // printed 12, the final count must be 17.
        string before = prompt.Substring(prompt.IndexOf("GameData.diamondsNum = ") + "GameData.diamondsNum = ".Length);
        Assert.Equal(double.Parse(before.Substring(0, before.IndexOf('\n'))) + 5, run.Number("GameData.diamondsNum"));
    }

    [Theory] // the lottery dot shows while free spins are left, or once the 8 h refill is due
    [InlineData(3, 2.0, true)]
    [InlineData(0, 2.0, false)]
    [InlineData(0, -1.0, true)]
    public void LotteryRedPointFollowsFreeSpins(int free, double refillInHours, bool dot)
    {
        PlayerRun run = Garage(new Dictionary<string, object>
        {
            { "GameData.freeLotteryCount", free }, { "GameData.restorefreeTime", Ticks(refillInHours) }
        });
        run.Play("wait 1", "look");
        // The dot is detected as the Free node right under LuckyBtn in the look tree.
        Assert.Equal(dot, run.After("look").Contains("LuckyBtn  [button]\n          Free"));
    }
}
