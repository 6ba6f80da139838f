using System;
using System.Collections.Generic;

/// <summary>
/// Master record of the cat gacha category. No table is loaded into it and nothing reads its
/// fields, so it holds only its id.
/// </summary>
public class MCat : MData
{
    public enum Key
    {
        id
    }

    public MCat() { }
    public MCat(Dictionary<string, object> data) : base(data) { }
    public MCat(SQLiteQuery qr) : base(qr) { }

    public static MCat Find(Predicate<MCat> match)
    {
        return MasterDataManager.Instance.Cat.Find(match);
    }

    public static List<MCat> FindAll(Predicate<MCat> match)
    {
        return MasterDataManager.Instance.Cat.FindAll(match);
    }

    public static string GetSelectQuery(MasterDataManager.Table table)
    {
        string query = "SELECT ";
        List<Key> list = new List<Key>();
        foreach (Key item in Enum.GetValues(typeof(Key)))
        {
            list.Add(item);
        }
        for (int i = 0; i < list.Count; i++)
        {
            query += "`" + list[i].ToString() + "`";
            query += (i == list.Count - 1) ? " " : ", ";
        }
        query += "FROM " + table.ToString() + ";";
        return query;
    }

    public override void SetQuery(SQLiteQuery qr)
    {
        Id = GetInt(qr, Key.id.ToString());
    }

    public int Id
    {
        get { return GetInt(Key.id.ToString()); }
        set { this.Data[Key.id.ToString()] = value; }
    }
}
