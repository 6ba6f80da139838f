/*
 * Master-data rows that link a present to a sequence of character messages. Each row carries its
 * present, message group, display order, text, face-part values, voice and parts id. Rows live in
 * the shared MessagePresent collection on MasterDataManager.Instance, and the static Find, FindAll
 * and RemoveAll wrappers work on that collection; the selection helpers build on FindAll.
 * GetSelectQuery produces the SQL whose columns SetQuery later reads back into the Data
 * dictionary, and both are driven by the Key enum. Get and GetGroupMessage pick one message group
 * at random and return its rows sorted by Order.
 */
using System.Collections.Generic;
using UnityEngine;

public class MMessagePresent : MData
{
    public MMessagePresent()
    {
    }
    public MMessagePresent(Dictionary<string, object> data) : base(data)
    {
    }
    public MMessagePresent(SQLiteQuery qr) : base(qr)
    {
    }
    /// <summary>
    /// Returns the distinct parts ids used by any message of any present that belongs to the
    /// character, in first-seen order. Example: presents 3 and 7 belong to the character and their
    /// messages carry parts ids 10, 10 and 12, so the result is [10, 12]. A character with no
    /// presents yields an empty list.
    /// </summary>
    public static List<int> GetPartsId(int characterId)
    {
        List<int> presentsIds = new List<int>();
        List<MPresent> presents = MPresent.FindAll(obj => obj.CharacterId == characterId);
        foreach (MPresent present in presents)
        {
            presentsIds.Add(present.Id);
        }
        // List.Contains makes each test linear, so the cost grows with the number of presents
        // times the number of message rows.
        List<MMessagePresent> messagesPresent = FindAll(obj => presentsIds.Contains(obj.PresentId));
        List<int> partsIds = new List<int>();
        foreach (MMessagePresent messagePresent in messagesPresent)
        {
            if (!partsIds.Contains(messagePresent.PartsId))
            {
                partsIds.Add(messagePresent.PartsId);
            }
        }
        return partsIds;
    }
    /// <summary>
    /// Picks one message group of the present at random and returns only that group's rows, in
    /// ascending Order. Returns null, not an empty list, when the present has no rows.
    /// </summary>
    public static List<MMessagePresent> Get(int presentId)
    {
        List<MMessagePresent> list = FindAll(obj => obj.PresentId == presentId);
        List<int> messageGroups = new List<int>();
        foreach (MMessagePresent mmp in list)
        {
            if (!messageGroups.Contains(mmp.MessageGroup))
            {
                messageGroups.Add(mmp.MessageGroup);
            }
        }
        if (messageGroups.Count < 1)
        {
            return null;
        }
        // Range with int arguments excludes the maximum, so the index stays in 0..Count-1. With
        // groups [2, 5] it is 0 or 1, so each group is equally likely whatever its row count.
        int group = messageGroups[UnityEngine.Random.Range(0, messageGroups.Count)];
        list = list.FindAll(obj => obj.MessageGroup == group);
        // Sorts by ascending Order; rows with equal Order may come out in any order because
        // List.Sort is not stable.
        list.Sort((x, y) => { return x.Order - y.Order; });
        return list;
    }
    /// <summary>
    /// Makes the same random group choice as Get, but over a list the caller already holds. A null
    /// or empty input is handed back unchanged.
    /// </summary>
    public static List<MMessagePresent> GetGroupMessage(List<MMessagePresent> list)
    {
        if (list == null || list.Count < 1)
        {
            return list;
        }
        List<int> messageGroups = new List<int>();
        foreach (MMessagePresent mmp in list)
        {
            if (!messageGroups.Contains(mmp.MessageGroup))
            {
                messageGroups.Add(mmp.MessageGroup);
            }
        }
        // Random here is UnityEngine.Random, since System is not imported.
        int groupId = messageGroups[Random.Range(0, messageGroups.Count)];

        List<MMessagePresent> groupMessages = list.FindAll(obj => obj.MessageGroup == groupId);
        groupMessages.Sort((x, y) => { return x.Order - y.Order; });
        return groupMessages;
    }
    public static MMessagePresent Find(System.Predicate<MMessagePresent> match)
    {
        return MasterDataManager.Instance.MessagePresent.Find(match);
    }
    public static List<MMessagePresent> FindAll(System.Predicate<MMessagePresent> match)
    {
        return MasterDataManager.Instance.MessagePresent.FindAll(match);
    }
    public static void RemoveAll(System.Predicate<MMessagePresent> match)
    {
        MasterDataManager.Instance.MessagePresent.RemoveAll(match);
    }
    /// <summary>
    /// Builds a SELECT that lists every Key member as a backtick-quoted column in declaration
    /// order, followed by FROM and the table's enum name. Example with this Key: SELECT `id`,
    /// `present_id`, ... `voice_id` FROM &lt;table&gt;; Renaming a Key member therefore renames the
    /// column queried.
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
            // Puts a comma between columns and a single space after the last one, so FROM follows
            // directly.
            sql += (i == keys.Count -1) ? " " : ", ";
        }
        sql += "FROM " + table.ToString() + ";";

        return sql;
    }
    /// <summary>
    /// Copies one result row into Data through the property setters, passing 0 as each integer's
    /// fallback.
    /// </summary>
    public override void SetQuery(SQLiteQuery qr)
    {
        Id = GetInt(qr, Key.id.ToString(), 0);
        PresentId = GetInt(qr, Key.present_id.ToString(), 0);
        MessageGroup = GetInt(qr, Key.message_groop.ToString(), 0);
        Order = GetInt(qr, Key.order.ToString(), 0);
        Message = GetString(qr, Key.message.ToString());

        Cheeks = GetInt(qr, Key.cheeks.ToString(), 0);
        Sweat = GetInt(qr, Key.sweat.ToString(), 0);
        Eye = GetInt(qr, Key.eye.ToString(), 0);
        Mouth = GetInt(qr, Key.mouth.ToString(), 0);
        VoiceId = GetInt(qr, Key.voice_id.ToString(), 0);

        PartsId = GetInt(qr, Key.parts_id.ToString(), 0);
    }
    /// <summary>
    /// Each member name is both a SQL column name and the Data dictionary key, so names must match
    /// the table exactly, message_groop included.
    /// </summary>
    public enum Key
    {
        id,
        present_id,
        message_groop,
        order,
        message,
        parts_id,
        cheeks,
        sweat,
        eye,
        mouth,
        voice_id,
    }
    /// <summary>
    /// Every property reads Data by its Key name, with 0 as the integer fallback, and writes
    /// straight back into Data.
    /// </summary>
    public int Id
    {
        get { return GetInt(Key.id.ToString(), 0); }
        set { Data[Key.id.ToString()] = value; }
    }
    public int PresentId
    {
        get { return GetInt(Key.present_id.ToString(), 0); }
        set { Data[Key.present_id.ToString()] = value; }
    }
    public int MessageGroup
    {
        get { return GetInt(Key.message_groop.ToString(), 0); }
        set { Data[Key.message_groop.ToString()] = value; }
    }
    public int Order
    {
        get { return GetInt(Key.order.ToString(), 0); }
        set { Data[Key.order.ToString()] = value; }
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
    /// Looked up afresh on each read by scanning MPresent; nothing is cached.
    /// </summary>
    public MPresent Present 
    {
        get { return MPresent.Find(obj => obj.Id == PresentId); }
    }
    public MParts Parts
    {
        get
        {
            return MParts.Find(obj => obj.Id == PartsId);
        }
    }
    /// <summary>
    /// These flags only forward VoiceId to MVoice, which decides the category.
    /// </summary>
    public bool IsPresentStartMessage
    {
        get { return MVoice.IsPresentStartMessage(VoiceId); }
    }
    public bool IsPresentEndMessage
    {
        get { return MVoice.IsPresentEndMessage(VoiceId); }
    }
    public bool IsPresentGoodMessage
    {
        get { return MVoice.IsPresentGoodMessage(VoiceId); }
    }
    public bool IsPresentNormalMessage
    {
        get { return MVoice.IsPresentNormalMessage(VoiceId); }
    }
    public bool IsPresentBadMessage
    {
        get { return MVoice.IsPresentBadMessage(VoiceId); }
    }
    public bool IsPresentLevelUpMessage
    {
        get { return MVoice.IsPresentLevelUpMessage(VoiceId); }
    }
}
