/*
 * Represents one row of the notice table: a title, body text, a start and end value and an os
 * value. IsPeriod hands the start and end values to DateTimeManager, and IsPlatformEnable hands OS
 * to App, so both checks are decided outside this class. Rows are filled by SetQuery from an
 * SQLiteQuery using the same Key names that GetSelectQuery puts in its column list. The static
 * finders work on MasterDataManager.Instance.Info.
 */
using System;
using System.Collections.Generic;



/// <summary>
/// お知らせテーブル
/// </summary>
public class MInfo : MData
{
	public enum Key
	{
		id,
		info_title,
		info_text,
		start_date,
		end_date,
		os,
	}
	
	public int Id
	{
		get { return GetInt(Key.id.ToString(), 0); }
		set { Data[Key.id.ToString()] = value; }
	}
	
	public string InfoTitle
	{
		get { return GetString(Key.info_title.ToString(), string.Empty); }
		set { Data[Key.info_title.ToString()] = value; }
	}
	
	public string InfoText
	{
		get { return GetString(Key.info_text.ToString(), string.Empty); }
		set { Data[Key.info_text.ToString()] = value; }
	}
	
	public int StartDate
	{
		get { return GetInt(Key.start_date.ToString(), 0); }
		set { Data[Key.start_date.ToString()] = value; }
	}
	
	public int EndDate
	{
		get { return GetInt(Key.end_date.ToString(), 0); }
		set { Data[Key.end_date.ToString()] = value; }
	}
	
	public bool IsPeriod
	{
		// Computed on every read from the stored StartDate and EndDate; nothing is cached, so
		// changing either setter changes the result at once.
		get { return DateTimeManager.Instance.IsPeriod(StartDate, EndDate); }
	}
	
	public int OS
	{
		get { return GetInt(Key.os.ToString(), 0); }
		set { Data[Key.os.ToString()] = value; }
	}

	public bool IsPlatformEnable
	{
		// The stored OS value is passed unchanged, and the meaning of each number is decided
		// inside App.IsPlatformEnable.
		get { return App.IsPlatformEnable(OS); }
	}
	
	public MInfo() { }
	public MInfo(Dictionary<string, object> data) : base(data) { }
	public MInfo(SQLiteQuery qr) : base(qr) { }

	public static MInfo Find(Predicate<MInfo> match)
	{
		return MasterDataManager.Instance.Info.Find(match);
	}

	public static List<MInfo> FindAll(Predicate<MInfo> match)
	{
		return MasterDataManager.Instance.Info.FindAll(match);
	}

	public static void RemoveAll(Predicate<MInfo> match)
	{
		MasterDataManager.Instance.Info.RemoveAll(match);
	}

	/// <summary>
	/// Builds the statement from the Key enum, so the column order follows the declaration order
	/// above, from `id` through `os`.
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
	/// A column that does not yield a value falls back to the default passed here: 0 for the int
	/// fields and string.Empty for the text fields.
	/// </summary>
	public override void SetQuery(SQLiteQuery qr)
	{
		Id = GetInt(qr, Key.id.ToString(), 0);
		InfoTitle = GetString(qr, Key.info_title.ToString(), string.Empty);
		InfoText = GetString(qr, Key.info_text.ToString(), string.Empty);
		StartDate = GetInt(qr, Key.start_date.ToString(), 0);
		EndDate = GetInt(qr, Key.end_date.ToString(), 0);
		OS = GetInt(qr, Key.os.ToString(), 0);
	}
}
