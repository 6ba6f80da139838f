/*
 * Holds per-character intimacy level thresholds, with each row pairing a level with its
 * IntimacyPoint. NextIntimacyPoint and BeforeIntimacyPoint look up the rows one level above and
 * one level below for the same CharacterId through the static Find, which searches
 * MasterDataManager.Instance.IntimacyLevel. Because of this, both properties depend on the master
 * list already being loaded. GetLastData returns the highest level defined for a character.
 */
using System;
using System.Collections.Generic;



/// <summary>
/// 親密度レベルテーブル
/// </summary>
public class MIntimacyLevel : MData
{
    public enum Key
    {
        id,
        character_id,
        intimacy_level,
        intimacy_point
    }

    public int Id
    {
        get { return GetInt(Key.id.ToString(), 0); }
        set { Data[Key.id.ToString()] = value; }
    }

    public int CharacterId
    {
        get { return GetInt(Key.character_id.ToString(), 0); }
        set { Data[Key.character_id.ToString()] = value; }
    }

    public int IntimacyLevel
    {
        get { return GetInt(Key.intimacy_level.ToString(), 0); }
        set { Data[Key.intimacy_level.ToString()] = value; }
    }

    public int IntimacyPoint
    {
        get { return GetInt(Key.intimacy_point.ToString(), 0); }
        set { Data[Key.intimacy_point.ToString()] = value; }
    }

	/// <summary>
	/// 次のレベルまでに溜める必要のある親密度のポイント
	/// </summary>
	/// <value>The next intimacy point.</value>
	public int NextIntimacyPoint
	{
		// Finds the row for the same character at the next level and returns the gap between the
		// two IntimacyPoint values; for example, level 3 at 100 and level 4 at 250 gives 150. If
		// there is no next level, the result is -1.
		get
		{
			int nextPoint = -1;
			var nextLevel = Find(obj => obj.IntimacyLevel == IntimacyLevel + 1 && obj.CharacterId == CharacterId);
			if (nextLevel != null)
			{
				nextPoint = nextLevel.IntimacyPoint - IntimacyPoint;
			}
			return nextPoint;
		}
	}
	
	/// <summary>
	/// 一つ前のレベルに上げるのに必要になった親密度のポイント
	/// </summary>
	/// <value>The before intimacy point.</value>
	public int BeforeIntimacyPoint
	{
		// Unlike NextIntimacyPoint, this returns the previous level's own IntimacyPoint rather
		// than a difference; for example, level 2 at 40 returns 40. If there is no lower level,
		// such as at level 1, it returns 0.
		get
		{
			int beforePoint = 0;
			var beforeLevel = Find(obj => obj.IntimacyLevel == IntimacyLevel - 1 && obj.CharacterId == CharacterId);
			if (beforeLevel != null)
			{
				beforePoint = beforeLevel.IntimacyPoint;
			}
			return beforePoint;
		}
	}

	/// <summary>
	/// 指定した現在の親密度Pointから総合して何Point稼いだか
	/// </summary>
	/// <returns>The intimacy point.</returns>
	/// <param name="currentIntimacyPoint">Current intimacy point.</param>
	public int AddIntimacyPoint(int currentIntimacyPoint)
	{
		// The result is the points earned past this level's threshold; for example, a current
		// total of 130 on a row whose IntimacyPoint is 100 gives 30. It can be negative if the
		// current total is below the threshold.
		return currentIntimacyPoint - IntimacyPoint;
	}

    public MIntimacyLevel() { }
    public MIntimacyLevel(Dictionary<string, object> data) : base(data) { }
    public MIntimacyLevel(SQLiteQuery qr) : base(qr) { }

    public static string GetSelectQuery(MasterDataManager.Table table)
    {
        string query = "SELECT ";
        var keyList = new List<Key>();
        foreach (Key key in Enum.GetValues(typeof(Key))) { keyList.Add(key); }
        for (int i = 0; i < keyList.Count; i++)
        {
            query += "`" + keyList[i].ToString() + "`";
            query += (i == keyList.Count - 1) ? " " : ", ";
        }
        query += "FROM " + table.ToString() + ";";

        return query;
    }

	/// <summary>
	/// The comparer y - x sorts the list by level in descending order, so levels 1, 2 and 3 come
	/// back with 3 first. If the character has no rows at all, list[0] throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public static MIntimacyLevel GetLastData(int characterId)
	{
		List<MIntimacyLevel> list = FindAll(obj => obj.CharacterId == characterId);
		list.Sort((x,y) => y.IntimacyLevel - x.IntimacyLevel);
		return list[0];
	}

	public static MIntimacyLevel Find(Predicate<MIntimacyLevel> match)
	{
		return MasterDataManager.Instance.IntimacyLevel.Find(match);
	}
	
	public static List<MIntimacyLevel> FindAll(Predicate<MIntimacyLevel> match)
	{
		return MasterDataManager.Instance.IntimacyLevel.FindAll(match);
	}
	
	public static void RemoveAll(Predicate<MIntimacyLevel> match)
	{
		MasterDataManager.Instance.IntimacyLevel.RemoveAll(match);
	}
	
	public override void SetQuery(SQLiteQuery qr)
    {
		Id = GetInt(qr, Key.id.ToString(), 0);
		CharacterId = GetInt(qr, Key.character_id.ToString(), 0);
		IntimacyLevel = GetInt(qr, Key.intimacy_level.ToString(), 0);
		IntimacyPoint = GetInt(qr, Key.intimacy_point.ToString(), 0);
    }
}
