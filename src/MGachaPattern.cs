/*
 * Maps one row of the gacha rate table to an object whose values are kept in the base class's Data
 * dictionary, keyed by the names of the Key members. SetQuery copies each column out of an
 * SQLiteQuery through the property setters. GetSelectQuery builds the matching SELECT statement
 * from the same Key list. The static Find, FindAll and RemoveAll methods pass their predicate
 * straight to MasterDataManager.Instance.GachaPattern.
 */
using System;
using System.Collections.Generic;



/// <summary>
/// ガチャ確率テーブル
/// </summary>
public class MGachaPattern : MData
{
    /// <summary>
    /// Each member name is used both as the column name in GetSelectQuery and as the Data key, so
    /// renaming or adding a member changes the query and the stored key together.
    /// </summary>
    public enum Key
    {
        id,
        gacha_id,
        category_id,
        rate
    }

    public int Id
    {
        get { return GetInt(Key.id.ToString(), 0); }
        set { Data[Key.id.ToString()] = value; }
    }

    public int GachaId
    {
        get { return GetInt(Key.gacha_id.ToString(), 0); }
        set { Data[Key.gacha_id.ToString()] = value; }
    }

    public int CategoryId
    {
        get { return GetInt(Key.category_id.ToString(), 0); }
        set { Data[Key.category_id.ToString()] = value; }
    }

    public int Rate
    {
        get { return GetInt(Key.rate.ToString(), 0); }
        set { Data[Key.rate.ToString()] = value; }
    }


    public MGachaPattern() { }
    public MGachaPattern(Dictionary<string, object> data) : base(data) { }
    public MGachaPattern(SQLiteQuery qr) : base(qr) { }
    public override void SetQuery(SQLiteQuery qr)
    {
		Id = GetInt(qr, Key.id.ToString(), 0);
		GachaId = GetInt(qr, Key.gacha_id.ToString(), 0);
		CategoryId = GetInt(qr, Key.category_id.ToString(), 0);
		Rate = GetInt(qr, Key.rate.ToString(), 0);
    }

    /// <summary>
    /// Lists every Key member in declaration order, each in backticks, with the last one followed
    /// by a space instead of a comma; for example, a table named T gives "SELECT `id`, `gacha_id`,
    /// `category_id`, `rate` FROM T;".
    /// </summary>
    public static string GetSelectQuery(MasterDataManager.Table table)
    {
        string query = "SELECT ";
        var keyList = new List<Key>();
        foreach (Key key in Enum.GetValues(typeof(Key))) { keyList.Add(key); }
        for (int i = 0; i < keyList.Count; i++)
        {
            query += "`" + keyList[i].ToString() + "`";
            query += (i == keyList.Count - 1) ? " " : ", ";
        }
        query += "FROM " + table.ToString() + ";";

        return query;
    }

	public static MGachaPattern Find(Predicate<MGachaPattern> match)
	{
		return MasterDataManager.Instance.GachaPattern.Find(match);
	}

	public static List<MGachaPattern> FindAll(Predicate<MGachaPattern> match)
	{
		return MasterDataManager.Instance.GachaPattern.FindAll(match);
	}

	public static void RemoveAll(Predicate<MGachaPattern> match)
	{
		MasterDataManager.Instance.GachaPattern.RemoveAll(match);
	}
}
