/*
 * Master-data rows for tutorial messages, each with a group, a display order, text and a voice id.
 * FindByGroupId gathers one group through FindAll on the shared MessageTutorial collection and
 * sorts it by Order. GetSelectQuery and SetQuery share the Key enum for column names and Data
 * keys.
 */
using System.Collections.Generic;
using UnityEngine;

public class MMessageTutorial : MData
{
    public MMessageTutorial()
    {
    }
    public MMessageTutorial(Dictionary<string, object> data) : base(data)
    {
    }
    public MMessageTutorial(SQLiteQuery qr) : base(qr)
    {
    }
    /// <summary>
    /// Returns every row of the group in ascending Order, or an empty list when the group has none.
    /// Example: rows with Order 3, 1, 2 come back as 1, 2, 3. Ties keep no fixed order because
    /// List.Sort is not stable.
    /// </summary>
    public static List<MMessageTutorial> FindByGroupId(int messageGroup)
    {
      List<MMessageTutorial> list = FindAll(
                (MMessageTutorial message) =>
                {
                  return message.MessageGroup == messageGroup;
                }
              );
      list.Sort(
        (x, y) =>
        {
          return x.Order - y.Order;
        }
      );
      return list;
    }
    public static MMessageTutorial Find(System.Predicate<MMessageTutorial> match)
    {
        return MasterDataManager.Instance.MessageTutorial.Find(match);
    }
    public static List<MMessageTutorial> FindAll(System.Predicate<MMessageTutorial> match)
    {
        return MasterDataManager.Instance.MessageTutorial.FindAll(match);
    }
    public static void RemoveAll(System.Predicate<MMessageTutorial> match)
    {
        MasterDataManager.Instance.MessageTutorial.RemoveAll(match);
    }
    /// <summary>
    /// Yields SELECT `id`, `message_group`, `order`, `message`, `voice_id` FROM &lt;table&gt;; in
    /// Key declaration order.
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
    /// Fills Data from one row, passing 0 as the fallback for each integer column.
    /// </summary>
    public override void SetQuery(SQLiteQuery qr)
    {
        Id = GetInt(qr, Key.id.ToString(), 0);
        MessageGroup = GetInt(qr, Key.message_group.ToString(), 0);
        Order = GetInt(qr, Key.order.ToString(), 0);
        Message = GetString(qr, Key.message.ToString());
        VoiceId = GetInt(qr, Key.voice_id.ToString(), 0);
    }
    /// <summary>
    /// Here the column is spelled message_group, unlike the message_groop key used by the present
    /// messages.
    /// </summary>
    public enum Key
    {
        id,
        message_group,
        order,
        message,
        voice_id,
    }
    public int Id
    {
        get { return GetInt(Key.id.ToString(), 0); }
        set { Data[Key.id.ToString()] = value; }
    }
    public int MessageGroup
    {
        get { return GetInt(Key.message_group.ToString(), 0); }
        set { Data[Key.message_group.ToString()] = value; }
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
    public int VoiceId
    {
        get { return GetInt(Key.voice_id.ToString(), 0); }
        set { Data[Key.voice_id.ToString()] = value; }
    }
}
