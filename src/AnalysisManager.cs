/*
 * Turns gameplay events into Google Analytics hits, and sends tutorial completion and purchases to
 * a second plugin as well. The domain helpers each build one or more category/action/label/value
 * events from their arguments and pass them to LogEvent. LogEvent drops every hit until IsStart is
 * true. AnalysisStart raises IsStart only when inReView is 0 and the build is not staging, so
 * inReView has to be cleared before that call or nothing is recorded. Pure counts send
 * Number.NON_NUMBER (1) as the value, while measured amounts travel as the value, labelled by cut,
 * character or item name.
 */
using System;

using UnityEngine;

public class AnalysisManager : SingletonMonoBehaviour<AnalysisManager>
{
	/// <summary>
	/// Every Log* forward and EndTutorial dereference this tracker once IsStart is true, so it must
	/// be assigned before AnalysisStart succeeds.
	/// </summary>
	public GoogleAnalyticsV3 googleAnalytics;

	/// <summary>
	/// Starts at 1, which keeps IsReady false; AnalysisStart does nothing until this becomes
	/// exactly 0.
	/// </summary>
	public int inReView = 1;

	/// <summary>
	/// Any nonzero inReView, including negative values, counts as not ready.
	/// </summary>
	public bool IsReady
	{
		get
		{
			return this.inReView == 0;
		}
	}

	/// <summary>
	/// The single gate that every sending method checks; while it is false, calls return without
	/// touching either plugin.
	/// </summary>
	public bool IsStart { get; set; }

	/// <summary>
	/// Idempotent: once IsStart is set, later calls return early, so calling this again is
	/// harmless.
	/// </summary>
	public void AnalysisStart()
	{
		// All three conditions must pass: ready (inReView == 0), not already started, and
		// App.IS_STAGING false. A staging build therefore never starts sending.
		if (!this.IsReady || this.IsStart || App.IS_STAGING)
		{
			return;
		}
		this.IsStart = true;
	}

	/// <summary>
	/// Sends a tutorial-finished record to both the plugin and Google Analytics, keyed by the
	/// user's UUID.
	/// </summary>
	public void EndTutorial()
	{
		if (!this.IsStart)
		{
			return;
		}
		// The UUID is read from UserDataManager at call time, so that user record must already
		// exist when the tutorial ends.
		string uuid = SingletonMonoBehaviour<UserDataManager>.Instance.User.Uuid;
		// The UUID is cut to at most 32 characters; for example, a 36-character hyphenated UUID
		// keeps its first 32 characters, and a shorter one passes through unchanged.
		if (uuid.Length > 32)
		{
			uuid = uuid.Substring(0, 32);
		}
		// Uses an empty first argument and App.AACode, the same pair that LogItem passes to
		// doEvent.
		GMOMarsPlugin.addCourse(string.Empty, App.AACode, "privatemodelreward", uuid);
		// The truncated UUID becomes the event label, and the value is 0 rather than NON_NUMBER.
		this.googleAnalytics.LogEvent("Tutorial", "Finish", uuid, 0L);
	}

	/// <summary>
	/// Like the other thin Log* wrappers, this one only checks IsStart before forwarding unchanged
	/// to the tracker.
	/// </summary>
	public void LogScreen(string title)
	{
		if (!this.IsStart)
		{
			return;
		}
		this.googleAnalytics.LogScreen(title);
	}

	/// <summary>
	/// The choke point for every domain helper below; each of their events passes this IsStart
	/// check individually.
	/// </summary>
	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		if (!this.IsStart)
		{
			return;
		}
		this.googleAnalytics.LogEvent(eventCategory, eventAction, eventLabel, value);
	}

	/// <summary>
	/// Forwards the interval unchanged, so any unit conversion is up to the caller.
	/// </summary>
	public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
	{
		if (!this.IsStart)
		{
			return;
		}
		this.googleAnalytics.LogTiming(timingCategory, timingInterval, timingName, timingLabel);
	}

	/// <summary>
	/// Plain gated forward to the tracker's social hit.
	/// </summary>
	public void LogSocial(string socialNetwork, string socialAction, string socialTarget)
	{
		if (!this.IsStart)
		{
			return;
		}
		this.googleAnalytics.LogSocial(socialNetwork, socialAction, socialTarget);
	}

	/// <summary>
	/// Records a purchase as three hits, all after a single IsStart check.
	/// </summary>
	public void LogItem(string transID, string name, string SKU, string category, double price, long quantity)
	{
		if (!this.IsStart)
		{
			return;
		}
		// The transaction revenue is the unit price as given, with tax and shipping 0 and currency
		// fixed to JPY; quantity reaches only the item hit.
		this.googleAnalytics.LogTransaction(transID, SKU, price, 0.0, 0.0, "JPY");
		// Reuses transID so the item hit attaches to the transaction sent just before it.
		this.googleAnalytics.LogItem(transID, name, SKU, category, price, quantity, "JPY");
		// The SKU alone identifies the purchase to the second plugin.
		GMOMarsPlugin.doEvent(string.Empty, App.AACode, SKU);
	}

	/// <summary>
	/// Like the other helpers, this routes through the singleton Instance, so the gate checked is
	/// the singleton's IsStart. Each helper emits a fixed sequence of events and returns nothing.
	/// </summary>
	public void CharacterSelect(TCharacter chara)
	{
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.CHARAHCTER, "キャラクター選択回数", chara.Master.CharacterName, AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.CHARAHCTER, "選択時信頼レベル", chara.Master.CharacterName, chara.IntimacyLevel);
	}

	/// <summary>
	/// Sends four CUT events. Three are counts labelled by the cut's AnalizeString or its character
	/// name; one carries the user's MemoryLimitPlus as its value.
	/// </summary>
	public void PhotoSessionStart(MCut cut)
	{
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.CUT, "カット選択回数", cut.AnalizeString, AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.CUT, "ノーマル/スペシャル選択回数", cut.IsNormal ? "ノーマル" : "スペシャル", AnalysisManager.Number.NON_NUMBER);
		// The memory figure is read from UserDataManager at the moment the session starts, not
		// passed in.
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.CUT, "撮影開始時メモリ最大値", cut.AnalizeString, SingletonMonoBehaviour<UserDataManager>.Instance.User.MemoryLimitPlus);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.CUT, "撮影キャラクター", cut.Character.CharacterName, AnalysisManager.Number.NON_NUMBER);
	}

	/// <summary>
	/// Sends one PHOTO_SESSION event per statistic, each labelled by cut.AnalizeString with the
	/// statistic as the value. Only the end-type event is a plain count.
	/// </summary>
	public void PhotoSessionEnd(MCut cut, int shotNum, int lv1, int lv2, int lv3, int lv4, int good, int normal, int bad, int excelent, int critical, int pleasure, int positive, int memory, int dkdkLevel, int dkdkpoint, bool isNormalEnd, int time)
	{
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PHOTO_SESSION, "撮影枚数", cut.AnalizeString, shotNum);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PHOTO_SESSION, "レベル1撮影枚数", cut.AnalizeString, lv1);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PHOTO_SESSION, "レベル2撮影枚数", cut.AnalizeString, lv2);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PHOTO_SESSION, "レベル3撮影枚数", cut.AnalizeString, lv3);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PHOTO_SESSION, "レベルMAX撮影枚数", cut.AnalizeString, lv4);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PHOTO_SESSION, "GOOD", cut.AnalizeString, good);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PHOTO_SESSION, "NORMAL", cut.AnalizeString, normal);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PHOTO_SESSION, "BAD", cut.AnalizeString, bad);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PHOTO_SESSION, "EXCELENT", cut.AnalizeString, excelent);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PHOTO_SESSION, "クリティカル回数", cut.AnalizeString, critical);
		// isNormalEnd picks which of two action names gets the count of 1, so each session adds to
		// exactly one of them.
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PHOTO_SESSION, (!isNormalEnd) ? "強制終了回数" : "通常終了回数", cut.AnalizeString, AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PHOTO_SESSION, "最終Pleasure", cut.AnalizeString, pleasure);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PHOTO_SESSION, "最終Positive", cut.AnalizeString, positive);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PHOTO_SESSION, "メモリ購入数", cut.AnalizeString, memory);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PHOTO_SESSION, "ドキドキレベル", cut.AnalizeString, dkdkLevel);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PHOTO_SESSION, "ドキドキポイント", cut.AnalizeString, dkdkpoint);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PHOTO_SESSION, "撮影時間", cut.AnalizeString, time);
	}

	/// <summary>
	/// The scale is reported as an integer percentage.
	/// </summary>
	public void PhotoSessionShotScale(MCut cut, float scale)
	{
		// Mathf.RoundToInt rounds to the nearest whole percent; for example, 1.5f becomes 150 and
		// 0.8f becomes 80.
		int scalePercent = Mathf.RoundToInt(scale * 100f);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PHOTO_SESSION, "撮影時拡大率", cut.AnalizeString, scalePercent);
	}

	/// <summary>
	/// Records which mood point was chosen, plus its Pleasure and Positive deltas as values.
	/// </summary>
	public void PhotoSessionShotMoodPoint(MCut cut, MMoodPoint mood)
	{
		// The label joins the cut string and the mood Id with a colon, so each cut/mood pair is
		// counted separately.
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PHOTO_SESSION, "選択ムードポイント", cut.AnalizeString + ":" + mood.Id.ToString(), AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PHOTO_SESSION, "Pleasure変化値", cut.AnalizeString, mood.Pleasure);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PHOTO_SESSION, "Positive変化値", cut.AnalizeString, mood.Positive);
	}

	/// <summary>
	/// Records the heart level when a critical fires, and which critical it was, using the same
	/// cut:Id label scheme.
	/// </summary>
	public void PhotoSessionShotCriticalPoint(MCut cut, MCritical critical, int dkdkLevel)
	{
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PHOTO_SESSION, "クリティカル発動時ドキドキレベル", cut.AnalizeString, dkdkLevel);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PHOTO_SESSION, "発動クリティカルID", cut.AnalizeString + ":" + critical.Id.ToString(), AnalysisManager.Number.NON_NUMBER);
	}

	/// <summary>
	/// The memory figures go out as label text with a count of 1, so each distinct memory amount
	/// becomes its own label.
	/// </summary>
	public void TrainingStart(TCharacter character)
	{
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.TRAINING, "トレーニング回数", character.Master.CharacterName, AnalysisManager.Number.NON_NUMBER);
		// This is MemoryLimit without the item bonus; the next event sends MemoryLimitPlus.
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.TRAINING, "開始時メモリ数", SingletonMonoBehaviour<UserDataManager>.Instance.User.MemoryLimit.ToString(), AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.TRAINING, "開始時メモリ数（含アイテム補正）", SingletonMonoBehaviour<UserDataManager>.Instance.User.MemoryLimitPlus.ToString(), AnalysisManager.Number.NON_NUMBER);
	}

	/// <summary>
	/// Every master attribute is sent as a label string with value 1, so failures are tallied per
	/// distinct combo, Id, difficulty, size and time value.
	/// </summary>
	public void TrainingBad(MTraining master, int combo)
	{
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.TRAINING, "失敗時コンボ数", combo.ToString(), AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.TRAINING, "失敗時トレーニングID", master.Id.ToString(), AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.TRAINING, "失敗時難易度", master.Difficulty.ToString(), AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.TRAINING, "失敗時アイコン数", master.IconNum.ToString(), AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.TRAINING, "失敗時色数", master.ColorNum.ToString(), AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.TRAINING, "失敗時MinTime", master.MinSeconds.ToString(), AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.TRAINING, "失敗時MaxTime", master.MaxSeconds.ToString(), AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.TRAINING, "失敗時MinSize", master.MinSize.ToString(), AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.TRAINING, "失敗時MaxSize", master.MaxSize.ToString(), AnalysisManager.Number.NON_NUMBER);
	}

	/// <summary>
	/// Sends per-character values for the run, plus a few label-encoded counts and one end-type
	/// count.
	/// </summary>
	public void TrainingEnd(MCharacter chara, int pp, int good, int bad, int combo, int time, int memory, bool isFinish)
	{
		// Points only count when the run finished; an interrupted run reports 0 whatever pp holds.
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.TRAINING, "取得撮影ポイント", chara.CharacterName, (!isFinish) ? 0 : pp);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.TRAINING, "GOOD数", chara.CharacterName, good);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.TRAINING, "BAD数", chara.CharacterName, bad);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.TRAINING, "MAXコンボ", chara.CharacterName, combo);
		// The same combo is sent twice, once as a value and once as label text with a count of 1,
		// so both totals and per-value frequencies are tracked.
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.TRAINING, "最大MAXコンボ", combo.ToString(), AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.TRAINING, "タップ回数", chara.CharacterName, (good + bad));
		// Taps are good + bad; for example, 12 good and 3 bad send 15 as the value above and "15"
		// as the label here.
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.TRAINING, "最大タップ回数", (good + bad).ToString(), AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.TRAINING, "滞在時間", chara.CharacterName, time);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.TRAINING, "メモリ増加数", memory.ToString(), AnalysisManager.Number.NON_NUMBER);
		// isFinish picks between the interrupted and normal end actions, so each run counts toward
		// exactly one.
		string eventAction = (!isFinish) ? "途中終了回数" : "通常終了回数";
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.TRAINING, eventAction, chara.CharacterName, AnalysisManager.Number.NON_NUMBER);
	}

	/// <summary>
	/// Reads the character's trust level and points as values at the moment the present screen
	/// opens.
	/// </summary>
	public void PresentStart(TCharacter character)
	{
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PRESENT, "プレゼント遷移回数", character.Master.CharacterName, AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PRESENT, "プレゼント開始時信頼レベル", character.Master.CharacterName, character.IntimacyLevel);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PRESENT, "プレゼント開始時信頼ポイント", character.Master.CharacterName, character.IntimacyPoint);
	}

	/// <summary>
	/// Sends per-item counts and the trust gain, then a result count chosen from the result flags.
	/// </summary>
	public void DoPresent(MItem item, int intimacyPoint, MPresent result, MCharacter chara)
	{
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PRESENT, "アイテム別プレゼント回数", item.ItemName, AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PRESENT, "アイテム別信頼ポイント上昇値", item.ItemName, intimacyPoint);
		// The flags are checked in order IsGood, IsNormal, IsBad, so the first true one wins. If
		// none is set, the event goes out with an empty action.
		string eventAction = string.Empty;
		if (result.IsGood)
		{
			eventAction = "アイテム別GOOD回数";
		}
		else if (result.IsNormal)
		{
			eventAction = "アイテム別NORMAL回数";
		}
		else if (result.IsBad)
		{
			eventAction = "アイテム別BAD回数";
		}
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PRESENT, eventAction, item.ItemName, AnalysisManager.Number.NON_NUMBER);
		// Here the item name is used as the action and the character name as the label, which
		// gives item-by-character counts.
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PRESENT, item.ItemName, chara.CharacterName, AnalysisManager.Number.NON_NUMBER);
	}

	/// <summary>
	/// Sends per-character totals for a present session as values.
	/// </summary>
	public void PresentEnd(MCharacter chara, int levelUp, int pointUp, int good, int normal, int bad, int time)
	{
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PRESENT, "信頼レベル上昇値", chara.CharacterName, levelUp);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PRESENT, "信頼ポイント上昇値", chara.CharacterName, pointUp);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PRESENT, "GOOD回数", chara.CharacterName, good);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PRESENT, "NORMAL回数", chara.CharacterName, normal);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PRESENT, "BAD回数", chara.CharacterName, bad);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PRESENT, "滞在時間", chara.CharacterName, time);
		// The total is good + normal + bad; for example, 2, 1 and 0 send 3.
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PRESENT, "プレゼント回数", chara.CharacterName, (good + normal + bad));
	}

	/// <summary>
	/// Records a purchase count and the set's Price spent, both per set name, and the scene of the
	/// purchase as a separate count.
	/// </summary>
	public void BuyItem(MItemSet itemSet, string scene)
	{
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.ITEM, "アイテム別購入回数", itemSet.SetName, AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.ITEM, "アイテム別消費GT", itemSet.SetName, itemSet.Price);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.ITEM, "アイテム購入シーン", scene, AnalysisManager.Number.NON_NUMBER);
	}

	/// <summary>
	/// Records the scene and the consumed item as two separate counts.
	/// </summary>
	public void ConsumeItem(TItem item, string scene)
	{
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.ITEM, "アイテム使用シーン", scene, AnalysisManager.Number.NON_NUMBER);
		// The label concatenates the item name, "ID=" and ItemId with no separator before "ID=".
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.ITEM, "アイテム消費数", item.Master.ItemName + "ID=" + item.ItemId, AnalysisManager.Number.NON_NUMBER);
	}

	/// <summary>
	/// Money is sent against both the scene and the product, and Price against the product, so the
	/// two amounts can be compared per product.
	/// </summary>
	public void BuyGT(MPurchaseItems item, string scene)
	{
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.GT, "シーン別購入GT", scene, item.Money);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.GT, "商品別購入GT", item.ProductName, item.Money);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.GT, "商品別収入", item.ProductName, item.Price);
	}

	/// <summary>
	/// The same price is sent twice, once keyed by action type and once by scene.
	/// </summary>
	public void ConsumeGT(string consumeType, string scene, int price)
	{
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.GT, "行動別消費GT", consumeType, price);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.GT, "シーン別消費GT", scene, price);
	}

	/// <summary>
	/// isMoney selects which cost field is reported; both branches label by gacha Id, and the run
	/// count below is sent either way.
	/// </summary>
	public void GachaExecute(MGacha gacha, bool isMoney)
	{
		if (isMoney)
		{
			SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.GACHA, "ガチャ別消費GT", gacha.Id.ToString(), gacha.Price);
		}
		else
		{
			SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.GACHA, "ガチャ別消費ガチャポイント", gacha.Id.ToString(), gacha.GachaPoint);
		}
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.GACHA, "ガチャ別実行回数", gacha.Id.ToString(), AnalysisManager.Number.NON_NUMBER);
	}

	/// <summary>
	/// Reports a cut unlock as general counts, per-situation counts and the non-zero costs paid.
	/// </summary>
	public void UnlockCut(MCut cut, string scene, int consumeGT, int consumePP, int consumeGP)
	{
		// This call goes through this, not the singleton Instance. Its label is one more than the
		// current UnlockedCut count; for example, 4 already unlocked sends "5".
		this.LogEvent(AnalysisManager.StringCategory.CUT, "カット解放数", (SingletonMonoBehaviour<UserDataManager>.Instance.UnlockedCut.Count + 1).ToString(), AnalysisManager.Number.NON_NUMBER);
		// The situation label is its name, a colon and the cut's SituationId. The next line reuses
		// that string as a per-situation action, with the cut name as the label.
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.SITUATION, "シチュエーション別カット解放数", cut.Situation.SituationName + ":" + cut.SituationId, AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.SITUATION, cut.Situation.SituationName + ":" + cut.SituationId + ":解放カット", cut.CutName, AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.CUT, "カット別解放数", cut.AnalizeString, AnalysisManager.Number.NON_NUMBER);
		// Each cost currency is reported only when positive, so a free unlock sends none of the
		// three cost events.
		if (consumeGT > 0)
		{
			SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.CUT, "カット別解放時消費GT", cut.AnalizeString, consumeGT);
		}
		if (consumePP > 0)
		{
			SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.CUT, "カット別解放時消費撮影ポイント", cut.AnalizeString, consumePP);
		}
		if (consumeGP > 0)
		{
			SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.CUT, "カット別解放時消費ガチャポイント", cut.AnalizeString, consumeGP);
		}
	}

	/// <summary>
	/// Logs the play point's Action as a count.
	/// </summary>
	public void UserPlayPointItem(MPlayPoint playpoint, string scene)
	{
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PLAY_POINT, "回復アイテム使用シーン", playpoint.Action, AnalysisManager.Number.NON_NUMBER);
	}

	/// <summary>
	/// The value is the number of points the action consumes, labelled by that action.
	/// </summary>
	public void ConsumePlayPoint(MPlayPoint playpoint)
	{
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.PLAY_POINT, "行動ポイント使用", playpoint.Action, playpoint.ConsumePoint);
	}

	/// <summary>
	/// Describes a saved photo's face and camera settings under a category supplied by the caller.
	/// Every event is labelled by the cut's AnalizeString, except the three selection-list events.
	/// </summary>
	public void PhotoLog(string category, TPhoto photo)
	{
		// Cheeks, EyeAnim and MouthAnim count as on/open only when exactly 1; any other value
		// reports off/closed.
		string cheeksAction = (photo.Cheeks != 1) ? "紅潮:OFF" : "紅潮:ON";
		string eyeAction = (photo.EyeAnim != 1) ? "目:CLOSE" : "目:OPEN";
		string mouthAction = (photo.MouthAnim != 1) ? "口:CLOSE" : "口:OPEN";
		// The burst is on for any positive DkdkEffect; 0 or a negative value reports off.
		string burstAction = (photo.DkdkEffect <= 0) ? "バースト:OFF" : "バースト:ON";
		string eyeEmotionAction = "カット別感情(目):";
		string mouthEmotionAction = "カット別感情(口):";
		// Eye values 1 to 5 each append one suffix character. Any other value leaves the action as
		// the bare prefix ending in a colon, and it is still sent.
		switch (photo.Eye)
		{
		case 1:
			eyeEmotionAction += "喜";
			break;
		case 2:
			eyeEmotionAction += "怒";
			break;
		case 3:
			eyeEmotionAction += "困";
			break;
		case 4:
			eyeEmotionAction += "悲";
			break;
		case 5:
			eyeEmotionAction += "誘";
			break;
		}
		// Mouth values follow the same 1-to-5 mapping as the eye; other values also leave the bare
		// prefix.
		switch (photo.Mouth)
		{
		case 1:
			mouthEmotionAction += "喜";
			break;
		case 2:
			mouthEmotionAction += "怒";
			break;
		case 3:
			mouthEmotionAction += "困";
			break;
		case 4:
			mouthEmotionAction += "悲";
			break;
		case 5:
			mouthEmotionAction += "誘";
			break;
		}
		// These three events count the character, situation and cut chosen for the photo.
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(category, "選択キャラクター一覧", photo.Character.Master.CharacterName, AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(category, "選択シチュエーション一覧", photo.Cut.Situation.SituationName, AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(category, "選択カット一覧", photo.Cut.AnalizeString, AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(category, "カット別ドキドキレベル", photo.Cut.AnalizeString, photo.DkdkLevel);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(category, eyeEmotionAction, photo.Cut.AnalizeString, AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(category, mouthEmotionAction, photo.Cut.AnalizeString, AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(category, cheeksAction, photo.Cut.AnalizeString, AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(category, eyeAction, photo.Cut.AnalizeString, AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(category, mouthAction, photo.Cut.AnalizeString, AnalysisManager.Number.NON_NUMBER);
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(category, burstAction, photo.Cut.AnalizeString, AnalysisManager.Number.NON_NUMBER);
		// Zoom is sent as a rounded percentage; for example, a ZoomValue of 1.2 sends 120.
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(category, "カット別拡大率", photo.Cut.AnalizeString, Mathf.RoundToInt(photo.ZoomValue * 100f));
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(category, "カット別ファン数", photo.Cut.AnalizeString, photo.Point);
	}

	/// <summary>
	/// Gacha points earned, summed per action label.
	/// </summary>
	public void GetGachaPoint(string action, int point)
	{
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.GACHA_POINT, "行動別ガチャポイント取得量", action, point);
	}

	/// <summary>
	/// The label is "ガチャID=" followed by the numeric id, so consumption is grouped per gacha.
	/// </summary>
	public void ConsumeGachaPoint(int gachaId, int point)
	{
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.GACHA_POINT, "ガチャポイント消費量", "ガチャID=" + gachaId, point);
	}

	/// <summary>
	/// The entered serial code text is sent unchanged as the label.
	/// </summary>
	public void ExecuteSerialCode(string text)
	{
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.SERIAL_CODE, "入力シリアルコード", text, AnalysisManager.Number.NON_NUMBER);
	}

	/// <summary>
	/// The label comes from the user's TweetId count at call time, not from the count argument.
	/// </summary>
	public void Tweet(int count, int gachaPoint)
	{
		// StringLabel.COUNT, a colon and the number of stored tweet ids form the label, so each
		// running total becomes its own label.
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.TWEET, "ツイート回数", AnalysisManager.StringLabel.COUNT + ":" + SingletonMonoBehaviour<UserDataManager>.Instance.User.TweetId.Count, AnalysisManager.Number.NON_NUMBER);
		// gachaPoint is sent both as the label text and as the value.
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(AnalysisManager.StringCategory.TWEET, "取得ガチャポイント", gachaPoint.ToString(), gachaPoint);
	}

	/// <summary>
	/// Category names are static readonly strings rather than const, so they are fixed at type
	/// initialization and cannot serve as switch case labels.
	/// </summary>
	public class StringCategory
	{
		public static readonly string USER = "ユーザー";

		public static readonly string LEVEL = "レベル";

		public static readonly string SCENE = "シーン";

		public static readonly string GT = "GT";

		public static readonly string ITEM = "アイテム";

		public static readonly string SITUATION = "シチュエーション";

		public static readonly string CUT = "カット";

		public static readonly string PLAY_POINT = "行動ポイント";

		public static readonly string TRAINING = "トレーニング";

		public static readonly string PRESENT = "プレゼント";

		public static readonly string CHARAHCTER = "キャラクター";

		public static readonly string GACHA = "ガチャ";

		public static readonly string LOGIN = "ログイン";

		public static readonly string ALBUM = "アルバム";

		public static readonly string CLOUD = "クラウド";

		public static readonly string EVENT_BUNNER = "イベントバナー";

		public static readonly string WEB_VIEW = "ウェブビュー";

		public static readonly string SERIAL_CODE = "シリアルコード";

		public static readonly string TWEET = "ツイート";

		public static readonly string GACHA_POINT = "ガチャポイント";

		public static readonly string PHOTO_SESSION = "撮影データ";
	}

	/// <summary>
	/// Action-name strings, declared the same way as the categories.
	/// </summary>
	public class StringAction
	{
		public static readonly string ACCOUNT = "アカウント";

		public static readonly string BUY = "購入";

		public static readonly string CONSUME = "消費";

		public static readonly string SELECT = "選択";

		public static readonly string UNLOCK = "解放";

		public static readonly string PHOTO_SESSION = "撮影";

		public static readonly string RECOVERY = "回復";

		public static readonly string EXECUTE = "実行";

		public static readonly string SHOW = "閲覧";

		public static readonly string REMOVE = "削除";

		public static readonly string REMOVE_ALL = "全削除";

		public static readonly string PAGE_MOVE = "ページ遷移ボタン";

		public static readonly string FUN = "ファン";

		public static readonly string UPLOAD = "アップロード";

		public static readonly string TOUCH = "タッチ";

		public static readonly string INPUT = "入力";

		public static readonly string RESULT = "結果";

		public static readonly string TWEET = "ツイート";

		public static readonly string LOGIN_BONUS = "ログインボーナス";

		public static readonly string GACHA = "ガチャ";

		public static readonly string REWARD = "報酬";
	}

	/// <summary>
	/// Label-name strings. Tweet uses COUNT from this set to build its label.
	/// </summary>
	public class StringLabel
	{
		public static readonly string CREATE = "作成";

		public static readonly string TUTORIAL_FINISHED = "チュートリアル突破";

		public static readonly string STAY_TIME = "滞在時間";

		public static readonly string MOVE = "遷移";

		public static readonly string LOAD = "ロード";

		public static readonly string PRICE = "値段";

		public static readonly string GT = "GT";

		public static readonly string HAS_GT = "所持GT";

		public static readonly string CONSUME = "消費";

		public static readonly string ITEM_SET = "アイテムセット";

		public static readonly string ITEM = "アイテム";

		public static readonly string HAS_VALUE = "所持数";

		public static readonly string TYPE = "タイプ";

		public static readonly string UNLOCKED_CUT = "解放カット数";

		public static readonly string UNLOCKED_NORMAL_CUT = "解放ノーマルカット数";

		public static readonly string UNLOCKED_SPECIAL_CUT = "解放スペシャルカット数";

		public static readonly string NOT_UNLOCKED_NORMAL_CUT = "未解放ノーマルカット数";

		public static readonly string NOT_UNLOCKED_SPECIAL_CUT = "未解放スペシャルカット数";

		public static readonly string INTIMACY_POINT = "信頼ポイント";

		public static readonly string INTIMACY_LEVEL = "信頼レベル";

		public static readonly string PHOTO_POINT = "撮影ポイント";

		public static readonly string CHARACTER = "キャラクター";

		public static readonly string SITUATION = "シチュエーション";

		public static readonly string GACHA_POINT = "ガチャポイント";

		public static readonly string CONSUME_GT = "消費GT";

		public static readonly string CONSUME_PHOTO_POINT = "消費撮影ポイント";

		public static readonly string CONSUME_GACHA_POINT = "消費ガチャポイント";

		public static readonly string CUT = "カット";

		public static readonly string PLAY_POINT = "行動ポイント";

		public static readonly string PHOTOSESSION_COUNT = "撮影枚数";

		public static readonly string DKDK_POINT = "ドキドキポイント";

		public static readonly string DKDK_LEVEL = "ドキドキレベル";

		public static readonly string PLEASURE = "快";

		public static readonly string POSITIVE = "積極";

		public static readonly string CRITICAL = "クリティカル";

		public static readonly string CRITICAL_COUNT = "クリティカル回数";

		public static readonly string PLEASURE_TOTAL = "快合計変化";

		public static readonly string POSITIVE_TOTAL = "積極合計変化";

		public static readonly string PHOTOSESSION_COUNT_LEVEL_1 = "撮影枚数:Lv1";

		public static readonly string PHOTOSESSION_COUNT_LEVEL_2 = "撮影枚数:Lv2";

		public static readonly string PHOTOSESSION_COUNT_LEVEL_3 = "撮影枚数:Lv3";

		public static readonly string PHOTOSESSION_COUNT_LEVEL_4 = "撮影枚数:LvMax";

		public static readonly string GOOD = "GOOD";

		public static readonly string NORMAL = "NORMAL";

		public static readonly string BAD = "BAD";

		public static readonly string EXCELENT = "EXCELENT";

		public static readonly string MEMORY = "メモリ";

		public static readonly string SCALE = "拡大率";

		public static readonly string ACTION = "行動";

		public static readonly string RECOVERY_ITEM_NUM = "回復アイテム数";

		public static readonly string COMBO_BAD = "失敗時コンボ数";

		public static readonly string DIFICULTY = "難易度";

		public static readonly string COMBO_COUNT = "コンボ数";

		public static readonly string SCORE = "スコア";

		public static readonly string MEMORY_MAX = "メモリ最大値";

		public static readonly string MEMORY_INCREASE = "メモリ増加値";

		public static readonly string END_INTIMACY_LEVEL = "終了時信頼レベル";

		public static readonly string END_INTIMACY_POINT = "終了時信頼ポイント";

		public static readonly string POINT_DIFF = "ポイント上昇値";

		public static readonly string LEVEL_DIFF = "レベル上昇値";

		public static readonly string COUNT = "カウント";

		public static readonly string FAN = "ファン";

		public static readonly string ELAPSE = "経過";

		public static readonly string REST = "残り";

		public static readonly string ID = "ID";

		public static readonly string RESULT = "結果";

		public static readonly string MOOD = "ムードポイント";

		public static readonly string FACE = "表情";

		public static readonly string TOTAL = "合計";

		public static readonly string PROFIT = "収益";

		public static readonly string BUY = "購入";
	}

	/// <summary>
	/// Numeric event values. NON_NUMBER (1) is the value every pure-count event above sends.
	/// </summary>
	public class Number
	{
		public static readonly int NON_NUMBER = 1;

		public static readonly int CONSUME_GACHA = 1;

		public static readonly int CONSUME_ITEM = 2;

		public static readonly int CONSUME_CUT = 3;

		public static readonly int GACHA_TYPE_GT = 1;

		/// <summary>
		/// With no initializer, this is 0, unlike GACHA_TYPE_GT, which is 1.
		/// </summary>
		public static readonly int GACHA_TYPE_GP;
	}
}
