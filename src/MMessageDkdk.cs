/*
 * Holds one row of DKDK-mode line data in the base class's Data dictionary under the Key names,
 * with static helpers. A negative DkdkGaugeLevel marks a row as an opening message, and the other
 * voice-based flags here are false for such rows without consulting MVoice. GetGeneralMessage
 * gathers each cut's DkdkMessage list from a character's situations, and GetGroupMessage picks one
 * random group sorted by Order. Find, FindAll and RemoveAll act on the MasterDataManager
 * singleton's collection, and GetSelectQuery and SetQuery load rows from SQLite.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// DKDKモードのセリフデータ
/// </summary>
public class MMessageDkdk : MData
{
	/// <summary>
	/// Member names double as Data keys and column names, and their declaration order sets the
	/// column order of GetSelectQuery.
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
	public MMessageDkdk()
	{
	}

	/// <summary>コンストラクタ</summary>
	public MMessageDkdk(Dictionary<string, object> data) : base(data)
	{
	}

	/// <summary>コンストラクタ</summary>
	public MMessageDkdk(SQLiteQuery qr) : base(qr)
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

	/// <summary>メッセージを取得・設定する</summary>
	public string Message
	{
		get { return GetString(Key.message.ToString()); }
		set { Data[Key.message.ToString()] = value; }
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
		get { return MCut.Find(obj => obj.Id == CutId); }
	}


	/// <summary>カットの最初に再生する用のメッセージかどうか</summary>
	public bool IsCutStartMessage
	{
		// With gauge level -1 this is false even for a cut-start voice, because && stops before
		// MVoice is asked. With level 0 or more, the voice check alone decides.
		get { return !IsOpeningMessage && MVoice.IsCutStartMessage(VoiceId); }
	}

	/// <summary>カットの最後に再生する用のメッセージかどうか</summary>
	public bool IsCutEndMessage
	{
		get { return !IsOpeningMessage && MVoice.IsCutEndMessage(VoiceId); }
	}

	/// <summary>BUD最後に再生する用のメッセージかどうか</summary>
	public bool IsBudEndMessage
	{
		get { return !IsOpeningMessage && MVoice.IsBudEndMessage(VoiceId); }
	}

	/// <summary>レベルアップ</summary>
	public bool IsLevelUpMessage
	{
		get { return !IsOpeningMessage && MVoice.IsDkdkLevelUpMEssage(VoiceId); }
	}

	/// <summary>オープニング開始</summary>
	public bool IsOpeningMessage
	{
		// Only values below zero count; level 0 is an ordinary level, so its rows still reach the
		// voice checks above.
		get	{ return DkdkGaugeLevel < 0; }
	}

	/// <summary>
	/// Ascending by Order: Orders 3 and 1 give 2, so the second row sorts first.
	/// </summary>
	private static Comparison<MMessageDkdk> Comparsion = (input1, input2) => {
		return input1.Order - input2.Order;
	};

	/// <summary>一般的なお話合わせ会話のセリフ一覧を取得する</summary>
	/// <param name="characterId">キャラクターID</param>
	/// <param name="isNormal">平常かどうか</param>
	public static List<MMessageDkdk> GetGeneralMessage(int characterId, bool isNormal)
	{
		
		var messages = new List<MMessageDkdk>();

		//通常会話
		var data = MSituation.GetGeneralSituation(characterId);
		if( data != null ) {
			
			foreach( var cut in data.Cuts ) {

				// Normal-situation cuts contribute first; special-situation cuts are appended
				// after them only when isNormal is false.
				messages.AddRange(cut.DkdkMessage);
			}
		}

		if( !isNormal ) {
			//特殊条件下の会話
			data = MSituation.GetSpecialGeneralSituation( characterId );
			if( data != null ) {

				foreach( var cut in data.Cuts ) {

					messages.AddRange(cut.DkdkMessage);
				}
			}
		}

		return messages;
	}

	/// <summary>メッセージ一覧をグループ単位で取得する</summary>
	/// <param name="list"></param>
	/// <returns></returns>
	public static List<MMessageDkdk> GetGroupMessage(List<MMessageDkdk> list) {
		// A null or empty input is handed back unchanged as the same reference.
		if( list == null || list.Count < 1 ) {
			return list;
		}

		var groups = new List<int>();
		foreach( var data in list ) {
			if( !groups.Contains(data.MessageGroup) ) {
				groups.Add(data.MessageGroup);
			}
		}

		// The integer Random.Range excludes its upper bound, so any index from 0 to groups.Count -
		// 1 can come up; for groups [2, 6] each has a one-in-two chance.
		var groupId = groups[UnityEngine.Random.Range(0, groups.Count)];
		var messages = list.FindAll(obj => obj.MessageGroup == groupId);
		// List.Sort is not stable, so rows with equal Order may swap places.
		messages.Sort( Comparsion );
		return messages;
	}


	/// <summary>一致条件を指定してデータを１つ取得する</summary>
	public static MMessageDkdk Find(Predicate<MMessageDkdk> match)
	{
		return SingletonMonoBehaviour<MasterDataManager>.Instance.MessageDkdk.Find(match);
	}

	/// <summary>一致条件を指定してデータを全て取得する</summary>
	public static List<MMessageDkdk> FindAll(Predicate<MMessageDkdk> match)
	{
		return SingletonMonoBehaviour<MasterDataManager>.Instance.MessageDkdk.FindAll(match);
	}

	/// <summary>一致条件を指定して要素を全て削除する</summary>
	public static void RemoveAll(Predicate<MMessageDkdk> match)
	{
		// Removes from the shared collection that Find and FindAll read, so the change is seen by
		// every later lookup.
		SingletonMonoBehaviour<MasterDataManager>.Instance.MessageDkdk.RemoveAll(match);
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
			// Produces SELECT `id`, `cut_id`, ... `voice_id` FROM table; with the last column
			// followed by a space instead of a comma.
			query += "`" + keyList[i].ToString() + "`";
			query += i == keyList.Count - 1 ? " " : ", ";
		}
		
		query += "FROM " + table.ToString() + ";";

		return query;
	}

	/// <summary>クエリ結果からデータを設定する</summary>
	public override void SetQuery(SQLiteQuery qr)
	{
		// Each assignment goes through a setter into Data, so the getters return the row's values
		// afterwards.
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
