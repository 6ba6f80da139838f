/*
 * Wraps one row of the voice master table as an MData record and offers lookups over the voice
 * list held by MasterDataManager. MasterDataManager builds its SELECT through GetSelectQuery and
 * creates one MVoice per result row, and SetQuery copies each column into the Data dictionary that
 * the typed properties read. The static Find helpers search the shared MasterDataManager.Voice
 * list, so they see rows only after a load has filled it. The Is* helpers classify a voice number
 * only by the numeric range it falls in, without touching any list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MVoice : MData
{
	/// <summary>
	/// Voice numbers are grouped by numeric range. Photo-session groups have explicit BEGIN and END
	/// values and are checked inclusively, so PHOTO_SESSION_JOY covers 2000 to 2999. Training and
	/// present groups have only a start value, and each runs up to but not including the next one.
	/// </summary>
	public enum
	Category
	{
		PHOTO_SESSION_START_BEGIN = 0,
		PHOTO_SESSION_START_END = 199,
		
		PHOTO_SESSION_END_BEGIN = 200,
		PHOTO_SESSION_END_END = 399,
		
		PHOTO_SESSION_BAD_END_BEGIN = 400,
		PHOTO_SESSION_BAD_END_END = 599,
		
		PHOTO_SESSION_LEVEL_UP_BEGIN = 600,
		PHOTO_SESSION_LEVEL_UP_END = 799,
		
		PHOTO_SESSION_CRITICAL_START_BEGIN = 800,
		PHOTO_SESSION_CRITICAL_START_END = 999,
		
		PHOTO_SESSION_CRITICAL_MESSAGE_BEGIN = 1000,
		PHOTO_SESSION_CRITICAL_MESSAGE_END = 1999,
		
		PHOTO_SESSION_JOY_BEGIN = 2000,
		PHOTO_SESSION_JOY_END = 2999,
		
		PHOTO_SESSION_ANGRY_BEGIN = 3000,
		PHOTO_SESSION_ANGRY_END = 3999,
		
		PHOTO_SESSION_TROUBLE_BEGIN = 4000,
		PHOTO_SESSION_TROUBLE_END = 4999,
		
		PHOTO_SESSION_CRY_BEGIN = 5000,
		PHOTO_SESSION_CRY_END = 5999,
		
		PHOTO_SESSION_TEMPT_BEGIN = 6000,
		PHOTO_SESSION_TEMPT_END = 6999,
				
		TRAINING_START = 12000,
		TRAINING_END = 12100,
		TRAINING_GOOD_1 = 12200,
		TRAINING_GOOD_2 = 12300,
		TRAINING_GOOD_3 = 12400,
		TRAINING_BAD = 12500,
		TRAINING_BAD_END = 12600,
				
		PRESENT_START = 13000,
		PRESENT_END = 13100,
		PRESENT_LEVEL_UP = 13200,
		PRESENT_GOOD = 13300,
		PRESENT_NORMAL = 13400,
		PRESENT_BAD = 13500,
	}
  
  public enum 
  Key
  {
    /// <summary>
    /// Each name is used through ToString both as the SQL column name and as the Data dictionary
    /// key, so renaming a member changes both at once.
    /// </summary>
    id = 0,
    character_id,//キャラクター番号
    voice_id,//ボイス番号
    path,//ファイルパス
    desc,//ボイスメッセージ
  }
  
  public MVoice():base()
  {
  }
  
  public MVoice(Dictionary<string, object> data) : base(data)
  {}
  
  public MVoice(SQLiteQuery qr) : base(qr)
  {}
    
  /// <summary>
  /// Collects every match from the shared list and picks one uniformly; UnityEngine.Random.Range
  /// with int arguments excludes the upper bound, so with 3 matches the index is 0, 1 or 2. Returns
  /// null when nothing matches, including before the master data is loaded.
  /// </summary>
  public static MVoice FindRandom(Predicate<MVoice> match)
  {
  	List<MVoice> listVoice;
  	listVoice = SingletonMonoBehaviour<MasterDataManager>.Instance.Voice.FindAll(match);
  	
    if(listVoice.Count > 0)
    {
    	return listVoice[UnityEngine.Random.Range(0, listVoice.Count)];
    }
    return null;
  }
  
  /// <summary>
  /// Returns the first match in list order, or null when none matches.
  /// </summary>
  public static MVoice Find(Predicate<MVoice> match)
  {
  	return SingletonMonoBehaviour<MasterDataManager>.Instance.Voice.Find(match);
  }
  
  public static List<MVoice> FindAll(Predicate<MVoice> match)
  {
  	return SingletonMonoBehaviour<MasterDataManager>.Instance.Voice.FindAll(match);
  }
  
  /// <summary>
  /// Removes matching entries from the shared master list itself, so later Find, FindAll and
  /// FindRandom calls no longer see them until the voice table is loaded again.
  /// </summary>
  public static void RemoveAll(Predicate<MVoice> match)
  {
    SingletonMonoBehaviour<MasterDataManager>.Instance.Voice.RemoveAll(match);
  }
  
  /// <summary>
  /// Builds the column list from the Key enum in value order, giving SELECT `id`, `character_id`,
  /// `voice_id`, `path`, `desc` FROM voice; for the voice table. The backticks matter because desc
  /// is an SQL keyword.
  /// </summary>
  public static string GetSelectQuery(MasterDataManager.Table table)
  {
    //クエリを生成
    string query = "SELECT ";
    List<MVoice.Key> keyList = new List<MVoice.Key>();
    foreach(MVoice.Key key in System.Enum.GetValues(typeof(MVoice.Key)))
    {
      keyList.Add(key);
    }
    for(int i = 0; i < keyList.Count; i++)
    {
      query += "`" + keyList[i].ToString() + "`";
      query += i == keyList.Count - 1 ? " " : ", ";
    }
    query += "FROM " + table.ToString() + ";";
    return query;
  }
  
  /// <summary>
  /// Copies the current row's columns through the property setters into Data, with 0 or
  /// string.Empty passed as the defaults.
  /// </summary>
  public override void SetQuery(SQLiteQuery qr)
  {
	  Id = GetInt(qr,MVoice.Key.id.ToString(),0);
	  CharacterId = GetInt(qr,MVoice.Key.character_id.ToString(),0);
	  VoiceId = GetInt(qr,MVoice.Key.voice_id.ToString(),0);
	  Path = GetString(qr,MVoice.Key.path.ToString(),string.Empty);
	  Desc = GetString(qr,MVoice.Key.desc.ToString(),string.Empty);
  }

	/// <summary>
	/// Each property reads and writes the Data entry named after its Key member.
	/// </summary>
	public int Id
	{
	  get{return GetInt(MVoice.Key.id.ToString(), 0);}
	  set{Data[MVoice.Key.id.ToString()] = value;}
	}

	public int CharacterId
	{
	  get{return GetInt(MVoice.Key.character_id.ToString(), 0);}
	  set{Data[MVoice.Key.character_id.ToString()] = value;}
	}

	public int VoiceId
	{
	  get{return GetInt(MVoice.Key.voice_id.ToString(), 0);}
	  set{Data[MVoice.Key.voice_id.ToString()] = value;}
	}

	public string Path
	{
	  get{return GetString(MVoice.Key.path.ToString(), string.Empty);}
	  set{Data[MVoice.Key.path.ToString()] = value;}
	}

	public string Desc
	{
	  get{return GetString(MVoice.Key.desc.ToString(), string.Empty);}
	  set{Data[MVoice.Key.desc.ToString()] = value;}
	}
	
	/// <summary>
	/// Photo-session checks include both ends: IsJoyMessage(2999) is true and IsJoyMessage(3000) is
	/// false, while IsAngryMessage(3000) is true.
	/// </summary>
	public static bool IsJoyMessage(int voiceId)
	{
		return voiceId >= (int)Category.PHOTO_SESSION_JOY_BEGIN && voiceId <= (int)Category.PHOTO_SESSION_JOY_END;
	}
	
	public static bool IsAngryMessage(int voiceId)
	{
		return voiceId >= (int)Category.PHOTO_SESSION_ANGRY_BEGIN && voiceId <= (int)Category.PHOTO_SESSION_ANGRY_END;
	}
	
	public static bool IsTroubleMessage(int voiceId)
	{
		return voiceId >= (int)Category.PHOTO_SESSION_TROUBLE_BEGIN && voiceId <= (int)Category.PHOTO_SESSION_TROUBLE_END;
	}
	
	public static bool IsCryMessage(int voiceId)
	{
		return voiceId >= (int)Category.PHOTO_SESSION_CRY_BEGIN && voiceId <= (int)Category.PHOTO_SESSION_CRY_END;
	}

	public static bool IsTemptMessage(int voiceId)
	{
		return voiceId >= (int)Category.PHOTO_SESSION_TEMPT_BEGIN && voiceId <= (int)Category.PHOTO_SESSION_TEMPT_END;
	}
	
	public static bool IsCriticalStartMessage(int voiceId)
	{
		return voiceId >= (int)Category.PHOTO_SESSION_CRITICAL_START_BEGIN && voiceId <= (int)Category.PHOTO_SESSION_CRITICAL_START_END;
	}
	
	public static bool IsCutCriticalMessage(int voiceId)
	{
		return voiceId >= (int)Category.PHOTO_SESSION_CRITICAL_MESSAGE_BEGIN && voiceId <= (int)Category.PHOTO_SESSION_CRITICAL_MESSAGE_END;
	}
	
	public static bool IsDkdkLevelUpMEssage(int voiceId)
	{
		return voiceId >= (int)Category.PHOTO_SESSION_LEVEL_UP_BEGIN && voiceId <= (int)Category.PHOTO_SESSION_LEVEL_UP_END;
	}
	
	public static bool IsCutStartMessage(int voiceId)
	{
		return voiceId >= (int)Category.PHOTO_SESSION_START_BEGIN && voiceId <= (int)Category.PHOTO_SESSION_START_END;
	}
	
	public static bool IsCutEndMessage(int voiceId)
	{
		return voiceId >= (int)Category.PHOTO_SESSION_END_BEGIN && voiceId <= (int)Category.PHOTO_SESSION_END_END;
	}
	
	public static bool IsBudEndMessage(int voiceId)
	{
		return voiceId >= (int)Category.PHOTO_SESSION_BAD_END_BEGIN && voiceId <= (int)Category.PHOTO_SESSION_BAD_END_END;
	}
	
	/// <summary>
	/// Training and present checks are half-open and end just before the next category's start:
	/// 12099 is a start voice and 12100 is an end voice.
	/// </summary>
	public static bool IsTrainingStartVoice(int voiceID)
	{
		return (int)Category.TRAINING_START <= voiceID 
        && voiceID < (int)Category.TRAINING_END;
	}
	
	public static bool IsTrainingEndVoice(int voiceID)
	{
		return (int)Category.TRAINING_END <= voiceID 
			&& voiceID < (int)Category.TRAINING_GOOD_1;
	}
	
	public static bool IsTrainingGood1(int voiceID)
	{
		return (int)Category.TRAINING_GOOD_1 <= voiceID
			&& voiceID < (int)Category.TRAINING_GOOD_2;
	}
	
	public static bool IsTrainingGood2(int voiceID)
	{
		return (int)Category.TRAINING_GOOD_2 <= voiceID
			&& voiceID < (int)Category.TRAINING_GOOD_3;
	}
	
	public static bool IsTrainingGood3(int voiceID)
	{
		return (int)Category.TRAINING_GOOD_3 <= voiceID
			&& voiceID < (int)Category.TRAINING_BAD;
	}
	
	public static bool IsTrainingBad(int voiceID)
	{
		return (int)Category.TRAINING_BAD <= voiceID
			&& voiceID < (int)Category.TRAINING_BAD_END;
	}
	
	/// <summary>
	/// The last training group has no following category, so its range is fixed at 100 numbers,
	/// 12600 to 12699.
	/// </summary>
	public static bool IsTrainingBadEnd(int voiceID)
	{
		return (int)Category.TRAINING_BAD_END <= voiceID
			&& voiceID < (int)Category.TRAINING_BAD_END + 100;
	}
	
	public static bool IsPresentStartMessage(int voiceID)
	{
		return (int)Category.PRESENT_START <= voiceID
			&& voiceID < (int)Category.PRESENT_END;
	}
	
	public static bool IsPresentEndMessage(int voiceID)
	{
		return (int)Category.PRESENT_END <= voiceID
			&& voiceID < (int)Category.PRESENT_LEVEL_UP;
	}
	
	public static bool IsPresentLevelUpMessage(int voiceID)
	{
		return (int)Category.PRESENT_LEVEL_UP <= voiceID
			&& voiceID < (int)Category.PRESENT_GOOD;
	}
	
	public static bool IsPresentGoodMessage(int voiceID)
	{
		return (int)Category.PRESENT_GOOD <= voiceID
			&& voiceID < (int)Category.PRESENT_NORMAL;
	}
	
	public static bool IsPresentNormalMessage(int voiceID)
	{
		return (int)Category.PRESENT_NORMAL <= voiceID
			&& voiceID < (int)Category.PRESENT_BAD;
	}
	
	/// <summary>
	/// Likewise fixed at 100 numbers, 13500 to 13599.
	/// </summary>
	public static bool IsPresentBadMessage(int voiceID)
	{
		return (int)Category.PRESENT_BAD <= voiceID
			&& voiceID < (int)Category.PRESENT_BAD + 100;
	}
}
