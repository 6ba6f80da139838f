/*
 * Master-data rows describing a character's face parts: a base texture path plus offsets and sizes
 * for the cheek effect, sweat, eye and mouth. GetPath with no arguments lists every texture path
 * the row needs. LoadTexture asks TextureManager to load those paths, and IsLoadComplete checks
 * each of them with the same manager, so all three work from one list. GetPath with a part and two
 * numbers builds a single path for loading one frame. Rows come from the Parts collection on
 * MasterDataManager.Instance and are filled by SetQuery from the columns GetSelectQuery names.
 */
using System.Collections.Generic;
using UnityEngine;

public class MParts : MData
{
    /// <summary>
    /// Declaration order sets the order of the paths GetPath produces, and each lower-cased name
    /// becomes the prefix of the last path segment.
    /// </summary>
    public enum Parts
    {
        cheek,
        eye,
        mouth,
        body,
    }

    public MParts()
    {
    }
    public MParts(Dictionary<string, object> data) : base(data)
    {
    }
    public MParts(SQLiteQuery qr) : base(qr)
    {
    }
    public static MParts Find(System.Predicate<MParts> match)
    {
        return MasterDataManager.Instance.Parts.Find(match);
    }
    public static List<MParts> FindAll(System.Predicate<MParts> match)
    {
        return MasterDataManager.Instance.Parts.FindAll(match);
    }
    public static void RemoveAll(System.Predicate<MParts> match)
    {
        MasterDataManager.Instance.Parts.RemoveAll(match);
    }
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
    /// Reads positions as floats and sizes as ints, each with a zero fallback; sweat has a position
    /// but no size column.
    /// </summary>
    public override void SetQuery(SQLiteQuery qr)
    {
        Id = GetInt(qr, Key.id.ToString(), 0);
        Path = GetString(qr, Key.path.ToString());
        CheeksEffectX = GetFloat(qr, Key.cheeks_effect_x.ToString(), 0f);
        CheeksEffectY = GetFloat(qr, Key.cheeks_effect_y.ToString(), 0f);
        SweatX = GetFloat(qr, Key.sweat_x.ToString(), 0f);
        SweatY = GetFloat(qr, Key.sweat_y.ToString(), 0f);
        EyeX = GetFloat(qr, Key.eye_x.ToString(), 0f);
        EyeY = GetFloat(qr, Key.eye_y.ToString(), 0f);
        MouthX = GetFloat(qr, Key.mouth_x.ToString(), 0f);
        MouthY = GetFloat(qr, Key.mouth_y.ToString(), 0f);
        CheeksEffectW = GetInt(qr, Key.cheeks_effect_w.ToString(), 0);
        CheeksEffectH = GetInt(qr, Key.cheeks_effect_h.ToString(), 0);
        EyeW = GetInt(qr, Key.eye_w.ToString(), 0);
        EyeH = GetInt(qr, Key.eye_h.ToString(), 0);
        MouthW = GetInt(qr, Key.mouth_w.ToString(), 0);
        MouthH = GetInt(qr, Key.mouth_h.ToString(), 0);
    }

    public enum Key
    {
        id,
        path,
        cheeks_effect_x,
        cheeks_effect_y,
        sweat_x,
        sweat_y,
        eye_x,
        eye_y,
        mouth_x,
        mouth_y,
        cheeks_effect_w,
        cheeks_effect_h,
        eye_w,
        eye_h,
        mouth_w,
        mouth_h,
    }

    public int Id
    {
        get { return GetInt(Key.id.ToString(), 0); }
        set { Data[Key.id.ToString()] = value; }
    }
    public string Path
    {
        get { return GetString(Key.path.ToString()); }
        set { Data[Key.path.ToString()] = value; }
    }
    public float CheeksEffectX
    {
        get { return GetFloat(Key.cheeks_effect_x.ToString(), 0f); }
        set { Data[Key.cheeks_effect_x.ToString()] = value; }
    }
    public float CheeksEffectY
    {
        get { return GetFloat(Key.cheeks_effect_y.ToString(), 0f); }
        set { Data[Key.cheeks_effect_y.ToString()] = value; }
    }
    public float SweatX
    {
        get { return GetFloat(Key.sweat_x.ToString(), 0f); }
        set { Data[Key.sweat_x.ToString()] = value; }
    }
    public float SweatY
    {
        get { return GetFloat(Key.sweat_y.ToString(), 0f); }
        set { Data[Key.sweat_y.ToString()] = value; }
    }
    public float EyeX
    {
        get { return GetFloat(Key.eye_x.ToString(), 0f); }
        set { Data[Key.eye_x.ToString()] = value; }
    }
    public float EyeY
    {
        get { return GetFloat(Key.eye_y.ToString(), 0f); }
        set { Data[Key.eye_y.ToString()] = value; }
    }
    public float MouthX
    {
        get { return GetFloat(Key.mouth_x.ToString(), 0f); }
        set { Data[Key.mouth_x.ToString()] = value; }
    }
    public float MouthY
    {
        get { return GetFloat(Key.mouth_y.ToString(), 0f); }
        set { Data[Key.mouth_y.ToString()] = value; }
    }
    public int CheeksEffectW
    {
        get { return GetInt(Key.cheeks_effect_w.ToString(), 0); }
        set { Data[Key.cheeks_effect_w.ToString()] = value; }
    }
    public int CheeksEffectH
    {
        get { return GetInt(Key.cheeks_effect_h.ToString(), 0); }
        set { Data[Key.cheeks_effect_h.ToString()] = value; }
    }
    public int EyeW
    {
        get { return GetInt(Key.eye_w.ToString(), 0); }
        set { Data[Key.eye_w.ToString()] = value; }
    }
    public int EyeH
    {
        get { return GetInt(Key.eye_h.ToString(), 0); }
        set { Data[Key.eye_h.ToString()] = value; }
    }
    public int MouthW
    {
        get { return GetInt(Key.mouth_w.ToString(), 0); }
        set { Data[Key.mouth_w.ToString()] = value; }
    }
    public int MouthH
    {
        get { return GetInt(Key.mouth_h.ToString(), 0); }
        set { Data[Key.mouth_h.ToString()] = value; }
    }

    /// <summary>
    /// Lists texture paths in Parts order. Cheek, eye and mouth are left out when their X offset is
    /// 0, while body is always included, so the array is never empty. Cheek and body each give one
    /// plain path, and eye and mouth give ten numbered frames each. Example: Path "a" with all
    /// offsets set gives a/cheek, a/eye01_01 to a/eye05_02, a/mouth01_01 to a/mouth05_02 and
    /// a/body, 22 paths.
    /// </summary>
    public string[] GetPath()
    {
        List<string> pathList = new List<string>();

        foreach (Parts parts in System.Enum.GetValues(typeof(Parts)))
        {
            if (parts == Parts.cheek && CheeksEffectX == 0f)
            {
                continue;
            }

            if (parts == Parts.eye && EyeX == 0f)
            {
                continue;
            }

            if (parts == Parts.mouth && MouthX == 0f)
            {
                continue;
            }

            List<string> pathPartsList = new List<string>();

            string path = Path + "/" + parts.ToString().ToLower();

            switch (parts)
            {
                case Parts.eye:
                case Parts.mouth:
                    for (int i = 1; i <= 5; i++)
                    {
                        // Only affects eye, because mouth was already skipped when MouthX is 0.
                        // With EyeX set and MouthX 0, eye yields just eye01_01 and eye01_02.
                        if (MouthX == 0f && i > 1)
                        {
                            continue;
                        }

                        for (int j = 1; j <= 2; j++)
                        {
                            // D2 pads to two digits, giving suffixes 01_01 through 05_02.
                            pathPartsList.Add(path + string.Format("{0:D2}_{1:D2}", i, j));
                        }
                    }
                    pathList.AddRange(pathPartsList);
                    break;

                default:
                    pathList.Add(path);
                    break;
            }
        }
        return pathList.ToArray();
    }

    /// <summary>
    /// Loads one frame by path. For eye or mouth with param or anim 0, the path passed on is
    /// string.Empty.
    /// </summary>
    public void LoadTexture(Parts parts, int param = 0, int anim = 0)
    {
        TextureManager.Instance.LoadCharacter(GetPath(parts, param, anim));
    }

    /// <summary>
    /// Requests every path from GetPath in turn.
    /// </summary>
    public void LoadTexture()
    {
        string[] paths = GetPath();

        foreach (string path in paths)
        {
            TextureManager.Instance.LoadCharacter(path);
        }
    }

    /// <summary>
    /// Cheek and body ignore param and anim and return the bare path; eye and mouth need both to be
    /// non-zero. Example: eye with param 3 and anim 1 gives &lt;Path&gt;/eye03_01.
    /// </summary>
    public string GetPath(Parts parts, int param = 0, int anim = 0)
    {
        string pathStr = Path + "/" + parts.ToString().ToLower();
        switch (parts)
        {
            case Parts.eye:
            case Parts.mouth:
                if (param == 0 || anim == 0)
                {
                    return string.Empty;
                }
                pathStr += string.Format("{0:D2}_{1:D2}", param, anim);
                break;
        }
        return pathStr;
    }

    /// <summary>
    /// Rebuilds the path list on each read and stops at the first path TextureManager reports as
    /// not loaded. A row whose cheek, eye and mouth offsets are all 0 needs only its body texture.
    /// </summary>
    public bool IsLoadComplete
    {
        get
        {
            string[] paths = GetPath();
            foreach (string path in paths)
            {
                if (!TextureManager.Instance.IsLoadCharacter(path))
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Uses an ordinal, case-sensitive substring test on Path.
    /// </summary>
    public bool IsTraining
    {
        get { return Path.Contains("training"); }
    }
}
