/*
 * Describes a character's situation row, with name, text and background image, plus derived views
 * over the MCut rows whose SituationId equals this Id. Cuts, IsNew and the two cut counts each
 * query MCut again on every read, so reading several of them in a loop repeats the scans. Name
 * checks single out a per-character general and special_general situation. GetGeneralSituation and
 * GetSpecialGeneralSituation fetch these through the MasterDataManager's Situation collection.
 */
using System;
using System.Collections.Generic;

public class MSituation : MData
{
	public enum Key
	{
		id,
		character_id,
		situation_name,
		situation_text,
		background_image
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

	public int CharacterId
	{
		get
		{
			return GetInt(Key.character_id.ToString());
		}
		set
		{
			base.Data[Key.character_id.ToString()] = value;
		}
	}

	public string SituationName
	{
		get
		{
			return GetString(Key.situation_name.ToString());
		}
		set
		{
			base.Data[Key.situation_name.ToString()] = value;
		}
	}

	public string SituationText
	{
		get
		{
			return GetString(Key.situation_text.ToString());
		}
		set
		{
			base.Data[Key.situation_text.ToString()] = value;
		}
	}

	public string BackgroundImage
	{
		get
		{
			return GetString(Key.background_image.ToString());
		}
		set
		{
			base.Data[Key.background_image.ToString()] = value;
		}
	}

	public List<MCut> Cuts
	{
		get
		{
			return MCut.FindAll((MCut obj) => obj.SituationId == Id);
		}
	}

	/// <summary>
	/// True when at least one cut of this situation is unlocked but not yet played. It filters in
	/// one pass over all MCut rows instead of going through Cuts.
	/// </summary>
	public bool IsNew
	{
		get
		{
			return MCut.FindAll((MCut obj) => obj.SituationId == Id && obj.IsUnlocked && !obj.IsPlayed).Count > 0;
		}
	}

	/// <summary>
	/// Depends on the BackgroundImage value starting with sp, not on SituationName, so a general
	/// situation can also count as special.
	/// </summary>
	public bool IsSpecial
	{
		get
		{
			return BackgroundImage.StartsWith("sp");
		}
	}

	/// <summary>
	/// Compares exactly and case-sensitively with Equals, so a name such as General does not match.
	/// </summary>
	public bool IsGeneral
	{
		get
		{
			return SituationName.Equals("general");
		}
	}

	public bool IsSpecialGeneral
	{
		get
		{
			return SituationName.Equals("special_general");
		}
	}

	/// <summary>
	/// NormalCutCount and SpecialCutCount split Cuts by IsNormal and its negation, so together they
	/// add up to Cuts.Count. For example, 5 cuts might split into 3 normal and 2 special.
	/// </summary>
	public int NormalCutCount
	{
		get
		{
			return Cuts.FindAll((MCut obj) => obj.IsNormal).Count;
		}
	}

	public int SpecialCutCount
	{
		get
		{
			return Cuts.FindAll((MCut obj) => !obj.IsNormal).Count;
		}
	}

	public MSituation()
	{
	}

	public MSituation(Dictionary<string, object> data)
		: base(data)
	{
	}

	public MSituation(SQLiteQuery qr)
		: base(qr)
	{
	}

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

	public static MSituation GetGeneralSituation(int characterId)
	{
		return Find((MSituation obj) => obj.IsGeneral && obj.CharacterId == characterId);
	}

	public static MSituation GetSpecialGeneralSituation(int characterId)
	{
		return Find((MSituation obj) => obj.IsSpecialGeneral && obj.CharacterId == characterId);
	}

	public static MSituation Find(Predicate<MSituation> match)
	{
		return SingletonMonoBehaviour<MasterDataManager>.Instance.Situation.Find(match);
	}

	public static List<MSituation> FindAll(Predicate<MSituation> match)
	{
		return SingletonMonoBehaviour<MasterDataManager>.Instance.Situation.FindAll(match);
	}

	public static void RemoveAll(Predicate<MSituation> match)
	{
		SingletonMonoBehaviour<MasterDataManager>.Instance.Situation.RemoveAll(match);
	}

	public override void SetQuery(SQLiteQuery qr)
	{
		Id = GetInt(qr, Key.id.ToString());
		CharacterId = GetInt(qr, Key.character_id.ToString());
		SituationName = GetString(qr, Key.situation_name.ToString(), string.Empty);
		SituationText = GetString(qr, Key.situation_text.ToString(), string.Empty);
		BackgroundImage = GetString(qr, Key.background_image.ToString(), string.Empty);
	}
}
