/*
 * Lets the player pan, pinch-zoom and twist a photo background and model with touches, with a
 * drifting shake from fractal Perlin noise added on top. While isMoveEnable is set, each Update
 * counts freeTime down, handles a one-finger drag and two-finger gestures, then builds the
 * transform from x, y, angle, scale and the noise. While it is off, the gesture anchors are
 * cleared and freeTime stays at TIME_LIMIT. CalcLimit bounds panning by the current zoom. SetInfo
 * loads a cut, and Release frees its textures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIPhotoSession : MonoBehaviour
{
    enum State { NONE, PINCH, ROTATE }

    public UITexture imgBackground;
    public UIModel model;
    /// <summary>
    /// Counts down while moving is enabled and is reset to TIME_LIMIT by every applied drag or
    /// two-finger move; this class does not read it.
    /// </summary>
    public float freeTime;
    public float x;
    public float y;
    public float angle;
    /// <summary>
    /// v0 is the last one-finger position, with zero meaning no anchor yet. f1 and f2 are the last
    /// two-finger positions.
    /// </summary>
    public Vector2 v0;
    public Vector2 f1;
    public Vector2 f2;
    /// <summary>
    /// Grace time, 0.2 s after each applied pinch or rotate step. A locked gesture drops back to
    /// NONE only after its movement stays small for that long.
    /// </summary>
    private float wait;
    private State state;
    private float timePosition;
    private float timeRotation;
    private MCut cut;
    public bool isMoveEnable;

    public static readonly float TIME_LIMIT = 5f;
    public static readonly float MAX_RATIO = ModelPhotoSessionScene.MAX_SCALE;
    public static readonly float PINCH_SPEED = 0.3f;
    public static readonly float MIN_ROTATE = 1.0f;
    public static readonly float MIN_PINCH = 5f;
    public static readonly float POSITION_AMOUNT = 50f;
    public static readonly float ROTATION_AMOUNT = 2f;
    public static readonly float SCREEN_WIDTH = 640f;
    public static readonly float SCREEN_HEIGHT = 960f;

    public float scale = 1.0f;
    public float positionFrequency = 0.2f;
    public float rotationFrequency = 0.2f;
    public float positionAmount = 1f;
    public float rotationAmount = 30f;
    public Vector3 positionComponents = new Vector3(1.0f, 1.0f, .0f);
    public Vector3 rotationComponents = new Vector3(.0f, .0f, 1.0f);
    public int positionOctave = 3;
    public int rotationOctave = 3;
    /// <summary>
    /// Six random unit directions: entries 0 to 2 drive the position noise and entries 3 to 5 the
    /// rotation noise.
    /// </summary>
    private Vector2[] noiseVectors = new Vector2[6];

    public bool isRotateEnable = true;

    public bool isPinchEnable = true;

    void Awake()
    {
        // Random starting times put each instance at a different point of the noise field.
        this.timePosition = UnityEngine.Random.value * 10.0f;
        this.timeRotation = UnityEngine.Random.value * 10.0f;
        // Overrides any inspector values with the constants 50 and 2.
        this.positionAmount = POSITION_AMOUNT;
        this.rotationAmount = ROTATION_AMOUNT;

        for (var i = 0; i < this.noiseVectors.Length; i++)
        {
            var angle = UnityEngine.Random.value * Mathf.PI * 2;
            this.noiseVectors[i] = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
        }
    }

    public void SetInfo(MCut cut, MParts parts)
    {
        this.x = 0;
        this.y = 0;
        this.angle = 0;
        this.scale = 1;
        this.v0 = Vector3.zero;
        this.f1 = Vector3.zero;
        this.f2 = Vector3.zero;
        TextureManager.Instance.LoadCut(cut.BackgroundImage, (Texture2D tex) => { imgBackground.mainTexture = tex; });
        this.cut = cut;
        model.SetInfo(parts);
    }

    void OnEnable()
    {
        this.x = 0;
        this.y = 0;
        this.angle = 0;
        this.scale = 1;
        this.v0 = Vector3.zero;
        this.f1 = Vector3.zero;
        this.f2 = Vector3.zero;
    }

    void Update()
    {
        if (isMoveEnable)
        {
            this.freeTime -= Time.deltaTime;
            Move();
            PinchAndRotation();
            SetTransform();
        }
        else
        {
            this.freeTime = TIME_LIMIT;
            this.v0 = Vector3.zero;
            this.f1 = Vector3.zero;
            this.f2 = Vector3.zero;
        }
    }


    void SetTransform()
    {
        var t = Time.deltaTime;
        timePosition += t * positionFrequency;
        timeRotation += t * rotationFrequency;

        var pv = Vector3.zero;
        var rv = Vector3.zero;

        // Position noise
        if (positionAmount >= 0)
        {
            pv = new Vector3(
                CalcFbm(noiseVectors[0] * timePosition, positionOctave),
                CalcFbm(noiseVectors[1] * timePosition, positionOctave),
                CalcFbm(noiseVectors[2] * timePosition, positionOctave)
            );

            // positionComponents has a zero z, so the shake only moves x and y. Likewise,
            // rotationComponents below keeps only rotation about z.
            pv = Vector3.Scale(pv, positionComponents) * positionAmount * 2;
        }

        // Rotation noise
        if (rotationAmount >= 0)
        {
            rv = new Vector3(
                CalcFbm(noiseVectors[3] * timeRotation, rotationOctave),
                CalcFbm(noiseVectors[4] * timeRotation, rotationOctave),
                CalcFbm(noiseVectors[5] * timeRotation, rotationOctave)
            );

            rv = Vector3.Scale(rv, rotationComponents) * rotationAmount * 2;
        }


        this.transform.localPosition = new Vector3(this.x, this.y, 0) + pv;
        this.transform.localRotation = Quaternion.Euler(Vector3.forward * angle) * Quaternion.Euler(rv);
        this.transform.localScale = new Vector3(scale, scale, 0);
    }

    /// <summary>
    /// The drag applies the finger's movement since the last frame. An axis whose new value would
    /// pass the limit keeps its old value instead of clamping. For example, with limit.x 354, x 350
    /// and a move of +10, x stays 350.
    /// </summary>
    void Move()
    {
        if (Input.touchCount != 1)
        {
            this.v0 = Vector2.zero;
            return;
        }

        var touch = Input.GetTouch(0);
        
        var v1 = new Vector2(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);

        if (touch.phase == TouchPhase.Began)
        {
            this.v0 = v1;
            return;
        }

        // A zero anchor also covers a drag that began while moving was disabled or during a
        // two-finger touch, so the first moved frame only sets the anchor.
        if (this.v0 == Vector2.zero)
        {
            this.v0 = v1;
            return;
        }

        var dx = v1.x - this.v0.x ;
        var dy = v1.y - this.v0.y;
        this.v0 = v1;
        dx = this.x + dx;
        dy = this.y + dy;

        var limit = CalcLimit(this.scale);
        this.x = (Mathf.Abs(dx) > limit.x) ? x : dx;
        this.y = (Mathf.Abs(dy) > limit.y) ? y : dy;
        this.freeTime = TIME_LIMIT;
    }

    void PinchAndRotation()
    {
        this.wait -= Time.deltaTime;

        if (this.wait < 0)
        {
            this.wait = 0;
        }

        // Any touch count other than two, or having both gestures disabled, clears the anchors and
        // unlocks the gesture.
        if (Input.touchCount != 2 || (!isPinchEnable && !isRotateEnable))
        {
            this.f1 = Vector2.zero;
            this.f2 = Vector2.zero;
            this.state = State.NONE;
            this.wait = 0;
            return;
        }

        var touch1 = Input.GetTouch(0);
        var touch2 = Input.GetTouch(1);
        var v1 = new Vector2(touch1.position.x, touch1.position.y);
        var v2 = new Vector2(touch2.position.x, touch2.position.y);

        // A newly placed finger only resets the anchors, so no jump is applied.
        if (touch1.phase == TouchPhase.Began || touch2.phase == TouchPhase.Began)
        {
            this.f1 = v1;
            this.f2 = v2;
            this.state = State.NONE;
            this.wait = 0;
            return;
        }

        // If either finger is stationary, nothing is applied and the old anchors are kept.
        if (touch1.phase != TouchPhase.Moved || touch2.phase != TouchPhase.Moved)
        {
            return;
        }

        var angle = (CalcAngle(v1, v2) - CalcAngle(f1, f2));
        var dist = (CalcDistance(v1, v2) - CalcDistance(f1, f2));

        this.f1 = v1;
        this.f2 = v2;

        // From NONE, a distance change over 5 px locks PINCH and wins over an angle change over 1
        // degree, which locks ROTATE. A locked gesture ignores the other kind of movement.
        switch (state)
        {
            case State.NONE:

                if (Mathf.Abs(dist) > MIN_PINCH && isPinchEnable)
                {
                    state = State.PINCH;
                }
                else if (Mathf.Abs(angle) > MIN_ROTATE && isRotateEnable)
                {
                    state = State.ROTATE;
                }

                break;
            case State.PINCH:

                if (Mathf.Abs(dist) > MIN_PINCH)
                {
                    // New zoom = scale + distance change × deltaTime × 0.3. For example, scale 1,
                    // a 20 px spread and deltaTime 1/60 give 1.1. Steps above MAX_RATIO are
                    // dropped.
                    dist = scale + dist * Time.deltaTime * PINCH_SPEED;

                    if (dist > MAX_RATIO)
                    {
                        return;
                    }

                    var limit = CalcLimit(dist);

                    // A step is also dropped when the new zoom is not positive or leaves no
                    // panning room on either axis.
                    if (dist <= 0 || limit.x <= 0 || limit.y <= 0)
                    {
                        return;
                    }

                    // Pulls the current pan back inside the new limit before the zoom is applied.
                    if (Mathf.Abs(this.x) > limit.x)
                    {
                        this.x = (this.x > 0) ? limit.x : -1 * limit.x ;
                    }

                    if (Mathf.Abs(this.y) > limit.y)
                    {
                        this.y = (this.y > 0) ? limit.y : -1 * limit.y;
                    }

                    scale = dist;
                    wait = 0.2f;
                }
                else if (wait <= 0)
                {
                    state = State.NONE;
                }
                break;
            case State.ROTATE:

                if (Mathf.Abs(angle) > MIN_ROTATE)
                {
                    // The finger's angle change is applied doubled.
                    this.angle += (angle * 2);
                    this.wait = 0.2f;
                }
                else if (wait <= 0)
                {
                    state = State.NONE;
                }
                break;
        }

        this.freeTime = TIME_LIMIT;
    }

    /// <summary>
    /// Half the background's shorter side, scaled by the zoom and times √2/2, minus half the screen
    /// and the shake margin, floored at 0. For a 1024 px background at zoom 2: 1024 × 0.7071 ≈
    /// 724.1, so x ≈ 724.1 − 320 − 50 = 354.1 and y ≈ 724.1 − 480 − 50 = 194.1.
    /// </summary>
    private Vector2 CalcLimit(float scale)
    {
        var minSize = Mathf.Min(this.imgBackground.width, this.imgBackground.height) * scale / 2;
        var maxSize = minSize * (Mathf.Sqrt(2) / 2);
        var x = maxSize - SCREEN_WIDTH / 2 - POSITION_AMOUNT;
        var y = maxSize - SCREEN_HEIGHT / 2 - POSITION_AMOUNT;
        return new Vector2(Mathf.Max(x, 0), Mathf.Max(y, 0));
    }

    private float CalcAngle(Vector2 v1, Vector2 v2)
    {
        return Mathf.Atan2(v2.y - v1.y, v2.x - v1.x) * Mathf.Rad2Deg;
    }

    private float CalcDistance(Vector2 v1, Vector2 v2)
    {
        return Mathf.Abs(Vector2.Distance(v2, v1));
    }

    /// <summary>
    /// Sums octaves of Perlin noise centred on zero, doubling the frequency and halving the weight
    /// each time; three octaves weigh 1, 0.5 and 0.25.
    /// </summary>
    private float CalcFbm(Vector2 coord, int octave)
    {
        var f = 0.0f;
        var w = 1.0f;

        for (var i = 0; i < octave; i++)
        {
            f += w * (Mathf.PerlinNoise(coord.x, coord.y) - 0.5f);
            coord *= 2.0f;
            w *= 0.5f;
        }

        return f;
    }

    public void Release()
    {
        // The character path is read before model.Release, because that call clears the model's
        // parts.
        var charaPath = model.parts.GetPath();
        model.Release();
        imgBackground.mainTexture = null;
        TextureManager.Instance.RemoveCharacter(charaPath);
        TextureManager.Instance.RemoveCut(new string[] { cut.BackgroundImage });
        TextureManager.Instance.Remove(TextureManager.PHOTO_SESSION_PATH);
    }
}
