/*
 * Holds one asset bundle row of the master data, with each field stored in the base class's Data
 * dictionary under the name of its Key member. GetSelectQuery builds the SELECT from those same
 * names. SetQuery copies the resulting row's columns through the property setters, and the getters
 * read them back, so a Key member, its column and its property must stay in step. Get filters the
 * bundles already loaded by MasterDataManager.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// One downloadable asset bundle: the URL it is fetched from, its cache version, its size in bytes
/// and the key it is looked up by.
/// </summary>
public class MAssetBundle : MData
{
    /// <summary>
    /// Member names serve as both the column names and the Data keys, and their order sets the
    /// column order of the query.
    /// </summary>
    public enum Key
    {
        id,
        bundle_key,
        path,
        version,
        size
    }

    public MAssetBundle() { }
    public MAssetBundle(Dictionary<string, object> data) : base(data) { }
    public MAssetBundle(SQLiteQuery qr) : base(qr) { }

    /// <summary>
    /// Every bundle that has a path; a row without one cannot be downloaded.
    /// </summary>
    public static List<MAssetBundle> Get()
    {
        return MasterDataManager.Instance.AssetBundles.FindAll(obj => !string.IsNullOrEmpty(obj.Path));
    }

    public static string GetSelectQuery(MasterDataManager.Table table)
    {
        string query = "SELECT ";
        List<Key> list = new List<Key>();
        foreach (Key item in Enum.GetValues(typeof(Key)))
        {
            list.Add(item);
        }
        // Columns are joined with ", " and the last one gets a space before FROM, so the five keys
        // give SELECT `id`, `bundle_key`, `path`, `version`, `size` FROM and then the table name.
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
        Id = GetInt(qr, Key.id.ToString());
        BundleKey = GetString(qr, Key.bundle_key.ToString());
        Path = GetString(qr, Key.path.ToString());
        Version = GetInt(qr, Key.version.ToString());
        Size = GetInt(qr, Key.size.ToString());
    }

    public int Id
    {
        get { return GetInt(Key.id.ToString()); }
        set { this.Data[Key.id.ToString()] = value; }
    }

    public string BundleKey
    {
        get { return GetString(Key.bundle_key.ToString()); }
        set { this.Data[Key.bundle_key.ToString()] = value; }
    }

    public string Path
    {
        get { return GetString(Key.path.ToString()); }
        set { this.Data[Key.path.ToString()] = value; }
    }

    public int Version
    {
        get { return GetInt(Key.version.ToString()); }
        set { this.Data[Key.version.ToString()] = value; }
    }

    public int Size
    {
        get { return GetInt(Key.size.ToString()); }
        set { this.Data[Key.size.ToString()] = value; }
    }
}
