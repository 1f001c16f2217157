/*
 * Loads every data table when this component wakes, so the static tables are filled before other
 * components' Start methods read them.
 */
using UnityEngine;

public class TableLoader : MonoBehaviour
{
    /// <summary>
    /// T2 must be the asset type whose values list holds rows of T.
    /// </summary>
    public static void LoadTable<T, T2>() where T : BaseData where T2 : Table2<T>, new()
    {
        Table<T>.Load<T2>();
    }
    void Awake()
    {

        LoadTable<ADCarsData, ADCarsDataObj>();
        LoadTable<FreeCarsData, FreeCarsDataObj>();
        LoadTable<FreeCarsLevelUpData, FreeCarsLevelUpDataObj>();
        LoadTable<gridData, gridDataObj>();
        LoadTable<gridgroupData, gridgroupDataObj>();
        LoadTable<gridresData, gridresDataObj>();
        LoadTable<itemData, itemDataObj>();
        LoadTable<missionsData, missionsDataObj>();
        LoadTable<offlinerewardData, offlinerewardDataObj>();
        LoadTable<scenecolorData, scenecolorDataObj>();
        LoadTable<roadData, roadDataObj>();

    }

}
