/*
 * Describes one combo row, with a combo count, a score and a difficulty stored in the inherited
 * Data dictionary and loaded from a SQLite row by SetQuery. Training resolves the difficulty into
 * an MTraining row, and the static helpers filter the MasterDataManager's TrainingCombo
 * collection.
 */
using System;
using System.Collections.Generic;

public class MTrainingCombo : MData
{
	public enum Key
	{
		id,
		combo,
		score,
		difficulty
	}

	public int Id
	{
		get
		{
			return GetInt(Key.id.ToString());
		}
		set
		{
			base.Data[Key.id.ToString()] = value;
		}
	}

	public int Combo
	{
		get
		{
			return GetInt(Key.combo.ToString());
		}
		set
		{
			base.Data[Key.combo.ToString()] = value;
		}
	}

	public int Score
	{
		get
		{
			return GetInt(Key.score.ToString());
		}
		set
		{
			base.Data[Key.score.ToString()] = value;
		}
	}

	public int Difficulty
	{
		get
		{
			return GetInt(Key.difficulty.ToString());
		}
		set
		{
			base.Data[Key.difficulty.ToString()] = value;
		}
	}

	/// <summary>
	/// Calls MTraining.Get on every read, which picks at random among rows of this difficulty, so
	/// two reads can return different rows. Keep the result if the same row is needed again.
	/// </summary>
	public MTraining Training
	{
		get
		{
			return MTraining.Get(Difficulty);
		}
	}

	public MTrainingCombo()
	{
	}

	public MTrainingCombo(Dictionary<string, object> data)
		: base(data)
	{
	}

	public MTrainingCombo(SQLiteQuery qr)
		: base(qr)
	{
	}

	public static MTrainingCombo Find(Predicate<MTrainingCombo> match)
	{
		return SingletonMonoBehaviour<MasterDataManager>.Instance.TrainingCombo.Find(match);
	}

	public static List<MTrainingCombo> FindAll(Predicate<MTrainingCombo> match)
	{
		return SingletonMonoBehaviour<MasterDataManager>.Instance.TrainingCombo.FindAll(match);
	}

	public static void RemoveAll(Predicate<MTrainingCombo> match)
	{
		SingletonMonoBehaviour<MasterDataManager>.Instance.TrainingCombo.RemoveAll(match);
	}

	/// <summary>
	/// Yields SELECT `id`, `combo`, `score`, `difficulty` FROM, then the table enum name, in Key
	/// order.
	/// </summary>
	public static string GetSelectQuery(MasterDataManager.Table table)
	{
		string query = "SELECT ";
		List<Key> list = new List<Key>();
		foreach (Key key in Enum.GetValues(typeof(Key)))
		{
			list.Add(key);
		}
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
		Combo = GetInt(qr, Key.combo.ToString());
		Score = GetInt(qr, Key.score.ToString());
		Difficulty = GetInt(qr, Key.difficulty.ToString());
	}
}
