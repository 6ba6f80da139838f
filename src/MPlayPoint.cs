/*
 * Describes one row of the play-point master table, with an id, an action string and a
 * consume_point number, all kept in the inherited Data dictionary under the Key member names. The
 * static Find, FindAll and RemoveAll pass predicates to the MasterDataManager singleton's
 * PlayPoint collection, and Training, Present and PhotoSession look up the row whose action equals
 * a fixed string.
 */
using System;
using System.Collections.Generic;

public class MPlayPoint : MData
{
	/// <summary>
	/// Member names serve as both Data dictionary keys and SQL column names, so renaming or
	/// reordering one changes the storage key and the column list that GetSelectQuery emits.
	/// </summary>
	public enum Key
	{
		id,
		action,
		consume_point
	}

	/// <summary>
	/// Each read searches the manager's collection again, since nothing is cached here.
	/// </summary>
	public static MPlayPoint Training
	{
		get
		{
			return Find((MPlayPoint obj) => obj.Action == "training");
		}
	}

	public static MPlayPoint Present
	{
		get
		{
			return Find((MPlayPoint obj) => obj.Action == "present");
		}
	}

	public static MPlayPoint PhotoSession
	{
		get
		{
			return Find((MPlayPoint obj) => obj.Action == "photo_session");
		}
	}

	public int Id
	{
		get
		{
			return GetInt(Key.id.ToString());
		}
		set
		{
			base.Data[Key.id.ToString()] = value;
		}
	}

	public string Action
	{
		get
		{
			return GetString(Key.action.ToString());
		}
		set
		{
			base.Data[Key.action.ToString()] = value;
		}
	}

	public int ConsumePoint
	{
		get
		{
			return GetInt(Key.consume_point.ToString());
		}
		set
		{
			base.Data[Key.consume_point.ToString()] = value;
		}
	}

	public MPlayPoint()
	{
	}

	public MPlayPoint(Dictionary<string, object> data)
		: base(data)
	{
	}

	public MPlayPoint(SQLiteQuery qr)
		: base(qr)
	{
	}

	public static MPlayPoint Find(Predicate<MPlayPoint> match)
	{
		return SingletonMonoBehaviour<MasterDataManager>.Instance.PlayPoint.Find(match);
	}

	public static List<MPlayPoint> FindAll(Predicate<MPlayPoint> match)
	{
		return SingletonMonoBehaviour<MasterDataManager>.Instance.PlayPoint.FindAll(match);
	}

	public static void RemoveAll(Predicate<MPlayPoint> match)
	{
		SingletonMonoBehaviour<MasterDataManager>.Instance.PlayPoint.RemoveAll(match);
	}

	public override void SetQuery(SQLiteQuery qr)
	{
		Id = GetInt(qr, Key.id.ToString());
		Action = GetString(qr, Key.action.ToString(), string.Empty);
		ConsumePoint = GetInt(qr, Key.consume_point.ToString());
	}

	/// <summary>
	/// Builds the column list from Key in declaration order. For this class it yields SELECT `id`,
	/// `action`, `consume_point` FROM, then the table enum's name and a semicolon.
	/// </summary>
	public static string GetSelectQuery(MasterDataManager.Table table)
	{
		string query = "SELECT ";
		List<Key> list = new List<Key>();
		foreach (Key key in Enum.GetValues(typeof(Key)))
		{
			list.Add(key);
		}
		for (int i = 0; i < list.Count; i++)
		{
			query += "`" + list[i].ToString() + "`";
			query += (i == list.Count - 1) ? " " : ", ";
		}
		query += "FROM " + table.ToString() + ";";
		return query;
	}
}
