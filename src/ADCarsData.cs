[System.Serializable]
public class ADCarsData : BaseData
{
    public int id;	//id
    public int random_level_01;	//随机等级1
    public int random_weight_01;	//比重值1
    public int random_level_02;	//随机等级2
    public int random_weight_02;	//比重值2
    public int random_level_03;	//随机等级3
    public int random_weight_03;	//比重值3
    public int random_level_04;	//随机等级4
    public int random_weight_04;	//比重值4
    public int random_level_05;	//随机等级5
    public int random_weight_05;	//比重值5


    public int UID{	get{ return id;}}

    public void PostLoad ()
    {
    }
}
