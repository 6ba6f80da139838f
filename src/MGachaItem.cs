/*
 * Holds one row that links a gacha to something it can give. GachaId ties the row to MGacha, CutId
 * ties it to a cut when positive, and UnlockedCharacterId names the character whose unlock is
 * checked. Rows load like the other MData types and are looked up in
 * MasterDataManager.Instance.GachaItem. MGacha uses the flag properties at the end to filter its
 * item lists and to decide IsGachaEnable.
 */
using System;
using System.Collections.Generic;

public class MGachaItem : MData
{
    public enum Key
    {
        id,
        gacha_id,
        category_id,
        item_set_id,
        rate,
        cut_id,
        unlocked_character_id,
        os
    }

    public MGachaItem() { }
    public MGachaItem(Dictionary<string, object> data) : base(data) { }
    public MGachaItem(SQLiteQuery qr) : base(qr) { }

    public static MGachaItem Find(Predicate<MGachaItem> match)
    {
        return MasterDataManager.Instance.GachaItem.Find(match);
    }

    public static List<MGachaItem> FindAll(Predicate<MGachaItem> match)
    {
        return MasterDataManager.Instance.GachaItem.FindAll(match);
    }

    public static void RemoveAll(Predicate<MGachaItem> match)
    {
        MasterDataManager.Instance.GachaItem.RemoveAll(match);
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
        query += "FROM " + table.ToString() + ";";
        return query;
    }

    public override void SetQuery(SQLiteQuery qr)
    {
        Id = GetInt(qr, Key.id.ToString());
        GachaId = GetInt(qr, Key.gacha_id.ToString());
        CategoryId = GetInt(qr, Key.category_id.ToString());
        ItemSetId = GetInt(qr, Key.item_set_id.ToString());
        Rate = GetInt(qr, Key.rate.ToString());
        CutId = GetInt(qr, Key.cut_id.ToString());
        UnlockedCharacterId = GetInt(qr, Key.unlocked_character_id.ToString());
        OS = GetInt(qr, Key.os.ToString());
    }

    public int Id
    {
        get { return GetInt(Key.id.ToString()); }
        set { this.Data[Key.id.ToString()] = value; }
    }

    public int GachaId
    {
        get { return GetInt(Key.gacha_id.ToString()); }
        set { this.Data[Key.gacha_id.ToString()] = value; }
    }

    public int CategoryId
    {
        get { return GetInt(Key.category_id.ToString()); }
        set { this.Data[Key.category_id.ToString()] = value; }
    }

    public int ItemSetId
    {
        get { return GetInt(Key.item_set_id.ToString()); }
        set { this.Data[Key.item_set_id.ToString()] = value; }
    }

    public int Rate
    {
        get { return GetInt(Key.rate.ToString()); }
        set { this.Data[Key.rate.ToString()] = value; }
    }

    public int CutId
    {
        get { return GetInt(Key.cut_id.ToString()); }
        set { this.Data[Key.cut_id.ToString()] = value; }
    }

    public int UnlockedCharacterId
    {
        get { return GetInt(Key.unlocked_character_id.ToString()); }
        set { this.Data[Key.unlocked_character_id.ToString()] = value; }
    }

    public int OS
    {
        get { return GetInt(Key.os.ToString()); }
        set { this.Data[Key.os.ToString()] = value; }
    }

    public bool IsCut
    {
        get
        {
            // SetQuery stores a NULL cut_id as 0, so such rows count as non-cut items, as does any
            // negative id.
            return CutId > 0;
        }
    }

    public bool IsCutUnlocked
    {
        get
        {
            // Asks TUnlockedCut about this CutId; within these records, MGacha reads it only
            // together with IsCharacterUnlocked.
            return TUnlockedCut.IsUnlocked(CutId);
        }
    }

    public bool IsCharacterUnlocked
    {
        get
        {
            // Searches TCharacter.UnlockedCharacterIds on every read, with nothing cached in this
            // row. A NULL unlocked_character_id was stored as 0 and is looked up as 0.
            return TCharacter.UnlockedCharacterIds.Contains(UnlockedCharacterId);
        }
    }

    /// <summary>
    /// このアプリがそのプラットフォームで出していいやつかどうか
    /// </summary>
    public bool IsPlatformEnable
    {
        get
        {
            return App.IsPlatformEnable(OS);
        }
    }

}
