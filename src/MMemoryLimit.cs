/*
 * Maps one row of the memory limit table, which holds an id, a memory_limit and a score, and
 * stores the values in the base class's Data dictionary under the Key names. Rows are loaded
 * through SetQuery, GetSelectQuery builds the matching column list, and the static finders search
 * MasterDataManager.Instance.MemoryLimit.
 */
using System;
using System.Collections.Generic;



/// <summary>
/// 思い出リミットテーブル
/// </summary>
public class MMemoryLimit : MData
{
    public enum Key
    {
        id,
        memory_limit,
        score
    }

	public int Id
	{
		get { return GetInt(Key.id.ToString(), 0); }
		set { Data[Key.id.ToString()] = value; }
	}

	public int MemoryLimit
	{
		get { return GetInt(Key.memory_limit.ToString(), 0); }
		set { Data[Key.memory_limit.ToString()] = value; }
	}
	
	public int Score
	{
		get { return GetInt(Key.score.ToString(), 0); }
		set { Data[Key.score.ToString()] = value; }
	}


    public MMemoryLimit() { }
    public MMemoryLimit(Dictionary<string, object> data) : base(data) { }
    public MMemoryLimit(SQLiteQuery qr) : base(qr) { }

	public static MMemoryLimit Find(Predicate<MMemoryLimit> match)
	{
		return MasterDataManager.Instance.MemoryLimit.Find(match);
	}

	public static List<MMemoryLimit> FindAll(Predicate<MMemoryLimit> match)
	{
		return MasterDataManager.Instance.MemoryLimit.FindAll(match);
	}

	public static void RemoveAll(Predicate<MMemoryLimit> match)
	{
		MasterDataManager.Instance.MemoryLimit.RemoveAll(match);
	}

	/// <summary>
	/// Produces "SELECT `id`, `memory_limit`, `score` FROM " followed by the table name and a
	/// semicolon; adding a Key member adds a column that the table must have.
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
	
	/// <summary>
	/// Every column defaults to 0 when the query yields no value, so a missing score cannot be told
	/// apart from a real score of 0.
	/// </summary>
	public override void SetQuery(SQLiteQuery qr)
	{
		Id = GetInt(qr, Key.id.ToString(), 0);
		MemoryLimit = GetInt(qr, Key.memory_limit.ToString(), 0);
		Score = GetInt(qr, Key.score.ToString(), 0);
	}
}
