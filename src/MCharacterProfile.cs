/*
 * Holds one profile row of the master data in MData's Data dictionary under the Key names.
 * GetSelectQuery builds the SELECT from those names, SetQuery fills Data from a result row, and
 * the properties read and write it; Find and FindAll search
 * MasterDataManager.Instance.CharacterProfile.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// One profile line of a character: a ParamName such as "last_name", "first_name" or "alphabet"
/// and its Value.
/// </summary>
public class MCharacterProfile : MData
{
    public enum Key
    {
        id,
        /// <summary>
        /// Links the row to MCharacter.Id; MCharacter.Profile gathers a character's rows by this
        /// value.
        /// </summary>
        character_id,
        param_name,
        value
    }

    public MCharacterProfile() { }
    public MCharacterProfile(Dictionary<string, object> data) : base(data) { }
    public MCharacterProfile(SQLiteQuery qr) : base(qr) { }

    public static MCharacterProfile Find(Predicate<MCharacterProfile> match)
    {
        return MasterDataManager.Instance.CharacterProfile.Find(match);
    }

    public static List<MCharacterProfile> FindAll(Predicate<MCharacterProfile> match)
    {
        return MasterDataManager.Instance.CharacterProfile.FindAll(match);
    }

    /// <summary>
    /// For this Key the text is "SELECT `id`, `character_id`, `param_name`, `value` FROM " plus the
    /// table's enum name and ";".
    /// </summary>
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

    /// <summary>
    /// Id and CharacterId are read as integers and ParamName and Value as strings, each from the
    /// column named by its Key, so Data holds exactly the keys the getters read.
    /// </summary>
    public override void SetQuery(SQLiteQuery qr)
    {
        Id = GetInt(qr, Key.id.ToString());
        CharacterId = GetInt(qr, Key.character_id.ToString());
        ParamName = GetString(qr, Key.param_name.ToString());
        Value = GetString(qr, Key.value.ToString());
    }

    public int Id
    {
        get { return GetInt(Key.id.ToString()); }
        set { this.Data[Key.id.ToString()] = value; }
    }

    public int CharacterId
    {
        get { return GetInt(Key.character_id.ToString()); }
        set { this.Data[Key.character_id.ToString()] = value; }
    }

    public string ParamName
    {
        get { return GetString(Key.param_name.ToString()); }
        set { this.Data[Key.param_name.ToString()] = value; }
    }

    public string Value
    {
        get { return GetString(Key.value.ToString()); }
        set { this.Data[Key.value.ToString()] = value; }
    }
}
