/*
 * Represents one line of an item set: an item id with a quantity, linked to its MItemSet through
 * SetId. ItemMaster looks up the MItem row each time it is read, and IsItemType and IsWithInLimit
 * go through that lookup. AddItem, IsNewItem and IsWithInLimit read or change the matching TItem
 * entry in UserDataManager.Instance.Items.
 */
using System;
using System.Collections.Generic;



/// <summary>
/// アイテムセット値テーブル
/// </summary>
public class MItemSetValue : MData
{
	public enum Key
	{
		id,
		set_id,
		item_id,
		item_num,
	}

	public int Id
	{
		get { return GetInt(Key.id.ToString(), 0); }
		set { Data[Key.id.ToString()] = value; }
	}
	
	public int SetId
	{
		get { return GetInt(Key.set_id.ToString(), 0); }
		set { Data[Key.set_id.ToString()] = value; }
	}
	
	public int ItemId
	{
		get { return GetInt(Key.item_id.ToString(), 0); }
		set { Data[Key.item_id.ToString()] = value; }
	}
	
	public int ItemNum
	{
		get { return GetInt(Key.item_num.ToString(), 0); }
		set { Data[Key.item_num.ToString()] = value; }
	}
	
	public MItemSetValue() { }
	public MItemSetValue(Dictionary<string, object> data) : base(data) { }
	public MItemSetValue(SQLiteQuery qr) : base(qr) { }

	public override void SetQuery(SQLiteQuery qr)
	{
		Id = GetInt(qr, Key.id.ToString(), 0);
		SetId = GetInt(qr, Key.set_id.ToString(), 0);
		ItemId = GetInt(qr, Key.item_id.ToString(), 0);
		ItemNum = GetInt(qr, Key.item_num.ToString(), 0);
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
	
	public static MItemSetValue Find(Predicate<MItemSetValue> match)
	{
		return MasterDataManager.Instance.ItemSetValue.Find(match);
	}
	
	public static List<MItemSetValue> FindAll(Predicate<MItemSetValue> match)
	{
		return MasterDataManager.Instance.ItemSetValue.FindAll(match);
	}
	
	public static void RemoveAll(Predicate<MItemSetValue> match)
	{
		MasterDataManager.Instance.ItemSetValue.RemoveAll(match);
	}

	public MItem ItemMaster
	{
		get { return MItem.Find(obj => obj.Id == ItemId); }
	}

	public bool IsItemType(MItem.ItemTypeValue type)
	{
		// If no MItem matches ItemId, ItemMaster is null and this call throws
		// NullReferenceException.
		return ItemMaster.IsItemType(type);
	}

	public bool IsNewItem
	{
		get { return UserDataManager.Instance.Items.Find(obj => obj.ItemId == ItemId) == null; }
	}

	/// <summary>
	/// A missing inventory entry is first created with 0 and then increased, so every path adds
	/// exactly ItemNum; for example, owning none with an ItemNum of 3 gives 3.
	/// </summary>
	public void AddItem()
	{
		var addItem = UserDataManager.Instance.Items.Find(obj => obj.ItemId == ItemId);
		if (addItem == null)
		{
			addItem = new TItem();
			addItem.ItemId = ItemId;
			addItem.ItemNum = 0;
			UserDataManager.Instance.Items.Add(addItem);
		}
		addItem.ItemNum += ItemNum;
	}

	/// <summary>
	/// An ItemLimit of 0 means there is no cap. Otherwise the count owned plus this line's quantity
	/// must not exceed the limit; for example, owning 8 with an ItemNum of 3 against a limit of 10
	/// gives 11, which returns false.
	/// </summary>
	public bool IsWithInLimit
	{
		get 
		{ 
			if (ItemMaster.ItemLimit == 0)
			{
				return true;
			}


			var userData = UserDataManager.Instance.Items.Find(obj => obj.ItemId == ItemId);
			int num = userData == null ? 0 : userData.ItemNum;
			num += ItemNum;
			return num <= ItemMaster.ItemLimit;
		}
	}
}
