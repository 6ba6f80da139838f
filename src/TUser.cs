/*
 * Holds the player's profile and settings as one DataModel dictionary, each Key entry behind a
 * typed property with its own default. UserDataManager stores it under its user key and persists
 * it on Save. Two members do more than read or write their entry: the Uuid getter stores a
 * generated value on first access, and the LoginBonus setter also appends a login bonus record to
 * UserDataManager.
 */
using System.Collections.Generic;

public class TUser : DataModel
{
    public enum Key
    {
        player_id,
        uuid,
        player_name,
        login_token,
        push_token,
        tutorial_flg,
        memory_limit,
        play_point,
        money,
        gacha_point,
        banned,
        bgm_on,
        sound_on,
        voice_on,
        login_bonus,
        save_point,
        twitter_access_token,
        twitter_access_token_secret,
        fan_photo_id,
        tweet_id,
        tweet_date,
        reward_cpi
    }

    public TUser() : base()
    {
    }

    public TUser(Dictionary<string, object> data) : base(data)
    {
    }

    public int PlayerId
    {
        get { return GetInt(Key.player_id.ToString(), 0); }
        set { Data[Key.player_id.ToString()] = value; }
    }

    /// <summary>
    /// Reading Uuid when none is stored generates one with Binding.GetUUID and keeps it in Data, so
    /// later reads return that same value and the next Save persists it.
    /// </summary>
    public string Uuid
    {
        get
        {
            if (!Data.ContainsKey(Key.uuid.ToString()))
            {
                Data[Key.uuid.ToString()] = Binding.GetUUID();
            }

            return GetString(Key.uuid.ToString(), string.Empty);
        }
        set { Data[Key.uuid.ToString()] = value; }
    }

    public string PlayerName
    {
        get { return GetString(Key.player_name.ToString(), string.Empty); }
        set { Data[Key.player_name.ToString()] = value; }
    }

    public string LoginToken
    {
        get { return GetString(Key.login_token.ToString(), string.Empty); }
        set { Data[Key.login_token.ToString()] = value; }
    }

    public string PushToken
    {
        get { return GetString(Key.push_token.ToString(), string.Empty); }
        set { Data[Key.push_token.ToString()] = value; }
    }

    /// <summary>
    /// 0以下:チュートリアルフラグOFF
    /// 1以上:チュートリアルフラグON
    /// </summary>
    public int TutorialFlg
    {
        get { return GetInt(Key.tutorial_flg.ToString(), 0); }
        set { Data[Key.tutorial_flg.ToString()] = value; }
    }

    public int MemoryLimit 
    {
        get { return GetInt(Key.memory_limit.ToString(), 8); }
        set { Data[Key.memory_limit.ToString()] = value; }
    }

    /// <summary>
    /// The base limit plus TItem.MemoryItemNum; with no memory_limit stored the base limit is 8.
    /// </summary>
    public int MemoryLimitPlus
    {
        get
        {
            return MemoryLimit + TItem.MemoryItemNum;
        }
    }

    /// <summary>
    /// A missing play_point reads as 100.
    /// </summary>
    public int PlayPoint
    {
        get { return GetInt(Key.play_point.ToString(), 100); }
        set
        {
            Data[Key.play_point.ToString()] = value;
        }
    }

    public int Money
    {
        get { return GetInt(Key.money.ToString(), 0); }
        set { Data[Key.money.ToString()] = value; }
    }

    public int GachaPoint
    {
        get { return GetInt(Key.gacha_point.ToString(), 0); }
        set { Data[Key.gacha_point.ToString()] = value; }
    }

    public int Banned
    {
        get { return GetInt(Key.banned.ToString(), 0); }
        set { Data[Key.banned.ToString()] = value; }
    }

    /// <summary>
    /// Stored as a float level. BGM, Sound and Voice are true only while the matching level is
    /// above 0, so with nothing stored all three are true, from defaults of 0.4, 0.4 and 1.0.
    /// </summary>
    public float BgmOn
    {
        get { return GetFloat(Key.bgm_on.ToString(), 0.4f); }
        set { Data[Key.bgm_on.ToString()] = value; }
    }

    public bool BGM
    {
        get { return BgmOn > 0; }
    }

    public float SoundOn
    {
        get { return GetFloat(Key.sound_on.ToString(), 0.4f); }
        set { Data[Key.sound_on.ToString()] = value; }
    }

    public bool Sound
    {
        get { return SoundOn > 0; }
    }

    public float VoiceOn
    {
        get { return GetFloat(Key.voice_on.ToString(), 1.0f); }
        set { Data[Key.voice_on.ToString()] = value; }
    }

    public bool Voice
    {
        get { return VoiceOn > 0; }
    }

    public int SavePoint
    {
        get { return GetInt(Key.save_point.ToString(), 1); }
        set { Data[Key.save_point.ToString()] = value; }
    }

    /// <summary>
    /// Setting a positive value stores it and also appends a new TLoginBonus with that item_set_id
    /// and is_get 0 to UserDataManager.LoginBonus. Setting the same positive value twice appends
    /// two records, while 0 or less only stores the value.
    /// </summary>
    public int LoginBonus
    {
        get { return GetInt(Key.login_bonus.ToString(), 0); }
        set 
        { 
            Data[Key.login_bonus.ToString()] = value;
            if (value > 0)
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                data[TLoginBonus.Key.item_set_id.ToString()] = value;
                data[TLoginBonus.Key.is_get.ToString()] = 0;
                UserDataManager.Instance.LoginBonus.Add(new TLoginBonus(data));
            }
        }
    }

    public string TwitterAccessToken
    {
        get { return GetString(Key.twitter_access_token.ToString(), string.Empty); }
        set { Data[Key.twitter_access_token.ToString()] = value; }
    }

    public string TwitterAccessTokenSecret
    {
        get { return GetString(Key.twitter_access_token_secret.ToString(), string.Empty); }
        set { Data[Key.twitter_access_token_secret.ToString()] = value; }
    }

    /// <summary>
    /// Kept as an untyped List&lt;object&gt;, the form the serializer returns; TweetId works the
    /// same way.
    /// </summary>
    public List<object> FanPhotoId
    {
        get { return GetList(Key.fan_photo_id.ToString()); }
        set { Data[Key.fan_photo_id.ToString()] = value; }
    }

    public List<object> TweetId
    {
        get { return GetList(Key.tweet_id.ToString()); }
        set { Data[Key.tweet_id.ToString()] = value; }
    }

    public int RewardCPI
    {
        get { return GetInt(Key.reward_cpi.ToString(), 0); }
        set { Data[Key.reward_cpi.ToString()] = value; }
    }

    /// <summary>
    /// Joins the name, a literal "b" and the id with no separators, so name "abc" with id 42 gives
    /// "abcb42", and an empty name gives "b42".
    /// </summary>
    public string InquiryId { get { return PlayerName + "b" + PlayerId; } }

}
