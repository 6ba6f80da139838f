/*
 * Describes one tweet text row with a start and end date kept as ints in the inherited Data
 * dictionary. IsPeriod passes that date pair to the DateTimeManager singleton. The static Find,
 * FindAll and RemoveAll helpers run predicates over the MasterDataManager's Tweet collection.
 */
using System;
using System.Collections.Generic;

public class MTweet : MData
{
	public enum Key
	{
		id,
		tweet,
		start_date,
		end_date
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

	public string Tweet
	{
		get
		{
			return GetString(Key.tweet.ToString());
		}
		set
		{
			base.Data[Key.tweet.ToString()] = value;
		}
	}

	public int StartDate
	{
		get
		{
			return GetInt(Key.start_date.ToString());
		}
		set
		{
			base.Data[Key.start_date.ToString()] = value;
		}
	}

	public int EndDate
	{
		get
		{
			return GetInt(Key.end_date.ToString());
		}
		set
		{
			base.Data[Key.end_date.ToString()] = value;
		}
	}

	/// <summary>
	/// DateTimeManager recomputes this on each read, and the row stores no result.
	/// </summary>
	public bool IsPeriod
	{
		get
		{
			return SingletonMonoBehaviour<DateTimeManager>.Instance.IsPeriod(StartDate, EndDate);
		}
	}

	public MTweet()
	{
	}

	public MTweet(Dictionary<string, object> data)
		: base(data)
	{
	}

	public MTweet(SQLiteQuery qr)
		: base(qr)
	{
	}

	public static MTweet Find(Predicate<MTweet> match)
	{
		return SingletonMonoBehaviour<MasterDataManager>.Instance.Tweet.Find(match);
	}

	public static List<MTweet> FindAll(Predicate<MTweet> match)
	{
		return SingletonMonoBehaviour<MasterDataManager>.Instance.Tweet.FindAll(match);
	}

	public static void RemoveAll(Predicate<MTweet> match)
	{
		SingletonMonoBehaviour<MasterDataManager>.Instance.Tweet.RemoveAll(match);
	}

	/// <summary>
	/// Emits SELECT `id`, `tweet`, `start_date`, `end_date` FROM and the table name. Adding a Key
	/// member adds a column here and a Data key.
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

	/// <summary>
	/// Tweet is read with string.Empty as the default argument, and start_date and end_date are
	/// read as ints to match StartDate and EndDate.
	/// </summary>
	public override void SetQuery(SQLiteQuery qr)
	{
		Id = GetInt(qr, Key.id.ToString());
		Tweet = GetString(qr, Key.tweet.ToString(), string.Empty);
		StartDate = GetInt(qr, Key.start_date.ToString());
		EndDate = GetInt(qr, Key.end_date.ToString());
	}
}
