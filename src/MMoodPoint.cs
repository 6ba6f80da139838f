/*
 * Master-data points placed on a cut, each with a position X, Y, positive and pleasure values, and
 * a range. Rows come from the MoodPoint collection on MasterDataManager.Instance, and
 * GetSelectQuery and SetQuery share the Key enum. GetDistance measures how far a game object sits
 * from the point, and Cut resolves CutId to its MCut row.
 */
using System.Collections.Generic;
using UnityEngine;

public class MMoodPoint : MData
{
    public MMoodPoint()
    {
    }
    public MMoodPoint(Dictionary<string, object> data) : base(data)
    {
    }
    public MMoodPoint(SQLiteQuery qr) : base(qr)
    {
    }
    public static MMoodPoint Find(System.Predicate<MMoodPoint> match)
    {
        return MasterDataManager.Instance.MoodPoint.Find(match);
    }
    public static List<MMoodPoint> FindAll(System.Predicate<MMoodPoint> match)
    {
        return MasterDataManager.Instance.MoodPoint.FindAll(match);
    }
    public static void RemoveAll(System.Predicate<MMoodPoint> match)
    {
        MasterDataManager.Instance.MoodPoint.RemoveAll(match);
    }
    /// <summary>
    /// Yields SELECT `id`, `cut_id`, `x`, `y`, `positive`, `pleasure`, `range` FROM &lt;table&gt;;
    /// in Key declaration order.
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
    /// Copies every column into Data as an int with 0 as the fallback, including X and Y, so
    /// positions are whole numbers.
    /// </summary>
    public override void SetQuery(SQLiteQuery qr)
    {
        Id = GetInt(qr, Key.id.ToString(), 0);
        CutId = GetInt(qr, Key.cut_id.ToString(), 0);
        X = GetInt(qr, Key.x.ToString(), 0);
        Y = GetInt(qr, Key.y.ToString(), 0);
        Positive = GetInt(qr, Key.positive.ToString(), 0);
        Pleasure = GetInt(qr, Key.pleasure.ToString(), 0);
        Range = GetInt(qr, Key.range.ToString(), 0);
    }
    public enum Key
    {
        id,
        cut_id,
        x,
        y,
        positive,
        pleasure,
        range,
    }
    public int Id
    {
        get { return GetInt(Key.id.ToString(), 0); }
        set { Data[Key.id.ToString()] = value; }
    }
    public int CutId
    {
        get { return GetInt(Key.cut_id.ToString(), 0); }
        set { Data[Key.cut_id.ToString()] = value; }
    }
    public int X
    {
        get { return GetInt(Key.x.ToString(), 0); }
        set { Data[Key.x.ToString()] = value; }
    }
    public int Y
    {
        get { return GetInt(Key.y.ToString(), 0); }
        set { Data[Key.y.ToString()] = value; }
    }
    public int Positive
    {
        get { return GetInt(Key.positive.ToString(), 0); }
        set { Data[Key.positive.ToString()] = value; }
    }
    public int Pleasure
    {
        get { return GetInt(Key.pleasure.ToString(), 0); }
        set { Data[Key.pleasure.ToString()] = value; }
    }
    public int Range
    {
        get { return GetInt(Key.range.ToString(), 0); }
        set { Data[Key.range.ToString()] = value; }
    }
    /// <summary>
    /// Scales the stored point by the object's x scale only and measures the distance to the
    /// object's localPosition, whose z is dropped by the Vector2 conversion. Example: X 10 and Y 0
    /// with scale 2 give (20, 0); a localPosition of (20, 15, 4) then gives 15.
    /// </summary>
    public float GetDistance(GameObject obj)
    {
        Vector2 p1 = new Vector2(X, Y) * obj.transform.localScale.x;
        Vector2 p2 = obj.transform.localPosition;
        return Mathf.Abs(Vector2.Distance(p1, p2));
    }
    /// <summary>
    /// Scans MCut on each read, with no caching.
    /// </summary>
    public MCut Cut
    {
        get { return MCut.Find(obj => obj.Id == CutId); }
    }
}
