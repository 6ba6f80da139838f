// Stand-in for the SQLite kit's SQLiteQuery (a statement and its current row): reads through Microsoft.Data.Sqlite.
using Microsoft.Data.Sqlite;

public class SQLiteQuery
{
	SqliteCommand command;
	SqliteDataReader reader;

	/// <summary>Runs the statement; the cursor stands before the first row.</summary>
	internal SQLiteQuery(SqliteConnection connection, string sql)
	{
		command = connection.CreateCommand();
		command.CommandText = sql;
		try
		{
			reader = command.ExecuteReader();
		}
		catch
		{
			command.Dispose();
			throw;
		}
	}

	/// <summary>Moves to the next row; past the last one the statement is finished and released.</summary>
	internal bool Next()
	{
		if (reader != null && reader.Read())
		{
			return true;
		}
		Release();
		return false;
	}

	internal void Release()
	{
		reader?.Dispose();
		command?.Dispose();
		reader = null;
		command = null;
	}

	public bool IsNULL(string field)
	{
		return reader.IsDBNull(reader.GetOrdinal(field));
	}

	public int GetInteger(string field)
	{
		return reader.GetInt32(reader.GetOrdinal(field));
	}

	public double GetDouble(string field)
	{
		return reader.GetDouble(reader.GetOrdinal(field));
	}

	public string GetString(string field)
	{
		return reader.GetString(reader.GetOrdinal(field));
	}
}

/// <summary>
/// Step is an extension so that stepping the null query the kit hands over for a statement without
/// rows (or one that failed) yields false, as the game's step loops expect.
/// </summary>
public static class SQLiteQueryExtensions
{
	public static bool Step(this SQLiteQuery qr)
	{
		return qr != null && qr.Next();
	}
}
