using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Base of the master records and the saved user data: every value lives in Data under its column
/// or key name. A value may be an int or float set by the game, a long or double after a JSON
/// round trip, or text from the database, so the readers convert rather than cast; a missing or
/// unreadable value gives the default.
/// </summary>
public class DataModel
{
    public Dictionary<string, object> Data { get; set; }

    public DataModel()
    {
        Data = new Dictionary<string, object>();
    }

    public DataModel(Dictionary<string, object> data)
    {
        Data = data ?? new Dictionary<string, object>();
    }

    public void Clear()
    {
        Data.Clear();
    }

    private object Get(string key)
    {
        object value;
        if (Data == null || !Data.TryGetValue(key, out value))
        {
            return null;
        }
        return value;
    }

    public int GetInt(string key, int defaultValue = 0)
    {
        object value = Get(key);
        try
        {
            return value == null ? defaultValue : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }
        catch (Exception)
        {
            return defaultValue;
        }
    }

    public float GetFloat(string key, float defaultValue = 0)
    {
        object value = Get(key);
        try
        {
            return value == null ? defaultValue : Convert.ToSingle(value, CultureInfo.InvariantCulture);
        }
        catch (Exception)
        {
            return defaultValue;
        }
    }

    public string GetString(string key, string defaultValue = "")
    {
        object value = Get(key);
        return value == null ? defaultValue : Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A missing list is created and stored, so items added to the result are kept. Whole numbers
    /// read back from JSON as long are turned into int, so Contains(int id) finds them again.
    /// </summary>
    public List<object> GetList(string key)
    {
        List<object> list = Get(key) as List<object>;
        if (list == null)
        {
            list = new List<object>();
            Data[key] = list;
        }
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] is long && (long)list[i] >= int.MinValue && (long)list[i] <= int.MaxValue)
            {
                list[i] = (int)(long)list[i];
            }
        }
        return list;
    }

    /// <summary>
    /// A missing dictionary is created and stored, so entries added to the result are kept.
    /// </summary>
    public Dictionary<string, object> GetDictionary(string key)
    {
        Dictionary<string, object> dictionary = Get(key) as Dictionary<string, object>;
        if (dictionary == null)
        {
            dictionary = new Dictionary<string, object>();
            Data[key] = dictionary;
        }
        return dictionary;
    }
}
