/*
 * Represents one row of the item master table and links an item to user inventory data and to
 * other master tables. The item_type string decides behaviour: GetItemList matches it exactly
 * against an ItemTypeValue name, while IsItemType accepts any type string that contains that name.
 * When the type is cut, ItemValue is read as an MCut id. GetAllPresent writes into
 * UserDataManager.Instance.Items and saves it.
 */
using System;
using System.Collections.Generic;



/// <summary>
/// アイテムテーブル
/// </summary>
public class MItem : MData
{

	/// <summary>
	/// The member names are compared as strings against the stored item_type, so they must match
	/// the spelling used in the table.
	/// </summary>
	public enum ItemTypeValue
	{
		present,
		stamina_recover,
		memory,
		cut,
	}
	
	public enum Key
	{
		id,
		item_name,
		item_text,
		item_type,
		item_value,
		item_limit,
		item_image
	}
	
	public int Id
	{
		get { return GetInt(Key.id.ToString(), 0); }
		set { Data[Key.id.ToString()] = value; }
	}
	
	public string ItemName
	{
		get { return GetString(Key.item_name.ToString(), string.Empty); }
		set { Data[Key.item_name.ToString()] = value; }
	}
	
	public string ItemText
	{
		get { return GetString(Key.item_text.ToString(), string.Empty); }
		set { Data[Key.item_text.ToString()] = value; }
	}
	
	public string ItemType
	{
		get { return GetString(Key.item_type.ToString(), string.Empty); }
		set { Data[Key.item_type.ToString()] = value; }
	}
	
	public int ItemValue
	{
		get { return GetInt(Key.item_value.ToString(), 0); }
		set { Data[Key.item_value.ToString()] = value; }
	}
	
	public int ItemLimit
	{
		get { return GetInt(Key.item_limit.ToString(), 0); }
		set { Data[Key.item_limit.ToString()] = value; }
	}
	
	public string ItemImage
	{
		get { return GetString(Key.item_image.ToString(), string.Empty); }
		set { Data[Key.item_image.ToString()] = value; }
	}
	
	public MItem() { }
	public MItem(Dictionary<string, object> data) : base(data) { }
	public MItem(SQLiteQuery qr) : base(qr) { }

	public static List<MItem> Memory
	{
		get { return GetItemList(ItemTypeValue.memory); }
	}

	/// <summary>
	/// Uses exact string equality with the enum name, unlike IsItemType, which uses a substring
	/// test.
	/// </summary>
	public static List<MItem> GetItemList(ItemTypeValue type)
	{
		return FindAll(obj => obj.ItemType == type.ToString());
	}

	
	/// <summary>
	/// Adds one copy of each present item the user does not yet own, and leaves items already owned
	/// at their current count. Save is called once, after the loop, even if nothing was added.
	/// </summary>
	public static void GetAllPresent()
	{
		var itemList = FindAll(obj => obj.ItemType == "present");

		foreach (var item in itemList)
		{
			TItem olditem = UserDataManager.Instance.Items.Find(obj => obj.ItemId == item.Id);
			if (olditem == null)
			{
				olditem = new TItem();
				olditem.ItemId = item.Id;
				olditem.ItemNum = 1;
				UserDataManager.Instance.Items.Add(olditem);
			}
		}

		UserDataManager.Instance.Save();
	}

	/// <summary>
	/// Returns the MPresent row for this item and the given character, or whatever MPresent.Find
	/// returns when no row matches.
	/// </summary>
	public MPresent GetPresentData(int characterId)
	{
		return MPresent.Find(obj => obj.ItemId == Id && obj.CharacterId == characterId);
	}

	public static MItem Find(Predicate<MItem> match)
	{
		return MasterDataManager.Instance.Items.Find(match);
	}
	
	public static List<MItem> FindAll(Predicate<MItem> match)
	{
		return MasterDataManager.Instance.Items.FindAll(match);
	}
	
	public static void RemoveAll(Predicate<MItem> match)
	{
		MasterDataManager.Instance.Items.RemoveAll(match);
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
	
	public override void SetQuery(SQLiteQuery qr)
	{
		Id = GetInt(qr, Key.id.ToString(), 0);
		ItemName = GetString(qr, Key.item_name.ToString(), string.Empty);
		ItemText = GetString(qr, Key.item_text.ToString(), string.Empty);
		ItemType = GetString(qr, Key.item_type.ToString(), string.Empty);
		ItemValue = GetInt(qr, Key.item_value.ToString(), 0);
		ItemLimit = GetInt(qr, Key.item_limit.ToString(), 0);
		ItemImage = GetString(qr, Key.item_image.ToString(), string.Empty);
	}

	public bool IsCut
	{
		get { return IsItemType(ItemTypeValue.cut); }
	}

	/// <summary>
	/// For a cut item, ItemValue is used as the MCut id; for any other item type this returns null
	/// without doing a lookup.
	/// </summary>
	public MCut Cut
	{
		get 
		{
			if (IsCut)
			{
				return MCut.Find(obj => obj.Id == ItemValue);
			}
			return null;
		}
	}

	/// <summary>
	/// This is a substring test, so any item_type that contains the enum name passes; for example,
	/// "cut" passes for ItemTypeValue.cut.
	/// </summary>
	public bool IsItemType(ItemTypeValue type)
	{
		return ItemType.Contains(type.ToString());
	}
}
