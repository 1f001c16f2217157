/*
 * Start and first run: the terms panel, the boot tables, the garage screen, the player
 * name, the garage tutorial, the first-race tutorial and the idle hint, run through the Player.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Drives a PlayerRun through scripted commands ("tap", "type", "drag", "wait", "look") and checks
/// its printed output, its saved prefs and the platform calls it logs. Most tests start from
/// Garage, a veteran save. The tests for the terms and for the tutorials start from a fresh
/// PlayerRun, so the terms panel is still pending. Several assertions cut Output between markers
/// such as "&gt; tap", "&gt; drag" or node names, so they depend on the order in which commands and
/// nodes are printed. CountOf counts how often a fragment occurs in such a slice.
/// </summary>
public class StartTests
{
    /// <summary>
    /// Path prefix of the main panel instance, used to address its bottom buttons.
    /// </summary>
    const string M = "Canvas/Panel/MainPanel(Clone)";

    /// <summary>A returning player past the terms, the guides and the first race.</summary>
    static PlayerRun Garage(Dictionary<string, object> prefs = null)
    {
        // Seeds level ID 2 first and then overlays the caller's prefs, so a caller that passes its
        // own currentLevelID, as the unlock theory does, replaces this default.
        Dictionary<string, object> all = new Dictionary<string, object> { { "GameData.currentLevelID", 2 } };
        // With null prefs the save holds only the default level ID.
        if (prefs != null) foreach (KeyValuePair<string, object> p in prefs) all[p.Key] = p.Value;
        return PlayerRun.Veteran(all);
    }

    [Fact]
    public void AcceptingTheTermsHidesThePanelAndSavesTheFlag()
    {
        PlayerRun run = new PlayerRun();
        run.Play("tap Canvas/FirstStart/HasRead", "tap Canvas/FirstStart/StartBtn", "look");
        // The two leading spaces match the indented node listing, so this checks the panel node
        // rather than any text that mentions it.
        Assert.DoesNotContain("  FirstStart", run.After("look"));
        Assert.Equal("1", run.Pref("FirstStart"));
    }

    [Fact]
    public void AcceptingWithoutTheToggleKeepsThePanelAndTips()
    {
        PlayerRun run = new PlayerRun();
        // HasRead is never tapped, so the toggle stays off when StartBtn is pressed.
        run.Play("tap Canvas/FirstStart/StartBtn", "look");
        Assert.Contains("  FirstStart", run.After("look"));
        Assert.Contains("需要先同意用户协议和隐私政策", run.After("look"));
        Assert.NotEqual("1", run.Pref("FirstStart"));
    }

    [Theory]
    [InlineData("AgreementBtn", "tj.APP.ExApi.UserAgreement")]
    [InlineData("PolicyBtn", "tj.APP.ExApi.PrivacyPolicy")]
    public void TheTermsLinksOpenTheDocuments(string button, string call)
    {
        PlayerRun run = new PlayerRun();
        run.Play("tap Canvas/FirstStart/" + button);
        // After("tap") limits the check to output printed after the tap command.
        Assert.Contains("[phone] " + call, run.After("tap"));
    }

    [Fact]
    public void AnAcceptedPlayerDoesNotSeeTheTermsAgain()
    {
        PlayerRun run = Garage();
        run.Play("look");
        Assert.DoesNotContain("  FirstStart", run.After("look"));
    }

    [Fact]
    public void BootFillsTheGarageFromTheTables()
    {
        // Level table: 4 slots at level 1; car table: the level-1 car costs 100; shop list from the car table.
        PlayerRun run = Garage();
        run.Play("look", "tap " + M + "/Bottom/ShopBtn", "look");
        // Checked over the whole output, so a table load failure during boot or on the shop screen
        // fails the test.
        Assert.DoesNotContain("error:", run.Output);
        Assert.Contains("SlotCount  \"1/4\"", run.Output);
        Assert.Contains("Price  \"100\"", run.Output);
        Assert.Contains("CarName  \"小白\"", run.After("look"));
    }

    [Fact]
    public void TheMainScreenShowsTheSavedMoneyAndLevel()
    {
        PlayerRun run = Garage(new Dictionary<string, object> {
            { "GameData.coinNum", "5000" }, { "GameData.diamondsNum", "7" }, { "GameData.currentUserLevel", 3 } });
        run.Play("look");
        string look = run.After("look");
        // The saved "5000" coins are shown as "5.00k", while the 7 diamonds and level 3 are shown
        // unchanged.
        Assert.Contains("CoinTxt  \"5.00k\"", look);
        Assert.Contains("Diamond  \"7\"", look);
        Assert.Contains("Level  \"3\"", look);
    }

    [Theory]
    [InlineData(29, true)]
    [InlineData(30, false)]
    public void ChallengeAndVersusUnlockAtLevel30(int level, bool locked)
    {
        PlayerRun run = Garage(new Dictionary<string, object> { { "GameData.currentLevelID", level } });
        run.Play("look");
        string look = run.After("look");
        // Slices from ChallengeBtn up to MultiBtn so "Locked" is tested only inside the challenge
        // button. If MultiBtn were printed first, the length would be negative and Substring would
        // throw.
        string challenge = look.Substring(look.IndexOf("ChallengeBtn"), look.IndexOf("MultiBtn") - look.IndexOf("ChallengeBtn"));
        Assert.Equal(locked, challenge.Contains("Locked"));
    }

    [Fact]
    public void ChallengeTicketsAreResetOnANewDay()
    {
        // A saved day long past and one remaining ticket; after one second the count must be back
        // to 3.
        PlayerRun run = Garage(new Dictionary<string, object> {
            { "GameData.currentLevelID", 30 }, { "GameData.challengTimes", 1 }, { "ChallengDayTime", "2020,1,1" } });
        run.Play("wait 1");
        Assert.Equal("3", run.Pref("GameData.challengTimes"));
    }

    [Fact]
    public void SubmittingANameSavesItAndShowsAnInterstitial()
    {
        PlayerRun run = Garage();
        run.Play("type Canvas/NamePanel/Input 车神", "tap Canvas/NamePanel/SubmitBtn");
        Assert.Equal("车神", run.Pref("PlayerName"));
        Assert.Contains("tj.ADS.ExApi.ShowNormal", run.After("tap"));
    }

    [Theory]
    [InlineData("", "名字不能为空")]
    [InlineData("我是 傻 逼", "名字包含敏感词汇")]
    public void ARejectedNameTipsAndKeepsTheSavedOne(string name, string tip)
    {
        // A saved name is set first, so the test can prove that a rejected input leaves it in
        // place.
        PlayerRun run = Garage(new Dictionary<string, object> { { "PlayerName", "老王" } });
        run.Play("type Canvas/NamePanel/Input " + name, "tap Canvas/NamePanel/SubmitBtn", "look");
        Assert.Contains(tip, run.After("look"));
        // The input field shows the saved name again after the rejection.
        Assert.Contains("[input \"老王\"]", run.After("look"));
        Assert.Equal("老王", run.Pref("PlayerName"));
    }

    [Fact]
    public void RandomNameTakesOneFromThePool()
    {
        PlayerRun run = Garage();
        run.Play("tap Canvas/NamePanel/RandomBtn");
        // The pool is read from Resources/Names.txt beside the test binaries and trimmed before
        // comparison, so stray whitespace on a line does not fail the match.
        string[] pool = File.ReadAllLines(Path.Combine(System.AppContext.BaseDirectory, "Resources", "Names.txt"));
        Assert.Contains(run.Pref("PlayerName"), pool.Select(n => n.Trim()));
    }

    [Fact]
    public void TheGarageTutorialQuickBuysThenMergesTheTwoCars()
    {
        const string guideSlot = "Canvas/GuidePanelB/Slots/Slot(Clone)";
        // IsGuide 0 makes the garage tutorial run on this veteran save.
        PlayerRun run = PlayerRun.Veteran(new Dictionary<string, object> { { "IsGuide", 0 }, { "GameData.currentLevelID", 2 } });
        run.Play("look", "tap Canvas/GuidePanelB/Anim1/QuickBuyBtn", "look",
            "drag " + guideSlot + "[1] " + guideSlot + "[0]", "wait 1", "look");
        // Only output printed before the first tap is checked, which proves the tutorial panel is
        // up at start.
        Assert.Contains("GuidePanelB", run.Output.Substring(0, run.Output.IndexOf("> tap")));
        string bought = run.Output.Substring(run.Output.IndexOf("> tap"));
        // Narrows the text to the tutorial panel listing printed between the tap and the drag, so
        // the two level-1 cars are counted there alone.
        bought = bought.Substring(bought.IndexOf("\n  GuidePanelB"), bought.IndexOf("> drag") - bought.IndexOf("\n  GuidePanelB"));
        Assert.Equal(2, CountOf(bought, "Level  \"1\""));
        Assert.InRange(run.Number("GameData.coinNum"), 900, 920); // 1000 less the 100-coin car, plus a second of income
        Assert.Equal("1", run.Pref("CarBuyCount1"));
        Assert.Equal("1", run.Pref("IsGuide"));
        // Slot 0 now holds the level-2 car made from the two level-1 cars, and the other slots are
        // empty.
        Assert.Equal("2,0,0,0", run.Pref("GameData.slots"));
        Assert.DoesNotContain("GuidePanelB", run.After("look"));
    }

    [Fact]
    public void TheGarageTutorialWaitsForTheTermsOnAFirstStart()
    {
        PlayerRun run = new PlayerRun();
        // SetPrefs on a fresh run, unlike Veteran, leaves the terms unaccepted.
        run.SetPrefs(new Dictionary<string, object> { { "GameData.currentLevelID", 2 } });
        run.Play("look", "tap Canvas/FirstStart/HasRead", "tap Canvas/FirstStart/StartBtn", "look");
        Assert.DoesNotContain("GuidePanelB", run.Output.Substring(0, run.Output.IndexOf("> tap")));
        Assert.Contains("GuidePanelB", run.After("look"));
    }

    [Fact]
    public void TheFirstRaceTutorialStartsAfterTheTerms()
    {
        PlayerRun run = new PlayerRun();
        // The waits let each tutorial step appear before its button is tapped.
        run.Play("tap Canvas/FirstStart/HasRead", "tap Canvas/FirstStart/StartBtn", "wait 1",
            "tap Canvas/GuidePanel/Anim1/PlayBtn", "wait 3", "tap Canvas/GuidePanel/Anim2/GamePlayBtn", "wait 1", "look");
        Assert.DoesNotContain("error:", run.Output);
        Assert.Contains("GamePanel(Clone)", run.After("look"));
        Assert.Contains("GameTip  \"放开手指向左走\"", run.After("look"));
    }

    [Fact]
    public void TheIdleHintPointsAtTwoEqualCars()
    {
        PlayerRun run = Garage(new Dictionary<string, object> { { "GameData.slots", "1,1,0,0" } });
        // Closes the panel under Canvas/QianDao first, then stays idle for six seconds so the hint
        // can appear.
        run.Play("tap Canvas/QianDao/Panel/Bg/CloseBtn", "wait 6", "look");
        string hint = run.After("look");
        hint = hint.Substring(hint.IndexOf("GuideCompos"));
        // The hand must be listed between GuideCompos and Effects, so only the hint's part of the
        // listing is checked.
        Assert.Contains("Hand", hint.Substring(0, hint.IndexOf("Effects")));
    }

    static int CountOf(string text, string part)
    {
        int n = 0;
        // Each search restarts one character past the previous match, so overlapping occurrences
        // are counted too.
        for (int i = text.IndexOf(part); i >= 0; i = text.IndexOf(part, i + 1)) n++;
        return n;
    }
}
