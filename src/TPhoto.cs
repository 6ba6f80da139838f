/*
 * Wraps one saved photo record held in the DataModel dictionary, exposing each Key entry as a
 * typed property with a default used when the entry is missing. The texture members derive every
 * asset name from the photo's cut, its face settings and DkdkEffect. The cut is looked up by CutId
 * through MCut. They pass these names to TextureManager to load, check, locate or remove the
 * textures. The optional isSmall flag appends "_s" to the names that take it, so loading,
 * checking, listing and removal share one naming scheme. IsEmpty gates listing, loading and
 * removal, which do nothing for a photo without both a character and a cut.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class TPhoto : DataModel
{
    /// <summary>
    /// Member names are used verbatim through ToString() as the dictionary keys, so renaming a
    /// member changes which stored entry its property reads and writes.
    /// </summary>
    public enum Key
    {
        id,
        photo_id,
        character_id,
        cut_id,
        position_x,
        position_y,
        rotation,
        zoom_value,
        cheeks,
        sweat,
        eye,
        eye_anim,
        mouth,
        mouth_anim,
        created_at,
        updated_at,
        dkdk_level,
        dkdk_effect,
        effect_alpha,
        posted_at,
        point,
        latest_reword_point,
        favorite,
    }

    public TPhoto() : base()
    {
    }

    public TPhoto(Dictionary<string, object> data) : base(data)
    {
    }

    /// <summary>
    /// True only when every full-size texture this photo draws is loaded. That covers body, cheek
    /// when Cheeks is above 0, eye and mouth in the character store, and both burst effects in the
    /// photo-session store when DkdkEffect is above 0, followed by the cut background. It returns
    /// false at the first missing texture, so the background check decides the result only when
    /// everything before it passed.
    /// </summary>
    public bool LoadComplete
    {
        get
        {
            List<string> paths = new List<string>();

            paths.Add(Cut.Parts.GetPath(MParts.Parts.body, 0, 0));
            if (Cheeks > 0)
            {
                paths.Add(Cut.Parts.GetPath(MParts.Parts.cheek, 0, 0));
            }
            paths.Add(Cut.Parts.GetPath(MParts.Parts.eye, Eye, EyeAnim));
            paths.Add(Cut.Parts.GetPath(MParts.Parts.mouth, Mouth, MouthAnim));

            bool result = true;
            foreach (var path in paths)
            {
                result = TextureManager.Instance.IsLoadCharacter(path);

                if (!result)
                {
                    return false;
                }
            }

            if (DkdkEffect > 0)
            {
                if (!TextureManager.Instance.IsLoadPhotoSession(FrontEffectPath))
                {
                    return false;
                }

                if (!TextureManager.Instance.IsLoadPhotoSession(BackEffectPath))
                {
                    return false;
                }
            }

            result = TextureManager.Instance.IsLoadCut(Cut.BackgroundImage);

            return result;
        }
    }

    /// <summary>
    /// With isSmall false this defers to LoadComplete; otherwise it runs the same sequence of
    /// checks, with the "_s" suffix on the body, effect and background names.
    /// </summary>
    public bool IsLoadComplete(bool isSmall = false)
    {
        if (isSmall == false)
        {
            return LoadComplete;
        }
        else
        {
            string t = isSmall ? "_s" : string.Empty;

            List<string> paths = new List<string>();

            string body = Cut.Parts.GetPath(MParts.Parts.body, 0, 0) + t;
            paths.Add(body);
            if (Cheeks > 0)
            {
                paths.Add(Cut.Parts.GetPath(MParts.Parts.cheek, 0, 0));
            }
            paths.Add(Cut.Parts.GetPath(MParts.Parts.eye, Eye, EyeAnim));
            paths.Add(Cut.Parts.GetPath(MParts.Parts.mouth, Mouth, MouthAnim));

            bool result = true;
            foreach (var path in paths)
            {
                result = TextureManager.Instance.IsLoadCharacter(path);

                if (!result)
                {
                    return false;
                }
            }

            if (DkdkEffect > 0)
            {
                if (!TextureManager.Instance.IsLoadPhotoSession(FrontEffectPath + t))
                {
                    return false;
                }

                if (!TextureManager.Instance.IsLoadPhotoSession(BackEffectPath + t))
                {
                    return false;
                }
            }

            result = TextureManager.Instance.IsLoadCut(Cut.BackgroundImage + "_s");

            return result;
        }
    }

    public int Id
    {
        get { return GetInt(Key.id.ToString(), 0); }
        set { Data[Key.id.ToString()] = value; }
    }

    public int PhotoId
    {
        get { return GetInt(Key.photo_id.ToString(), 0); }
        set { Data[Key.photo_id.ToString()] = value; }
    }

    public int CharacterId
    {
        get { return GetInt(Key.character_id.ToString(), 0); }
        set { Data[Key.character_id.ToString()] = value; }
    }

    public int CutId
    {
        get { return GetInt(Key.cut_id.ToString(), 0); }
        set { Data[Key.cut_id.ToString()] = value; }
    }

    /// <summary>
    /// Missing layout values, including Rotation and ZoomValue, read as 0.0f.
    /// </summary>
    public float PositionX
    {
        get { return GetFloat(Key.position_x.ToString(), 0.0f); }
        set { Data[Key.position_x.ToString()] = value; }
    }

    public float PositionY
    {
        get { return GetFloat(Key.position_y.ToString(), 0.0f); }
        set { Data[Key.position_y.ToString()] = value; }
    }

    public float Rotation
    {
        get { return GetFloat(Key.rotation.ToString(), 0.0f); }
        set { Data[Key.rotation.ToString()] = value; }
    }

    public float ZoomValue
    {
        get { return GetFloat(Key.zoom_value.ToString(), 0.0f); }
        set { Data[Key.zoom_value.ToString()] = value; }
    }

    public int Cheeks
    {
        get { return GetInt(Key.cheeks.ToString(), 0); }
        set { Data[Key.cheeks.ToString()] = value; }
    }

    public int Sweat
    {
        get { return GetInt(Key.sweat.ToString(), 0); }
        set { Data[Key.sweat.ToString()] = value; }
    }

    public int Eye
    {
        get { return GetInt(Key.eye.ToString(), 0); }
        set { Data[Key.eye.ToString()] = value; }
    }

    public int EyeAnim
    {
        get { return GetInt(Key.eye_anim.ToString(), 0); }
        set { Data[Key.eye_anim.ToString()] = value; }
    }

    public int Mouth
    {
        get { return GetInt(Key.mouth.ToString(), 0); }
        set { Data[Key.mouth.ToString()] = value; }
    }

    public int MouthAnim
    {
        get { return GetInt(Key.mouth_anim.ToString(), 0); }
        set { Data[Key.mouth_anim.ToString()] = value; }
    }

    /// <summary>
    /// A missing created_at reads as the current DeviceTime, so an unsaved record reports the
    /// present moment until a value is stored.
    /// </summary>
    public int CreatedAt
    {
        get { return GetInt(Key.created_at.ToString(), DateTimeManager.Instance.DeviceTime); }
        set { Data[Key.created_at.ToString()] = value; }
    }

    /// <summary>
    /// Formats year/month/day with month and day zero-padded to two digits; _UpdatedAt does the
    /// same, and _PostedAt also appends hour and minute padded to two digits.
    /// </summary>
    public string _CreatedAt 
    {
        get
        {
            DateTime date = DateTimeManager.Instance.UnixTimeToDateTime(CreatedAt);
            string res = string.Format("{0}/{1:D2}/{2:D2}", date.Year, date.Month, date.Day);
            return res;
        }
    }

    public int UpdatedAt
    {
        get { return GetInt(Key.updated_at.ToString(), DateTimeManager.Instance.DeviceTime); }
        set { Data[Key.updated_at.ToString()] = value; }
    }

    public string _UpdatedAt
    {
        get
        {
            DateTime date = DateTimeManager.Instance.UnixTimeToDateTime(UpdatedAt);
            string res = string.Format("{0}/{1:D2}/{2:D2}", date.Year, date.Month, date.Day);
            return res;
        }
    }

    /// <summary>
    /// Defaults to 1 rather than 0 when the entry is missing.
    /// </summary>
    public int DkdkLevel
    {
        get { return GetInt(Key.dkdk_level.ToString(), 1); }
        set { Data[Key.dkdk_level.ToString()] = value; }
    }

    public int DkdkEffect
    {
        get { return GetInt(Key.dkdk_effect.ToString(), 0); }
        set { Data[Key.dkdk_effect.ToString()] = value; }
    }

    public float EffectAlpha
    {
        get { return GetFloat(Key.effect_alpha.ToString(), 0.0f); }
        set { Data[Key.effect_alpha.ToString()] = value; }
    }

    public int PostedAt
    {
        get { return GetInt(Key.posted_at.ToString(), 0); }
        set { Data[Key.posted_at.ToString()] = value; }
    }

    public string _PostedAt
    {
        get
        {
            DateTime date = DateTimeManager.Instance.UnixTimeToDateTime(PostedAt);
            string res = string.Format("{0}/{1:D2}/{2:D2} {3:00}:{4:00}", date.Year, date.Month, date.Day, date.Hour, date.Minute);
            return res;
        }
    }

    public int Point
    {
        get { return GetInt(Key.point.ToString(), 0); }
        set { Data[Key.point.ToString()] = value; }
    }

    public int LatestRewordPoint
    {
        get { return GetInt(Key.latest_reword_point.ToString(), 0); }
        set { Data[Key.latest_reword_point.ToString()] = value; }
    }

    /// <summary>
    /// Empty when DkdkEffect is 0 or negative. Otherwise the burst index is DkdkEffect itself,
    /// except when its last digit is 6, where it becomes DkdkEffect / 10 + 1. For example, 12 gives
    /// 12, while 16 gives 16 / 10 + 1 = 2.
    /// </summary>
    public string FrontEffectPath
    {
        get
        {
            if (DkdkEffect <= 0)
            {
                return string.Empty;
            }

            int n = DkdkEffect;
            if (DkdkEffect % 10 == 6)
            {
                n = (DkdkEffect / 10) + 1;
            }

            return UIBurst.GetPath(n);
        }
    }

    /// <summary>
    /// Pairs with FrontEffectPath: normally DkdkEffect + 1, so 12 gives 13. When the last digit is
    /// 6 it uses DkdkEffect itself, so 16 gives 16 while the front uses 2.
    /// </summary>
    public string BackEffectPath
    {
        get
        {
            if (DkdkEffect <= 0)
            {
                return string.Empty;
            }

            int n = DkdkEffect + 1;
            if (DkdkEffect % 10 == 6)
            {
                n = DkdkEffect;
            }

            return UIBurst.GetPath(n);
        }
    }

    public int Favorite
    {
        get { return GetInt(Key.favorite.ToString(), 0); }
        set { Data[Key.favorite.ToString()] = value; }
    }

    /// <summary>
    /// Any Favorite above 0 reads as true; setting stores exactly 1 or 0.
    /// </summary>
    public bool IsFavorite
    {
        get { return Favorite > 0; }
        set { Favorite = value ? 1 : 0; }
    }

    /// <summary>
    /// A record lacking character_id or cut_id reads 0 for it and therefore counts as empty.
    /// </summary>
    public bool IsEmpty { get { return CharacterId < 1 || CutId < 1; } }

    /// <summary>
    /// Returns full TextureManager paths in the order front effect, back effect, background, body,
    /// cheek, eye, mouth. The effects are left out when DkdkEffect is not positive, and the cheek
    /// when Cheeks is not positive. The "_s" suffix goes only on the effect, background and body
    /// names. An empty photo yields an empty list.
    /// </summary>
    public List<string> GetPath(bool isSmall = false)
    {
        if (IsEmpty)
        {
            return new List<string>();
        }

        List<string> paths = new List<string>();

        string t = isSmall ? "_s" : string.Empty;

        if (DkdkEffect > 0)
        {
            paths.Add(TextureManager.Instance.GetPathPhotoSession(FrontEffectPath + t));
            paths.Add(TextureManager.Instance.GetPathPhotoSession(BackEffectPath + t));
        }

        paths.Add(TextureManager.Instance.GetPathCut(Cut.BackgroundImage + t));

        string body = Cut.Parts.GetPath(MParts.Parts.body, 0, 0) + t;
        paths.Add(TextureManager.Instance.GetPathCharacter(body));
        if (Cheeks > 0)
        {
            paths.Add(TextureManager.Instance.GetPathCharacter(Cut.Parts.GetPath(MParts.Parts.cheek, 0, 0)));
        }
        paths.Add(TextureManager.Instance.GetPathCharacter(Cut.Parts.GetPath(MParts.Parts.eye, Eye, EyeAnim)));
        paths.Add(TextureManager.Instance.GetPathCharacter(Cut.Parts.GetPath(MParts.Parts.mouth, Mouth, MouthAnim)));

        return paths;
    }

    /// <summary>
    /// Requests the same textures GetPath lists. The effects, background and body go through
    /// TextureManager with the suffix. Cheek, eye and mouth go through Cut.Parts.LoadTexture, which
    /// takes part indices instead of names.
    /// </summary>
    public void LoadTexture(bool isSmall = false)
    {
        if (IsEmpty)
        {
            return;
        }

        string t = isSmall ? "_s" : string.Empty;

        if (DkdkEffect > 0)
        {
            TextureManager.Instance.LoadPhotoSession(FrontEffectPath + t);
            TextureManager.Instance.LoadPhotoSession(BackEffectPath + t);
        }

        TextureManager.Instance.LoadCut(Cut.BackgroundImage + t);

        string body = Cut.Parts.GetPath(MParts.Parts.body, 0, 0) + t;
        TextureManager.Instance.LoadCharacter(body);

        if (Cheeks > 0)
        {
            Cut.Parts.LoadTexture(MParts.Parts.cheek, 0, 0);
        }
        Cut.Parts.LoadTexture(MParts.Parts.eye, Eye, EyeAnim);
        Cut.Parts.LoadTexture(MParts.Parts.mouth, Mouth, MouthAnim);
    }

    /// <summary>
    /// isBackground, isBody and isOther pick which textures go, but the burst effects are removed
    /// whenever DkdkEffect is positive, regardless of the flags. Character textures are collected
    /// first and released in one RemoveCharacter call, which receives an empty array when isBody
    /// and isOther are both false.
    /// </summary>
    public void RemoveTexture(bool isSmall = false, bool isBody = true, bool isBackground = true, bool isOther = true)
    {
        if (IsEmpty)
        {
            return;
        }

        List<string> paths = new List<string>();

        string t = isSmall ? "_s" : string.Empty;

        if (isBackground)
        {
            TextureManager.Instance.RemoveCut(Cut.BackgroundImage + t);
        }

        if (isBody)
        {
            paths.Add(Cut.Parts.GetPath(MParts.Parts.body, 0, 0) + t);
        }
        if (isOther)
        {
            if (Cheeks > 0)
            {
                paths.Add(Cut.Parts.GetPath(MParts.Parts.cheek, 0, 0));
            }
            paths.Add(Cut.Parts.GetPath(MParts.Parts.eye, Eye, EyeAnim));
            paths.Add(Cut.Parts.GetPath(MParts.Parts.mouth, Mouth, MouthAnim));
        }

        if (DkdkEffect > 0)
        {
            TextureManager.Instance.RemovePhotoSession(FrontEffectPath + t);
            TextureManager.Instance.RemovePhotoSession(BackEffectPath + t);
        }

        TextureManager.Instance.RemoveCharacter(paths.ToArray());
    }

    /// <summary>
    /// Searches MCut on every access, so each texture member that reads Cut several times performs
    /// a fresh search by CutId each time.
    /// </summary>
    public MCut Cut 
    {
        get { 
            return MCut.Find(obj => { return obj.Id == CutId; });
        }
    }

    /// <summary>
    /// Returns null for an empty photo without searching; otherwise searches
    /// UserDataManager.Character for a record with the same CharacterId.
    /// </summary>
    public TCharacter Character 
    { 
        get 
        {
            if (IsEmpty)
            {
                return null;
            }

            return UserDataManager.Instance.Character.Find(obj => { return obj.CharacterId == CharacterId; });
        } 
    }

    /// <summary>
    /// Counts photos in UserDataManager.Photo sharing this CutId and subtracts one for this photo
    /// itself, so a stored photo that is alone on its cut gives 0.
    /// </summary>
    public int SameCutNumbers
    {
        get
        {
            return UserDataManager.Instance.Photo.FindAll(obj => { return obj.CutId == CutId; }).Count - 1;
        }
    }
}
