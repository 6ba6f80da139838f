/*
 * Holds one cut record as a string-keyed Data map whose keys are the Key enum names.
 * GetSelectQuery builds the column list for loading, the SQLiteQuery constructor chains to MData,
 * which calls SetQuery to copy each column in, and the typed properties read and write that same
 * map. The static Find, FindAll and RemoveAll work on the Cut collection held by
 * MasterDataManager.Instance. The remaining properties join this record to situations, criticals,
 * messages, parts, characters and items by searching those collections on every access. Unlock and
 * play state come from TUnlockedCut and UserDataManager rather than from stored columns.
 */
using System;
using System.Collections.Generic;

public class MCut : MData
{
    /// <summary>
    /// Each member name is used verbatim as the SQL column name and as the key in Data. Renaming a
    /// member therefore changes both the SELECT text and the key every property reads, and a new
    /// member needs a matching column in the table.
    /// </summary>
    public enum Key
    {
        id,
        situation_id,
        cut_name,
        cut_text,
        dkdk_gauge_length,
        dkdk_level_step1,
        dkdk_level_step2,
        shot_unit,
        parts_id,
        unlock_pp_price,
        unlock_gt_price,
        intimacy_level,
        background_image,
        os
    }

    public MCut() { }
    public MCut(Dictionary<string, object> data) : base(data) { }
    public MCut(SQLiteQuery qr) : base(qr) { }

    public static MCut Find(Predicate<MCut> match)
    {
        return MasterDataManager.Instance.Cut.Find(match);
    }

    public static List<MCut> FindAll(Predicate<MCut> match)
    {
        return MasterDataManager.Instance.Cut.FindAll(match);
    }

    /// <summary>
    /// Removes matching cuts from the shared collection itself, so every later Find, FindAll and
    /// relationship property in any record type stops seeing them.
    /// </summary>
    public static void RemoveAll(Predicate<MCut> match)
    {
        MasterDataManager.Instance.Cut.RemoveAll(match);
    }

    /// <summary>
    /// Walks Key in declaration order and backquotes each name, with a comma after every name but
    /// the last and a space after the last, then appends FROM and the table enum's name; three keys
    /// a, b, c with table member t give SELECT `a`, `b`, `c` FROM t;.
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
    /// Reads every Key column through MData's NULL-aware helpers, so a NULL integer is stored as 0
    /// and a NULL string as an empty string, and &lt;br&gt; in strings becomes a newline.
    /// </summary>
    public override void SetQuery(SQLiteQuery qr)
    {
        Id = GetInt(qr, Key.id.ToString());
        SituationId = GetInt(qr, Key.situation_id.ToString());
        CutName = GetString(qr, Key.cut_name.ToString());
        CutText = GetString(qr, Key.cut_text.ToString());
        DkdkGaugeLength = GetInt(qr, Key.dkdk_gauge_length.ToString());
        DkdkLevelStep1 = GetInt(qr, Key.dkdk_level_step1.ToString());
        DkdkLevelStep2 = GetInt(qr, Key.dkdk_level_step2.ToString());
        ShotUnit = GetInt(qr, Key.shot_unit.ToString());
        PartsId = GetInt(qr, Key.parts_id.ToString());
        UnlockPpPrice = GetInt(qr, Key.unlock_pp_price.ToString());
        UnlockGtPrice = GetInt(qr, Key.unlock_gt_price.ToString());
        IntimacyLevel = GetInt(qr, Key.intimacy_level.ToString());
        BackgroundImage = GetString(qr, Key.background_image.ToString());
        OS = GetInt(qr, Key.os.ToString());
    }

    public int Id
    {
        get { return GetInt(Key.id.ToString()); }
        set { this.Data[Key.id.ToString()] = value; }
    }

    public int SituationId
    {
        get { return GetInt(Key.situation_id.ToString()); }
        set { this.Data[Key.situation_id.ToString()] = value; }
    }

    public string CutName
    {
        get { return GetString(Key.cut_name.ToString()); }
        set { this.Data[Key.cut_name.ToString()] = value; }
    }

    public string CutText
    {
        get { return GetString(Key.cut_text.ToString()); }
        set { this.Data[Key.cut_text.ToString()] = value; }
    }

    public int DkdkGaugeLength
    {
        get { return GetInt(Key.dkdk_gauge_length.ToString()); }
        set { this.Data[Key.dkdk_gauge_length.ToString()] = value; }
    }

    public int DkdkLevelStep1
    {
        get { return GetInt(Key.dkdk_level_step1.ToString()); }
        set { this.Data[Key.dkdk_level_step1.ToString()] = value; }
    }

    public int DkdkLevelStep2
    {
        get { return GetInt(Key.dkdk_level_step2.ToString()); }
        set { this.Data[Key.dkdk_level_step2.ToString()] = value; }
    }

    public int ShotUnit
    {
        get { return GetInt(Key.shot_unit.ToString()); }
        set { this.Data[Key.shot_unit.ToString()] = value; }
    }

    public int PartsId
    {
        get { return GetInt(Key.parts_id.ToString()); }
        set { this.Data[Key.parts_id.ToString()] = value; }
    }

    public int UnlockPpPrice
    {
        get { return GetInt(Key.unlock_pp_price.ToString()); }
        set { this.Data[Key.unlock_pp_price.ToString()] = value; }
    }

    public int UnlockGtPrice
    {
        get { return GetInt(Key.unlock_gt_price.ToString()); }
        set { this.Data[Key.unlock_gt_price.ToString()] = value; }
    }

    public int IntimacyLevel
    {
        get { return GetInt(Key.intimacy_level.ToString()); }
        set { this.Data[Key.intimacy_level.ToString()] = value; }
    }

    public string BackgroundImage
    {
        get { return GetString(Key.background_image.ToString()); }
        set { this.Data[Key.background_image.ToString()] = value; }
    }

    public int OS
    {
        get { return GetInt(Key.os.ToString()); }
        set { this.Data[Key.os.ToString()] = value; }
    }

    public bool IsUnlocked
    {
        get { return TUnlockedCut.IsUnlocked(Id); }
    }

    public MSituation Situation
    {
        get
        {
            // Searches all situations on every read. CharacterId, Character, IsGeneral and
            // IsSpecialGeneral all dereference this result directly, so they need a situation
            // whose Id equals SituationId.
            return MSituation.Find(obj => obj.Id == this.SituationId);
        }
    }

    public List<MCritical> Critical
    {
        get
        {
            // Critical, NormalMessage and DkdkMessage each build a fresh list of every row whose
            // CutId equals this Id; an empty list means no rows link to this cut.
            return MCritical.FindAll(obj => obj.CutId == Id);
        }
    }

    public List<MMessageCut> NormalMessage
    {
        get
        {
            return MMessageCut.FindAll(obj => obj.CutId == Id);
        }
    }

    public List<MMessageDkdk> DkdkMessage
    {
        get
        {
            return MMessageDkdk.FindAll(obj => obj.CutId == Id);
        }
    }

    public MParts Parts
    {
        get
        {
            return MParts.Find(obj => obj.Id == PartsId);
        }
    }

    public int CharacterId
    {
        get
        {
            return this.Situation.CharacterId;
        }
    }

    /// <summary>
    /// Costs two searches per read: one for the situation behind CharacterId, then one over the
    /// characters.
    /// </summary>
    public MCharacter Character
    {
        get
        {
            return MCharacter.Find(obj => obj.Id == this.CharacterId);
        }
    }

    public bool IsNormal
    {
        get
        {
            // True only when all three unlock values are positive; GT price 100, PP price 50 and
            // intimacy level 0 give false.
            return UnlockGtPrice > 0 && UnlockPpPrice > 0 && IntimacyLevel > 0;
        }
    }

    public bool IsPlayed
    {
        get
        {
            // Reflects user data in UserDataManager's PlayedCut rather than any master column.
            return UserDataManager.Instance.PlayedCut.Contains(Id);
        }
    }

    public string Thumbnail
    {
        get
        {
            // Reuses the background image name, because there is no separate thumbnail column
            // among the Key members.
            return this.BackgroundImage;
        }
    }

    public MItem MasterItem
    {
        get
        {
            // Picks the first item flagged IsCut whose ItemValue holds this cut's Id, linking the
            // cut back to the item that refers to it.
            return MItem.Find(obj => obj.IsCut && obj.ItemValue == this.Id);
        }
    }

    public bool IsGeneral
    {
        get
        {
            return Situation.IsGeneral;
        }
    }

    public bool IsSpecialGeneral
    {
        get
        {
            return this.Situation.IsSpecialGeneral;
        }
    }
    
    public bool IsMaxLevel
    {
        get
        {
            return TUnlockedCut.IsMax(Id);
        }
    }

    public string AnalizeString
    {
        get
        {
            // Joins the name and the Id; name Beach with Id 12 gives Beach:ID=12.
            return CutName + ":ID=" + Id;
        }
    }

    public bool IsPlatformEnable
    {
        get
        {
            // Passes the stored os value to App.IsPlatformEnable; a NULL os column was stored as 0
            // by SetQuery.
            return App.IsPlatformEnable(OS);
        }
    }
}
