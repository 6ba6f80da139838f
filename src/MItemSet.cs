/*
 * Represents one item-set product, a priced bundle whose contents are MItemSetValue rows that
 * share its Id as SetId. Price switches to SellPrice while a sale is active, and BasePrice always
 * returns the stored price. Whether an item set has a cut, is new, or matches an item type is
 * worked out by going through its values to their MItem rows. GainItems credits every value's
 * quantity to the user's inventory.
 */
using System;
using System.Collections.Generic;



/// <summary>
/// アイテムセットテーブル
/// </summary>
public class MItemSet : MData
{
	public enum Key
	{
		id,
		set_name,
		set_text,
		price,
		item_image,
		gacha_point,
		sell_price,
		sell_start,
		sell_end,
	}

	public int Id
	{
		get { return GetInt(Key.id.ToString(), 0); }
		set { Data[Key.id.ToString()] = value; }
	}
	
	public string SetName
	{
		get { return GetString(Key.set_name.ToString(), string.Empty); }
		set { Data[Key.set_name.ToString()] = value; }
	}
	
	public string SetText
	{
		get { return GetString(Key.set_text.ToString(), string.Empty); }
		set { Data[Key.set_text.ToString()] = value; }
	}
	
	/// <summary>
	/// Reads the stored price directly and so ignores any active sale; it has no setter, so the
	/// value is written only through Price.
	/// </summary>
	public int BasePrice
	{
		get { return GetInt(Key.price.ToString(), 0); }
	}

	/// <summary>
	/// The getter and setter are asymmetric: the getter may return SellPrice, but the setter always
	/// writes the stored price key. For example, if the stored price is 500, the sale price is 300
	/// and a sale is active, this returns 300.
	/// </summary>
	public int Price
	{
		get 
		{
			if (IsSell)
			{
				return SellPrice;
			}
			return GetInt(Key.price.ToString(), 0);
		}
		set { Data[Key.price.ToString()] = value; }
	}
	
	public string ItemImage
	{
		get { return GetString(Key.item_image.ToString(), string.Empty); }
		set { Data[Key.item_image.ToString()] = value; }
	}
	
	public int GachaPoint
	{
		get { return GetInt(Key.gacha_point.ToString(), 0); }
		set { Data[Key.gacha_point.ToString()] = value; }
	}
	
	public int SellPrice
	{
		get { return GetInt(Key.sell_price.ToString(), 0); }
		set { Data[Key.sell_price.ToString()] = value; }
	}
	
	public int SellStart
	{
		get { return GetInt(Key.sell_start.ToString(), 0); }
		set { Data[Key.sell_start.ToString()] = value; }
	}
	
	public int SellEnd
	{
		get { return GetInt(Key.sell_end.ToString(), 0); }
		set { Data[Key.sell_end.ToString()] = value; }
	}
	
	public MItemSet() { }
	public MItemSet(Dictionary<string, object> data) : base(data) { }
	public MItemSet(SQLiteQuery qr) : base(qr) { }

	public override void SetQuery(SQLiteQuery qr)
	{
		Id = GetInt(qr, Key.id.ToString(), 0);
		SetName = GetString(qr, Key.set_name.ToString(), string.Empty);
		SetText = GetString(qr, Key.set_text.ToString(), string.Empty);
		Price = GetInt(qr, Key.price.ToString(), 0);
		ItemImage = GetString(qr, Key.item_image.ToString(), string.Empty);
		GachaPoint = GetInt(qr, Key.gacha_point.ToString(), 0);
		SellPrice = GetInt(qr, Key.sell_price.ToString(), 0);
		SellStart = GetInt(qr, Key.sell_start.ToString(), 0);
		SellEnd = GetInt(qr, Key.sell_end.ToString(), 0);
	}
	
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
	
	public static MItemSet Find(Predicate<MItemSet> match)
	{
		return MasterDataManager.Instance.ItemSet.Find(match);
	}
	
	public static List<MItemSet> FindAll(Predicate<MItemSet> match)
	{
		return MasterDataManager.Instance.ItemSet.FindAll(match);
	}
	
	public static void RemoveAll(Predicate<MItemSet> match)
	{
		MasterDataManager.Instance.ItemSet.RemoveAll(match);
	}

	/// <summary>
	/// An item set passes only if every one of its values has an item of the given type. An item
	/// set with no values passes as well, because the loop never returns false.
	/// </summary>
	public static List<MItemSet> FindItemSetByType(MItem.ItemTypeValue type)
	{
		return FindAll(obj => 
		{
			foreach (var itemSetValue in obj.ItemSetValue)
			{
				if (itemSetValue.IsItemType(type) == false)
				{
					return false;
				}
			}
			return true;
		});
	}

	/// <summary>
	/// Runs a new FindAll over the master list on each access; the members below that loop over
	/// this property repeat that search every time they are called.
	/// </summary>
	public List<MItemSetValue> ItemSetValue
	{
		get { return MItemSetValue.FindAll(obj => obj.SetId == Id); }
	}

	public bool IsCut
	{
		get 
		{ 
			bool hasCut = false;
			foreach (var itemSetValue in ItemSetValue)
			{
				if (itemSetValue.ItemMaster.IsCut)
				{
					hasCut = true;
				}
			}
			return hasCut;
		}
	}

	/// <summary>
	/// Returns the Cut of the first value whose item is a cut item, in the order that FindAll
	/// returns them; it returns null when no value has a cut item.
	/// </summary>
	public MCut Cut
	{
		get 
		{
			if (IsCut)
			{
				foreach (var itemSetValue in ItemSetValue)
				{
					if (itemSetValue.ItemMaster.IsCut)
					{
						return itemSetValue.ItemMaster.Cut;
					}
				}
			}
			return null;
		}
	}

	/// <summary>
	/// A SellPrice of 0 turns the sale off whatever the dates are; otherwise the SellStart and
	/// SellEnd window decides it through DateTimeManager.
	/// </summary>
	public bool IsSell
	{
		get 
		{
			if (SellPrice == 0)
			{
				return false;
			}

			return DateTimeManager.Instance.IsPeriod(SellStart, SellEnd);
		}
	}

	/// <summary>
	/// True as soon as any one item in the set is missing from the user's inventory.
	/// </summary>
	public bool IsNewItem
	{
		get
		{
			foreach (var itemSetValue in ItemSetValue)
			{
				if (itemSetValue.IsNewItem)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Neither this loop nor MItemSetValue.AddItem calls UserDataManager.Instance.Save.
	/// </summary>
	public void GainItems()
	{
		foreach (var itemSetValue in ItemSetValue)
		{
			itemSetValue.AddItem();
		}
	}
}
