// Stand-in for the SQLite kit's SQLiteAsync (a connection worked off the main thread): the work runs through Microsoft.Data.Sqlite when called, each callback reaches the game on the next frame.
using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;
using UnityEngine;

public class SQLiteAsync
{
	public delegate void OpenCallback(bool succeed, object state);
	public delegate void QueryCallback(SQLiteQuery qr, object state);
	public delegate void StepCallback(SQLiteQuery qr, bool rv, object state);
	public delegate void CloseCallback(object state);

	SqliteConnection connection;
	readonly List<SQLiteQuery> queries = new List<SQLiteQuery>();

	public void Open(string filename, OpenCallback callback, object state)
	{
		bool succeed = false;
		try
		{
			Close();
			connection = SQLiteDB.Connect(filename);
			succeed = true;
		}
		catch (Exception e)
		{
			Debug.LogError("SQLiteAsync.Open " + filename + ": " + e.Message);
		}
		CallbackQueue.Post(() => callback(succeed, state));
	}

	/// <summary>A statement that fails is logged and answered with a null query.</summary>
	public void Query(string query, QueryCallback callback, object state)
	{
		SQLiteQuery qr = null;
		try
		{
			qr = new SQLiteQuery(connection, query);
			queries.Add(qr);
		}
		catch (Exception e)
		{
			Debug.LogError("SQLiteAsync.Query " + query + ": " + e.Message);
		}
		CallbackQueue.Post(() => callback(qr, state));
	}

	/// <summary>Steps to the first row; with no row the callback gets rv false and a null query.</summary>
	public void Step(SQLiteQuery qr, StepCallback callback, object state)
	{
		bool rv = qr.Step();
		CallbackQueue.Post(() => callback(rv ? qr : null, rv, state));
	}

	public void Close(CloseCallback callback, object state)
	{
		Close();
		CallbackQueue.Post(() => callback(state));
	}

	void Close()
	{
		foreach (SQLiteQuery qr in queries)
		{
			qr.Release();
		}
		queries.Clear();
		connection?.Dispose();
		connection = null;
	}
}
