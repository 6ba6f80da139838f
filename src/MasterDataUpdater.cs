/*
 * Drives a PlayMakerFSM through a master-data update. The On... methods answer the FSM by sending
 * POSITIVE, NEGATIVE, GO_NEXT, SKIP or REPEAT, so the FSM graph sets the order of steps. The flow
 * first makes sure a local SQLite file at the bundled version exists. It then fetches per-table
 * update times from the server and compares them with those saved in UserDataManager. Changed
 * tables are downloaded, emptied and refilled in batches, and the new times are saved at the end.
 * RecodeCount and MaxRecode are shared with the query callbacks, both to report progress and to
 * tell the coroutines when every asynchronous query has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Extensions;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

[RequireComponent(typeof(PlayMakerFSM))]
public class MasterDataUpdater : SingletonMonoBehaviour<MasterDataUpdater>
{
    /// <summary>
    /// Asynchronous connection used for the open, delete, replace and close steps; the synchronous
    /// SQLiteDB in OnUpdateDBVersion is a separate connection.
    /// </summary>
    private SQLiteAsync db = new SQLiteAsync();
    private PlayMakerFSM fsm;
    /// <summary>
    /// Maps table name to server update time for the tables that need refreshing;
    /// OnLatestVersionCheck fills it, OnGetTableData sends its keys as the request list, and
    /// CloseCallback writes it into the saved times.
    /// </summary>
    private Dictionary<string, int> updateTarget = new Dictionary<string, int>();
    private string path;
    /// <summary>
    /// Downloaded rows keyed by table name; each value is either a list of record dictionaries or a
    /// dictionary of record dictionaries, and the delete and update steps handle both shapes.
    /// </summary>
    private Dictionary<string, object> latestTable = new Dictionary<string, object>();
    private string json;
    /// <summary>
    /// Open attempt number, passed as the open callback state so OpenCallback can stop retrying
    /// after the fifth failure.
    /// </summary>
    private int openCount = 0;
    private static readonly string DB_NAME = "md";
    /// <summary>
    /// Largest number of records combined into one REPLACE statement in OnUpdateTable.
    /// </summary>
    private static readonly int QUERY_MAX = 250;
    /// <summary>
    /// Realtime stamp taken in OnGetTableData so CloseCallback can log how long the download and
    /// rewrite took.
    /// </summary>
    private float time = 0;
    public bool isUpdateConnectOK = false;
    public bool isCheckOK = false;
    /// <summary>
    /// Progress budget of ten units per downloaded record: one is spent by the DELETE callback,
    /// four while the record's SELECT is built and five by the REPLACE callback, so it falls from
    /// 10N to 0.
    /// </summary>
    public int RecodeCount { get; set; }
    public int MaxRecode { get; set; }
    /// <summary>
    /// Progress for a loading display, rising from 0 to MaxRecode; for example 3 records give
    /// MaxRecode 30, then 3 after the deletes, 15 once the statements are built and 30 when the
    /// REPLACE finishes.
    /// </summary>
    public int LoadingCount
    {
        get
        {
            if (MaxRecode < 1)
            {
                return 0;
            }
            return MaxRecode - RecodeCount;
        }
    }

    public bool IsLoading
    {
        get
        {
            // True only while the FSM is in a state other than Idle, UpdateReady and Ready.
            return (!IsUpdateFinished && !fsm.ActiveStateName.Equals("Idle") && !IsUpdateReady);
        }
    }

    public bool IsUpdateReady
    {
        get { return fsm.ActiveStateName.Equals("UpdateReady"); }
    }

    public bool IsUpdateFinished
    {
        get { return fsm.ActiveStateName.Equals("Ready"); }
    }

    protected override void Awake()
    {
        base.Awake();
        this.fsm = GetComponent<PlayMakerFSM>();
        // The working database lives in persistentDataPath; the bundled copy in streamingAssets is
        // only the source for OnUpdateDBVersion.
        this.path = Application.persistentDataPath + "/" + DB_NAME + ".db";
    }

    #region Manage

    public void UpdateCheck()
    {
        fsm.SendEvent("UPDATE_CHECK");
    }

    public void UpdateTable()
    {
        fsm.SendEvent("UPDATE_TABLE");
    }

    #endregion

    #region Fsm events

    #region OnDBVersionCheck

    private void OnDBVersionCheck()
    {
        // Clears results of any earlier run, then sends NEGATIVE when the saved DB version is
        // older than App.DB_VERSION or the file is missing, meaning the bundled database must be
        // copied in, and POSITIVE otherwise.
        this.updateTarget.Clear();
        this.json = null;
        UserDataManager userData = SingletonMonoBehaviour<UserDataManager>.Instance;
        if (userData.DB.LatestDBVersion < App.DB_VERSION || !System.IO.File.Exists(this.path))
        {
            Negative();
        }
        else
        {
            Positive();
        }
    }

    #endregion

    #region OnUpdateDBVersion

    private IEnumerator OnUpdateDBVersion()
    {
        var dbfilename = DB_NAME;
        byte[] bytes = null;

        var log = "";
        var dbpath = Application.streamingAssetsPath + "/" + dbfilename;
        log += "asset path is: " + dbpath;

        // WWW is used because streamingAssets is not a plain file path on every platform; if bytes
        // stays null the copy is skipped, but the version is still recorded below.
        using (WWW www = new WWW(dbpath))
        {
            yield return www;
            bytes = www.bytes;
        }


        if (bytes != null)
        {
            try
            {
                //  Windows環境では非同期で読み込めないため、 v15より、Application.persistentDataPathを使用する
                string filename = this.path;
                // FileMode.Create truncates any existing file, so an older database is fully
                // replaced.
                using (System.IO.FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    fs.Write(bytes, 0, bytes.Length);
                    log += "\nCopy database from streaminAssets to persistentDataPath: " + filename;
                }
                log += "\nDatabase created! filename: " + filename;
            }
            catch (Exception e)
            {
                log += "\nTest Fail with Exception " + e.ToString();
                log += "\n\n Did you copy test.db into StreamingAssets ?\n";
            }
        }

        Debug.Log(log);
        UserDataManager userData = SingletonMonoBehaviour<UserDataManager>.Instance;
        // Clearing the saved DB data drops every stored update time, so IsNeedUpdate then reports
        // every table with a nonzero server time as outdated and the fresh copy gets refreshed
        // from the server.
        userData.DB.Clear();
        userData.DB.LatestDBVersion = App.DB_VERSION;
        userData.Save();

        yield return null;
        SQLiteDB db = new SQLiteDB();
        db.Open(this.path);
        // The file is rekeyed with App.KaPtermga through a synchronous SQLiteDB before the
        // asynchronous connection opens it.
        db.Rekey(App.KaPtermga);
        db.Close();
        yield return null;

        GoNext();
    }

    #endregion

    #region OnGetLatestVersion

    private void OnGetLatestVersion()
    {
        //	スキップする場合は、アップデート確認をスキップ
        if (this.isCheckOK == true)
        {
            Skip();
            return;
        }

        SingletonMonoBehaviour<APIManager>.Instance.RequestMasterUpdateDate(result =>
        {
            this.isUpdateConnectOK = true;
            this.json = result;
            Positive();

        }, error =>
        {
            // Shown under the tag OnGetLatestVersion; OnTitleSceneCheck and OnAskBackToTitle hide
            // it using the same tag.
            SingletonMonoBehaviour<BlackPanelManager>.Instance.Show("OnGetLatestVersion");

            this.isUpdateConnectOK = false;
            // 通信エラー
            Negative();
        });
    }

    #endregion


    #region OnTitleSceneCheck
    /// <summary>
    /// Sends POSITIVE when a TitleSceneManager exists, hiding the black panel left by a failed
    /// request, and NEGATIVE in any other scene.
    /// </summary>
    private void OnTitleSceneCheck()
    {
        //	タイトル以外の場合はアップデートしない
        if (TitleSceneManager.Instance != null)
        {
            SingletonMonoBehaviour<BlackPanelManager>.Instance.Hide("OnGetLatestVersion");
            Positive();
        }
        else
        {
            Negative();
        }
    }
    #endregion

    #region OnAskBackToTitle

    /// <summary>
    /// Two-button window: yes sends POSITIVE, no sends NEGATIVE; the black panel is hidden as the
    /// window opens.
    /// </summary>
    private void OnAskBackToTitle()
    {
        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenDoubleMessageWindow(
            "タイトルに戻る",
            "タイトルに戻ります\nよろしいですか？",
            () => 
            {
                Positive();
            },
            () => 
            {
                Negative();
            },
            "はい",
            "いいえ"
        );

        SingletonMonoBehaviour<BlackPanelManager>.Instance.Hide("OnGetLatestVersion");
    }
    #endregion

    #region OnLatestVersionCheck

    /// <summary>
    /// Reads contents.mastersupdate, a map of table name to update time, and keeps only tables
    /// listed in MasterDataManager.TableName whose time is newer than the saved one; sends NEGATIVE
    /// when at least one table needs updating and POSITIVE when none do.
    /// </summary>
    private void OnLatestVersionCheck()
    {
        Dictionary<string, object> data = Serializer.Deserialize( json ) as Dictionary<string, object>;
        Dictionary<string, object> contents = data["contents"] as Dictionary<string, object>;
        Dictionary<string, object> masters = contents["mastersupdate"] as Dictionary<string, object>;
        
        List<string> keys = new List<string>(masters.Keys);
        foreach (string key in keys)
        {
            if (!SingletonMonoBehaviour<MasterDataManager>.Instance.TableName.Contains(key))
            {
                continue;
            }

            // The value must be an integer string, or int.Parse throws. Example: saved 100 and
            // server 120 adds the table with 120; server 100 adds nothing.
            int updateAt = int.Parse(masters[key].ToString());
            if (SingletonMonoBehaviour<UserDataManager>.Instance.DB.IsNeedUpdate(key, updateAt))
            {
                this.updateTarget[key] = updateAt;
            }
        }

        if (this.updateTarget.Count > 0)
        {
            Negative();
        }
        else
        {
            Positive();
        }
    }
    #endregion

    #region OnNormalSceneCheck
    /// <summary>
    /// Mirror of OnTitleSceneCheck: POSITIVE outside the title scene, NEGATIVE inside it.
    /// </summary>
    private void OnNormalSceneCheck()
    {
        //	タイトル以外の場合はアップデートしない
        if (TitleSceneManager.Instance != null)
        {
            Negative();
        }
        else
        {
            Positive();
        }
    }
    #endregion

    #region OnConfirmTitle

    /// <summary>
    /// Single-button notice; GO_NEXT is sent only when the player presses OK.
    /// </summary>
    private void OnConfirmTitle()
    {
        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenSingleMessageWindow(
            "アップデート",
            "新しいアップデートが確認されました\nタイトルに戻ります",
            () => 
            {
                GoNext();
            },
            "OK"
        );
    }

    #endregion

    #region OnBackToTitle

    private void OnBackToTitle()
    {
        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.LoadLevel("Title");
    }

    #endregion

    #region OnGetTableData

    /// <summary>
    /// Sets MasterDataManager idle, resets counters and the timer, and requests every table in
    /// updateTarget; sends POSITIVE only when the response status is 1, and NEGATIVE for any other
    /// status or a request error.
    /// </summary>
    private void OnGetTableData()
    {
        SingletonMonoBehaviour<MasterDataManager>.Instance.GoIdle();
        this.openCount = 0;
        this.time = Time.realtimeSinceStartup;
        List<string> keys = new List<string>(this.updateTarget.Keys);
        this.RecodeCount = 0;
        SingletonMonoBehaviour<APIManager>.Instance.RequestMasterRead(keys, result =>
        {
            this.json = result;
            Dictionary<string, object> res = Serializer.Deserialize( this.json ) as Dictionary<string, object>;
            int status = int.Parse(res["status"].ToString());
            if (status == 1)
            {
            
                this.latestTable = res["contents"] as Dictionary<string, object>;
                // Only the master object inside contents is kept, mapping table name to its rows.
                this.latestTable = this.latestTable["master"] as Dictionary<string, object>;
                Positive();
            }
            else
            {
                Negative();
            }
        }, error =>
        {
            Negative();
        });
    }

    #endregion

    #region OnOpenDB

    private void OnOpenDB()
    {
        // openCount is raised before each attempt, so the callback state is 1 on the first try.
        ++this.openCount;
        this.db.Open(this.path, this.OpenCallback, this.openCount.ToString());
    }

    #endregion

    #region OnDeleteTargetTable

    /// <summary>
    /// Issues one DELETE per downloaded known table and charges the budget. Each record adds ten
    /// units to RecodeCount and MaxRecode and nine to count, and the DELETE callback takes back one
    /// unit per record. Example: one table of 3 rows gives RecodeCount 30 and count 27; the
    /// callback subtracts 3, RecodeCount reaches 27 and the wait ends, leaving nine units per
    /// record for OnUpdateTable.
    /// </summary>
    private IEnumerator OnDeleteTargetTable()
    {
        List<string> keys = new List<string>(this.latestTable.Keys);
        this.RecodeCount = 0;
        this.MaxRecode = 0;
        int max = 0;
        int count = 0;
        foreach (string key in keys)
        {
            if (!SingletonMonoBehaviour<MasterDataManager>.Instance.TableName.Contains(key))
            {
                continue;
            }

            List<object> table = this.latestTable[key] as List<object>;
            int recordCount = 0;
            if (table != null)
            {
                this.RecodeCount += table.Count * 10;
                max += table.Count * 10;
                count += table.Count * 9;
                recordCount = table.Count;
            }
            else
            {
                Dictionary<string, object> data = this.latestTable[key] as Dictionary<string, object>;
                this.RecodeCount += data.Count * 10;
                max += data.Count * 10;
                count += data.Count * 9;
                recordCount = data.Count;
            }

            string query = string.Format("DELETE FROM {0};", key);
            this.db.Query(query, QueryCallback, recordCount.ToString());
        }
        this.MaxRecode = max;

        // Waits until every DELETE callback has run before moving on to the refill.
        while (count < this.RecodeCount)
        {
            yield return new WaitForEndOfFrame();
        }
        GoNext();
    }

    #endregion

    #region OnUpdateTable

    /// <summary>
    /// Refills each table with REPLACE INTO ... SELECT ... UNION SELECT ... statements of up to
    /// QUERY_MAX rows. The column list comes from a table's first record and is reused for every
    /// later record, so each record must hold those keys. Example: 600 records make batches of 250,
    /// 250 and 100, whose callback states are 1250, 1250 and 500.
    /// </summary>
    private IEnumerator OnUpdateTable()
    {
        int wait = 0;
        List<string> keys = new List<string>(this.latestTable.Keys);
        foreach (string key in keys)
        {
            if (!SingletonMonoBehaviour<MasterDataManager>.Instance.TableName.Contains(key))
            {
                continue;
            }

            int recordCount = 0;
            List<object> table = this.latestTable[key] as List<object>;
            string query = string.Empty;
            List<string> columns = null;
            if (table != null)
            {
                for (int count = 0; count < table.Count; count++)
                {
                    int index = 0;
                    Dictionary<string, object> recode = table[count] as Dictionary<string, object>;
                    // Start of a batch: reset the per-batch count and write the header, quoting
                    // column names in backticks and doubling any backticks inside them.
                    if (count % QUERY_MAX == 0)
                    {
                        recordCount = 0;
                        query += "REPLACE INTO `" + key + "` (";
                        if (columns == null)
                        {
                            columns = new List<string>(recode.Keys);
                        }
                        index = 0;
                        foreach (string column in columns)
                        {
                            if (string.IsNullOrEmpty(column))
                            {
                                index++;
                                continue;
                            }
                            query += string.Format("`{0}`", column.Replace("`", "``"));
                            index++;
                            query += index == columns.Count ? " ) " : " , ";
                        }
                    }
                    query += "SELECT ";
                    index = 0;
                    foreach (string column in columns)
                    {
                        if (string.IsNullOrEmpty(column))
                        {
                            index++;
                            continue;
                        }
                        // Every value is written as a quoted string with single quotes doubled, so
                        // each column receives a text literal.
                        query += string.Format("'{0}'", recode[column].ToString().Replace("'", "''"));
                        index++;
                        query += index == columns.Count ? " " : " , ";
                    }
                    // The statement ends with a semicolon after every QUERY_MAX records and after
                    // the last record; otherwise the next SELECT is joined with UNION.
                    query += ((count+1) % QUERY_MAX != 0 && count+1 != table.Count) ? "UNION " : ";";
                    // Four of the record's remaining nine units are spent when its SELECT is
                    // built.
                    this.RecodeCount -= 4;
                    recordCount++;

                    if (query.EndsWith(";"))
                    {
                        // The REPLACE callback takes five units per record in the batch,
                        // completing each record's ten; the 0.1 second pause spaces out the
                        // queries.
                        this.db.Query(query, QueryCallback, (recordCount*5).ToString());
                        query = string.Empty;
                        yield return new WaitForSeconds(0.1f);
                    }

                    // Yields a frame every ten records of a list table; wait starts at 0, so the
                    // first record also yields. The dictionary branch below has no such yield.
                    if (wait % 10 == 0)
                    {
                        wait = 0;
                        yield return null;
                    }
                    wait++;
                }
            }
            else
            {
                // Same batching for tables sent as a dictionary; records are taken in the order of
                // the dictionary's keys.
                Dictionary<string, object> data = this.latestTable[key] as Dictionary<string, object>;
                recordCount = 0;
                List<string> dataKeys = new List<string>(data.Keys);
                for (int count = 0; count < dataKeys.Count; count++)
                {
                    int index = 0;
                    Dictionary<string, object> recode = data[dataKeys[count]] as Dictionary<string, object>;
                    if (count % QUERY_MAX == 0)
                    {
                        recordCount = 0;
                        query += "REPLACE INTO `" + key + "` (";
                        if (columns == null)
                        {
                            columns = new List<string>(recode.Keys);
                        }
                        index = 0;
                        foreach (string column in columns)
                        {
                            if (string.IsNullOrEmpty(column))
                            {
                                index++;
                                continue;
                            }
                            query += string.Format("`{0}`", column.Replace("`", "``"));
                            index++;
                            query += index == columns.Count ? " ) " : " , ";
                        }
                    }
                    query += "SELECT ";
                    index = 0;
                    foreach (string column in columns)
                    {
                        if (string.IsNullOrEmpty(column))
                        {
                            index++;
                            continue;
                        }
                        query += string.Format("'{0}'", recode[column].ToString().Replace("'", "''"));

                        index++;
                        query += index == columns.Count ? " " : " , ";
                    }
                    query += ((count+1) % QUERY_MAX != 0 && count+1 != data.Count) ? "UNION " : ";";
                    this.RecodeCount -= 4;
                    recordCount++;

                    if (query.EndsWith(";"))
                    {
                        this.db.Query(query, QueryCallback, (recordCount*5).ToString());
                        query = string.Empty;
                        yield return new WaitForSeconds(0.1f);
                    }
                }
            }
        }
        // RecodeCount reaches zero only after every REPLACE callback has run.
        while (RecodeCount > 0)
        {
            yield return new WaitForEndOfFrame();
        }
        GoNext();
    }

    #endregion

    #region OnReady

    private void OnReady()
    {
        // Marks the check as done, so later OnGetLatestVersion calls send SKIP.
        this.isCheckOK = true;
    }

    #endregion

    #region OnCloseDB

    private void OnCloseDB()
    {
        this.db.Close(CloseCallback, null);
    }

    #endregion


    #endregion

    #region Callback

    #region OpenCallback

    /// <summary>
    /// On failure, state is the attempt number from OnOpenDB: attempts 1 to 4 send REPEAT, and the
    /// fifth sends NEGATIVE.
    /// </summary>
    private void OpenCallback(bool succeed, object state)
    {
        if (succeed)
        {
            Debug.Log("MasterDataManager#DB Open");
            Positive();
            return;
        }
        Debug.LogError("MasterDataManager#DB Open Error:" + state.ToString());
        int count = int.Parse(state.ToString());
        if (count >= 5)
        {
            Negative();
            return;
        }
        this.fsm.SendEvent("REPEAT");
    }

    #endregion

    #region QueryCallback

    /// <summary>
    /// Steps through every result row to finish the statement, then subtracts the unit count passed
    /// as state from RecodeCount.
    /// </summary>
    private void QueryCallback(SQLiteQuery qr, object state)
    {
        while (qr.Step())
        {
        }
        int count = int.Parse( state.ToString() );
        this.RecodeCount -= count;
    }

    #endregion

    #region CloseCallback

    /// <summary>
    /// Only after the connection closes are the new server times merged into LatestUpdateAt and
    /// saved, so a run stopped earlier leaves the tables marked outdated; tables not in
    /// updateTarget keep their times. Then all per-run state is reset and GO_NEXT is sent.
    /// </summary>
    private void CloseCallback(object state)
    {
        //	DBTable をアップデート
        UserDataManager userData = SingletonMonoBehaviour<UserDataManager>.Instance;
        Dictionary<string, object> updatedAt = userData.DB.LatestUpdateAt;
        List<string> keys = new List<string>(this.updateTarget.Keys);
        foreach (string key in keys)
        {
            updatedAt[key] = this.updateTarget[key];
        }
        userData.DB.LatestUpdateAt = updatedAt;
        userData.Save();

        Debug.Log("MasterDataUpdater#OnClose:" + (Time.realtimeSinceStartup - this.time).ToString());
        this.RecodeCount = 0;
        this.latestTable.Clear();
        this.updateTarget.Clear();
        this.json = "";
        this.openCount = 0;
        this.time = 0;
        fsm.SendEvent("GO_NEXT");
    }

    #endregion

    #endregion

    public void Skip()
    {
        // Also sent by OnGetLatestVersion once the check has already passed.
        this.fsm.SendEvent("SKIP");
    }

    private void GoNext()
    {
        this.fsm.SendEvent("GO_NEXT");
    }

    private void Positive()
    {
        this.fsm.SendEvent("POSITIVE");
    }

    private void Negative()
    {
        this.fsm.SendEvent("NEGATIVE");
    }
}
