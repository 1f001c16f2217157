/*
 * Holds each data table in memory and builds tables from tab-separated text. Table<T> keeps static
 * storage per row type, so every T has its own list and UID index. Its Load fills them from a
 * Table2 asset in Resources named after the asset type. Table2<T> parses text into row objects by
 * matching header names with public fields, and lookups go by UID through the index or by row
 * position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Table<T> : ScriptableObject where T : BaseData
{
    /// <summary>
    /// Maps a row's UID to its position in values, and both are cleared and rebuilt together on
    /// each Load.
    /// </summary>
    public static Dictionary<int, int> indexes = new Dictionary<int, int>();
    public static List<T> values = new List<T>();
    public static string file = string.Empty;

    public static void Load<T2>(string path = "") where T2 : Table2<T>, new()
    {
        file = path;
        indexes.Clear();
        values.Clear();
        // The road table is split over three assets with the suffixes 1, 2 and 3, appended in that
        // order so their rows follow one another in values.
        if (typeof(T2).ToString() == "roadDataObj")
        {
            T2 Datas = Resources.Load<T2>(typeof(T2).ToString()+"1");
            for (int i = 0; i < Datas.values.Count; ++i)
            {
                Table<T>.values.Add(Datas.values[i]);
                // Unity does not serialize Dictionary fields, so the index is rebuilt here from
                // the asset's list. A UID repeated across assets makes Dictionary.Add throw.
                indexes.Add(Datas.values[i].UID, Table<T>.values.Count - 1);
            }
            T2 Datas2 = Resources.Load<T2>(typeof(T2).ToString() + "2");
            for (int i = 0; i < Datas2.values.Count; ++i)
            {
                Table<T>.values.Add(Datas2.values[i]);
                indexes.Add(Datas2.values[i].UID, Table<T>.values.Count - 1);
            }
            T2 Datas3 = Resources.Load<T2>(typeof(T2).ToString() + "3");
            for (int i = 0; i < Datas3.values.Count; ++i)
            {
                Table<T>.values.Add(Datas3.values[i]);
                indexes.Add(Datas3.values[i].UID, Table<T>.values.Count - 1);
            }
        
        }
        else
        {
            // A missing asset leaves Datas null, and the loop then throws.
            T2 Datas = Resources.Load<T2>(typeof(T2).ToString());
            for (int i = 0; i < Datas.values.Count; ++i)
            {
                Table<T>.values.Add(Datas.values[i]);
                indexes.Add(Datas.values[i].UID, Table<T>.values.Count - 1);
            }
        }
    }

    public static T Find(int id)
    {
        int row;
        if (indexes.TryGetValue(id, out row))
        {
            return values[row];
        }

        return default(T);
    }

    public static int GetRowCount()
    {
        return Table<T>.values.Count;
    }

    public static T GetRow(int row)
    {
        // Accepts -1 so the result of FindRow can be passed straight in, and a missing id then
        // yields default instead of an exception.
        if (row == -1 || row >= values.Count)
        {
            return default(T);
        }
        return Table<T>.values[row];
    }

    public static int FindRow(int id)
    {
        int row;
        if (indexes.TryGetValue(id, out row))
        {
            return row;
        }

        return -1;
    }
}

[Serializable]
public class Table2<T> : ScriptableObject where T : BaseData
{
    public Dictionary<int, int> indexes = new Dictionary<int, int>();
    public List<T> values = new List<T>();
    public string file = string.Empty;

    public void Load(TextReader reader, string path = "")
    {
        file = path;

        indexes.Clear();
        values.Clear();

        string line = string.Empty;
        int row = 0;

        string[] fields = new string[] { };
        while ((line = reader.ReadLine()) != null)
        {
            switch (row)
            {
                // field index
                case 0:
                    {
                        // The first line names the columns, and each later cell goes to the field
                        // named at the same position.
                        fields = line.Split('\t');
                        ++row;
                    }
                    break;

                // data
                default:
                    {
                        // Blank lines still advance row, so logged line numbers stay zero-based
                        // positions in the file.
                        if (line.Trim() == string.Empty)
                        {
                            row += 1;
                            continue;
                        }

                        var split = line.Split('\t');

                        // error 
                        if (split.Length < fields.Length)
                        {
                            Debug.LogError(string.Format("Not match Line:{0} in Table:{1}", row, file));
                            row += 1;
                            continue;
                        }

                        // create row
                        var type = typeof(T);
                        var data = (T)Activator.CreateInstance(type);

                        // copy data
                        var members = type.GetFields();
                        foreach (var e in members)
                        {
                            var index = Array.IndexOf(fields, e.Name);
                            // Example with the header id and price: the line with 3, a tab and
                            // nothing after it sets id and leaves price at its default. Cells that
                            // cannot be parsed are logged and also left at default.
                            if (index >= 0 && split[index].Length > 0)
                            {
                                try
                                {
                                    e.SetValue(data, Convert.ChangeType(split[index], e.FieldType));
                                }
                                catch (Exception catchEx)
                                {
                                    Debug.LogError(string.Format("Can't Parse Line:{0} Field:{1} Value:{2} in Table:{3} {4}", row, e, split[index], file, catchEx.Message));
                                }
                            }
                        }

                        // call post processing
                        data.PostLoad();

                        // When a UID repeats, the first row wins and the later ones are logged and
                        // dropped.
                        if (indexes.ContainsKey(data.UID))
                        {
                            Debug.LogError(string.Format("Can't Add Same ID:{0} in Table:{1} Line:{2}", data.UID, file, row));
                            row += 1;
                            continue;
                        }

                        // save
                        values.Add(data);
                        indexes.Add(data.UID, values.Count - 1);
                        ++row;
                    }
                    break;

                case -1:
                    ++row;
                    break;
            }
        }

        reader.Close();
    }
}
