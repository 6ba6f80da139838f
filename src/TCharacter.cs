/*
 * Wraps one row of the player's character data as a DataModel, reading and writing fields by key
 * name. It links each row to master data for the character, its unlocked cuts, its photos and its
 * intimacy levels. Static helpers search the UserDataManager character list.
 */
using System;
using System.Collections.Generic;
using Extensions;
using Serializer = Extensions.Serializer;

public class TCharacter : DataModel
{

    #region subclass

    public enum Key
    {
        character_id,
        intimacy_point,
        intimacy_level,
        photo_point,
        unlocked
    }

    #endregion

    #region static

    public static List<int> UnlockedCharacterIds
    {
        get
        {
            // Collects ids, in list order, of every character whose Unlocked value is above zero;
            // reading each value may also mark character 1 as unlocked.
            List<int> results = new List<int>();
            foreach (TCharacter character in SingletonMonoBehaviour<UserDataManager>.Instance.Character)
            {
                if (character._UnLocked)
                {
                    results.Add(character.CharacterId);
                }
            }
            return results;
        }
    }

    public static TCharacter Get(int id)
    {
        return Find(obj => obj.CharacterId == id);
    }

    public static TCharacter Find(Predicate<TCharacter> match)
    {
        return SingletonMonoBehaviour<UserDataManager>.Instance.Character.Find(match);
    }

    public static List<TCharacter> FindAll(Predicate<TCharacter> match)
    {
        return SingletonMonoBehaviour<UserDataManager>.Instance.Character.FindAll(match);
    }

    #endregion


    public TCharacter()
    {

    }

    public TCharacter(Dictionary<string, object> data) : base(data)
    {

    }


    #region property

    //	CharacterID
    public int CharacterId
    {
        get
        {
            return GetInt(Key.character_id.ToString(), 0);
        }
        set
        {
            this.Data[Key.character_id.ToString()] = value;
        }
    }

    //	IntimacyPoint
    public int IntimacyPoint
    {
        get
        {
            return GetInt(Key.intimacy_point.ToString(), 0);
        }
        set
        {
            this.Data[Key.intimacy_point.ToString()] = value;
        }
    }

    //	IntimacyLevel
    public int IntimacyLevel
    {
        get
        {
            // Defaults to 1, unlike the other counters, which default to 0.
            return GetInt(Key.intimacy_level.ToString(), 1);
        }
        set
        {
            this.Data[Key.intimacy_level.ToString()] = value;
        }
    }

    //	PhotoPoint
    public int PhotoPoint
    {
        get
        {
            return GetInt(Key.photo_point.ToString(), 0);
        }
        set
        {
            this.Data[Key.photo_point.ToString()] = value;
        }
    }

    //	Unlocked Bool
    public bool _UnLocked
    {
        get { return this.Unlocked > 0; }
    }

    //	Unlocked
    public int Unlocked
    {
        get
        {
            // Reading this for character 1 with a stored 0 or no value writes 1 into Data, so that
            // character counts as unlocked unless some other nonzero value was stored; other
            // characters return the stored value.
            if (this.CharacterId == 1 && GetInt(Key.unlocked.ToString(), 0) == 0)
            {
                this.Data[Key.unlocked.ToString()] = 1;
            }

            return GetInt(Key.unlocked.ToString(), 0);
        }
        set
        {
            this.Data[Key.unlocked.ToString()] = value;
        }
    }

    //	MasterData
    public MCharacter Master
    {
        get
        {
            return SingletonMonoBehaviour<MasterDataManager>.Instance.Character.Find(obj => obj.Id == this.CharacterId);
        }
    }

    //	解放済み 通常カット
    public int UnlockedNormalCutCount
    {
        get
        {
            return MCut.FindAll(obj => obj.Situation.CharacterId == Master.Id
                && obj.IsUnlocked
                && obj.IsNormal
                && !obj.IsGeneral
            ).Count;
        }
    }

    //	解放済み 特殊カット（ＥＸ・おまけ）
    public int UnlockedSpecialCutCount
    {
        get
        {
            // Counts unlocked non-normal cuts, excluding general ones; this and
            // UnlockedNormalCutCount both leave out general cuts, which UnlockedCutCount includes.
            return MCut.FindAll(obj => obj.Situation.CharacterId == Master.Id
                && obj.IsUnlocked
                && !obj.IsNormal
                && !obj.IsGeneral
            ).Count;
        }
    }

    public int UnlockedCutCount
    {
        get
        {
            return MCut.FindAll(obj => obj.Situation.CharacterId == Master.Id
                && obj.IsUnlocked
            ).Count;
        }
    }

    public int PhotoCount
    {
        get
        {
            return SingletonMonoBehaviour<UserDataManager>.Instance.Photo.FindAll(obj => obj.CharacterId == CharacterId).Count;
        }
    }

    public bool IsMaxLevel
    {
        get
        {
            // True when no intimacy level master row has a level above the current one.
            return MIntimacyLevel.Find(obj => obj.IntimacyLevel > IntimacyLevel) == null;
        }
    }

    #endregion
}
