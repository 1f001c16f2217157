[System.Serializable]
public class gridData : BaseData
{
    public int id;	//id
    public int resId;	//资源标识ID
    public int dir;	//转向
    public int align;	//对齐方式
    public int length;	//长度
    public int width;	//宽度
    public int height;	//高度
    public float liftHeight;	//飞行高度
    public int block;	//是否占块


    public int UID{	get{ return id;}}
    public gridresData  m_gridresData;	//资源

    public void InitgridresData()
    {
        m_gridresData = Table<gridresData>.Find(resId);
    }


    public void PostLoad ()
    {
    }
}
