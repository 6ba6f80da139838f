/*
 * Holds one event record, loaded the same way as the other MData types: GetSelectQuery lists the
 * Key columns, the SQLiteQuery constructor fills Data through SetQuery, and the typed properties
 * read it back. The start and end columns are read as integer timestamps. PostDate, RestDate and
 * IsPeriod compare them with DateTimeManager.Instance.TimeStamp at the moment they are read, so
 * their values change over time without any reload. Lookups go to
 * MasterDataManager.Instance._Event.
 */
using System;
using System.Collections.Generic;

public class MEvent : MData
{
    public enum Key
    {
        id,
        event_title,
        event_text,
        start_date,
        end_date,
        event_image,
        next_scene,
        os
    }

    public MEvent() { }
    public MEvent(Dictionary<string, object> data) : base(data) { }
    public MEvent(SQLiteQuery qr) : base(qr) { }

    public static MEvent Find(Predicate<MEvent> match)
    {
        return MasterDataManager.Instance._Event.Find(match);
    }

    public static List<MEvent> FindAll(Predicate<MEvent> match)
    {
        return MasterDataManager.Instance._Event.FindAll(match);
    }

    public static void RemoveAll(Predicate<MEvent> match)
    {
        MasterDataManager.Instance._Event.RemoveAll(match);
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
        // Unlike the other record types, this strips every underscore from the table enum name; a
        // member named master_event would produce FROM masterevent;.
        query += "FROM " + table.ToString().Replace("_", string.Empty) + ";";
        return query;
    }

    public override void SetQuery(SQLiteQuery qr)
    {
        Id = GetInt(qr, Key.id.ToString());
        EventTitle = GetString(qr, Key.event_title.ToString());
        EventText = GetString(qr, Key.event_text.ToString());
        StartDate = GetInt(qr, Key.start_date.ToString());
        EndDate = GetInt(qr, Key.end_date.ToString());
        EventImage = GetString(qr, Key.event_image.ToString());
        NextScene = GetString(qr, Key.next_scene.ToString());
        OS = GetInt(qr, Key.os.ToString());
    }

    public int Id
    {
        get { return GetInt(Key.id.ToString()); }
        set { this.Data[Key.id.ToString()] = value; }
    }

    public string EventTitle
    {
        get { return GetString(Key.event_title.ToString()); }
        set { this.Data[Key.event_title.ToString()] = value; }
    }

    public string EventText
    {
        get { return GetString(Key.event_text.ToString()); }
        set { this.Data[Key.event_text.ToString()] = value; }
    }

    public int StartDate
    {
        get { return GetInt(Key.start_date.ToString()); }
        set { this.Data[Key.start_date.ToString()] = value; }
    }

    public int EndDate
    {
        get { return GetInt(Key.end_date.ToString()); }
        set { this.Data[Key.end_date.ToString()] = value; }
    }

    public string EventImage
    {
        get { return GetString(Key.event_image.ToString()); }
        set { this.Data[Key.event_image.ToString()] = value; }
    }

    public string NextScene
    {
        get { return GetString(Key.next_scene.ToString()); }
        set { this.Data[Key.next_scene.ToString()] = value; }
    }

    public int PostDate
    {
        // Whole days since StartDate: the second difference is divided by 86400, truncating toward
        // zero. 200000 seconds gives 2, and anything from -86399 to 86399 gives 0, so the value is
        // 0 both on the first day and just before the start.
        get
        {
            //経過日数を計算する
            return (DateTimeManager.Instance.TimeStamp - StartDate) / 86400;
        }
    }

    public int RestDate
    {
        // Whole days until EndDate by the same rule: 100000 seconds left gives 1, and the value
        // turns negative only once the end is at least a full day past.
        get
        {
            //残り日数を計算する
            return (EndDate - DateTimeManager.Instance.TimeStamp) / 86400;
        }
    }

    public bool IsPeriod
    {
        get
        {
            // Passes -1 as the third argument, where MGacha passes its day column instead.
            return DateTimeManager.Instance.IsPeriod(StartDate, EndDate, -1);
        }
    }

    public int OS
    {
        get { return GetInt(Key.os.ToString()); }
        set { this.Data[Key.os.ToString()] = value; }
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
