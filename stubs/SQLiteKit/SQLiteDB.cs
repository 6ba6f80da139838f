// Stand-in for the SQLite kit's SQLiteDB (a synchronous connection): hands on to Microsoft.Data.Sqlite.
using Microsoft.Data.Sqlite;

public class SQLiteDB
{
	SqliteConnection connection;

	public void Open(string filename)
	{
		connection = Connect(filename);
	}

	/// <summary>PRAGMA rekey takes no bound values, so SQLite quotes the key first. SQLite without an encryption extension ignores the pragma.</summary>
	public void Rekey(string key)
	{
		using (SqliteCommand quote = connection.CreateCommand())
		using (SqliteCommand rekey = connection.CreateCommand())
		{
			quote.CommandText = "SELECT quote($key);";
			quote.Parameters.AddWithValue("$key", key);
			rekey.CommandText = "PRAGMA rekey = " + (string)quote.ExecuteScalar() + ";";
			rekey.ExecuteNonQuery();
		}
	}

	public void Close()
	{
		connection?.Dispose();
		connection = null;
	}

	/// <summary>Unpooled, so closing really lets go of the file (the game overwrites it on updates).</summary>
	internal static SqliteConnection Connect(string filename)
	{
		SqliteConnection c = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = filename, Pooling = false }.ToString());
		c.Open();
		return c;
	}
}
