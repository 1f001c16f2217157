/// <summary>
/// Static shortcut so callers write Tables.Find&lt;itemData&gt;(id) instead of naming
/// Table&lt;itemData&gt;, with each call forwarded unchanged to that type's storage.
/// </summary>
public static class Tables
{
    public static T Find<T>(int id) where T : BaseData
    {
        return Table<T>.Find(id);
    }

    public static int GetRowCount<T>() where T : BaseData
    {
        return Table<T>.GetRowCount();
    }

    public static T GetRow<T>(int row) where T : BaseData
    {
        return Table<T>.GetRow(row);
    }

    public static int FindRow<T>(int id) where T : BaseData
    {
        return Table<T>.FindRow(id);
    }
}
