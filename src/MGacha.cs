/*
 * Holds one gacha record and derives the resource names, display text and item lists a gacha
 * screen works with. Rows load through GetSelectQuery and SetQuery like the other MData types. The
 * gacha_color and gacha_image values are only strings spliced into resource names. Pattern,
 * GachaItem, CutItem and Cuts search the MGachaPattern, MGachaItem and MCut collections by this Id
 * each time they are read. IsGachaEnable and ReturnGachaPoint build on GachaItem and CutItem, so
 * the platform filter from MGachaItem.IsPlatformEnable applies to them too.
 */
using System;
using System.Collections.Generic;

public class MGacha : MData
{
    public enum Key
    {
        id,
        start_date,
        end_date,
        day,
        gacha_text,
        gacha_image,
        gacha_color,
        price,
        gacha_point,
        is_certain,
        connect_gacha_id
    }

    /// <summary>
    /// GetTitle appends these member names verbatim, so renaming w or c changes the resource name
    /// it builds.
    /// </summary>
    public enum GachaTitleColor
    {
        w,  //白
        c   //黒
    }

    public MGacha() { }
    public MGacha(Dictionary<string, object> data) : base(data) { }
    public MGacha(SQLiteQuery qr) : base(qr) { }

    public static MGacha Find(Predicate<MGacha> match)
    {
        return MasterDataManager.Instance.Gacha.Find(match);
    }

    public static List<MGacha> FindAll(Predicate<MGacha> match)
    {
        return MasterDataManager.Instance.Gacha.FindAll(match);
    }

    public static void RemoveAll(Predicate<MGacha> match)
    {
        MasterDataManager.Instance.Gacha.RemoveAll(match);
    }

    public static string GetSelectQuery(MasterDataManager.Table table)
    {
        string query = "SELECT ";
        List<Key> list = new List<Key>();
        foreach (Key item in Enum.GetValues(typeof(Key)))
        {
            list.Add(item);
        }
        for (int i = 0; i < list.Count; i++)
        {
            query += "`" + list[i].ToString() + "`";
            query += (i == list.Count - 1) ? " " : ", ";
        }
        query += "FROM " + table.ToString() + ";";
        return query;
    }

    /// <summary>
    /// Values are assigned by key name, so this order need not follow Key; reading gacha_color
    /// before gacha_image has no effect on the result.
    /// </summary>
    public override void SetQuery(SQLiteQuery qr)
    {
        Id = GetInt(qr, Key.id.ToString());
        StartDate = GetInt(qr, Key.start_date.ToString());
        EndDate = GetInt(qr, Key.end_date.ToString());
        Day = GetInt(qr, Key.day.ToString());
        GachaText = GetString(qr, Key.gacha_text.ToString());
        GachaColor = GetString(qr, Key.gacha_color.ToString());
        GachaImage = GetString(qr, Key.gacha_image.ToString());
        Price = GetInt(qr, Key.price.ToString());
        GachaPoint = GetInt(qr, Key.gacha_point.ToString());
        IsCertain = GetInt(qr, Key.is_certain.ToString());
        ConnectGachaId = GetInt(qr, Key.connect_gacha_id.ToString());
    }

    public int Id
    {
        get { return GetInt(Key.id.ToString()); }
        set { this.Data[Key.id.ToString()] = value; }
    }

    public int StartDate
    {
        get { return GetInt(Key.start_date.ToString()); }
        set { this.Data[Key.start_date.ToString()] = value; }
    }

    public int EndDate
    {
        get { return GetInt(Key.end_date.ToString()); }
        set { this.Data[Key.end_date.ToString()] = value; }
    }

    public int Day
    {
        // Unlike every other property here, this passes -1 as the second argument to the key-only
        // GetInt. The value then goes to IsPeriod as its third argument.
        get { return GetInt(Key.day.ToString(), -1); }
        set { this.Data[Key.day.ToString()] = value; }
    }

    public string GachaText
    {
        get { return GetString(Key.gacha_text.ToString()); }
        set { this.Data[Key.gacha_text.ToString()] = value; }
    }

    public string GachaImage
    {
        get { return GetString(Key.gacha_image.ToString()); }
        set { this.Data[Key.gacha_image.ToString()] = value; }
    }

    public string GachaColor
    {
        get { return GetString(Key.gacha_color.ToString()); }
        set { this.Data[Key.gacha_color.ToString()] = value; }
    }
    
    public int Price
    {
        get { return GetInt(Key.price.ToString()); }
        set { this.Data[Key.price.ToString()] = value; }
    }

    public int GachaPoint
    {
        get { return GetInt(Key.gacha_point.ToString()); }
        set { this.Data[Key.gacha_point.ToString()] = value; }
    }

    public int IsCertain
    {
        get { return GetInt(Key.is_certain.ToString()); }
        set { this.Data[Key.is_certain.ToString()] = value; }
    }

    public int ConnectGachaId
    {
        get { return GetInt(Key.connect_gacha_id.ToString()); }
        set { this.Data[Key.connect_gacha_id.ToString()] = value; }
    }

    /// <summary>
    /// 詳細ガチャの描画に使用するラインカラー
    /// </summary>
    public string LineColor
    {
        get
        {
            // Splices the stored color code into a resource name: code w gives color_w_line, and
            // BrockColor below builds color_w_block the same way.
            return "color_" + GachaColor + "_line";
        }
    }

    /// <summary>
    /// ガチャ一覧の背景
    /// </summary>
    public string BrockColor
    {
        get
        {
            return "color_" + GachaColor + "_block";
        }
    }

    /// <summary>
    /// 必要ポイントの描画テキスト
    /// </summary>
    public string NeedPointString
    {
        get
        {
            // Price 300 with GachaPoint 10 yields 1回 300GT or 10ガチャポイント.
            return "1回 " + Price +  "GT or " + GachaPoint + "ガチャポイント";
        }
    }

    /// <summary>
    /// ガチャタイトルを取得（黒・白どちらかを指定する）
    /// </summary>
    public string GetTitle(GachaTitleColor color)
    {
        // GachaImage summer with GachaTitleColor.c returns gacha_title_summer_c.
        return "gacha_title_" + GachaImage + "_" + color.ToString();
    }

    /// <summary>
    /// ガチャのアイテム一覧のパス
    /// </summary>
    public string ItemListPath
    {
        get
        {
            return "gacha_list_" + GachaImage;
        }
    }

    /// <summary>
    /// ガチャが今期間内かどうか
    /// </summary>
    public bool IsPeriod
    {
        get
        {
            return DateTimeManager.Instance.IsPeriod(StartDate, EndDate, Day);
        }
    }

    /// <summary>
    /// ガチャの排出パターンを取得
    /// </summary>
    public List<MGachaPattern> Pattern
    {
        get
        {
            return MGachaPattern.FindAll(obj => obj.GachaId == Id);
        }
    }

    public List<MGachaPattern> GetPattern(MGachaCategory.Category category)
    {
        // Compares CategoryId with the enum's numeric value, so Category.present matches rows with
        // category id 3.
        return MGachaPattern.FindAll(obj => obj.GachaId == Id && obj.CategoryId == (int)category);
    }

    /// <summary>
    /// ガチャを回した時に出る全アイテムを取得
    /// </summary>
    public List<MGachaItem> GachaItem
    {
        get
        {
            // Items that App.IsPlatformEnable rejects by os are left out here and in CutItem, so
            // they never count towards IsGachaEnable, Cuts or ReturnGachaPoint.
            return MGachaItem.FindAll(obj => obj.GachaId == Id && obj.IsPlatformEnable);
        }
    }

    public List<MGachaItem> CutItem
    {
        get
        {
            return MGachaItem.FindAll(obj => obj.GachaId == Id && obj.IsCut && obj.IsPlatformEnable);
        }
    }

    /// <summary>
    /// ガチャを回せるかどうか
    /// </summary>
    public bool IsGachaEnable
    {
        get
        {
            // Returns true at the first item that can still give something new: any non-cut item,
            // or a cut whose character is unlocked but which is not unlocked itself. One
            // already-unlocked cut plus one cut whose character is locked gives false, and so does
            // an empty list.
            foreach(MGachaItem item in GachaItem)
            {
                if (!item.IsCut)
                    return true;
                if (item.IsCharacterUnlocked && !item.IsCutUnlocked)
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// ガチャから抽選されうるCutsを取得
    /// </summary>
    public List<MCut> Cuts
    {
        get
        {
            List<MCut> cuts = new List<MCut>();
            foreach (var _item in CutItem)
            {
                // Cut items whose CutId has no matching MCut are skipped, so the result can be
                // shorter than CutItem.
                var cut = MCut.Find(obj => obj.Id == _item.CutId);
                if (cut != null)
                    cuts.Add(cut);
            }
            return cuts;
        }
    }

    /// <summary>
    /// ガチャポイント返却予想数を取得
    /// </summary>
    public int ReturnGachaPoint {
        get
        {
            // Uses only the first cut item's item set and searches CutItem twice. The matching
            // MItemSet must exist, because its GachaPoint is read directly. With no cut items the
            // result is 0.
            if (CutItem.Count > 0)
            {
                MItemSet set = MItemSet.Find(obj => obj.Id == CutItem[0].ItemSetId);
                return set.GachaPoint;
            }else
            {
                return 0;
            }
        }
    }
}
