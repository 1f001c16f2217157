/*
 * The one purchase the phone stand-in is told to answer paid: the game runs
 * in this process so the test can set PhoneSdk.Billing.PayOverride, and drives it with the
 * Player's own commands.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[CollectionDefinition("InProcess", DisableParallelization = true)]
public class InProcessCollection { }

[Collection("InProcess")]
public class PaidPurchaseTests : IDisposable
{
    [Fact] // a versus loss opens the pay shop; the 30-diamond pack, paid, is delivered and saved
    public void PaidDiamondPackIsDelivered()
    {
        string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        File.WriteAllText(Path.Combine(data, PlayerRun.PrefsFileName),
            "{\"FirstStart\":1,\"IsGuide\":1,\"GameData.currentLevelID\":8,\"GameData.diamondsNum\":\"5\"}");
        Scene.Start(data);
        string bought = null;
        PhoneSdk.Billing.PayOverride = product => { bought = product; return true; };

        Program.Run("tap Canvas/Panel/MainPanel(Clone)/Bottom/MultiBtn");
        Program.Run("wait 40");
        Program.Run("tap Canvas/Panel/MultiResultPanel(Clone)/Panel/FailRoot/ShopBtn");
        Program.Run("tap Canvas/Panel/MoneyPanel(Clone)/Panel/Shop/Pay0");
        Program.Run("wait 1");

        Assert.Contains("钻石30", bought);
        Assert.Equal(35m, GameData.Instance.diamondsNum);
        Engine.Quit(); // the game saves on quit
        Assert.Equal("35", PlayerPrefs.GetString("GameData.diamondsNum"));
    }

    public void Dispose()
    {
        Engine.Reset();
        PhoneSdk.Phone.Reset();
    }
}
