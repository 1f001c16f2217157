using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public enum PanelType
{
    MainPanel, Setting, DialogPanel, SlotPanel, ShopPanel,PlayerItem,
    GunSelectPanel, GoodPropPanel,NotEnoughtCarUIPanel, MergeGuide,BottleSliderUi,
    LoadingPanel,OfflineProfitPanel,TimePropPanel,BindPanel,TaskPanel,TryCarPanel,RefreshWarcarPanel,LaunchPanel,RotaryPanel, RotaryAddTurnPanel
}
