/*
 * Holds one row of cut-message master data in the base class's Data dictionary under the Key
 * names, plus static helpers that gather, filter and pick these rows. The mood flags each ask
 * MVoice about this row's VoiceId, and MoodCheck uses them to drop messages that don't fit a
 * positive and pleasure reading. Callers can gather a character's cut messages with
 * GetGeneralMessage, narrow them with MoodCheck, and pick one ordered group with GetGroupMessage.
 * Find, FindAll and RemoveAll work on the MasterDataManager singleton's collection, and
 * GetSelectQuery with SetQuery load rows from SQLite.
 */
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// カットで表示するメッセージのデータ
/// </summary>
public class MMessageCut : MData
{
	/// <summary>
	/// Member names double as Data keys and column names, and their order sets the column order in
	/// GetSelectQuery.
	/// </summary>
	public enum Key
	{
		id,
		cut_id,
		dkdk_gauge_level,
		message,
		message_group,
		order,
		cheeks,
		sweat,
		eye,
		mouth,
		voice_id,
	}

	/// <summary>コンストラクタ</summary>
	public MMessageCut()
	{
	}

	/// <summary>コンストラクタ</summary>
	public MMessageCut(Dictionary<string, object> data) : base(data)
	{
	}

	/// <summary>コンストラクタ</summary>
	public MMessageCut(SQLiteQuery qr) : base(qr)
	{
	}

	/// <summary>IDを取得・設定する</summary>
	public int Id
	{
		get { return GetInt(Key.id.ToString()); }
		set { Data[Key.id.ToString()] = value; }
	}

	/// <summary>カットIDを取得・設定する</summary>
	public int CutId
	{
		get { return GetInt(Key.cut_id.ToString()); }
		set { Data[Key.cut_id.ToString()] = value; }
	}

	/// <summary>DKDKゲージレベルを取得・設定する</summary>
	public int DkdkGaugeLevel
	{
		get { return GetInt(Key.dkdk_gauge_level.ToString()); }
		set { Data[Key.dkdk_gauge_level.ToString()] = value; }
	}
	
	/// <summary>メッセージを取得・設定する</summary>
	public string Message
	{
		get { return GetString(Key.message.ToString()); }
		set { Data[Key.message.ToString()] = value; }
	}

	/// <summary>メッセージグループを取得・設定する</summary>
	public int MessageGroup
	{
		get { return GetInt(Key.message_group.ToString()); }
		set { Data[Key.message_group.ToString()] = value; }
	}

	/// <summary>順番を取得・設定する</summary>
	public int Order
	{
		get { return GetInt(Key.order.ToString()); }
		set { Data[Key.order.ToString()] = value; }
	}

	/// <summary>頬を染めるを取得・設定する</summary>
	public int Cheeks
	{
		get { return GetInt(Key.cheeks.ToString()); }
		set { Data[Key.cheeks.ToString()] = value; }
	}

	/// <summary>汗を取得・設定する</summary>
	public int Sweat
	{
		get { return GetInt(Key.sweat.ToString()); }
		set { Data[Key.sweat.ToString()] = value; }
	}

	/// <summary>瞳を取得・設定する</summary>
	public int Eye
	{
		get { return GetInt(Key.eye.ToString()); }
		set { Data[Key.eye.ToString()] = value; }
	}

	/// <summary>口を取得・設定する</summary>
	public int Mouth
	{
		get { return GetInt(Key.mouth.ToString()); }
		set { Data[Key.mouth.ToString()] = value; }
	}

	/// <summary>ボイスIDを取得・設定する</summary>
	public int VoiceId
	{
		get { return GetInt(Key.voice_id.ToString()); }
		set { Data[Key.voice_id.ToString()] = value; }
	}

	/// <summary>カットを取得する</summary>
	public MCut Cut
	{
		// Returns the first cut record whose Id equals this row's CutId.
		get { return MCut.Find(obj => obj.Id == CutId); }
	}

	/// <summary>DKDKモード用メッセージかどうか</summary>
	public bool IsDkdkModeMessage
	{
		// Returns the same value as IsCriticalMessage, which asks MVoice.IsCutCriticalMessage
		// rather than the critical-start check that MMessageCritical uses.
		get { return IsCriticalMessage; }
	}

	/// <summary>喜びのメッセージかどうか</summary>
	public bool IsJoyMessage
	{
		get { return MVoice.IsJoyMessage(VoiceId); }
	}

	/// <summary>怒りのメッセージかどうか</summary>
	public bool IsAngryMessage
	{
		get { return MVoice.IsAngryMessage(VoiceId); }
	}

	/// <summary>戸惑いのメッセージかどうか</summary>
	public bool IsTroubleMessage
	{
		get { return MVoice.IsTroubleMessage(VoiceId); }
	}

	/// <summary>謝罪（悲しみ）のメッセージかどうか</summary>
	public bool IsCryMessage
	{
		get { return MVoice.IsCryMessage(VoiceId); }
	}

	/// <summary>誘いのメッセージかどうか</summary>
	public bool IsTemptMessage
	{
		get { return MVoice.IsTemptMessage(VoiceId); }
	}

	/// <summary>クリティカル開始</summary>
	public bool IsCriticalMessage
	{
		get { return MVoice.IsCutCriticalMessage(VoiceId); }
	}

	/// <summary>
	/// Each predicate matches a message carrying either of two voice flags. MoodCheck removes every
	/// match, so a row whose voice has several flags goes if any one of them is targeted.
	/// </summary>
	private static Predicate<MMessageCut> CryPredicate = obj => obj.IsJoyMessage || obj.IsAngryMessage;
	private static Predicate<MMessageCut> AngryPredicate = obj => obj.IsTroubleMessage || obj.IsCryMessage;
	private static Predicate<MMessageCut> EmoPredicate = obj => obj.IsJoyMessage || obj.IsTroubleMessage;
	private static Predicate<MMessageCut> PassionPredicate = obj => obj.IsAngryMessage || obj.IsCryMessage;

	/// <summary>機嫌に応じたメッセージ一覧を取得する</summary>
	/// <param name="list"></param>
	/// <param name="positive"></param>
	/// <param name="pleasure"></param>
	/// <returns></returns>
	public static List<MMessageCut> MoodCheck( List<MMessageCut> list, int positive, int pleasure ) {
		var messages = new List<MMessageCut>();
		// Works on a copy, so the caller's list keeps all its entries; a null list throws here
		// because AddRange does not accept null.
		messages.AddRange(list);

		// Zero counts as non-negative, so positive 0 takes the else branch and drops trouble and
		// cry messages.
		if( positive < 0 ) {
			messages.RemoveAll(CryPredicate);
		} else {
			messages.RemoveAll(AngryPredicate);
		}

		// Both filters apply in turn. With positive -1 and pleasure 2, joy and angry messages go
		// first, then angry and cry. That leaves trouble, tempt and any row with none of the four
		// mood flags.
		if( pleasure < 0 ) {
			messages.RemoveAll(EmoPredicate);
		} else {
			messages.RemoveAll(PassionPredicate);
		}

		return messages;
	}

	/// <summary>一般的なお話合わせ会話のセリフ一覧を取得する</summary>
	/// <param name="characterId">キャラクターID</param>
	/// <param name="isNormal">平常かどうか</param>
	public static List<MMessageCut> GetGeneralMessage(int characterId, bool isNormal)
	{
		
		var messages = new List<MMessageCut>();

		//通常会話
		var data = MSituation.GetGeneralSituation(characterId);
		if( data != null ) {
			
			foreach( var cut in data.Cuts ) {

				// Only each cut's NormalMessage list is gathered; special-situation cuts are
				// appended after these when isNormal is false.
				messages.AddRange(cut.NormalMessage);
			}
		}

		if( !isNormal ) {
			//特殊条件下の会話
			data = MSituation.GetSpecialGeneralSituation( characterId );
			if( data != null ) {

				foreach( var cut in data.Cuts ) {

					messages.AddRange(cut.NormalMessage);
				}
			}
		}

		return messages;
	}

	private static Comparison<MMessageCut> Comparsion = (input1, input2) => {
		return input1.Order - input2.Order;
	};
	/// <summary>メッセージ一覧をグループ単位で取得する</summary>
	/// <param name="list"></param>
	/// <returns></returns>
	public static List<MMessageCut> GetGroupMessage(List<MMessageCut> list) {
		// A null or empty list comes back as the same reference.
		if( list == null || list.Count < 1 ) {
			return list;
		}

		// Distinct groups in first-seen order; for groups 1, 2, 1 this gives [1, 2].
		var groups = new List<int>();
		foreach( var data in list ) {
			if( !groups.Contains(data.MessageGroup) ) {
				groups.Add(data.MessageGroup);
			}
		}

		// Random.Range with ints excludes its upper bound, so any index from 0 to groups.Count - 1
		// can be drawn and each group is equally likely.
		var groupId = groups[UnityEngine.Random.Range(0, groups.Count)];
		var messages = list.FindAll(obj => obj.MessageGroup == groupId);
		// Ascending by Order; List.Sort is not stable, so equal Order values keep no fixed
		// relative order.
		messages.Sort( Comparsion );
		return messages;
	}


	/// <summary>一致条件を指定してデータを１つ取得する</summary>
	public static MMessageCut Find(Predicate<MMessageCut> match)
	{
		return SingletonMonoBehaviour<MasterDataManager>.Instance.MessageCut.Find(match);
	}

	/// <summary>一致条件を指定してデータを全て取得する</summary>
	public static List<MMessageCut> FindAll(Predicate<MMessageCut> match)
	{
		return SingletonMonoBehaviour<MasterDataManager>.Instance.MessageCut.FindAll(match);
	}

	/// <summary>一致条件を指定して要素を全て削除する</summary>
	public static void RemoveAll(Predicate<MMessageCut> match)
	{
		// Mutates the shared collection that Find and FindAll read, so removed rows vanish for
		// every later lookup.
		SingletonMonoBehaviour<MasterDataManager>.Instance.MessageCut.RemoveAll(match);
	}

	/// <summary>
	/// 会話の要素 一覧取得クエリを生成する
	/// </summary>
	public static string GetSelectQuery(MasterDataManager.Table table)
	{
		var query = "SELECT ";

		var keyList = new List<Key>();
		foreach(Key key in Enum.GetValues(typeof(Key)) ) {
			keyList.Add(key);
		}
		
		for(var i = 0; i < keyList.Count; ++i) {
			// Builds SELECT `id`, `cut_id`, ... `voice_id` FROM table; with a comma after every
			// column but the last, which gets a space before FROM.
			query += "`" + keyList[i].ToString() + "`";
			query += i == keyList.Count - 1 ? " " : ", ";
		}
		
		query += "FROM " + table.ToString() + ";";

		return query;
	}

	/// <summary>クエリ結果からデータを設定する</summary>
	public override void SetQuery(SQLiteQuery qr)
	{
		// Reads each Key column from the result row and stores it in Data through the setters.
		Id = GetInt(qr, Key.id.ToString());
		CutId = GetInt(qr, Key.cut_id.ToString());
		DkdkGaugeLevel = GetInt(qr, Key.dkdk_gauge_level.ToString());
		Message = GetString(qr, Key.message.ToString());
		MessageGroup = GetInt(qr, Key.message_group.ToString());
		Order = GetInt(qr, Key.order.ToString());
		Cheeks = GetInt(qr, Key.cheeks.ToString());
		Sweat = GetInt(qr, Key.sweat.ToString());
		Eye = GetInt(qr, Key.eye.ToString());
		Mouth = GetInt(qr, Key.mouth.ToString());
		VoiceId = GetInt(qr, Key.voice_id.ToString());
	}
}
