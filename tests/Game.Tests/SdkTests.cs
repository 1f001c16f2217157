/*
 * Ads, purchases, analytics and config, settings and misc, seen through the
 * "[phone]" lines the phone stand-in prints and the saved PlayerPrefs. The phone answers every ad
 * as watched and every purchase as unpaid.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class SdkTests
{
    const string Main = "Canvas/Panel/MainPanel(Clone)";

    static PlayerRun Garage(Dictionary<string, object> prefs = null)
    {
        prefs = prefs ?? new Dictionary<string, object>();
        prefs["GameData.currentLevelID"] = 2; // past the first-race tutorial
        return PlayerRun.Veteran(prefs);
    }

    [Fact] // with "watch ad" turned on (the toggle starts off), day 2's 30 doubles
    public void RewardedAdPaysTheDoubledCheckIn()
    {
        PlayerRun run = Garage(new Dictionary<string, object> { { "QianDao", "1,0,0,0,0,0,0" }, { "QianDaoTime", "2000,1,1" } });
        string bg = "tap " + Main + "/PanelParent/Panel/Bg/";
        run.Play("tap " + Main + "/Bottom/QianDaoBtn", bg + "WatchAd", bg + "SingleBtn", "wait 1");
        Assert.Contains("[phone] tj.ADS.ExApi.ShowReward", run.Output);
        Assert.Equal(60, run.Number("GameData.diamondsNum"));
        Assert.Equal("1-0-0", run.Pref("missionData2")); // the "watch 3 ads" task counts it
    }

    [Fact]
    public void RandomNameShowsAnInterstitial()
    {
        PlayerRun run = Garage();
        run.Play("tap Canvas/NamePanel/RandomBtn", "wait 1");
        Assert.Contains("[phone] tj.ADS.ExApi.ShowNormal", run.Output);
    }

    [Theory] // the interstitial's pacing on a result: none before level 5, then every 2nd result
    [InlineData(3, "最少5关开始展示广告")]
    [InlineData(6, "每2关展示一次广告")]
    public void ResultInterstitialPacing(int level, string reason)
    {
        PlayerRun run = PlayerRun.Veteran(new Dictionary<string, object> { { "GameData.currentLevelID", level } });
        run.Play("tap " + Main + "/Bottom/StartBtn", "wait 40");
        Assert.Contains(reason, run.Output);
        Assert.DoesNotContain("tj.ADS.ExApi.ShowNormal", run.Output);
    }

    [Fact] // the interstitial's remote pacing: the online parameter InsertAbt (a JSON text) moves the start to level 3, every result
    public void RemotePacingFromTheOnlineParameters()
    {
        PlayerRun run = PlayerRun.Veteran(new Dictionary<string, object> { { "GameData.currentLevelID", 3 } });
        run.SetPhone("""{"config":{"ad":"on","onlineParam":"[{\"key\":\"InsertAbt\",\"value\":\"{\\\"cdSeconds\\\":\\\"0\\\",\\\"percent\\\":\\\"100\\\",\\\"maxTimes\\\":\\\"99\\\",\\\"startLevel\\\":\\\"3\\\",\\\"interval\\\":\\\"1\\\"}\"}]"}}""");
        run.Play("tap " + Main + "/Bottom/StartBtn", "wait 40");
        Assert.Contains("startLevel:3", run.Output);
        Assert.Contains("[phone] tj.ADS.ExApi.ShowNormal", run.After("wait 40"));
    }

    [Fact]
    public void PopupShowsTheBannerAndClosingRemovesIt()
    {
        PlayerRun run = Garage();
        run.Play("tap " + Main + "/Left/TaskBtn", "tap Canvas/Panel/TaskPanel(Clone)/Panel/CloseBtn", "wait 1");
        Assert.Contains("[phone] tj.ADS.ExApi.ShowBanner", run.After("tap " + Main + "/Left/TaskBtn"));
        Assert.Contains("[phone] tj.ADS.ExApi.RemoveBanner", run.After("tap Canvas/Panel/TaskPanel(Clone)/Panel/CloseBtn"));
    }

    [Fact] // on channel oppo: with a full garage, a car sold just before 190 s leaves the slot the ad box takes
    public void OppoAdBoxShowsANativeAdAndATapSendsAdNew()
    {
        PlayerRun run = Garage(new Dictionary<string, object> { { "GameData.slots", "2,2,2,2,2,2,2,2,2,2,2,2" }, { "GameData.maxCarLevel", 2 } });
        run.SetPhone("""{"channel":"oppo"}""");
        run.Play("tap Canvas/QianDao/Panel/Bg/CloseBtn", "wait 185",
            "drag " + Main + "/SlotPanel/Slot(Clone)[11] " + Main + "/SlotPanel/Trash", "wait 6", "look",
            "tap " + Main + "/SlotPanel/Slot(Clone)[0]/ADBox");
        string look = run.After("look");
        Assert.Matches("Slot\\(Clone\\)\n(.*\n){3} *ADBox  \\[button\\]", look);
        Assert.Contains("Title  \"Ad 1\"", look);
        string tap = run.After("tap " + Main + "/SlotPanel/Slot(Clone)[0]/ADBox");
        Assert.Contains("[phone] tj.sdk.oppo.mobad.Act.ClickNativeCustom native-1", tap);
        Assert.Contains("[phone] tj.GSA.ExApi.Event {\"id\":\"AD_new\"", tap);
    }

    [Fact] // boot analytics, and the config sync's answer coming back through the bridge
    public void BootSendsAnalyticsAndTheBridgeDeliversAnswers()
    {
        PlayerRun run = Garage();
        run.Play("wait 1");
        Assert.Contains("[phone] tj.log.Api.Event unity_BeforeSceneLoad", run.Output);
        Assert.Contains("[phone] tj.log.Api.Event unity_AfterSceneLoad", run.Output);
        Assert.Contains("ExternCallback = ", run.Output);
        Assert.Contains(" - Complete - ", run.Output);
    }

    [Fact] // with no settings file, remote config arrives with ads on; the channel reaches ReYun's install
    public void RemoteConfigTurnsAdsOnAndTheChannelIsReported()
    {
        PlayerRun run = Garage();
        run.Play("wait 1");
        Assert.Contains("redsystem_OnCallback = {\"ad\":\"on\",", run.Output);
        Assert.Contains("[phone] tj.APP.ExApi.Channel", run.Output);
        Assert.Contains("\"channelid\":\"com.example.cargame-google\"", run.Output);
    }

    [Fact] // a config answer with ads off hides the auto-compose ad button; its test price is what a purchase sends
    public void RemoteConfigWithAdsOffAndATestPrice()
    {
        PlayerRun run = PlayerRun.Veteran(new Dictionary<string, object> { { "GameData.currentLevelID", 8 } });
        run.SetPhone("""{"config":{"ad":"off","test":"{\"mode\":\"on\",\"price\":\"0.01\"}"}}""");
        run.Play("look", "tap " + Main + "/Bottom/MultiBtn", "wait 40", "tap Canvas/Panel/MultiResultPanel(Clone)/Panel/FailRoot/ShopBtn",
            "tap Canvas/Panel/MoneyPanel(Clone)/Panel/Shop/Pay0", "wait 1");
        string look = run.After("look").Substring(0, run.After("look").IndexOf("> tap"));
        Assert.Contains("CritBtn", look);
        Assert.DoesNotContain("AutoComposeBtn", look);
        Assert.Matches("\\[phone\\] tj.IAP.ExApi.Purchase .*\"name\":\"钻石30\".*\"price\":0.01,", run.Output);
        Assert.Equal(0, run.Number("GameData.diamondsNum"));
    }

    [Fact] // the promo server is unreachable here: no promo is shown or opened, no error is thrown, and the game goes on
    public void UnreachablePromoServerShowsNoPromo()
    {
        PlayerRun run = Garage();
        run.Play("wait 3", "tap " + Main + "/Bottom/ShopBtn", "look");
        Assert.Contains("Cannot connect to destination host", run.Output);
        Assert.DoesNotContain("NullReferenceException", run.Output);
        Assert.DoesNotContain("Promo", run.After("look"));
        Assert.DoesNotContain("LoadUrl", run.Output);
        Assert.Contains("ShopPanel(Clone)", run.After("look"));
    }

    [Theory]
    [InlineData("SoundToggle", "GameData.SoundOpen", "GameData.MusicOpen")]
    [InlineData("MusicToggle", "GameData.MusicOpen", "GameData.SoundOpen")]
    public void SettingsToggleTurnsOneKindOfSoundOff(string toggle, string off, string on)
    {
        PlayerRun run = Garage();
        run.Play("tap " + Main + "/Left/SettingBtn", "tap Canvas/Panel/SettingPanel(Clone)/Root/" + toggle, "look");
        Assert.Contains(toggle + "  [off]", run.After("look"));
        Assert.Equal(1, run.Number(off)); // OpenOrClose.Close
        Assert.Equal(0, run.Number(on));
    }

    [Fact]
    public void FastSpeedInfoPanelOpens()
    {
        PlayerRun run = Garage();
        run.Play("tap " + Main + "/Right/FastSpeedBtn", "look");
        Assert.Contains("FastSpeedPanel(Clone)", run.After("look"));
    }

    [Fact] // developer keys: K adds a slot, C places a copy of the highest car
    public void DeveloperKeysAddASlotAndACar()
    {
        PlayerRun run = Garage();
        run.Play("key K", "key C", "look");
        Assert.Contains("SlotCount  \"2/5\"", run.After("look"));
        string[] slots = run.Pref("GameData.slots").Split(',');
        Assert.Equal(5, slots.Length);
        Assert.Equal(2, Array.FindAll(slots, s => s == "1").Length);
    }
}
