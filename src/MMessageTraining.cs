/*
 * Master-data rows holding training messages for a character: text, face-part values, a parts id
 * and a voice id. Rows sit in the MessageTraining collection on MasterDataManager.Instance and are
 * reached through the static Find, FindAll and RemoveAll wrappers. GetSelectQuery and SetQuery
 * both follow the Key enum, so the query's columns are exactly the fields SetQuery reads into
 * Data. The Is... flags classify a row by handing VoiceId to MVoice.
 */
using System.Collections.Generic;
using UnityEngine;

public class MMessageTraining : MData
{
    public MMessageTraining()
    {
    }
    public MMessageTraining(Dictionary<string, object> data) : base(data)
    {
    }
    public MMessageTraining(SQLiteQuery qr) : base(qr)
    {
    }
    public static MMessageTraining Find(System.Predicate<MMessageTraining> match)
    {
        return MasterDataManager.Instance.MessageTraining.Find(match);
    }
    public static List<MMessageTraining> FindAll(System.Predicate<MMessageTraining> match)
    {
        return MasterDataManager.Instance.MessageTraining.FindAll(match);
    }
    public static void RemoveAll(System.Predicate<MMessageTraining> match)
    {
        MasterDataManager.Instance.MessageTraining.RemoveAll(match);
    }
    /// <summary>
    /// Yields SELECT `id`, `character_id`, `message`, `parts_id`, `cheeks`, `sweat`, `eye`,
    /// `mouth`, `voice_id` FROM &lt;table&gt;; with columns in Key declaration order.
    /// </summary>
    public static string GetSelectQuery(MasterDataManager.Table table)
    {
        string sql = "SELECT ";
        List<Key> keys = new List<Key>();
        foreach (Key key in System.Enum.GetValues(typeof(Key)))
        {
            keys.Add(key);
        }
        for (int i = 0; i < keys.Count; i++)
        {
            sql +=          "`"                   + keys[i].ToString() + "`";
            sql += (i == keys.Count -1) ? " "   : ", ";
        }
        sql += "FROM " + table.ToString() + ";";

        return sql;
    }
    /// <summary>
    /// Fills Data from one row. Parts_id is read before message, unlike the Key order, which has no
    /// effect because each value is stored under its own key.
    /// </summary>
    public override void SetQuery(SQLiteQuery qr)
    {
        Id = GetInt(qr, Key.id.ToString(), 0);
        CharacterId = GetInt(qr, Key.character_id.ToString(), 0);
        PartsId = GetInt(qr, Key.parts_id.ToString(), 0);
        Message = GetString(qr, Key.message.ToString());
        Cheeks = GetInt(qr, Key.cheeks.ToString(), 0);
        Sweat = GetInt(qr, Key.sweat.ToString(), 0);
        Eye = GetInt(qr, Key.eye.ToString(), 0);
        Mouth = GetInt(qr, Key.mouth.ToString(), 0);
        VoiceId = GetInt(qr, Key.voice_id.ToString(), 0);
    }
    /// <summary>
    /// Member names double as column names and Data keys, so renaming one changes both the query
    /// and the lookup.
    /// </summary>
    public enum Key
    {
        id,
        character_id,
        message,
        parts_id,
        cheeks,
        sweat,
        eye,
        mouth,
        voice_id,
    }
    public int Id
    {
        get { return GetInt(Key.id.ToString(), 0); }
        set { Data[Key.id.ToString()] = value; }
    }
    /// <summary>
    /// Ties the row directly to a character. This table has no group or order column, so no
    /// sorted-group helper exists here.
    /// </summary>
    public int CharacterId
    {
        get { return GetInt(Key.character_id.ToString(), 0); }
        set { Data[Key.character_id.ToString()] = value; }
    }
    public string Message
    {
        get { return GetString(Key.message.ToString()); }
        set { Data[Key.message.ToString()] = value; }
    }
    public int PartsId
    {
        get { return GetInt(Key.parts_id.ToString(), 0); }
        set { Data[Key.parts_id.ToString()] = value; }
    }
    public int Cheeks
    {
        get { return GetInt(Key.cheeks.ToString(), 0); }
        set { Data[Key.cheeks.ToString()] = value; }
    }
    public int Sweat
    {
        get { return GetInt(Key.sweat.ToString(), 0); }
        set { Data[Key.sweat.ToString()] = value; }
    }
    public int Eye
    {
        get { return GetInt(Key.eye.ToString(), 0); }
        set { Data[Key.eye.ToString()] = value; }
    }
    public int Mouth
    {
        get { return GetInt(Key.mouth.ToString(), 0); }
        set { Data[Key.mouth.ToString()] = value; }
    }
    public int VoiceId
    {
        get { return GetInt(Key.voice_id.ToString(), 0); }
        set { Data[Key.voice_id.ToString()] = value; }
    }
    /// <summary>
    /// Each flag forwards VoiceId to MVoice; the category rules live there, not in this class.
    /// </summary>
    public bool IsTrainingStartVoice
    {
        get { return MVoice.IsTrainingStartVoice(VoiceId); }
    }
    public bool IsTrainingEndVoice
    {
        get { return MVoice.IsTrainingEndVoice(VoiceId); }
    }
    public bool IsTrainingGood1
    {
        get { return MVoice.IsTrainingGood1(VoiceId); }
    }
    public bool IsTrainingGood2
    {
        get { return MVoice.IsTrainingGood2(VoiceId); }
    }
    public bool IsTrainingGood3
    {
        get { return MVoice.IsTrainingGood3(VoiceId); }
    }
    public bool IsTrainingBad
    {
        get { return MVoice.IsTrainingBad(VoiceId); }
    }
    public bool IsTrainingBadEnd
    {
        get { return MVoice.IsTrainingBadEnd(VoiceId); }
    }
}
