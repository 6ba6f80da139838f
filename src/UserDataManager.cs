/*
 * Keeps all of the player's saved data in one dictionary keyed by Key names, loaded from
 * EncryptPrefs in Awake and written back on Save. Each accessor creates a default on first read
 * when its entry is absent. Load replaces entries wholesale, so a list reference taken before Load
 * no longer matches what the accessor returns. User and DB hold single DataModel objects; the rest
 * are lists of models or ints, which Clear and TutorialInit reset in place.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class UserDataManager : SingletonMonoBehaviour<UserDataManager>
{
    private enum DataType
    {
        SINGLE,
        LIST,
    }

    public enum Key
    {
        user,
        db,
        character,
        photo,
        items,
        unlocked_cuts,
        played_cut,
        login_bonus,
        report_ids,
    }

    /// <summary>
    /// These fields only cache the last value an accessor returned; every accessor reads data
    /// again, and data is what Save writes.
    /// </summary>
    private TUser user;
    private TDB db;
    private List<TCharacter> character;
    private List<TPhoto> photo;
    private List<TItem> items;
    private List<TUnlockedCut> unlockedCut;
    private List<int> playedCut;
    private List<int> repoteIds;
    private List<TLoginBonus> loginBonus;

    private Dictionary<string, object> data = new Dictionary<string, object>();

    /// <summary>
    /// Loading happens in Awake, so code reading the singleton after it has woken sees the stored
    /// values.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        Load();
    }

    /// <summary>
    /// Character Photo アイテムデータ削除
    /// </summary>
    public void TutorialInit()
    {
        if (data.ContainsKey(Key.character.ToString()))
        {
            data.Remove(Key.character.ToString());
        }

        if (data.ContainsKey(Key.items.ToString()))
        {
            data.Remove(Key.items.ToString());
        }

        if (data.ContainsKey(Key.unlocked_cuts.ToString()))
        {
            data.Remove(Key.unlocked_cuts.ToString());
        }

        // Reading the accessors rebuilds the removed entries with their defaults. i ends as the
        // UnlockedCut count, which is 0 right after that rebuild.
        var i = Character.Count; 
        i = Items.Count;
        i = UnlockedCut.Count;

        if (i == 0)
            Debug.Log("TutorialInit:Finish");

        // Photo is emptied in place rather than removed, so lists obtained earlier see the change;
        // nothing here calls Save.
        Photo.Clear();
    }

    public TUser User
    {
        get
        {
            if (!data.ContainsKey(Key.user.ToString()))
            {
                data[Key.user.ToString()] = new TUser();
            }
            user = data[Key.user.ToString()] as TUser;
            return user;
        }
    }
    
    public TDB DB
    {
        get
        {
            if (!data.ContainsKey(Key.db.ToString()))
            {
                data[Key.db.ToString()] = new TDB();
            }
            db = data[Key.db.ToString()] as TDB;
            return db;
        }
    }

    /// <summary>
    /// With nothing stored, the list starts with character 1, unlocked at intimacy level 1.
    /// </summary>
    public List<TCharacter> Character
    {
        get
        {
            if (!data.ContainsKey(Key.character.ToString()))
            {
                List<TCharacter> list = new List<TCharacter>();

                TCharacter character = new TCharacter();
                character.CharacterId = 1;
                character.IntimacyLevel = 1;
                character.Unlocked = 1;
                list.Add(character);

                data[Key.character.ToString()] = list;
            }
            character = data[Key.character.ToString()] as List<TCharacter>;
            return character;
        }
    }

    public List<TPhoto> Photo
    {
        get
        {
            if (!data.ContainsKey(Key.photo.ToString()))
            {
                data[Key.photo.ToString()] = new List<TPhoto>();
            }
            photo = data[Key.photo.ToString()] as List<TPhoto>;
            return photo;
        }
        set { data[Key.photo.ToString()] = value; }
    }

    public List<TItem> Items
    {
        get
        {
            if (!data.ContainsKey(Key.items.ToString()))
            {
                List<TItem> list = new List<TItem>();
                data[Key.items.ToString()] = list;
            }
            items = data[Key.items.ToString()] as List<TItem>;
            return items;
        }
    }

    public List<TUnlockedCut> UnlockedCut
    {
        get
        {
            if (!data.ContainsKey(Key.unlocked_cuts.ToString()))
            {
                List<TUnlockedCut> list = new List<TUnlockedCut>();
                data[Key.unlocked_cuts.ToString()] = list;
            }
            return data[Key.unlocked_cuts.ToString()] as List<TUnlockedCut>;
        }
    }

    /// <summary>
    /// The default list already contains TutorialManager.CUT_ID, so that cut counts as played
    /// before any save exists.
    /// </summary>
    public List<int> PlayedCut
    {
        get
        {
            if (!data.ContainsKey(Key.played_cut.ToString()))
            {
                List<int> list = new List<int>();
                list.Add(TutorialManager.CUT_ID);
                data[Key.played_cut.ToString()] = list;
            }
            return data[Key.played_cut.ToString()] as List<int>;
        }
    }

    public List<TLoginBonus> LoginBonus
    {
        get
        {
            if (!data.ContainsKey(Key.login_bonus.ToString()))
            {
                data[Key.login_bonus.ToString()] = new List<TLoginBonus>();
            }
            loginBonus = data[Key.login_bonus.ToString()] as List<TLoginBonus>;
            return loginBonus;
        }
    }

    public List<int> ReportIds
    {
        get
        {
            if (!data.ContainsKey(Key.report_ids.ToString()))
            {
                List<int> list = new List<int>();
                data[Key.report_ids.ToString()] = list;
            }
            return data[Key.report_ids.ToString()] as List<int>;
        }
    }

    /// <summary>
    /// Writes only keys present in data, serialized by Serializer under the key's name. An entry
    /// that was never loaded or accessed leaves any earlier stored value untouched.
    /// </summary>
    public void Save()
    {
        foreach (Key key in Enum.GetValues(typeof(Key)))
        {
            if (data.ContainsKey(key.ToString()))
            {
                EncryptPrefs.Set(key.ToString(), Serializer.Serialize(data[key.ToString()]));
            }
        }
    }

    /// <summary>
    /// played_cut and report_ids go through LoadInt, which fills the list the accessor returns and
    /// so creates its default first. Every other key is replaced by Load&lt;T&gt; only when stored
    /// text exists.
    /// </summary>
    public void Load()
    {
        Load<TUser>(Key.user);
        Load<TDB>(Key.db);
        Load<TCharacter>(Key.character);
        Load<TPhoto>(Key.photo);
        Load<TItem>(Key.items);
        Load<TUnlockedCut>(Key.unlocked_cuts);
        LoadInt(Key.played_cut, PlayedCut);
        LoadInt(Key.report_ids, ReportIds);
        Load<TLoginBonus>(Key.login_bonus);
    }

    /// <summary>
    /// Each stored element is converted with int.Parse on its string form, so an element that is
    /// not an integer throws FormatException. A stored value that does not deserialize to a list
    /// leaves the current list unchanged.
    /// </summary>
    private void LoadInt(Key key, List<int> list)
    {
        string json = GetJson(key);
        if (string.IsNullOrEmpty(json))
        {
            return;
        }

        List<object> ds = Serializer.Deserialize(json) as List<object>;
        if (ds != null)
        {
            list.Clear();
            foreach (var d in ds)
            {
                list.Add(int.Parse(d.ToString()));
            }
        }
    }

    /// <summary>
    /// A missing or empty stored string leaves the current entry, or its lazy default, in place.
    /// For a SINGLE key a result that is not a dictionary is ignored; for a LIST key a result that
    /// is not a list returns without changing anything.
    /// </summary>
    private void Load<T>(Key key) where T : DataModel, new()
    {
        string json = GetJson(key);
        if (string.IsNullOrEmpty(json))
        {
            return;
        }

        DataType type = GetDataType(key);

        if (type == DataType.SINGLE)
        {
            Dictionary<string, object> d = Serializer.Deserialize(json) as Dictionary<string, object>;
            if (d != null)
            {
                T dataModel = new T();
                dataModel.Data = d;
                data[key.ToString()] = dataModel;
            }
        }
        else if(type == DataType.LIST)
        {
            List<T> list = new List<T>();
            List<object> ds = Serializer.Deserialize(json) as List<object>;
            if (ds == null)
            {
                return;
            }
            foreach (var d in ds)
            {
                // An entry that is not a dictionary is skipped.
                Dictionary<string, object> v = d as Dictionary<string, object>;
                if (v != null) 
                {
                    T dataModel = new T();
                    dataModel.Data = v;
                    list.Add(dataModel);
                }
            }
            data[key.ToString()] = list;
        }
    }

    private string GetJson(Key key)
    {
        return EncryptPrefs.GetString(key.ToString(), string.Empty);
    }

    /// <summary>
    /// Only user and db are single objects; every other key reports LIST, including the int lists,
    /// which Load routes to LoadInt instead.
    /// </summary>
    private DataType GetDataType(Key key)
    {
        switch (key)
        {
            case Key.user:
            case Key.db:
                return DataType.SINGLE;
            default:
                return DataType.LIST;
        }
    }

    /// <summary>
    /// Empties only the matching list, in place; any other PlayerDatas value does nothing.
    /// </summary>
    public void Clear(APIManager.PlayerDatas dataType)
    {
        switch (dataType)
        {
            case APIManager.PlayerDatas.CHARACTER:
                Character.Clear();
                break;
            case APIManager.PlayerDatas.CUT_UNLOCK:
                UnlockedCut.Clear();
                break;
            case APIManager.PlayerDatas.ITEM:
                Items.Clear();
                break;
            case APIManager.PlayerDatas.PLAYER_PHOTO:
                Photo.Clear();
                break;
        }
    }
}
