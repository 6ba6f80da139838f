/*
 * Holds one login bonus entry as a DataModel: the item set it grants and a stored flag for whether
 * it was received, plus a lookup of the matching MItemSet master.
 */
using System.Collections.Generic;

public class TLoginBonus : DataModel
{
    #region subclass

    public enum Key
    {
        item_set_id,
        is_get
    }

    #endregion
	public TLoginBonus()
	{

	}

	public TLoginBonus(Dictionary<string, object> data) : base(data)
	{
		
	}

	#region property

	//	ItemSetID
	public int ItemSetId
	{
		get
		{
			return GetInt (Key.item_set_id.ToString(), 0);
		}
		set
		{
			this.Data[ Key.item_set_id.ToString() ] = value;
		}
	}

	//	IsGet
	public int IsGet
	{
		get
		{
			return GetInt (Key.is_get.ToString(), 0);
		}
		set
		{
			this.Data[ Key.is_get.ToString() ] = value;
		}
	}

	//	IsGetOK
	public bool IsGetOK
	{
		get
		{
			// Any positive stored value counts as received; 0, the default when the key is
			// missing, and negative values do not.
			return this.IsGet > 0;
		}
	}



	//	ItemSetMaster
	public MItemSet ItemSetMaster
	{
		get
		{
			return MItemSet.Find(obj => obj.Id == this.ItemSetId);
		}
	}

	#endregion
}
