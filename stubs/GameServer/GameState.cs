// Stand-in for the game's server: the state it keeps for the run (players, public posts, receipts) and its master data.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

/// <summary>Everything the server knows. Requests are handled one at a time under lock (State).</summary>
public sealed class GameState
{
	public readonly Master Master;
	public readonly Dictionary<int, PlayerState> Players = new Dictionary<int, PlayerState>();
	public readonly List<Post> Posts = new List<Post>();
	/// <summary>Store order ids already credited by purchase/verify.</summary>
	public readonly HashSet<string> Receipts = new HashSet<string>();
	public int NextPhotoId = 1;

	public GameState(Master master) { Master = master; }

	public PlayerState ByUuid(string uuid)
	{
		return Players.Values.FirstOrDefault(p => p.Uuid == uuid);
	}
}

public sealed class PlayerState
{
	public int Id;
	public string Uuid, Name, Token = "", PushToken = "", TransferCode;
	public long TokenAt;
	public int TutorialFlg, Money, GachaPoint, PlayPoint, MemoryLimit = 8;
	/// <summary>When the play points last counted up (see Api.Recover).</summary>
	public long PlayPointAt;
	/// <summary>item id → count</summary>
	public readonly Dictionary<int, int> Items = new Dictionary<int, int>();
	public readonly SortedDictionary<int, CharacterState> Characters = new SortedDictionary<int, CharacterState>();
	/// <summary>unlocked cut id → best dkdk level (1..4)</summary>
	public readonly SortedDictionary<int, int> Cuts = new SortedDictionary<int, int>();
	/// <summary>album slot (photo_id) → the photo as the client sent it, plus the server's keys</summary>
	public readonly SortedDictionary<int, JsonObject> Photos = new SortedDictionary<int, JsonObject>();
	public int BonusDay, BonusCount, LikeDay, Likes, TweetDay, Tweets;
	public readonly HashSet<string> Serials = new HashSet<string>();
}

public sealed class CharacterState
{
	public int IntimacyPoint, IntimacyLevel = 1, PhotoPoint, Unlocked;
}

/// <summary>A photo made public: listed for a day, liked by other players.</summary>
public sealed class Post
{
	public int Id, OwnerId, Point;
	public long PostedAt;
	/// <summary>The owner's photo itself, so fans show in the owner's album.</summary>
	public JsonObject Photo;
	public readonly HashSet<int> Likers = new HashSet<int>(), Reporters = new HashSet<int>();
}

/// <summary>master.json: "tables" as the client stores them, "server" for the rules only the server reads.</summary>
public sealed class Master
{
	public JsonObject Tables, Server;
	public long UpdatedAt;

	public static Master Load(string path)
	{
		// The file's first line is a // comment.
		JsonObject root = JsonNode.Parse(File.ReadAllText(path), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }).AsObject();
		return new Master { Tables = root["tables"].AsObject(), Server = root["server"].AsObject(), UpdatedAt = Long(root, "updated_at") };
	}

	public IEnumerable<JsonObject> Rows(string table)
	{
		return Tables[table].AsArray().Select(n => n.AsObject());
	}

	public JsonObject Row(string table, int id)
	{
		return Rows(table).FirstOrDefault(r => Int(r, "id") == id);
	}

	public IEnumerable<JsonObject> Rule(string name)
	{
		return Server[name].AsArray().Select(n => n.AsObject());
	}

	public static long Long(JsonObject row, string column)
	{
		long v;
		return row != null && row[column] != null && long.TryParse(row[column].ToString(), out v) ? v : 0;
	}

	public static int Int(JsonObject row, string column) { return (int)Long(row, column); }

	public static string Str(JsonObject row, string column)
	{
		return row != null && row[column] != null ? row[column].ToString() : "";
	}
}
