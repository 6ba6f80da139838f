/*
 * Describes one purchasable product row: payment system, store product id, name, description,
 * money amount, and a start and end date stored as ints. SetQuery fills the column values into the
 * inherited Data dictionary. Price is kept apart in EncryptPrefs under the product id, so SetQuery
 * never touches it. IsPeriod hands the date pair to the DateTimeManager singleton, and the static
 * helpers filter the MasterDataManager's PurchaseItems collection.
 */
using System;
using System.Collections.Generic;

public class MPurchaseItems : MData
{
	public enum Key
	{
		id,
		paysys,
		product_id,
		product_name,
		desc,
		money,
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

	public string Paysys
	{
		get
		{
			return GetString(Key.paysys.ToString());
		}
		set
		{
			base.Data[Key.paysys.ToString()] = value;
		}
	}

	public string ProductId
	{
		get
		{
			return GetString(Key.product_id.ToString());
		}
		set
		{
			base.Data[Key.product_id.ToString()] = value;
		}
	}

	public string ProductName
	{
		get
		{
			return GetString(Key.product_name.ToString());
		}
		set
		{
			base.Data[Key.product_name.ToString()] = value;
		}
	}

	public string Desc
	{
		get
		{
			return GetString(Key.desc.ToString());
		}
		set
		{
			base.Data[Key.desc.ToString()] = value;
		}
	}

	public int Money
	{
		get
		{
			return GetInt(Key.money.ToString());
		}
		set
		{
			base.Data[Key.money.ToString()] = value;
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
	/// Only the exact strings gplay and iap mark a platform, so any other paysys value makes both
	/// IsAndroid and IsIOS false.
	/// </summary>
	public bool IsAndroid
	{
		get
		{
			return Paysys == "gplay";
		}
	}

	public bool IsIOS
	{
		get
		{
			return Paysys == "iap";
		}
	}

	/// <summary>
	/// Reads and writes encrypted preferences keyed by ProductId rather than Data. Two rows sharing
	/// a product id therefore share one price, and changing ProductId afterwards points Price at a
	/// different stored entry.
	/// </summary>
	public int Price
	{
		get
		{
			return EncryptPrefs.GetInt(ProductId);
		}
		set
		{
			EncryptPrefs.Set(ProductId, value);
		}
	}

	/// <summary>
	/// DateTimeManager recomputes this on every read, and nothing is stored on the row.
	/// </summary>
	public bool IsPeriod
	{
		get
		{
			return SingletonMonoBehaviour<DateTimeManager>.Instance.IsPeriod(StartDate, EndDate);
		}
	}

	public MPurchaseItems()
	{
	}

	public MPurchaseItems(Dictionary<string, object> data)
		: base(data)
	{
	}

	public MPurchaseItems(SQLiteQuery qr)
		: base(qr)
	{
	}

	public static MPurchaseItems Find(Predicate<MPurchaseItems> match)
	{
		return SingletonMonoBehaviour<MasterDataManager>.Instance.PurchaseItems.Find(match);
	}

	public static List<MPurchaseItems> FindAll(Predicate<MPurchaseItems> match)
	{
		return SingletonMonoBehaviour<MasterDataManager>.Instance.PurchaseItems.FindAll(match);
	}

	public static void RemoveAll(Predicate<MPurchaseItems> match)
	{
		SingletonMonoBehaviour<MasterDataManager>.Instance.PurchaseItems.RemoveAll(match);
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

	/// <summary>
	/// Strings are read with string.Empty passed as the default argument and integers without one.
	/// Assignment order does not matter, because each line writes its own key.
	/// </summary>
	public override void SetQuery(SQLiteQuery qr)
	{
		Id = GetInt(qr, Key.id.ToString());
		Paysys = GetString(qr, Key.paysys.ToString(), string.Empty);
		ProductId = GetString(qr, Key.product_id.ToString(), string.Empty);
		ProductName = GetString(qr, Key.product_name.ToString(), string.Empty);
		Desc = GetString(qr, Key.desc.ToString(), string.Empty);
		Money = GetInt(qr, Key.money.ToString());
		StartDate = GetInt(qr, Key.start_date.ToString());
		EndDate = GetInt(qr, Key.end_date.ToString());
	}
}
