/*
 * Serializable weather kinds, and one identifier for every menu or popup panel in the game.
 */
using System;

[Serializable]
public enum WeatherType
{
    normal, night, rain, snow, wind
}

/// <summary>
/// Values are numbered from 0 in declaration order, so inserting a member mid-list shifts every
/// later value stored as a number.
/// </summary>
public enum PanelType
{
    MainPanel,
    GamePanel,
    SettingPanel,
    ShopPanel,
    FastSpeedPanel,
    TaskPanel,
    LuckPanel,
    TimePropPanel,
    CurrencyPanel,
    LevelUpPanel,
    NewCarPanel,
    UpSpeedPanel,
    ResultPanel,
    OfflineRewardPanel,
    LotteryPanel,
    AirBagPanel,
    UpgradeCarPanel,
    SelectCarPanel,
    ClgResultPanel,
    BuyClgTimesPanel,
    MultiResultPanel,
    TryCarPanel,
    CritPanel,
    CritMechinePanel,
    SuperAirPanel,
    PayPanel,
    MoneyPanel,
    OutPutPanel,
    FirstBuyPanel,
    PayTryCarPanel,
    FuHuoPanel,
    OnVocationPackage,
    SuperPackage,
    NewPackagePanel,
    RewardPanel,
}
