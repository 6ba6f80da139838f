/*
 * Records that a cut is unlocked together with its dkdk level, and offers static lookups by cut id
 * over UserDataManager.UnlockedCut, each a linear search taking the first matching record.
 */
using System.Collections.Generic;

public class TUnlockedCut : DataModel
{
    public enum Key
    {
        cut_id,
        dkdk_level,
    }

    public TUnlockedCut() : base()
    {
    }

    public TUnlockedCut(Dictionary<string, object> data) : base(data)
    {
    }

    public static TUnlockedCut Get(int id)
    {
        return UserDataManager.Instance.UnlockedCut.Find(obj => { return obj.CutId == id; });
    }

    /// <summary>
    /// Returns 0 for a cut with no record, while an existing record lacking dkdk_level reads 1
    /// through DkdkLevel.
    /// </summary>
    public static int GetDkdkLevel(int id)
    {
        TUnlockedCut cut = UserDataManager.Instance.UnlockedCut.Find(obj => { return obj.CutId == id; });
        return cut == null ? 0 : cut.DkdkLevel;
    }

    public static bool IsUnlocked(int id)
    {
        return UserDataManager.Instance.UnlockedCut.Find(obj => { return obj.CutId == id; }) != null;
    }

    /// <summary>
    /// True only when a record for the cut has a level of exactly 4.
    /// </summary>
    public static bool IsMax(int id)
    {
        return UserDataManager.Instance.UnlockedCut.Find(obj => { return obj.CutId == id && obj.DkdkLevel == 4; }) != null;
    }

    public int CutId
    {
        get { return GetInt(Key.cut_id.ToString(), 0); }
        set { Data[Key.cut_id.ToString()] = value; }
    }

    public int DkdkLevel
    {
        get { return GetInt(Key.dkdk_level.ToString(), 1); }
        set { Data[Key.dkdk_level.ToString()] = value; }
    }
}
