/*
 * Racing modes: normal levels, steering, crash and fail paths, trial car, versus,
 * challenge mode and its tickets. Levels 3 to 6 are won by replaying the holds and releases a
 * driver that read the car's position found; the other tests let the car leave the road.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class RaceTests
{
    const string Main = "Canvas/Panel/MainPanel(Clone)";
    const string Start = "tap " + Main + "/Bottom/StartBtn";

    static string Today => DateTime.Now.Year + "," + DateTime.Now.Month + "," + DateTime.Now.Day;

    static PlayerRun AtLevel(int level, Dictionary<string, object> more = null)
    {
        Dictionary<string, object> prefs = new Dictionary<string, object> { { "GameData.currentLevelID", level } };
        if (more != null)
        {
            foreach (KeyValuePair<string, object> pair in more) prefs[pair.Key] = pair.Value;
        }
        return PlayerRun.Veteran(prefs);
    }

    // Frames after the start tap at which to hold, release and hold again to win levels 3, 4, 5, 6.
    static readonly int[][] Steering = { new[] { 288, 508, 728 }, new[] { 286, 544, 802 }, new[] { 285, 464, 759 }, new[] { 284, 500, 666 } };

    static string Frames(int n) => "wait " + (n / 60f).ToString("0.#####", System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>Commands that win this many levels in a row from level 3, claiming each reward but the last.</summary>
    public static List<string> WinFromLevel3(int count)
    {
        List<string> commands = new List<string>();
        for (int i = 0; i < count; i++)
        {
            int[] f = Steering[i];
            if (i > 0) commands.AddRange(new[] { "tap Canvas/Panel/ResultPanel(Clone)/Panel/RewardBtn", "wait 1" });
            commands.AddRange(new[] { Start, Frames(f[0]), "hold", Frames(f[1] - f[0] - 1), "release",
                Frames(f[2] - f[1] - 1), "hold", "wait 12", "release" });
        }
        return commands;
    }

    [Fact] // steered to the end, level 3 is won: its 5 diamonds, and level 4 is saved
    public void SteeringToTheEndWinsTheLevel()
    {
        PlayerRun run = AtLevel(3);
        run.Seed = 1;
        List<string> commands = WinFromLevel3(1);
        commands.AddRange(new[] { "look", "tap Canvas/Panel/ResultPanel(Clone)/Panel/RewardBtn", "wait 1", "look" });
        run.Play(commands.ToArray());
        Assert.Contains("LevelFinish {\"id\":\"level3\"", run.Output);
        string result = run.Output.Substring(run.Output.IndexOf("> look"));
        Assert.Contains("Victory", result.Substring(0, result.IndexOf("> tap")));
        Assert.Contains("Txt  \"x5\"", result.Substring(0, result.IndexOf("> tap")));
        Assert.DoesNotContain("ResultPanel(Clone)", run.After("look"));
        Assert.Contains("StartBtn  [button]", run.After("look"));
        Assert.Equal(4, run.Number("GameData.currentLevelID"));
        Assert.Equal(5, run.Number("GameData.diamondsNum"));
    }

    [Fact]
    public void StartButtonBuildsTheLevelAndCountsDown()
    {
        PlayerRun run = AtLevel(3);
        run.Play(Start, "look");
        Assert.Contains("tj.GSA.ExApi.LevelStart {\"id\":\"level3\"", run.Output);
        Assert.Contains("\"id\":\"game_start\"", run.Output);
        Assert.Contains("GamePanel(Clone)", run.After("look"));
        Assert.Contains("Timer  \"3\"", run.After("look"));
    }

    [Fact] // a crash offers to continue (the button answers the screen's release); the ad puts the car back
    public void CrashOffersToContinueAfterAnAd()
    {
        PlayerRun run = AtLevel(6);
        run.Play(Start, "wait 8", "look", "hold", "release", "wait 1");
        Assert.Contains("ContinueBtn  [button]", run.After("look"));
        Assert.Contains("tj.ADS.ExApi.ShowReward", run.After("release"));
        Assert.Contains("继续游戏", run.After("release"));
        Assert.DoesNotContain("LevelFail", run.Output);
    }

    [Fact] // a continue offer left to run out ends the race
    public void CrashNotContinuedGoesToTheFailResult()
    {
        PlayerRun run = AtLevel(6);
        run.Play(Start, "wait 40", "look");
        string look = run.After("look");
        Assert.Contains("ResultPanel(Clone)", look);
        Assert.Contains("Fail", look);
        Assert.Contains("LevelFail {\"id\":\"level6\"", run.Output);
        Assert.Equal(6, run.Number("GameData.currentLevelID"));
    }

    [Fact]
    public void HomeAfterAFailReturnsToTheGarage()
    {
        PlayerRun run = AtLevel(3);
        run.Play(Start, "wait 40", "look", "tap Canvas/Panel/ResultPanel(Clone)/Panel/MainBtn", "wait 1", "look");
        Assert.DoesNotContain("RewardBtn", run.After("wait 40").Substring(0, run.After("wait 40").IndexOf("> tap")));
        string look = run.After("look");
        Assert.DoesNotContain("ResultPanel(Clone)", look);
        Assert.Contains("StartBtn  [button]", look);
        Assert.Equal(1, run.Number("FailCount"));
    }

    [Theory] // after two fails a stronger car is offered for 5 diamonds
    [InlineData(7, 2, true)]
    [InlineData(4, 4, false)]
    public void TrialCarOfferedAfterTwoFails(int diamonds, int left, bool trying)
    {
        PlayerRun run = AtLevel(3, new Dictionary<string, object> { { "GameData.diamondsNum", diamonds.ToString() } });
        run.Play(Start, "wait 40", "tap Canvas/Panel/ResultPanel(Clone)/Panel/MainBtn", "wait 1",
            Start, "wait 40", "look",
            "tap Canvas/Panel/TryCarPanel(Clone)/Bg/Panel/BuyBtn");
        Assert.Contains("\"id\":\"trigger_try\"", run.Output);
        Assert.Contains("Tip  \"操控+", run.After("look"));
        Assert.Equal(left, run.Number("GameData.diamondsNum"));
        Assert.Equal(trying, run.Output.Contains("\"id\":\"dio_try\""));
    }

    [Fact]
    public void VersusCrashShowsTheVersusFailResult()
    {
        PlayerRun run = AtLevel(8);
        run.Play("tap " + Main + "/Bottom/MultiBtn", "wait 40", "look");
        Assert.Contains("\"id\":\"multi_play\"", run.Output);
        Assert.Contains("\"id\":\"multi_end\"", run.Output);
        string look = run.After("look");
        Assert.Contains("MultiResultPanel(Clone)", look);
        Assert.Contains("Txt  \"x0\"", look);
        Assert.Equal(1, run.Number("FailCount"));
        Assert.Equal(8, run.Number("GameData.currentLevelID"));
    }

    [Fact] // left during the countdown (the race goes on behind the dialog, so a later leave can crash first)
    public void LeavingAVersusRaceCountsAsALoss()
    {
        PlayerRun run = AtLevel(8, new Dictionary<string, object> { { "SuccessCount", 1 } });
        run.Play("tap " + Main + "/Bottom/MultiBtn", "wait 1", "tap Canvas/Panel/GamePanel(Clone)/MultiCloseBtn",
            "tap Canvas/Panel/GamePanel(Clone)/MultiPanel/Panel/OkBtn", "wait 1", "look");
        Assert.Equal(1, run.Number("FailCount"));
        Assert.Equal(0, run.Number("SuccessCount"));
        Assert.Contains("LevelFail {\"id\":\"level8\"", run.Output);
        Assert.DoesNotContain("MultiCloseBtn", run.After("look"));
    }

    [Fact]
    public void ChallengeUsesATicketAndRecordsTheDistance()
    {
        PlayerRun run = AtLevel(30);
        run.Play("tap " + Main + "/Bottom/ChallengeBtn", "wait 40", "look");
        Assert.Contains("\"id\":\"cha_start\"", run.Output);
        Assert.Contains("\"id\":\"cha_end\"", run.Output);
        Assert.Contains("ClgResultPanel(Clone)", run.After("look"));
        Assert.Equal(2, run.Number("GameData.challengTimes"));
        Assert.True(run.Number("ChallengDistance") > 0);
        Assert.DoesNotContain("ArgumentNullException", run.Output); // the online parameters it reads are there
    }

    [Theory] // challenge mode is locked below level 30; no tickets opens the ticket shop
    [InlineData(29, 3, "暂未解锁")]
    [InlineData(30, 0, "BuyClgTimesPanel(Clone)")]
    public void ChallengeRefusedWhenLockedOrOutOfTickets(int level, int tickets, string shown)
    {
        PlayerRun run = AtLevel(level, new Dictionary<string, object> { { "GameData.challengTimes", tickets }, { "ChallengDayTime", Today } });
        run.Play("tap " + Main + "/Bottom/ChallengeBtn", "look");
        Assert.Contains(shown, run.After("look"));
        Assert.DoesNotContain("cha_start", run.Output);
        Assert.Equal(tickets, run.Number("GameData.challengTimes"));
    }

    [Theory]
    [InlineData(12, 2, 1, "购买成功")]
    [InlineData(9, 9, 0, "钻石不足")]
    public void BuyAChallengeTicketForTenDiamonds(int diamonds, int left, int tickets, string tip)
    {
        PlayerRun run = AtLevel(30, new Dictionary<string, object>
        {
            { "GameData.challengTimes", 0 }, { "ChallengDayTime", Today }, { "GameData.diamondsNum", diamonds.ToString() }
        });
        run.Play("tap " + Main + "/Bottom/ChallengeBtn", "tap Canvas/Panel/BuyClgTimesPanel(Clone)/Panel/BuyBtn", "look");
        Assert.Contains("\"" + tip + "\"", run.After("look"));
        Assert.Equal(left, run.Number("GameData.diamondsNum"));
        Assert.Equal(tickets, run.Number("GameData.challengTimes"));
    }
}
