/*
 * Holds one critical point row of the master data in MData's Data dictionary, keyed by the Key
 * names, which GetSelectQuery also uses as column names. SetQuery copies a result row into Data.
 * Find and FindAll search MasterDataManager.Instance.Critical. Cut and Message follow cut_id and
 * the point's own id into the MCut and MMessageCritical lists, searching them again on each read.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// A critical point of a cut: its place (X, Y) and the Range it reacts within, as a mood point has,
/// and the bonus a shot on it gives.
/// </summary>
public class MCritical : MData
{
    public enum Key
    {
        id,
        cut_id,
        critical_bonus,
        x,
        y,
        range
    }

    public MCritical() { }
    public MCritical(Dictionary<string, object> data) : base(data) { }
    public MCritical(SQLiteQuery qr) : base(qr) { }

    public static MCritical Find(Predicate<MCritical> match)
    {
        return MasterDataManager.Instance.Critical.Find(match);
    }

    public static List<MCritical> FindAll(Predicate<MCritical> match)
    {
        return MasterDataManager.Instance.Critical.FindAll(match);
    }

    /// <summary>
    /// For this Key the query is "SELECT `id`, `cut_id`, `critical_bonus`, `x`, `y`, `range` FROM "
    /// plus the table's enum name and ";". The last column takes a space where the others take ",
    /// ".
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
    /// All six columns are read as integers, including the place X, Y and the Range.
    /// </summary>
    public override void SetQuery(SQLiteQuery qr)
    {
        Id = GetInt(qr, Key.id.ToString());
        CutId = GetInt(qr, Key.cut_id.ToString());
        CriticalBonus = GetInt(qr, Key.critical_bonus.ToString());
        X = GetInt(qr, Key.x.ToString());
        Y = GetInt(qr, Key.y.ToString());
        Range = GetInt(qr, Key.range.ToString());
    }

    public int Id
    {
        get { return GetInt(Key.id.ToString()); }
        set { this.Data[Key.id.ToString()] = value; }
    }

    public int CutId
    {
        get { return GetInt(Key.cut_id.ToString()); }
        set { this.Data[Key.cut_id.ToString()] = value; }
    }

    public int CriticalBonus
    {
        get { return GetInt(Key.critical_bonus.ToString()); }
        set { this.Data[Key.critical_bonus.ToString()] = value; }
    }

    public int X
    {
        get { return GetInt(Key.x.ToString()); }
        set { this.Data[Key.x.ToString()] = value; }
    }

    public int Y
    {
        get { return GetInt(Key.y.ToString()); }
        set { this.Data[Key.y.ToString()] = value; }
    }

    public int Range
    {
        get { return GetInt(Key.range.ToString()); }
        set { this.Data[Key.range.ToString()] = value; }
    }

    public MCut Cut
    {
        get
        {
            // Gives the first MCut whose Id equals this point's CutId.
            return MCut.Find(obj => obj.Id == CutId);
        }
    }

    public List<MMessageCritical> Message
    {
        get
        {
            // Collects, as a new list on every read, each message row whose CriticalId is this
            // point's Id.
            return MMessageCritical.FindAll(obj => obj.CriticalId == Id);
        }
    }
}
