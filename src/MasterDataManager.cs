/*
 * Holds each master-data table in memory as a typed list and fills those lists from a local SQLite
 * file in an asynchronous load whose steps are sequenced by a PlayMakerFSM component. Load records
 * the requested tables and, once no earlier load is running, empties their lists, resets the open
 * attempt count and sends START_DB_OPEN. The private On* steps wait for the updater, check or copy
 * the database file, open it, query each table and close it, reporting to the FSM with GO_NEXT,
 * POSITIVE or NEGATIVE. StepCallback turns each result row into a record in its list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MasterDataManager : SingletonMonoBehaviour<MasterDataManager>
{
	/// <summary>
	/// Used both as the source file name under streamingAssetsPath, with no extension, and as the
	/// base of the persistent file name md.db.
	/// </summary>
	private const string DB_NAME = "md";
  /// <summary>
  /// Each member names a database table and selects its list in Clear, AddTableRecode and
  /// GetSelectQuery, so a new member needs a case in all three switches. The leading underscore in
  /// _event is needed because event is a C# keyword.
  /// </summary>
  public enum
  Table
  {
    character,
    characterprofile,
    playpoint,
    intimacylevel,
    item,
    training,
    trainingcombo,
    memorylimit,
    messagetraining,
    situation,
    cut,
    parts,
    messagedkdk,
    messagecut,
    critical,
    messagecritical,
    present,
    messagepresent,
    gacha,
    gachapattern,
    gachaitem,
    info,
    _event,
    purchaseitem,
    voice,
    itemset,
    itemsetvalue,
    assetbundle,
    moodpoint,
    messagetweet,
  }
  
  private string path;
  private SQLiteAsync db = new SQLiteAsync();
  /// <summary>
  /// Number of open attempts in the current load; passed to db.Open as state so OpenCallback can
  /// stop asking for retries at the fifth failure.
  /// </summary>
  private int openCount;
  /// <summary>
  /// Tables whose query has been fully stepped; OnSendRequest waits until this equals
  /// loadingTarget.Count.
  /// </summary>
  private int loadedCount;
  /// <summary>
  /// realtimeSinceStartup when Load was called; CloseCallback logs the elapsed load time from it.
  /// </summary>
  private float time;
  private List<Table> loadingTarget = new List<Table>();
  private List<string> tableName;

  /// <summary>
  /// Built once on first access from every Table member with underscores removed, so _event becomes
  /// event.
  /// </summary>
  public List<string> TableName
  {
    get
    {
      if(tableName == null)
      {
        tableName = new List<string>();
        foreach(MasterDataManager.Table table in System.Enum.GetValues(typeof(MasterDataManager.Table)))
        {
          tableName.Add(table.ToString().Replace("_", string.Empty));
        }
      }
      return tableName;
    }   
  }
  
  private PlayMakerFSM fsm;
  /// <summary>
  /// IsLoading is true in every FSM state other than Idle and Ready.
  /// </summary>
  public bool IsIdle { get{return fsm.ActiveStateName == "Idle";}}
  public bool IsLoading{ get{return !IsLoadComplete && !fsm.ActiveStateName.Equals("Idle");}}
  public bool IsLoadComplete{ get{return fsm.ActiveStateName.Equals("Ready");}}

  public List<MCharacter> Character{private set;get;}
  public List<MCharacterProfile> CharacterProfile{private set;get;}
  public List<MPlayPoint> PlayPoint{private set;get;}
  public List<MIntimacyLevel> IntimacyLevel{private set;get;}
  public List<MItem> Items{private set;get;}
  public List<MTraining> Training{private set;get;}
  public List<MTrainingCombo> TrainingCombo{private set;get;}
  public List<MMemoryLimit> MemoryLimit{private set;get;}
  public List<MMessageTraining> MessageTraining{private set;get;}
  public List<MSituation> Situation{private set;get;}
  public List<MCut> Cut{private set;get;}
  public List<MParts> Parts{private set;get;}
  public List<MMessageDkdk> MessageDkdk{private set;get;}
  public List<MMessageCut> MessageCut{private set;get;}
  public List<MCritical> Critical{private set;get;}
  public List<MMessageCritical> MessageCritical{private set;get;}
  public List<MPresent> Present{private set;get;}
  public List<MMessagePresent> MessagePresent{private set;get;}
  public List<MGacha> Gacha{private set;get;}
  public List<MGachaCategory> GachaCategory{private set;get;}
  public List<MGachaPattern> GachaPattern{private set;get;}
  public List<MGachaItem> GachaItem{private set;get;}
  public List<MCat> Cat{private set;get;}
  public List<MInfo> Info{private set;get;}
  public List<MEvent> _Event{private set;get;}
  public List<MPurchaseItems> PurchaseItems{private set;get;}
  public List<MVoice> Voice{private set;get;}
  public List<MItemSet> ItemSet{private set;get;}
  public List<MItemSetValue> ItemSetValue{private set;get;}
  public List<MMessageTutorial> MessageTutorial{private set;get;}
  public List<MAssetBundle> AssetBundles{private set;get;}
  public List<MMoodPoint> MoodPoint{private set;get;}
  public List<MTweet> Tweet{private set;get;}

  /// <summary>
  /// Creates every list up front so lookups return empty results rather than failing before the
  /// first load; path points at the persistent copy of the database.
  /// </summary>
  protected override void Awake()
  {
    base.Awake();
    fsm = GetComponent<PlayMakerFSM>();
    path = Application.persistentDataPath + "/" + MasterDataManager.DB_NAME + ".db";
    Character = new List<MCharacter>();
    CharacterProfile = new List<MCharacterProfile>();
    PlayPoint = new List<MPlayPoint>();
    IntimacyLevel = new List<MIntimacyLevel>();
    Items = new List<MItem>();
    Training = new List<MTraining>();
    TrainingCombo = new List<MTrainingCombo>();
    MemoryLimit = new List<MMemoryLimit>();
    MessageTraining = new List<MMessageTraining>();
    Situation = new List<MSituation>();
    Cut = new List<MCut>();
    Parts = new List<MParts>();
    MessageDkdk = new List<MMessageDkdk>();
    MessageCut = new List<MMessageCut>();
    Critical = new List<MCritical>();
    MessageCritical = new List<MMessageCritical>();
    Present = new List<MPresent>();
    MessagePresent = new List<MMessagePresent>();
    Gacha = new List<MGacha>();
    GachaCategory = new List<MGachaCategory>();
    GachaPattern = new List<MGachaPattern>();
    GachaItem = new List<MGachaItem>();
    Cat = new List<MCat>();
    Info = new List<MInfo>();
    _Event = new List<MEvent>();
    PurchaseItems = new List<MPurchaseItems>();
    Voice = new List<MVoice>();
    ItemSet = new List<MItemSet>();
    ItemSetValue = new List<MItemSetValue>();
    MessageTutorial = new List<MMessageTutorial>();
    AssetBundles = new List<MAssetBundle>();
    MoodPoint = new List<MMoodPoint>();
    Tweet = new List<MTweet>();
  }
  
  /// <summary>
  /// Empties every list that has a Table member; GachaCategory, Cat and MessageTutorial have none
  /// and are left as they are.
  /// </summary>
  public void Clear()
  {
    List<Table> tableList = new List<Table>();
    foreach(Table table in System.Enum.GetValues(typeof(Table)))
    {
      tableList.Add(table);
    }
    Clear(tableList.ToArray());
  }

  public void Clear(params Table[] tables)
  {
    foreach(var table in tables)
    {
      switch(table)
      {
        case Table.character:			Character.Clear();			break;
        case Table.characterprofile:CharacterProfile.Clear();break;
        case Table.playpoint:PlayPoint.Clear();break;
        case Table.intimacylevel:IntimacyLevel.Clear();break;
        case Table.item:Items.Clear();			break;
        case Table.training:Training.Clear();break;
        case Table.trainingcombo:TrainingCombo.Clear();break;
        case Table.memorylimit:MemoryLimit.Clear(); break;
        case Table.messagetraining:MessageTraining.Clear();	break;
        case Table.situation:Situation.Clear();break;
        case Table.cut:Cut.Clear(); break;
        case Table.parts:Parts.Clear();break;
        case Table.messagedkdk:MessageDkdk.Clear();	break;
        case Table.messagecut:MessageCut.Clear();break;
        case Table.critical:Critical.Clear();break;
        case Table.messagecritical:MessageCritical.Clear();break;
        case Table.present:Present.Clear(); break;
        case Table.messagepresent:MessagePresent.Clear(); break;
        case Table.gacha:Gacha.Clear(); break;
        case Table.gachapattern:GachaPattern.Clear();break;
        case Table.gachaitem:GachaItem.Clear();	break;
        case Table.info:Info.Clear(); break;
        case Table._event:_Event.Clear();  break;
        case Table.purchaseitem:PurchaseItems.Clear(); break;
        case Table.voice:Voice.Clear();break;
        case Table.itemset:ItemSet.Clear();	break;
        case Table.itemsetvalue:ItemSetValue.Clear(); break;
        case Table.assetbundle:AssetBundles.Clear();break;
        case Table.moodpoint:MoodPoint.Clear();	break;
		    case Table.messagetweet:Tweet.Clear(); break;
      }
    }
  }

  /// <summary>
  /// Starts only when the FSM is Idle, so a call during a load or in Ready is ignored; Load with
  /// specific tables has no such check.
  /// </summary>
  public void LoadAll()
  {
    if(IsIdle)
    {
      Debug.Log("MasterdaataManager:Load");
      List<Table> tableList = new List<Table>();
      foreach(Table table in System.Enum.GetValues(typeof(Table)))
      {
        tableList.Add(table);
      }
      Load(tableList.ToArray());
    }
  }

  /// <summary>
  /// Has no state check itself; InnerLoad waits for any running load to finish first.
  /// </summary>
  public void Load(params Table[] tables)
  {
    time = Time.realtimeSinceStartup;
    StartCoroutine(InnerLoad(tables));
  }
  
  /// <summary>
  /// Waits two frames, then keeps waiting while another load is in progress, so a second Load does
  /// not replace loadingTarget mid-run. Lists are cleared before querying because StepCallback only
  /// appends; without that a reload would duplicate every row.
  /// </summary>
  private IEnumerator InnerLoad(params Table[] tables)
  {
    yield return new WaitForEndOfFrame();
    yield return new WaitForEndOfFrame();
    while(IsLoading){yield return new WaitForEndOfFrame();}
    loadingTarget.Clear();
    foreach(var target in tables)
    {
      loadingTarget.Add(target);
    }
    Clear(tables);
    openCount = 0;
    fsm.SendEvent("START_DB_OPEN");
  }

  //アップデートの応答が返ってくるまで待つ
  private IEnumerator OnCheckUpdateFinished()
  {
    while(!SingletonMonoBehaviour<MasterDataUpdater>.Instance.IsUpdateFinished)
    {
      yield return new WaitForEndOfFrame();
    }
    fsm.SendEvent("GO_NEXT");
  }
  
  private void OnCheckDBFileExists()
  {
    if(System.IO.File.Exists(path))
    {
      fsm.SendEvent("POSITIVE");
    }
    else
    {
      fsm.SendEvent("NEGATIVE");
    }
  }

  /// <summary>
  /// Reads the bundled database from streamingAssetsPath with WWW and writes it to path, where
  /// FileMode.Create replaces any existing file. A write failure is caught and only appended to the
  /// log string, and the open, Rekey with App.KaPtermga and GO_NEXT still follow.
  /// </summary>
  private IEnumerator OnCopyToPersistentData()
  {
    string dbfilename = DB_NAME;
    byte[] bytes = null;
    string log = string.Empty;
    string dbpath = Application.streamingAssetsPath + "/" + dbfilename;
    log += "asset path is: " + dbpath;
    using ( WWW www = new WWW ( dbpath ) )
    {
      yield return www;
      bytes = www.bytes;
    }
    if ( bytes != null )
    {
      try
      {
        string filename = path;
        using (System.IO.FileStream fs = new System.IO.FileStream(filename, 
          System.IO.FileMode.Create,
          System.IO.FileAccess.Write))
        {
          fs.Write (bytes,0,bytes.Length);
          log += "\nCopy database from streaminAssets to persistentDataPath: " + filename;
        }
        log += "\nDatabase created! filename: " + filename;
      }
      catch ( Exception e)
      {
        log += "\nTest Fail with Exception " + e.ToString ();
        log += "\n\n Did you copy test.db into StreamingAssets ?\n";
      }
    }
    
    yield return null;
    
  	// The synchronous open and Rekey run on the freshly written file before the asynchronous db
  	// opens it in OnDBOpen.
  	SQLiteDB db = new SQLiteDB();
  	db.Open(path);
  	db.Rekey(App.KaPtermga);
  	db.Close();
    yield return null;
    fsm.SendEvent("GO_NEXT");
  }
  
  /// <summary>
  /// Increments before opening, so the first attempt passes 1 as state and each call counts as one
  /// attempt.
  /// </summary>
  private void OnDBOpen()
  {
    ++openCount;
    db.Open(path, OpenCallback, openCount);
  }
  
  /// <summary>
  /// Issues one query per target table at once and waits until StepCallback has counted every
  /// table, whether it returned rows or not.
  /// </summary>
  private IEnumerator OnSendRequest()
  {
    loadedCount = 0;
    foreach(var table in loadingTarget)
    {
      RequestQuery(table);
    }
    while(loadedCount < loadingTarget.Count)
    {
      yield return new WaitForEndOfFrame();
    }
    fsm.SendEvent("GO_NEXT");
  }
  
  private void OnClose()
  {
    db.Close(CloseCallback, null);
  }
  
  /// <summary>
  /// The table name travels as callback state and is parsed back into Table in StepCallback, which
  /// is how results of concurrent queries reach the right list.
  /// </summary>
  private void RequestQuery(Table table)
  {
    //クエリを生成
    string query = GetSelectQuery(table);
    db.Query(query, QueryCallback, table.ToString());
  }
  
  private void AddTableRecode(Table table, SQLiteQuery qr)
  {
    switch(table)
    {
      case Table.character: Character.Add(new MCharacter(qr)); break;
      case Table.characterprofile:CharacterProfile.Add(new MCharacterProfile(qr)); break;
      case Table.playpoint:PlayPoint.Add(new MPlayPoint(qr)); break;
      case Table.intimacylevel:IntimacyLevel.Add(new MIntimacyLevel(qr));break;
      case Table.item: Items.Add(new MItem(qr)); break;
      case Table.training:Training.Add(new MTraining(qr));break;
      case Table.trainingcombo:TrainingCombo.Add(new MTrainingCombo(qr));break;
      case Table.memorylimit: MemoryLimit.Add(new MMemoryLimit(qr)); break;
      case Table.messagetraining: MessageTraining.Add(new MMessageTraining(qr));break;
      case Table.situation:Situation.Add(new MSituation(qr)); break;
      case Table.cut: Cut.Add(new MCut(qr)); break;
      case Table.parts:Parts.Add(new MParts(qr)); break;
      case Table.messagedkdk:	MessageDkdk.Add(new MMessageDkdk(qr));break;
      case Table.messagecut: MessageCut.Add(new MMessageCut(qr));break;
      case Table.critical:Critical.Add(new MCritical(qr));break;
      case Table.messagecritical: MessageCritical.Add(new MMessageCritical(qr));break;
      case Table.present: Present.Add(new MPresent(qr)); break;
      case Table.messagepresent: MessagePresent.Add(new MMessagePresent(qr)); break;
      case Table.gacha: Gacha.Add(new MGacha(qr)); break;
      case Table.gachapattern:GachaPattern.Add(new MGachaPattern(qr));break;
      case Table.gachaitem:GachaItem.Add(new MGachaItem(qr));	break;
      case Table.info: Info.Add(new MInfo(qr)); break;
      case Table._event: _Event.Add(new MEvent(qr)); break;
      case Table.purchaseitem: PurchaseItems.Add(new MPurchaseItems(qr));break;
      case Table.voice:Voice.Add(new MVoice(qr));break;
      case Table.itemset:ItemSet.Add(new MItemSet(qr));	break;
      case Table.itemsetvalue:ItemSetValue.Add(new MItemSetValue(qr));break;
      case Table.assetbundle:AssetBundles.Add(new MAssetBundle(qr));break;
      case Table.moodpoint:MoodPoint.Add(new MMoodPoint(qr));break;
      case Table.messagetweet:Tweet.Add(new MTweet(qr));break;
    }
  }
  
  /// <summary>
  /// Delegates to each record type's own builder; a Table member without a case yields
  /// string.Empty.
  /// </summary>
  private string GetSelectQuery(Table table)
  {
    switch(table)
    {
      case Table.character:return MCharacter.GetSelectQuery(table);
      case Table.characterprofile:return MCharacterProfile.GetSelectQuery(table);
      case Table.playpoint:return MPlayPoint.GetSelectQuery(table);
      case Table.intimacylevel:return MIntimacyLevel.GetSelectQuery(table);
      case Table.item:return MItem.GetSelectQuery(table);
      case Table.training:return MTraining.GetSelectQuery(table);
      case Table.trainingcombo:return MTrainingCombo.GetSelectQuery(table);
      case Table.memorylimit:return MMemoryLimit.GetSelectQuery(table);
      case Table.messagetraining:return MMessageTraining.GetSelectQuery(table);
      case Table.situation:return MSituation.GetSelectQuery(table);
      case Table.cut:return MCut.GetSelectQuery(table);
      case Table.parts:return MParts.GetSelectQuery(table);
      case Table.messagedkdk:return MMessageDkdk.GetSelectQuery(table);
      case Table.messagecut:return MMessageCut.GetSelectQuery(table);
      case Table.critical:return MCritical.GetSelectQuery(table);
      case Table.messagecritical:return MMessageCritical.GetSelectQuery(table);
      case Table.present:return MPresent.GetSelectQuery(table);
      case Table.messagepresent:return MMessagePresent.GetSelectQuery(table);
      case Table.gacha:return MGacha.GetSelectQuery(table);
      case Table.gachapattern:return MGachaPattern.GetSelectQuery(table);
      case Table.gachaitem:return MGachaItem.GetSelectQuery(table);
      case Table.info:return MInfo.GetSelectQuery(table);
      case Table._event:return MEvent.GetSelectQuery(table);
      case Table.purchaseitem:return MPurchaseItems.GetSelectQuery(table);
      case Table.voice:return MVoice.GetSelectQuery(table);
      case Table.itemset:return MItemSet.GetSelectQuery(table);
      case Table.itemsetvalue:return MItemSetValue.GetSelectQuery(table);
      case Table.assetbundle:return MAssetBundle.GetSelectQuery(table);
      case Table.moodpoint:return MMoodPoint.GetSelectQuery(table);
      case Table.messagetweet:return MTweet.GetSelectQuery(table);
    }
    return string.Empty;
  }
  
  /// <summary>
  /// state is the attempt number from OnDBOpen. Failures 1 to 4 send NEGATIVE; on the fifth failure
  /// no event is sent, so the FSM gets no reply from this open.
  /// </summary>
  private void OpenCallback(bool succeed, object state)
  {
    if(succeed)
    {
      Debug.Log("MasterDataManager#DB Open");
      fsm.SendEvent("POSITIVE");
    }
    else
    {
      Debug.LogError("MasterDataManager#DB Open Error:" + state.ToString());
      //リトライカウントが５を超えると、リトライしない
      if(int.Parse(state.ToString()) < 5)
      {
        fsm.SendEvent("NEGATIVE");
      }
    }
  }
  
  private void QueryCallback(SQLiteQuery qr, object state)
  {
    // Steps the first row asynchronously and passes the table name on as state.
    db.Step(qr, StepCallback, state);
  }
  
  private void StepCallback(SQLiteQuery qr, bool rv, object state)
  {
    // Enum.Parse gets the exact member name, including the underscore of _event, because
    // RequestQuery passed table.ToString().
    Table table = (Table)System.Enum.Parse(typeof(Table), state.ToString());
    if(qr != null && rv)
    {
      // The first row has already been stepped by db.Step, so it is added before the loop advances
      // to the next one. An empty table has no first row and adds nothing.
      AddTableRecode(table, qr);
    }
    // The remaining rows are stepped synchronously until qr.Step returns false.
    while(qr != null && rv && qr.Step())
    {
      AddTableRecode(table, qr);
    }
    // Counted once per table in every case, including a null query or a failed first step, so
    // OnSendRequest's wait still ends.
    ++loadedCount;
  }
  
  private void CloseCallback(object state)
  {
    Debug.Log("MasterDataManager#DB Close:" + (Time.realtimeSinceStartup - time).ToString());
    fsm.SendEvent("GO_NEXT");
  }
  
  /// <summary>
  /// Sends GO_IDLE; LoadAll runs again only once the FSM's active state is Idle.
  /// </summary>
  public void GoIdle()
  {
    fsm.SendEvent("GO_IDLE");
  }
}
