/*
 * Stores the bundled database version and per-table server update times in a DataModel, and
 * decides which master tables must be refreshed.
 */
using System.Collections.Generic;
using Serializer = Extensions.Serializer;

public class TDB : DataModel
{


    #region static

    private static readonly string DB_VERSION = "version";
    private static readonly string UPDATE_AT = "update_at";
    #endregion

    public TDB() { }

    public int LatestDBVersion 
    {
        get { return GetInt( DB_VERSION, 0 ); }
        set { this.Data[ DB_VERSION ] = value; }
    }
 
    public Dictionary<string, object> LatestUpdateAt
    {
        get { return GetDictionary( UPDATE_AT ); }
        set { this.Data[ UPDATE_AT ] = value; }
    }

    public bool IsNeedUpdate( string table, int updatedAt )
    {
        // A server time of 0 never needs an update, a table with no stored time always does, and
        // otherwise only a strictly newer time does: stored 100 with server 101 is true, with 100
        // false.
        if (updatedAt == 0)
        {
            return false;
        }

        if (!this.LatestUpdateAt.ContainsKey(table))
        {
            return true;
        }

        int latestUpdatedAt = int.Parse(this.LatestUpdateAt[table].ToString());
        return (updatedAt > latestUpdatedAt);
    }
}
