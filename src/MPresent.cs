/*
 * Describes one row of the present master table, which links an item id and a character id to an
 * intimacy point value stored in the inherited Data dictionary. IsGood, IsNormal and IsBad grade
 * that value into three exclusive bands. Messages fetches the MMessagePresent rows whose PresentId
 * equals this Id. Lookups go through the MasterDataManager singleton's Present collection, and
 * SetQuery copies the four columns out of a SQLite query row.
 */
using System;
using System.Collections.Generic;

public class MPresent : MData
{
	public enum Key
	{
		id,
		item_id,
		character_id,
		intimacy_point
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

	public int ItemId
	{
		get
		{
			return GetInt(Key.item_id.ToString());
		}
		set
		{
			base.Data[Key.item_id.ToString()] = value;
		}
	}

	public int CharacterId
	{
		get
		{
			return GetInt(Key.character_id.ToString());
		}
		set
		{
			base.Data[Key.character_id.ToString()] = value;
		}
	}

	public int IntimacyPoint
	{
		get
		{
			return GetInt(Key.intimacy_point.ToString());
		}
		set
		{
			base.Data[Key.intimacy_point.ToString()] = value;
		}
	}

	public List<MMessagePresent> Messages
	{
		get
		{
			return MMessagePresent.FindAll((MMessagePresent obj) => obj.PresentId == Id);
		}
	}

	/// <summary>
	/// The bands are 100 or more for good, 50 to 99 for normal, and anything lower, negatives
	/// included, for bad. For example, 75 makes IsNormal true and the other two false.
	/// </summary>
	public bool IsGood
	{
		get
		{
			return IntimacyPoint >= 100;
		}
	}

	public bool IsNormal
	{
		get
		{
			return !IsGood && IntimacyPoint >= 50;
		}
	}

	public bool IsBad
	{
		get
		{
			return !IsGood && !IsNormal;
		}
	}

	public MPresent()
	{
	}

	public MPresent(Dictionary<string, object> data)
		: base(data)
	{
	}

	public MPresent(SQLiteQuery qr)
		: base(qr)
	{
	}

	/// <summary>
	/// Picks this character's row with a negative ItemId and returns its messages. Such a row must
	/// exist before Messages is read.
	/// </summary>
	public static List<MMessagePresent> GetGeneralMessage(int characterId)
	{
		MPresent mPresent = Find((MPresent obj) => obj.ItemId < 0 && obj.CharacterId == characterId);
		return mPresent.Messages;
	}

	public static MPresent Find(Predicate<MPresent> match)
	{
		return SingletonMonoBehaviour<MasterDataManager>.Instance.Present.Find(match);
	}

	public static List<MPresent> FindAll(Predicate<MPresent> match)
	{
		return SingletonMonoBehaviour<MasterDataManager>.Instance.Present.FindAll(match);
	}

	public static void RemoveAll(Predicate<MPresent> match)
	{
		SingletonMonoBehaviour<MasterDataManager>.Instance.Present.RemoveAll(match);
	}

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

	public override void SetQuery(SQLiteQuery qr)
	{
		Id = GetInt(qr, Key.id.ToString());
		ItemId = GetInt(qr, Key.item_id.ToString());
		CharacterId = GetInt(qr, Key.character_id.ToString());
		IntimacyPoint = GetInt(qr, Key.intimacy_point.ToString());
	}
}
