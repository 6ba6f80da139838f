/*
 * Holds one row of critical-message master data, plus static helpers that load, gather and pick
 * these rows. Each property reads or writes the base class's Data dictionary under its Key name.
 * SetQuery fills those same entries from a SQLite result row, whose column list GetSelectQuery
 * builds from Key. GetGeneralMessage collects messages reached through a character's situations,
 * cuts and criticals, and GetGroupMessage then picks one random group from such a list and orders
 * it. Find, FindAll and RemoveAll all work on the collection held by the MasterDataManager
 * singleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// クリティカルメッセージのデータ
/// </summary>
public class MMessageCritical : MData
{
	/// <summary>
	/// Each member's name is used as-is as both the Data dictionary key and the database column
	/// name. Its declaration order sets the column order in GetSelectQuery, so renaming or
	/// reordering a member changes both.
	/// </summary>
	public enum Key
	{
		id,
		critical_id,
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
	public MMessageCritical()
	{
	}

	/// <summary>コンストラクタ</summary>
	public MMessageCritical(Dictionary<string, object> data) : base(data)
	{
	}

	/// <summary>コンストラクタ</summary>
	public MMessageCritical(SQLiteQuery qr) : base(qr)
	{
	}

	/// <summary>IDを取得・設定する</summary>
	public int Id
	{
		get { return GetInt(Key.id.ToString()); }
		set { Data[Key.id.ToString()] = value; }
	}

	/// <summary>クリティカルIDを取得・設定する</summary>
	public int CriticalId
	{
		get { return GetInt(Key.critical_id.ToString()); }
		set { Data[Key.critical_id.ToString()] = value; }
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

	/// <summary>クリティカルを取得する</summary>
	public MCritical Critical
	{
		// Returns the first critical record, found by that type's own Find, whose Id equals this
		// row's CriticalId.
		get { return MCritical.Find(obj => obj.Id == CriticalId); }
	}
	
	/// <summary>クリティカル開始メッセージかどうか</summary>
	public bool IsCriticalMessage
	{
		// Only the voice ID decides this; the message text and gauge level play no part.
		get { return MVoice.IsCriticalStartMessage(VoiceId); }
	}

	/// <summary>
	/// Sorts ascending by Order: for Orders 2 and 5 the result is -3, so the first row comes
	/// earlier.
	/// </summary>
	private static Comparison<MMessageCritical> Comparsion = (input1, input2) => {
		return input1.Order - input2.Order;
	};

	/// <summary>一般的なお話合わせ会話のセリフ一覧を取得する</summary>
	/// <param name="characterId">キャラクターID</param>
	/// <param name="isNormal">平常かどうか</param>
	public static List<MMessageCritical> GetGeneralMessage(int characterId, bool isNormal)
	{
		//通常会話
		var data = MSituation.GetGeneralSituation(characterId);

		var messages = new List<MMessageCritical> ();

		if( data != null ) {
			foreach( var cut in data.Cuts ) {
				foreach (var critical in cut.Critical)
				{
					if (critical.Message.Count > 0)
					{
						messages.AddRange(critical.Message);
					}
				}
			}
		}

		// Special-condition messages are appended only when isNormal is false, and always after
		// the normal ones.
		if( !isNormal ) {
			//特殊条件下の会話
			data = MSituation.GetSpecialGeneralSituation( characterId );
			if( data != null ) {

				foreach( var cut in data.Cuts ) {

					foreach ( var critical in cut.Critical )
					{
						if( critical.Message.Count > 0 ) {
							messages.AddRange(critical.Message);
						}
					}
				}
			}
		}

		return messages;
	}

	/// <summary>メッセージ一覧をグループ単位で取得する</summary>
	/// <param name="list"></param>
	/// <returns></returns>
	public static List<MMessageCritical> GetGroupMessage(List<MMessageCritical> list) {
		// A null or empty input is returned as the same reference, not as a new list.
		if( list == null || list.Count < 1 ) {
			return list;
		}

		// Collects each distinct MessageGroup once, in first-seen order; groups 4, 4, 7 give [4,
		// 7].
		var groups = new List<int>();
		foreach( var data in list ) {
			if( !groups.Contains(data.MessageGroup) ) {
				groups.Add(data.MessageGroup);
			}
		}

		// The integer overload of UnityEngine.Random.Range excludes its upper bound, so the index
		// runs from 0 to groups.Count - 1. Each distinct group is equally likely, however many
		// rows it has.
		var groupId = groups[UnityEngine.Random.Range(0, groups.Count)];
		var messages = list.FindAll(obj => obj.MessageGroup == groupId);
		// List.Sort is not stable, so rows sharing an Order value may come back in either order.
		messages.Sort( Comparsion );
		return messages;
	}


	/// <summary>一致条件を指定してデータを１つ取得する</summary>
	public static MMessageCritical Find(Predicate<MMessageCritical> match)
	{
		return SingletonMonoBehaviour<MasterDataManager>.Instance.MessageCritical.Find(match);
	}

	/// <summary>一致条件を指定してデータを全て取得する</summary>
	public static List<MMessageCritical> FindAll(Predicate<MMessageCritical> match)
	{
		return SingletonMonoBehaviour<MasterDataManager>.Instance.MessageCritical.FindAll(match);
	}

	/// <summary>一致条件を指定して要素を全て削除する</summary>
	public static void RemoveAll(Predicate<MMessageCritical> match)
	{
		// Removes from the same shared collection that Find and FindAll read, so removed rows are
		// gone for every later lookup through this class.
		SingletonMonoBehaviour<MasterDataManager>.Instance.MessageCritical.RemoveAll(match);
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
			// Each column is wrapped in backquotes and followed by a comma, except the last, which
			// gets a space so that FROM follows, giving SELECT `id`, `critical_id`, ... `voice_id`
			// FROM table;.
			query += "`" + keyList[i].ToString() + "`";
			query += i == keyList.Count - 1 ? " " : ", ";
		}
		
		query += "FROM " + table.ToString() + ";";

		return query;
	}

	/// <summary>クエリ結果からデータを設定する</summary>
	public override void SetQuery(SQLiteQuery qr)
	{
		// Each setter writes into Data, so the getters return this row's values after the call.
		Id = GetInt(qr, Key.id.ToString());
		CriticalId = GetInt(qr, Key.critical_id.ToString());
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
