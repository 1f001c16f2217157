/// <summary>
/// Contract for data records: a read-only UID and a PostLoad method to implement.
/// </summary>
public interface BaseData
{
    int UID
    {
        get;
    }
    void PostLoad();
}
