/*
 * Draws a character from stacked textures: a body with cheek, eye and mouth overlays whose paths
 * come from an MParts entry. Eyes and mouth animate by flipping between frames 1 and 2 on timers.
 * SetInfo sizes and places the overlays from the parts data, and callers then set the Param and
 * Anim properties. Each Update loads any layer whose path changed, steps the eye and mouth timers,
 * and copies the params into the public *State fields. Release clears textures, cached paths and
 * parts, and SetTexture does nothing until SetInfo supplies parts again.
 */
using UnityEngine;

public class UIModel : MonoBehaviour
{
    public UITexture body;
    public UITexture cheek;
    public UITexture eye;
    public UITexture mouth;
    public MParts parts;

    private bool isEyeAnimate;
    private bool isMouthAnimate;
    private float eyeOpenTime;
    private float eyeCloseTime;
    private float mouthOpenTime;
    private float mouthCloseTime;
    /// <summary>
    /// Seconds left before the next frame flip of the eye or mouth.
    /// </summary>
    private float eyeTime;
    private float mouthTime;
    /// <summary>
    /// Last path requested per layer. SetTexture compares against these so a texture is only
    /// requested when its path changes.
    /// </summary>
    public string bodyPath;
    public string cheekPath;
    public string eyePath;
    public string mouthPath;
    /// <summary>
    /// When set, "_s" is appended to the body texture path.
    /// </summary>
    private bool isSmall;
    /// <summary>
    /// Copies of the params written each Update; nothing in this class reads them.
    /// </summary>
    public int eyeState;
    public int mouthState;
    public int cheeksState;

    public int CheekParam { get; set; }
    public int EyeParam { get; set; }
    public int MouthParam { get; set; }
    /// <summary>
    /// Frame index of the eye and mouth layers: 0 hides the layer, and 1 and 2 alternate while
    /// animating.
    /// </summary>
    public int EyeAnim { get; set; }
    public int MouthAnim { get; set; }
    public int BodyDepth
    {
        get
        {
            return body.depth;
        }
        set
        {
            // Stacks the layers above the body: a value of 1 gives body 1, cheek 2, eye 3 and
            // mouth 3.
            body.depth = value;
            cheek.depth = value + 1;
            eye.depth = value + 2;
            mouth.depth = value + 2;
        }
    }

    void Awake()
    {
        BodyDepth = 1;
    }

    void Update()
    {
        // Textures are chosen from the current frame indices before the animations flip them, so a
        // flip shows up on the next Update.
        SetTexture();
        EyeAnimation();
        MouthAnimation();
        eyeState = EyeParam;
        mouthState = MouthParam;
        cheeksState = CheekParam;
    }

    public void Release()
    {
        this.parts = null;
        body.mainTexture = null;
        cheek.mainTexture = null;
        eye.mainTexture = null;
        mouth.mainTexture = null;
        bodyPath = string.Empty;
        cheekPath = string.Empty;
        eyePath = string.Empty;
        mouthPath = string.Empty;
    }

    public void SetInfo(MParts parts, bool isLoaded = false, bool isSmall = false)
    {
        this.parts = parts;
        this.isSmall = isSmall;

        // Textures are loaded through the parts entry unless the caller says they are already
        // loaded.
        if (!isLoaded)
        {
            parts.LoadTexture();
        }

        cheek.width = parts.CheeksEffectW;
        cheek.height = parts.CheeksEffectH;

        eye.width = parts.EyeW;
        eye.height = parts.EyeH;

        mouth.width = parts.MouthW;
        mouth.height = parts.MouthH;

        cheek.gameObject.SetActive(true);
        eye.gameObject.SetActive(true);
        mouth.gameObject.SetActive(true);

        // Top-left pivots make the parts coordinates below the overlays' top-left corners relative
        // to the body.
        body.pivot = UIWidget.Pivot.TopLeft;
        cheek.pivot = UIWidget.Pivot.TopLeft;
        eye.pivot = UIWidget.Pivot.TopLeft;
        mouth.pivot = UIWidget.Pivot.TopLeft;

        cheek.transform.localPosition = new Vector3(parts.CheeksEffectX, parts.CheeksEffectY);
        eye.transform.localPosition = new Vector3(parts.EyeX, parts.EyeY);
        mouth.transform.localPosition = new Vector3(parts.MouthX, parts.MouthY);
    }

    public void SetEyeAnimation(bool isEyeAnimate, float eyeOpenTime, float eyeCloseTime)
    {
        this.isEyeAnimate = isEyeAnimate;
        this.eyeOpenTime = eyeOpenTime;
        this.eyeCloseTime = eyeCloseTime;

        // When animation is on, the first countdown depends on EyeParam: 1 starts from the open
        // time and 2 from the close time. Other values keep the old countdown.
        if (isEyeAnimate)
        {
            switch (EyeParam)
            {
                case 1:
                    eyeTime = eyeOpenTime;
                    break;
                case 2:
                    eyeTime = eyeCloseTime;
                    break;
            }
        }
        else
        {
            eyeTime = 0.0f;
        }
    }

    /// <summary>
    /// Reuses the times from the last full call, so it assumes that call was made first.
    /// </summary>
    public void SetEyeAnimation(bool isEyeAnimate)
    {
        SetEyeAnimation(isEyeAnimate, this.eyeOpenTime, this.eyeCloseTime);
    }

    public void SetMouthAnimation(bool isMouthAnimate, float mouthOpenTime, float mouthCloseTime)
    {
        this.isMouthAnimate = isMouthAnimate;
        this.mouthOpenTime = mouthOpenTime;
        this.mouthCloseTime = mouthCloseTime;

        if (isMouthAnimate)
        {
            switch (MouthParam)
            {
                case 1:
                    mouthTime = mouthOpenTime;
                    break;
                case 2:
                    mouthTime = mouthCloseTime;
                    break;
            }
        }
        else
        {
            mouthTime = 0.0f;
        }
    }

    public void SetMouthAnimation(bool isMouthAnimate)
    {
        SetMouthAnimation(isMouthAnimate, this.mouthOpenTime, this.mouthCloseTime);
    }

    private void SetTexture()
    {
        if (this.parts == null)
        {
            return;
        }

        // Each overlay is shown only while its param is positive, and eye and mouth also need a
        // non-zero frame.
        this.cheek.gameObject.SetActive(CheekParam > 0);
        this.eye.gameObject.SetActive(EyeParam > 0 && EyeAnim > 0);
        this.mouth.gameObject.SetActive(MouthParam > 0 && MouthAnim > 0);

        string body = this.parts.GetPath(MParts.Parts.body, 0, 0) + (isSmall ? "_s" : string.Empty);
        string cheek = this.parts.GetPath(MParts.Parts.cheek, 0, 0);
        string eye = this.parts.GetPath(MParts.Parts.eye, EyeParam, EyeAnim);
        string mouth = this.parts.GetPath(MParts.Parts.mouth, MouthParam, MouthAnim);

        // The body is never deactivated here, so it reloads whenever its path changes.
        if (this.bodyPath != body && this.body.gameObject.activeSelf)
        {
            this.bodyPath = body;
            TextureManager.Instance.LoadCharacter(body, (Texture2D tex) =>
            {
                this.body.mainTexture = tex;
            });
        }

        // Reloads when the path changed on a visible layer. It also re-requests every frame while
        // a path is cached but no texture has been assigned yet, even if the layer is hidden. The
        // cheek load is skipped when the parts entry gives it no width.
        if ((this.cheekPath != cheek && this.cheek.gameObject.activeSelf) || (!string.IsNullOrEmpty(this.cheekPath) && this.cheek.mainTexture == null))
        {
            this.cheekPath = cheek;

            if (!string.IsNullOrEmpty(cheek) && this.parts.CheeksEffectW > 0)
            {
                TextureManager.Instance.LoadCharacter(cheek, (Texture2D tex) =>
                {
                    this.cheek.mainTexture = tex;
                });
            }
        }

        if ((this.eyePath != eye && this.eye.gameObject.activeSelf) || (!string.IsNullOrEmpty(this.eyePath) && this.eye.mainTexture == null))
        {
            this.eyePath = eye;

            if (!string.IsNullOrEmpty(eye))
            {
                TextureManager.Instance.LoadCharacter(eye, (Texture2D tex) =>
                {
                    this.eye.mainTexture = tex;
                });
            }
        }

        if ((this.mouthPath != mouth && this.mouth.gameObject.activeSelf) || (!string.IsNullOrEmpty(this.mouthPath) && this.mouth.mainTexture == null))
        {
            this.mouthPath = mouth;

            if (!string.IsNullOrEmpty(mouth))
            {
                TextureManager.Instance.LoadCharacter(mouth, (Texture2D tex) =>
                {
                    this.mouth.mainTexture = tex;
                });
            }
        }
    }

    /// <summary>
    /// Counts down and flips the frame at zero. Leaving frame 1 loads eyeCloseTime, so that is how
    /// long frame 2 shows. Any frame other than 1 flips to 1.
    /// </summary>
    private void EyeAnimation()
    {
        if (!this.isEyeAnimate || EyeParam == 0 || EyeAnim == 0)
        {
            return;
        }

        this.eyeTime -= Time.deltaTime;

        if (this.eyeTime <= 0.0f)
        {
            this.eyeTime = (EyeAnim == 1) ? this.eyeCloseTime : this.eyeOpenTime;
            EyeAnim = (EyeAnim == 1) ? 2 : 1;
        }
    }

    private void MouthAnimation()
    {
        // Same timer as the eyes. With the 0.15 s times set by UIMessageWindow, frames 1 and 2
        // each show for about 0.15 s.
        if (!this.isMouthAnimate || MouthParam == 0 || MouthAnim == 0)
        {
            return;
        }

        this.mouthTime -= Time.deltaTime;

        if (this.mouthTime <= 0.0f)
        {
            this.mouthTime = (MouthAnim == 1) ? this.mouthCloseTime : this.mouthOpenTime;
            MouthAnim = (MouthAnim == 1) ? 2 : 1;
        }
    }
}
