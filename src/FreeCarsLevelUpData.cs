/// <summary>
/// Serializable table row of level-adjust values, with minus_level used as UID.
/// </summary>
[System.Serializable]
public class FreeCarsLevelUpData : BaseData
{
    public int minus_level;	//随机等级减
    public int freelevelup_chance;	//比重
    public int plus_level;	//随机等级正


    public int UID{	get{ return minus_level;}}

    public void PostLoad ()
    {
    }
}
