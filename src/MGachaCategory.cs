/*
 * Holds one gacha category record, loaded through GetSelectQuery and SetQuery like the other MData
 * types and looked up in MasterDataManager.Instance.GachaCategory. The Category enum gives fixed
 * numeric ids, which MGacha.GetPattern compares with the category ids stored on gacha patterns.
 */
using System;
using System.Collections.Generic;

public class MGachaCategory : MData
{
    public enum Key
    {
        id,
        category_name,
        is_certain,
        category_image
    }

    /// <summary>
    /// Values are set explicitly from 1 to 5, so casting a member to int gives its stored category
    /// id. Reordering members keeps these numbers, but changing a value breaks matches against
    /// stored rows.
    /// </summary>
    public enum Category
    {
        special = 1,
        normal = 2,
        present = 3,
        item = 4,
        cat = 5
    }

    public MGachaCategory() { }
    public MGachaCategory(Dictionary<string, object> data) : base(data) { }
    public MGachaCategory(SQLiteQuery qr) : base(qr) { }

    /// <summary>
    /// Here SetQuery comes before the lookups, unlike the other record types, with no effect on
    /// behaviour; a NULL is_certain is stored as 0.
    /// </summary>
    public override void SetQuery(SQLiteQuery qr)
    {
        Id = GetInt(qr, Key.id.ToString());
        CategoryName = GetString(qr, Key.category_name.ToString());
        IsCertain = GetInt(qr, Key.is_certain.ToString());
        CategoryImage = GetString(qr, Key.category_image.ToString());
    }

    public static string GetSelectQuery(MasterDataManager.Table table)
    {
        string query = "SELECT ";
        List<Key> list = new List<Key>();
        foreach (Key item in Enum.GetValues(typeof(Key)))
        {
            list.Add(item);
        }
        for (int i = 0; i < list.Count; i++)
        {
            query += "`" + list[i].ToString() + "`";
            query += (i == list.Count - 1) ? " " : ", ";
        }
        // The table enum name is used unchanged here, so underscores stay in the FROM clause,
        // unlike MEvent.
        query += "FROM " + table.ToString() + ";";
        return query;
    }

    public static MGachaCategory Find(Predicate<MGachaCategory> match)
    {
        return MasterDataManager.Instance.GachaCategory.Find(match);
    }

    public static List<MGachaCategory> FindAll(Predicate<MGachaCategory> match)
    {
        return MasterDataManager.Instance.GachaCategory.FindAll(match);
    }

    public static void RemoveAll(Predicate<MGachaCategory> match)
    {
        MasterDataManager.Instance.GachaCategory.RemoveAll(match);
    }

    public int Id
    {
        get { return GetInt(Key.id.ToString()); }
        set { this.Data[Key.id.ToString()] = value; }
    }

    public string CategoryName
    {
        get { return GetString(Key.category_name.ToString()); }
        set { this.Data[Key.category_name.ToString()] = value; }
    }

    public int IsCertain
    {
        get { return GetInt(Key.is_certain.ToString()); }
        set { this.Data[Key.is_certain.ToString()] = value; }
    }

    public string CategoryImage
    {
        get { return GetString(Key.category_image.ToString()); }
        set { this.Data[Key.category_image.ToString()] = value; }
    }
}
