/*
 * Holds one character row of the master data in the Data dictionary inherited from MData, keyed by
 * the names in Key. GetSelectQuery builds the SELECT from those names, SetQuery copies a result
 * row into Data through the property setters, and the getters read the row back. Find and FindAll
 * search MasterDataManager.Instance.Character. Profile, NormalCutCount and SpecialCutCount are not
 * stored; they are filtered from the MCharacterProfile and MCut lists on every read.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Master record for one character; its profile lines and cut counts are looked up from the other
/// master lists.
/// </summary>
public class MCharacter : MData
{
    /// <summary>
    /// The member names serve as both the column names and the Data keys, so renaming one changes
    /// the query and the stored row together. Declaration order gives the column order of the
    /// SELECT.
    /// </summary>
    public enum Key
    {
        id,
        character_name,
        character_image
    }

    public MCharacter() { }
    public MCharacter(Dictionary<string, object> data) : base(data) { }
    public MCharacter(SQLiteQuery qr) : base(qr) { }

    public static MCharacter Find(Predicate<MCharacter> match)
    {
        return MasterDataManager.Instance.Character.Find(match);
    }

    public static List<MCharacter> FindAll(Predicate<MCharacter> match)
    {
        return MasterDataManager.Instance.Character.FindAll(match);
    }

    /// <summary>
    /// For this Key the result is "SELECT `id`, `character_name`, `character_image` FROM " plus the
    /// table's enum name and ";". The last column is followed by a space instead of a comma.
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

    public override void SetQuery(SQLiteQuery qr)
    {
        // Each column is read by its Key name and stored through its setter, so Data ends up with
        // the same keys the getters use.
        Id = GetInt(qr, Key.id.ToString());
        CharacterName = GetString(qr, Key.character_name.ToString());
        CharacterImage = GetString(qr, Key.character_image.ToString());
    }

    public int Id
    {
        get { return GetInt(Key.id.ToString()); }
        set { this.Data[Key.id.ToString()] = value; }
    }

    public string CharacterName
    {
        get { return GetString(Key.character_name.ToString()); }
        set { this.Data[Key.character_name.ToString()] = value; }
    }

    /// <summary>
    /// The folder of the character's textures, e.g. "&lt;image&gt;/model_select".
    /// </summary>
    public string CharacterImage
    {
        get { return GetString(Key.character_image.ToString()); }
        set { this.Data[Key.character_image.ToString()] = value; }
    }

    public List<MCharacterProfile> Profile
    {
        get
        {
            // Each read scans the whole profile list for rows whose CharacterId equals Id and
            // returns a new list.
            return MCharacterProfile.FindAll(obj => obj.CharacterId == Id);
        }
    }

    /// <summary>
    /// Counted like TCharacter.UnlockedNormalCutCount, without the unlock condition.
    /// </summary>
    public int NormalCutCount
    {
        get
        {
            // Cuts are matched through their situation's character. A cut that is normal and not
            // general counts here, one that is neither normal nor general counts in
            // SpecialCutCount, and general cuts count in neither.
            return MCut.FindAll(obj => obj.Situation.CharacterId == Id && obj.IsNormal && !obj.IsGeneral).Count;
        }
    }

    public int SpecialCutCount
    {
        get
        {
            return MCut.FindAll(obj => obj.Situation.CharacterId == Id && !obj.IsNormal && !obj.IsGeneral).Count;
        }
    }
}
