/*
 * Describes one training configuration: a difficulty level, icon and color numbers, size bounds as
 * ints, and time bounds in seconds as floats. SetQuery fills these into the inherited Data
 * dictionary column by column. Get picks one row at random among those with the requested
 * difficulty, and MTrainingCombo's Training property relies on it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MTraining : MData
{
	public enum Key
	{
		id,
		difficulty,
		icon_num,
		color,
		max_size,
		min_size,
		max_seconds,
		min_seconds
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

	public int IconNum
	{
		get
		{
			return GetInt(Key.icon_num.ToString());
		}
		set
		{
			base.Data[Key.icon_num.ToString()] = value;
		}
	}

	/// <summary>
	/// Named ColorNum, but it stores and reads the color column key.
	/// </summary>
	public int ColorNum
	{
		get
		{
			return GetInt(Key.color.ToString());
		}
		set
		{
			base.Data[Key.color.ToString()] = value;
		}
	}

	public int MaxSize
	{
		get
		{
			return GetInt(Key.max_size.ToString());
		}
		set
		{
			base.Data[Key.max_size.ToString()] = value;
		}
	}

	public int MinSize
	{
		get
		{
			return GetInt(Key.min_size.ToString());
		}
		set
		{
			base.Data[Key.min_size.ToString()] = value;
		}
	}

	public float MaxSeconds
	{
		get
		{
			return GetFloat(Key.max_seconds.ToString());
		}
		set
		{
			base.Data[Key.max_seconds.ToString()] = value;
		}
	}

	public float MinSeconds
	{
		get
		{
			return GetFloat(Key.min_seconds.ToString());
		}
		set
		{
			base.Data[Key.min_seconds.ToString()] = value;
		}
	}

	public MTraining()
	{
	}

	public MTraining(Dictionary<string, object> data)
		: base(data)
	{
	}

	public MTraining(SQLiteQuery qr)
		: base(qr)
	{
	}

	/// <summary>
	/// UnityEngine.Random.Range with int arguments excludes the upper bound, so with 4 matching
	/// rows the index falls between 0 and 3. At least one row with this difficulty must exist for
	/// the indexing to succeed.
	/// </summary>
	public static MTraining Get(int difficulty)
	{
		List<MTraining> list = FindAll((MTraining obj) => obj.Difficulty == difficulty);
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	public static MTraining Find(Predicate<MTraining> match)
	{
		return SingletonMonoBehaviour<MasterDataManager>.Instance.Training.Find(match);
	}

	public static List<MTraining> FindAll(Predicate<MTraining> match)
	{
		return SingletonMonoBehaviour<MasterDataManager>.Instance.Training.FindAll(match);
	}

	public static void RemoveAll(Predicate<MTraining> match)
	{
		SingletonMonoBehaviour<MasterDataManager>.Instance.Training.RemoveAll(match);
	}

	/// <summary>
	/// Produces SELECT with the eight Key columns in declaration order, `id` through `min_seconds`,
	/// then FROM and the table name.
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
		Difficulty = GetInt(qr, Key.difficulty.ToString());
		IconNum = GetInt(qr, Key.icon_num.ToString());
		ColorNum = GetInt(qr, Key.color.ToString());
		MaxSize = GetInt(qr, Key.max_size.ToString());
		MinSize = GetInt(qr, Key.min_size.ToString());
		// The second-based bounds are read with GetFloat and the sizes with GetInt, matching the
		// property types.
		MaxSeconds = GetFloat(qr, Key.max_seconds.ToString());
		MinSeconds = GetFloat(qr, Key.min_seconds.ToString());
	}
}
