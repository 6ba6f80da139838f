/*
 * Base for the master-data records. It fixes the path by which a SQLiteQuery row becomes a record,
 * calling the subclass's SetQuery from the constructor, and it supplies the NULL-aware readers
 * that subclasses use inside SetQuery.
 */
using System;
using System.Collections.Generic;

public abstract class MData : DataModel
{
    public enum TableName
    {
        master_character,
        master_character_profile,
        master_play_point,
        master_intimacy_level,
        master_item,
        master_training,
        master_training_combo,
        master_training_difficult,
        master_memory_limit,
        master_message_training,
        master_situation,
        master_message_situation,
        master_cut,
        master_parts,
        master_message_dkdk,
        master_message_cut,
        master_critical,
        master_message_critical,
        master_present,
        master_message_present,
        master_gacha,
        master_gacha_pattern,
        master_gacha_item,
        master_cat,
        master_info,
        master_event,
        master_purchase_items
    }

    public MData() { }
    public MData(Dictionary<string, object> data) : base(data) { }
    /// <summary>
    /// SetQuery runs inside this constructor, before any subclass constructor body, so an override
    /// should only fill Data from the query.
    /// </summary>
    public MData(SQLiteQuery qr) { SetQuery(qr); }
    public abstract void SetQuery(SQLiteQuery qr);

    /// <summary>
    /// Returns defaultValue for a NULL column instead of reading it; GetFloat and GetString below
    /// follow the same pattern.
    /// </summary>
    protected int GetInt(SQLiteQuery qr, string key, int defaultValue = 0)
    {
        if (qr.IsNULL(key))
        {
            return defaultValue;
        }
        else
        {
            return qr.GetInteger(key);
        }
    }

    protected float GetFloat(SQLiteQuery qr, string key, float defaultValue = 0)
    {
        if (qr.IsNULL(key))
        {
            return defaultValue;
        }
        else
        {
            return (float)qr.GetDouble(key);
        }
    }

    protected string GetString(SQLiteQuery qr, string key, string defaultValue = "")
    {
        if (qr.IsNULL(key))
        {
            return defaultValue;
        }
        else
        {
            // Turns each <br> in a non-NULL value into a newline. A NULL column yields
            // defaultValue unchanged, which is an empty string unless the caller passes another.
            return qr.GetString(key).Replace("<br>", "\n");
        }
    }
}
