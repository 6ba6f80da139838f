/*
 * Wraps one item row of the player's data as a DataModel and offers static shortcuts that find
 * items in UserDataManager by the ItemType of their MItem master.
 */
using System.Collections.Generic;

public class TItem : DataModel
{

    #region subclass

    public enum Key
    {
        item_id,
        item_num
    }

    #endregion

    #region static

    public static TItem PublicItem
    {
        get
        {
            // Returns the first item whose master type is public; the Num shortcuts return 0 when
            // no matching item is found.
            return SingletonMonoBehaviour<UserDataManager>.Instance.Items.Find(obj => obj.Master.ItemType == "public");
        }
    }

    public static int PublicItemNum
    {
        get
        {
            TItem item = PublicItem;
            return (item == null) ? 0 : item.ItemNum;
        }
    }

    public static TItem RecoveryItem
    {
        get
        {
            return SingletonMonoBehaviour<UserDataManager>.Instance.Items.Find(obj => obj.Master.ItemType == "stamina_recover");
        }
    }

    public static int RecoveryItemNum
    {
        get
        {
            TItem item = RecoveryItem;
            return (item == null) ? 0 : item.ItemNum;
        }
    }

    public static int MemoryItemNum
    {
        get
        {
            TItem item = SingletonMonoBehaviour<UserDataManager>.Instance.Items.Find(obj => obj.Master.ItemType == "extend_memory");
            return (item == null) ? 0 : item.ItemNum;
        }
    }

    public static int PresentItemNum
    {
        get
        {
            int result = 0;
            // Sums the counts of every present-type item with a positive count, so several present
            // items add up; for example counts 2 and 3 give 5.
            List<TItem> targets = SingletonMonoBehaviour<UserDataManager>.Instance.Items.FindAll(obj => obj.Master.ItemType == "present" && obj.ItemNum > 0);
            foreach (TItem item in targets)
            {
                result += item.ItemNum;
            }
            return result;
        }
    }

    #endregion

    public TItem()
    {

    }

    public TItem(Dictionary<string, object> data) : base(data)
    {
        
    }

    #region property

    //	ItemID
    public int ItemId
    {
        get { return GetInt (TItem.Key.item_id.ToString(), 0);}
        set { this.Data[ TItem.Key.item_id.ToString() ] = value;}
    }

    //	ItemNum
    public int ItemNum
    {
        get { return GetInt (TItem.Key.item_num.ToString(), 0);}
        set { this.Data[ TItem.Key.item_num.ToString() ] = value;}
    }

    //	MasterData
    public MItem Master
    {
        get
        {
            // Looks up the MItem master row whose Id equals ItemId on every read.
            return MItem.Find(obj => obj.Id == this.ItemId);
        }
    }

    #endregion
}
