// Stand-in for the game's server: the API, each reply worked out from the request, the player's state and the master data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

sealed class Reply
{
	public readonly int Code;
	public readonly JsonObject Body;
	public Reply(int code, JsonObject body) { Code = code; Body = body; }
}

/// <summary>One request: its form fields and, past the session check, its player.</summary>
sealed class Call
{
	public GameState S;
	public Dictionary<string, string> Form;
	public PlayerState P;
	public string BaseUrl;

	public string F(string key)
	{
		string v;
		return Form.TryGetValue(key, out v) ? v : "";
	}

	public int I(string key)
	{
		int v;
		return int.TryParse(F(key), out v) ? v : 0;
	}
}

static class Api
{
	const int PlayPointMax = 100, PlayPointSeconds = 180;    // one play point back every 3 minutes, up to 100
	const int TokenSeconds = 24 * 3600;                      // a login token lasts a day
	const int PostSeconds = 24 * 3600;                       // a public photo is listed for a day
	const int DailyLimit = 10;                               // likes and tweets a day
	const int LikeBonus = 10, FanReward = 10, TweetBonus = 10, Exchange = 10000;
	const int Android = 2;                                   // the os bit of the game's Android build

	static readonly string[] PhotoKeys = { "id", "photo_id", "character_id", "cut_id", "position_x", "position_y", "rotation",
		"zoom_value", "cheeks", "sweat", "eye", "eye_anim", "mouth", "mouth_anim", "created_at", "updated_at", "dkdk_level",
		"dkdk_effect", "effect_alpha", "posted_at", "point", "latest_reword_point", "favorite" };

	static readonly Dictionary<string, Func<Call, Reply>> routes = new Dictionary<string, Func<Call, Reply>>
	{
		["multicall"] = MultiCall, ["check_uuid"] = CheckUuid, ["signin"] = SignIn, ["login"] = Login,
		["player/change_push_token"] = c => { c.P.PushToken = c.F("push_token"); return Ok(); },
		["player/transfer/create"] = TransferCreate, ["transfer_execute"] = TransferExecute,
		["master/update_date"] = UpdateDate, ["master/read"] = MasterRead,
		["servertime"] = c => Ok(new JsonObject { ["time"] = Now, ["server_time"] = Now }, Now.ToString()),
		["player/character"] = c => Ok(Characters(c.P)),
		["player/gachapoint"] = c => Ok(null, c.P.GachaPoint.ToString()),
		["player/money"] = c => Ok(null, c.P.Money.ToString()),
		["player/playpoint"] = c => { Recover(c.P); return Ok(null, c.P.PlayPoint.ToString()); },
		["player/itemsmemory"] = c => Ok(null, c.P.MemoryLimit.ToString()),
		["player/item"] = c => Ok(Items(c.P)),
		["player/cutunlock"] = c => Ok(UnlockedCuts(c.P)),
		["player/photo"] = c => Ok(Photos(c.P)),
		["player/photoreward"] = c => Ok(new JsonObject { ["gacha_point"] = c.P.Photos.Values.Sum(p => Reward(c, p)) }),
		["action/training/start"] = c => StartAction(c, "training"),
		["action/present/start"] = c => StartAction(c, "present"),
		["action/cut/start"] = c => StartAction(c, "photo_session"),
		["action/training/end"] = TrainingEnd, ["action/cut/end"] = CutEnd, ["action/present/use"] = PresentUse,
		["action/item/useplaypoint"] = UsePlayPoint, ["action/item/buy"] = ItemBuy, ["action/cut/unlock"] = CutUnlock,
		["action/tutorial/end"] = TutorialEnd, ["action/photo/del"] = PhotoDelete,
		["action/photo/delall"] = c => { RemoveWhere(c.P.Photos, p => Num(p["favorite"]) == 0); return Ok(); },
		["action/photo/favorite"] = PhotoFavorite, ["action/gacha/start"] = GachaStart, ["action/sns/tweetdone"] = TweetDone,
		["action/loginbonus/get"] = LoginBonus, ["action/serialcode/use"] = SerialCode, ["action/gacha/exchangephoto"] = ExchangePhoto,
		["action/purchase/verify"] = PurchaseVerify, ["action/public/post"] = PublicPost, ["action/public/list"] = PublicList,
		["action/public/like"] = PublicLike, ["action/public/reward"] = PublicReward, ["action/public/report"] = PublicReport,
	};

	/// <summary>Routes taken without a session; every other one needs player_id and a live login_token, else 401.</summary>
	static readonly HashSet<string> open = new HashSet<string> { "check_uuid", "signin", "login", "transfer_execute", "servertime" };

	static long Now { get { return GameServerHost.Clock().ToUnixTimeSeconds(); } }

	/// <summary>The day number in local time (as the client's DateTimeManager counts days): daily limits and the login bonus turn over at midnight.</summary>
	static int Today { get { return (int)(GameServerHost.Clock().ToLocalTime().Date.Ticks / TimeSpan.TicksPerDay); } }

	public static Reply Handle(GameState s, string route, Dictionary<string, string> form, string baseUrl)
	{
		Func<Call, Reply> handler;
		if (!routes.TryGetValue(route, out handler))
		{
			return Error(404, "Not Found");
		}
		Call c = new Call { S = s, Form = form, BaseUrl = baseUrl };
		if (!open.Contains(route))
		{
			s.Players.TryGetValue(c.I("player_id"), out c.P);
			if (c.P == null || c.P.Token == "" || c.F("login_token") != c.P.Token || Now - c.P.TokenAt > TokenSeconds)
			{
				return Error(401, "Unauthorized");
			}
		}
		return handler(c);
	}

	// ---- replies: {"status":..,"msg":..,"contents":..}

	static JsonObject Envelope(int status, string msg, JsonNode contents)
	{
		return new JsonObject { ["status"] = status, ["msg"] = msg, ["contents"] = contents };
	}

	static Reply Ok(JsonNode contents = null, string msg = "OK") { return new Reply(200, Envelope(1, msg, contents)); }

	/// <summary>Refused: status 0, with the contents the caller reads whatever the status.</summary>
	static Reply No(string msg, JsonNode contents = null) { return new Reply(200, Envelope(0, msg, contents)); }

	static Reply Error(int code, string msg) { return new Reply(code, Envelope(0, msg, null)); }

	// ---- session and master data

	/// <summary>requests = {"/api/player/...":{"player_id":..,"login_token":..},..}: each answered as if sent alone, in order.</summary>
	static Reply MultiCall(Call c)
	{
		JsonObject requests;
		try { requests = JsonNode.Parse(c.F("requests")).AsObject(); }
		catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is NullReferenceException) { return No("bad requests"); }
		JsonArray responses = new JsonArray();
		foreach (KeyValuePair<string, JsonNode> request in requests)
		{
			string route = request.Key.Trim('/');
			route = route.StartsWith("api/") ? route.Substring(4) : route;
			Dictionary<string, string> form = new Dictionary<string, string>();
			if (request.Value is JsonObject fields)
			{
				foreach (KeyValuePair<string, JsonNode> field in fields)
				{
					form[field.Key] = field.Value == null ? "" : field.Value.ToString();
				}
			}
			Reply r = route == "multicall" ? Error(400, "Bad Request") : Handle(c.S, route, form, c.BaseUrl);
			responses.Add(new JsonObject { ["http_code"] = r.Code, ["contents"] = r.Body });
		}
		return Ok(new JsonObject { ["responses"] = responses });
	}

	/// <summary>msg: the player id bound to this uuid, "0" for a new user.</summary>
	static Reply CheckUuid(Call c)
	{
		if (c.F("uuid") == "")
		{
			return No("uuid required");
		}
		PlayerState p = c.S.ByUuid(c.F("uuid"));
		return Ok(new JsonObject { ["in_review"] = 1, ["reward_cpi"] = 0 }, (p == null ? 0 : p.Id).ToString());
	}

	static Reply SignIn(Call c)
	{
		string uuid = c.F("uuid");
		if (uuid == "")
		{
			return No("uuid required");
		}
		PlayerState p = c.S.ByUuid(uuid);
		if (p == null)
		{
			p = new PlayerState { Id = c.S.Players.Count + 1, Uuid = uuid, Name = c.F("player_name"), PlayPoint = PlayPointMax, PlayPointAt = Now };
			foreach (JsonObject row in c.S.Master.Rows("character"))
			{
				int id = Master.Int(row, "id");
				// Characters no unlock rule names are open from the start.
				bool locked = c.S.Master.Rule("character_unlock").Any(r => Master.Int(r, "character_id") == id);
				p.Characters[id] = new CharacterState { Unlocked = locked ? 0 : 1 };
			}
			c.S.Players[p.Id] = p;
		}
		return Ok(new JsonObject { ["player_id"] = p.Id });
	}

	/// <summary>A new login token for the uuid's player; the old one stops working.</summary>
	static Reply Login(Call c)
	{
		PlayerState p = c.S.ByUuid(c.F("uuid"));
		if (p == null || p.Id != c.I("player_id"))
		{
			return No("unknown player");
		}
		p.Token = Guid.NewGuid().ToString("N");
		p.TokenAt = Now;
		return Ok(new JsonObject { ["player"] = new JsonObject {
			["player_id"] = p.Id, ["player_name"] = p.Name, ["login_token"] = p.Token, ["tutorial_flg"] = p.TutorialFlg, ["banned"] = 0 } });
	}

	static Reply TransferCreate(Call c)
	{
		do
		{
			c.P.TransferCode = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
		}
		while (c.S.Players.Values.Count(p => p.TransferCode == c.P.TransferCode) > 1);
		return Ok(new JsonObject { ["transfer_code"] = c.P.TransferCode });
	}

	/// <summary>Binds this device's uuid to the player holding the code (once); 400 for an unknown code.</summary>
	static Reply TransferExecute(Call c)
	{
		string code = c.F("transfer_code").Trim().ToUpperInvariant(), uuid = c.F("uuid");
		PlayerState p = c.S.Players.Values.FirstOrDefault(x => x.TransferCode != null && x.TransferCode == code);
		if (p == null || uuid == "")
		{
			return Error(400, "Bad Request");
		}
		PlayerState old = c.S.ByUuid(uuid);
		if (old != null)
		{
			old.Uuid = null;
		}
		p.Uuid = uuid;
		p.TransferCode = null;
		p.Token = "";
		return Ok();
	}

	static Reply UpdateDate(Call c)
	{
		JsonObject dates = new JsonObject();
		foreach (KeyValuePair<string, JsonNode> table in c.S.Master.Tables)
		{
			dates[table.Key] = c.S.Master.UpdatedAt;
		}
		return Ok(new JsonObject { ["mastersupdate"] = dates });
	}

	/// <summary>tables = ["cut","item",..]: the rows of each table asked for that the server has.</summary>
	static Reply MasterRead(Call c)
	{
		JsonArray names;
		try { names = JsonNode.Parse(c.F("tables")).AsArray(); }
		catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is NullReferenceException) { return No("bad tables"); }
		JsonObject master = new JsonObject();
		foreach (JsonNode name in names)
		{
			string table = name == null ? "" : name.ToString();
			if (!c.S.Master.Tables.ContainsKey(table) || master.ContainsKey(table))
			{
				continue;
			}
			JsonArray rows = c.S.Master.Tables[table].DeepClone().AsArray();
			if (table == "assetbundle")
			{
				// Bundles are fetched straight from their path, so a path in master.json is made an address on this server.
				foreach (JsonNode row in rows)
				{
					string path = Master.Str(row.AsObject(), "path");
					row["path"] = path.StartsWith("http") ? path : c.BaseUrl + path;
				}
			}
			master[table] = rows;
		}
		return Ok(new JsonObject { ["master"] = master });
	}

	// ---- player data

	static JsonObject Characters(PlayerState p)
	{
		JsonObject o = new JsonObject();
		foreach (KeyValuePair<int, CharacterState> ch in p.Characters)
		{
			o[ch.Key.ToString()] = new JsonObject { ["character_id"] = ch.Key, ["intimacy_point"] = ch.Value.IntimacyPoint,
				["intimacy_level"] = ch.Value.IntimacyLevel, ["photo_point"] = ch.Value.PhotoPoint, ["unlocked"] = ch.Value.Unlocked };
		}
		return o;
	}

	static JsonObject Items(PlayerState p)
	{
		JsonObject o = new JsonObject();
		foreach (KeyValuePair<int, int> item in p.Items.Where(i => i.Value > 0).OrderBy(i => i.Key))
		{
			o[item.Key.ToString()] = new JsonObject { ["item_id"] = item.Key, ["item_num"] = item.Value };
		}
		return o;
	}

	static JsonObject UnlockedCuts(PlayerState p)
	{
		JsonObject o = new JsonObject();
		foreach (KeyValuePair<int, int> cut in p.Cuts)
		{
			o[cut.Key.ToString()] = new JsonObject { ["cut_id"] = cut.Key, ["dkdk_level"] = cut.Value };
		}
		return o;
	}

	static JsonObject Photos(PlayerState p)
	{
		JsonObject o = new JsonObject();
		foreach (KeyValuePair<int, JsonObject> photo in p.Photos)
		{
			o[photo.Key.ToString()] = photo.Value.DeepClone();
		}
		return o;
	}

	// ---- play points

	/// <summary>Counts the play points back up for the time gone by since they were last below the maximum.</summary>
	static void Recover(PlayerState p)
	{
		if (p.PlayPoint < PlayPointMax)
		{
			long n = (Now - p.PlayPointAt) / PlayPointSeconds;
			p.PlayPoint = (int)Math.Min(PlayPointMax, p.PlayPoint + n);
			p.PlayPointAt += n * PlayPointSeconds;
		}
		if (p.PlayPoint >= PlayPointMax)
		{
			p.PlayPointAt = Now;
		}
	}

	/// <summary>training/present/cut start: takes the action's play points; msg is what is left.</summary>
	static Reply StartAction(Call c, string action)
	{
		Recover(c.P);
		int cost = Master.Int(c.S.Master.Rows("playpoint").FirstOrDefault(r => Master.Str(r, "action") == action), "consume_point");
		if (c.P.PlayPoint < cost)
		{
			return No(c.P.PlayPoint.ToString());
		}
		c.P.PlayPoint -= cost;
		return Ok(null, c.P.PlayPoint.ToString());
	}

	static Reply UsePlayPoint(Call c)
	{
		int item = OwnedItem(c, "stamina_recover");
		if (item == 0)
		{
			return No("no stamina drink");
		}
		c.P.Items[item]--;
		c.P.PlayPoint = PlayPointMax;
		c.P.PlayPointAt = Now;
		return Ok(null, c.P.PlayPoint.ToString());
	}

	// ---- model actions

	/// <summary>The score becomes photo points; reaching the memory limit's score raises the limit by one.</summary>
	static Reply TrainingEnd(Call c)
	{
		CharacterState ch = Character(c.P, c.I("character_id"));
		if (ch == null)
		{
			return No("character is locked");
		}
		int score = Math.Max(0, c.I("score"));
		ch.PhotoPoint += score;
		JsonObject limit = c.S.Master.Rows("memorylimit").FirstOrDefault(r => Master.Int(r, "memory_limit") == c.P.MemoryLimit);
		if (limit != null && score >= Master.Int(limit, "score"))
		{
			c.P.MemoryLimit++;
		}
		return Ok(new JsonObject { ["photo_point"] = ch.PhotoPoint });
	}

	/// <summary>
	/// Saves the session's photos: each one keyed by its album slot (photo_id); a photo without the server's id is new and
	/// gets one. The reply is the player's whole album. The cut's best dkdk level is kept.
	/// </summary>
	static Reply CutEnd(Call c)
	{
		int cutId = c.I("cut_id");
		bool tutorial = c.P.TutorialFlg == 0 && cutId == Master.Int(c.S.Master.Server, "tutorial_cut_id");
		if (!c.P.Cuts.ContainsKey(cutId) && !tutorial)
		{
			return No("cut is locked");
		}
		JsonArray photos;
		try { photos = JsonNode.Parse(c.F("photos")).AsArray(); }
		catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is NullReferenceException) { return No("bad photos"); }
		int level;
		c.P.Cuts.TryGetValue(cutId, out level);
		c.P.Cuts[cutId] = Math.Max(level, Math.Clamp(c.I("dkdk_level"), 1, 4));
		foreach (JsonObject sent in photos.OfType<JsonObject>())
		{
			int slot = Num(sent["photo_id"]);
			JsonObject old;
			if (slot < 1 || Num(sent["character_id"]) < 1 || Num(sent["cut_id"]) < 1
				|| (c.P.Photos.TryGetValue(slot, out old) && sent["id"] != null && Num(sent["id"]) == Num(old["id"])))
			{
				continue;
			}
			JsonObject photo = new JsonObject();
			foreach (string key in PhotoKeys.Where(k => sent[k] != null))
			{
				photo[key] = sent[key].DeepClone();
			}
			photo["id"] = c.S.NextPhotoId++;
			photo["created_at"] = Now;
			photo["updated_at"] = Now;
			foreach (string key in new[] { "favorite", "posted_at", "point", "latest_reword_point" })
			{
				photo[key] = 0;
			}
			c.P.Photos[slot] = photo;
		}
		return Ok(Photos(c.P));
	}

	/// <summary>Gives a present: intimacy += item value × the character's liking (%); may open characters (server rule character_unlock).</summary>
	static Reply PresentUse(Call c)
	{
		JsonObject present = c.S.Master.Row("present", c.I("present_id"));
		int itemId = Master.Int(present, "item_id"), charId = Master.Int(present, "character_id");
		CharacterState ch = Character(c.P, charId);
		int owned;
		c.P.Items.TryGetValue(itemId, out owned);
		JsonArray opened = new JsonArray();
		if (present == null || ch == null || itemId <= 0 || owned < 1)
		{
			return No("cannot give this present", new JsonObject { ["intimacy_point"] = ch == null ? 0 : ch.IntimacyPoint, ["unlocked_characters"] = opened });
		}
		c.P.Items[itemId]--;
		ch.IntimacyPoint += (int)Math.Round(Master.Int(c.S.Master.Row("item", itemId), "item_value") * (Master.Int(present, "intimacy_point") / 100.0));
		ch.IntimacyLevel = c.S.Master.Rows("intimacylevel")
			.Where(r => Master.Int(r, "character_id") == charId && Master.Int(r, "intimacy_point") <= ch.IntimacyPoint)
			.Select(r => Master.Int(r, "intimacy_level")).DefaultIfEmpty(1).Max();
		foreach (JsonObject rule in c.S.Master.Rule("character_unlock"))
		{
			CharacterState target;
			if (Master.Int(rule, "by_character_id") == charId && ch.IntimacyLevel >= Master.Int(rule, "intimacy_level")
				&& c.P.Characters.TryGetValue(Master.Int(rule, "character_id"), out target) && target.Unlocked == 0)
			{
				target.Unlocked = 1;
				opened.Add(Master.Int(rule, "character_id"));
			}
		}
		return Ok(new JsonObject { ["intimacy_point"] = ch.IntimacyPoint, ["intimacy_level"] = ch.IntimacyLevel, ["unlocked_characters"] = opened });
	}

	/// <summary>Unlocks a normal cut for its GT ("gt") or for its character's photo points ("pp").</summary>
	static Reply CutUnlock(Call c)
	{
		int cutId = c.I("cut_id");
		JsonObject cut = c.S.Master.Row("cut", cutId), item = c.S.Master.Row("item", c.I("item_id"));
		CharacterState ch = Character(c.P, Master.Int(c.S.Master.Row("situation", Master.Int(cut, "situation_id")), "character_id"));
		int gt = Master.Int(cut, "unlock_gt_price"), pp = Master.Int(cut, "unlock_pp_price");
		bool byMoney = c.F("payment_type") == "gt";
		string refused = cut == null || ch == null ? "no such cut"
			: c.P.Cuts.ContainsKey(cutId) ? "already unlocked"
			: gt <= 0 || pp <= 0 || Master.Int(cut, "intimacy_level") <= 0 ? "not unlockable"
			: !Master.Str(item, "item_type").Contains("cut") || Master.Int(item, "item_value") != cutId ? "wrong item"
			: ch.IntimacyLevel < Master.Int(cut, "intimacy_level") ? "intimacy level too low"
			: byMoney ? (c.P.Money < gt ? "not enough GT" : null)
			: c.F("payment_type") != "pp" ? "unknown payment type"
			: ch.PhotoPoint < pp ? "not enough photo points" : null;
		if (refused != null)
		{
			return No(refused, new JsonObject { ["money"] = c.P.Money, ["photo_point"] = ch == null ? 0 : ch.PhotoPoint });
		}
		if (byMoney) c.P.Money -= gt; else ch.PhotoPoint -= pp;
		c.P.Cuts[cutId] = 1;
		return Ok(new JsonObject { ["money"] = c.P.Money, ["photo_point"] = ch.PhotoPoint });
	}

	static Reply TutorialEnd(Call c)
	{
		int first = c.P.TutorialFlg == 0 ? 1 : 0;
		c.P.TutorialFlg = 1;
		if (c.F("push_token") != "")
		{
			c.P.PushToken = c.F("push_token");
		}
		return Ok(new JsonObject { ["reward_cpa"] = first });
	}

	/// <summary>10000 photo points of a character become 10000 gacha points.</summary>
	static Reply ExchangePhoto(Call c)
	{
		CharacterState ch = Character(c.P, c.I("character_id"));
		bool ok = ch != null && ch.PhotoPoint >= Exchange;
		if (ok)
		{
			ch.PhotoPoint -= Exchange;
			c.P.GachaPoint += Exchange;
		}
		JsonObject totals = new JsonObject { ["photo_point"] = ch == null ? 0 : ch.PhotoPoint, ["gacha_point"] = c.P.GachaPoint };
		return ok ? Ok(totals) : No("not enough photo points", totals);
	}

	// ---- album

	static Reply PhotoDelete(Call c)
	{
		return c.P.Photos.Remove(c.I("photo_id")) ? Ok() : No("no such photo");
	}

	static Reply PhotoFavorite(Call c)
	{
		JsonObject photo;
		if (!c.P.Photos.TryGetValue(c.I("photo_id"), out photo))
		{
			return No("no such photo");
		}
		photo["favorite"] = c.I("favorite") > 0 ? 1 : 0;
		return Ok();
	}

	/// <summary>Makes an album photo public for a day, for one "public" item.</summary>
	static Reply PublicPost(Call c)
	{
		JsonObject photo;
		int item = OwnedItem(c, "public");
		if (!c.P.Photos.TryGetValue(c.I("photo_id"), out photo) || item == 0)
		{
			return No(item == 0 ? "no public item" : "no such photo");
		}
		c.P.Items[item]--;
		Post post = new Post { Id = c.S.Posts.Count + 1, OwnerId = c.P.Id, Photo = photo, PostedAt = Now };
		c.S.Posts.Add(post);
		photo["posted_at"] = Now;
		photo["point"] = 0;
		photo["latest_reword_point"] = 0;
		return Ok(new JsonObject { ["id"] = post.Id });
	}

	/// <summary>select: "arrival" (newest first), "popular" (most fans first) or "random"; at most limit posts of the last day.</summary>
	static Reply PublicList(Call c)
	{
		IEnumerable<Post> posts = c.S.Posts.Where(x => Listed(x) && !x.Reporters.Contains(c.P.Id));
		posts = c.F("select") == "popular" ? posts.OrderByDescending(x => x.Point).ThenByDescending(x => x.PostedAt)
			: c.F("select") == "random" ? posts.OrderBy(x => Random.Shared.Next())
			: posts.OrderByDescending(x => x.PostedAt);
		JsonObject list = new JsonObject();
		foreach (Post post in posts.Take(c.Form.ContainsKey("limit") ? Math.Clamp(c.I("limit"), 0, 100) : 20))
		{
			JsonObject photo = post.Photo.DeepClone().AsObject();
			photo.Remove("favorite");
			photo.Remove("latest_reword_point");
			photo["id"] = post.Id;
			photo["point"] = post.Point;
			photo["posted_at"] = post.PostedAt;
			list[post.Id.ToString()] = photo;
		}
		return Ok(list);
	}

	/// <summary>Becomes a fan of another player's public photo: ten a day, gacha points for it. status 0 when refused.</summary>
	static Reply PublicLike(Call c)
	{
		Post post = c.S.Posts.FirstOrDefault(x => x.Id == c.I("id") && Listed(x));
		if (c.P.LikeDay != Today)
		{
			c.P.LikeDay = Today;
			c.P.Likes = 0;
		}
		string refused = c.P.Likes >= DailyLimit ? "daily limit" : post == null ? "no such post"
			: post.OwnerId == c.P.Id ? "own post" : post.Likers.Contains(c.P.Id) ? "already a fan" : null;
		if (refused != null)
		{
			return No(refused, new JsonObject { ["gacha_point"] = c.P.GachaPoint });
		}
		c.P.Likes++;
		post.Likers.Add(c.P.Id);
		post.Point++;
		post.Photo["point"] = post.Point;
		c.P.GachaPoint += LikeBonus;
		return Ok(new JsonObject { ["gacha_point"] = c.P.GachaPoint });
	}

	/// <summary>Pays the gacha points for the fans a posted photo gained since the last reward; gacha_point is the amount paid.</summary>
	static Reply PublicReward(Call c)
	{
		JsonObject photo;
		int paid = 0;
		if (c.P.Photos.TryGetValue(c.I("photo_id"), out photo))
		{
			paid = Reward(c, photo);
			photo["latest_reword_point"] = Num(photo["point"]);
			c.P.GachaPoint += paid;
		}
		return Ok(new JsonObject { ["gacha_point"] = paid });
	}

	static int Reward(Call c, JsonObject photo)
	{
		return Math.Max(0, Num(photo["point"]) - Num(photo["latest_reword_point"])) * FanReward;
	}

	static Reply PublicReport(Call c)
	{
		Post post = c.S.Posts.FirstOrDefault(x => x.Id == c.I("id"));
		if (post == null)
		{
			return No("no such post");
		}
		post.Reporters.Add(c.P.Id);
		return Ok();
	}

	static bool Listed(Post post) { return Now - post.PostedAt < PostSeconds; }

	// ---- shop

	/// <summary>Buys an item set for its price in GT (the sale price while on sale) within the items' limits.</summary>
	static Reply ItemBuy(Call c)
	{
		JsonObject set = c.S.Master.Row("itemset", c.I("item_set_id"));
		int price = Master.Int(set, "price");
		if (Master.Int(set, "sell_price") > 0 && InPeriod(Master.Long(set, "sell_start"), Master.Long(set, "sell_end")))
		{
			price = Master.Int(set, "sell_price");
		}
		string refused = set == null || price <= 0 ? "not for sale" : c.P.Money < price ? "not enough GT"
			: SetItems(c, Master.Int(set, "id")).Any(v => OverLimit(c, v)) ? "item limit" : null;
		if (refused != null)
		{
			return No(refused, new JsonObject { ["money"] = c.P.Money });
		}
		c.P.Money -= price;
		Grant(c, Master.Int(set, "id"));
		return Ok(new JsonObject { ["money"] = c.P.Money });
	}

	/// <summary>
	/// Draws once (within the gacha's period, and on its weekday when day is 0..6): a category by the gacha's pattern rates, then an item by rate. Cuts of locked characters are not drawn; a cut
	/// already unlocked pays back its item set's gacha_point. payment_type 1 pays the price in GT, 2 in gacha points; the
	/// tutorial's draw is free.
	/// </summary>
	static Reply GachaStart(Call c)
	{
		JsonObject gacha = c.S.Master.Row("gacha", c.I("gacha_id"));
		int pay = c.I("payment_type"), cost = Master.Int(gacha, pay == 1 ? "price" : "gacha_point");
		if (c.P.TutorialFlg == 0)
		{
			cost = 0;
		}
		List<JsonObject> items = c.S.Master.Rows("gachaitem").Where(r => Master.Int(r, "gacha_id") == Master.Int(gacha, "id")
			&& (Master.Int(r, "os") == 0 || (Master.Int(r, "os") & Android) != 0)
			&& (Master.Int(r, "cut_id") == 0 || Character(c.P, Master.Int(r, "unlocked_character_id")) != null)).ToList();
		List<JsonObject> patterns = c.S.Master.Rows("gachapattern").Where(r => Master.Int(r, "gacha_id") == Master.Int(gacha, "id")
			&& items.Any(i => Master.Int(i, "category_id") == Master.Int(r, "category_id"))).ToList();
		int day = Master.Int(gacha, "day");
		string refused = gacha == null || !InPeriod(Master.Long(gacha, "start_date"), Master.Long(gacha, "end_date")) ? "no such gacha"
			: day >= 0 && (int)GameServerHost.Clock().ToLocalTime().DayOfWeek != day ? "not today"
			: pay != 1 && pay != 2 ? "unknown payment type" : patterns.Count == 0 ? "nothing to draw"
			: (pay == 1 ? c.P.Money : c.P.GachaPoint) < cost ? (pay == 1 ? "not enough GT" : "not enough gacha points") : null;
		if (refused != null)
		{
			return No(refused, new JsonObject { ["money"] = c.P.Money, ["gacha_point"] = c.P.GachaPoint });
		}
		if (pay == 1) c.P.Money -= cost; else c.P.GachaPoint -= cost;
		int category = Master.Int(Pick(patterns), "category_id");
		JsonObject drawn = Pick(items.Where(i => Master.Int(i, "category_id") == category).ToList());
		int cutId = Master.Int(drawn, "cut_id"), setId = Master.Int(drawn, "item_set_id"), back = 0;
		if (cutId == 0)
		{
			Grant(c, setId);
		}
		else if (c.P.Cuts.ContainsKey(cutId))
		{
			back = Master.Int(c.S.Master.Row("itemset", setId), "gacha_point");
			c.P.GachaPoint += back;
		}
		else
		{
			c.P.Cuts[cutId] = 1;
		}
		return Ok(new JsonObject { ["gacha_item_id"] = Master.Int(drawn, "id"), ["category_id"] = category, ["cut_id"] = cutId,
			["item_set_id"] = setId, ["return_gacha_point"] = back, ["money"] = c.P.Money, ["gacha_point"] = c.P.GachaPoint });
	}

	static Reply TweetDone(Call c)
	{
		if (c.P.TweetDay != Today)
		{
			c.P.TweetDay = Today;
			c.P.Tweets = 0;
		}
		if (c.P.Tweets >= DailyLimit)
		{
			return No("daily limit", new JsonObject { ["gacha_point"] = c.P.GachaPoint });
		}
		c.P.Tweets++;
		c.P.GachaPoint += TweetBonus;
		return Ok(new JsonObject { ["gacha_point"] = c.P.GachaPoint });
	}

	/// <summary>Once a day: the next day of the server's login_bonus cycle (gacha_point is the amount given). 400 when already taken.</summary>
	static Reply LoginBonus(Call c)
	{
		if (c.P.BonusDay == Today)
		{
			return Error(400, "Bad Request");
		}
		List<JsonObject> days = c.S.Master.Rule("login_bonus").ToList();
		if (c.P.BonusDay != Today - 1)
		{
			c.P.BonusCount = 0; // a skipped day starts the run again
		}
		c.P.BonusDay = Today;
		JsonObject bonus = days[c.P.BonusCount++ % days.Count];
		c.P.GachaPoint += Master.Int(bonus, "gacha_point");
		Grant(c, Master.Int(bonus, "item_set_id"));
		return Ok(new JsonObject { ["gacha_point"] = Master.Int(bonus, "gacha_point"), ["item_set_id"] = Master.Int(bonus, "item_set_id"),
			["bonus_count"] = c.P.BonusCount });
	}

	/// <summary>A code of the server's serial_code list, once per player; 400 otherwise.</summary>
	static Reply SerialCode(Call c)
	{
		string code = c.F("serial_code").Trim();
		JsonObject row = c.S.Master.Rule("serial_code").FirstOrDefault(r => Master.Str(r, "code") == code);
		if (row == null || !c.P.Serials.Add(code))
		{
			return Error(400, "Bad Request");
		}
		c.P.GachaPoint += Master.Int(row, "gacha_point");
		Grant(c, Master.Int(row, "item_set_id"));
		return Ok(new JsonObject { ["gacha_point"] = Master.Int(row, "gacha_point"), ["item_set_id"] = Master.Int(row, "item_set_id") });
	}

	/// <summary>Credits a purchase item's GT once per store order id. err_code: 1 already paid, 2 bad receipt or product.</summary>
	static Reply PurchaseVerify(Call c)
	{
		string receipt = c.F("receipt_id");
		JsonObject product = c.S.Master.Rows("purchaseitem").FirstOrDefault(r => Master.Str(r, "product_id") == c.F("product_id")
			&& Master.Str(r, "paysys") == c.F("paysys") && InPeriod(Master.Long(r, "start_date"), Master.Long(r, "end_date")));
		int err = product == null || receipt == "" ? 2 : c.S.Receipts.Contains(receipt) ? 1 : 0;
		if (err == 0)
		{
			c.S.Receipts.Add(receipt);
			c.P.Money += Master.Int(product, "money");
		}
		Reply r = err == 0 ? Ok(new JsonObject { ["money"] = c.P.Money })
			: No(err == 1 ? "already paid" : "bad receipt", new JsonObject { ["money"] = c.P.Money });
		r.Body["err_code"] = err;
		return r;
	}

	// ---- helpers

	static CharacterState Character(PlayerState p, int id)
	{
		CharacterState ch;
		return p.Characters.TryGetValue(id, out ch) && ch.Unlocked > 0 ? ch : null;
	}

	/// <summary>An owned item (count above 0) of the given item_type, or 0.</summary>
	static int OwnedItem(Call c, string type)
	{
		return c.P.Items.Where(i => i.Value > 0 && Master.Str(c.S.Master.Row("item", i.Key), "item_type") == type)
			.Select(i => i.Key).DefaultIfEmpty(0).First();
	}

	static IEnumerable<JsonObject> SetItems(Call c, int setId)
	{
		return c.S.Master.Rows("itemsetvalue").Where(v => Master.Int(v, "set_id") == setId);
	}

	static bool OverLimit(Call c, JsonObject value)
	{
		int id = Master.Int(value, "item_id"), limit = Master.Int(c.S.Master.Row("item", id), "item_limit"), owned;
		c.P.Items.TryGetValue(id, out owned);
		return limit > 0 && owned + Master.Int(value, "item_num") > limit;
	}

	/// <summary>Gives an item set: cut items unlock their cut, "memory" items raise the memory limit, the rest go to the items.</summary>
	static void Grant(Call c, int setId)
	{
		foreach (JsonObject value in SetItems(c, setId))
		{
			int id = Master.Int(value, "item_id"), num = Master.Int(value, "item_num"), owned;
			JsonObject item = c.S.Master.Row("item", id);
			if (Master.Str(item, "item_type").Contains("cut"))
			{
				c.P.Cuts.TryAdd(Master.Int(item, "item_value"), 1);
			}
			else if (Master.Str(item, "item_type") == "memory")
			{
				c.P.MemoryLimit += num;
			}
			else
			{
				c.P.Items.TryGetValue(id, out owned);
				c.P.Items[id] = owned + num;
			}
		}
	}

	static bool InPeriod(long start, long end) { return start <= Now && Now <= end; }

	/// <summary>A row picked at random, weighted by its rate.</summary>
	static JsonObject Pick(List<JsonObject> rows)
	{
		int total = rows.Sum(r => Math.Max(0, Master.Int(r, "rate")));
		if (total == 0)
		{
			return rows[Random.Shared.Next(rows.Count)];
		}
		int n = Random.Shared.Next(total);
		foreach (JsonObject row in rows)
		{
			n -= Math.Max(0, Master.Int(row, "rate"));
			if (n < 0) return row;
		}
		return rows[rows.Count - 1];
	}

	/// <summary>A number the client sent, as text or as a JSON number.</summary>
	static int Num(JsonNode n)
	{
		double v;
		return n != null && double.TryParse(n.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? (int)v : 0;
	}

	static void RemoveWhere(SortedDictionary<int, JsonObject> photos, Func<JsonObject, bool> match)
	{
		foreach (int key in photos.Where(p => match(p.Value)).Select(p => p.Key).ToList())
		{
			photos.Remove(key);
		}
	}
}
