// Stand-in for LeanTween's LTDescr (outside library, stubs/LeanTween): one tween and its chained setters.
using System;
using UnityEngine;
using UnityEngine.UI;

public class LTDescr
{
    internal enum Kind
    {
        Move, MoveCanvas, MoveCurved, MoveLocal, MoveLocalX, MoveLocalY, MoveY, Scale, ScaleX,
        Rotate, RotateLocal, RotateX, RotateY, RotateAround, Size, Alpha, AlphaCanvas, Color, Value, Callback
    }

    public Action onComplete;

    internal readonly GameObject go;
    internal readonly Kind kind;
    internal Vector3 from, to, axis;
    internal Color fromColor, toColor;
    internal Vector3[] path;
    internal Action<float> onUpdateFloat;
    internal Action<Vector3> onUpdateVector3;
    internal bool removed, paused, ignoreTimeScale;

    readonly bool hasTarget;
    readonly float time;
    Action<object> onCompleteObject;
    object onCompleteParam;
    LeanTweenType ease = LeanTweenType.linear;
    float delay, passed, direction = 1f;
    int loopCount;
    bool pingPong, clampLoop, initialized, fromSet;
    Quaternion origRotation;

    internal LTDescr(int id, GameObject go, Kind kind, float time)
    {
        uniqueId = id;
        this.go = go;
        this.kind = kind;
        // Every tween but a delayed call has an object; one whose object is gone (even before it starts) is dropped.
        hasTarget = kind != Kind.Callback;
        this.time = time > 0f ? time : 1e-6f;
    }

    public int uniqueId { get; }

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }
    public LTDescr setEaseInSine() => setEase(LeanTweenType.easeInSine);
    public LTDescr setEaseInOutQuad() => setEase(LeanTweenType.easeInOutQuad);
    public LTDescr setEaseInOutElastic() => setEase(LeanTweenType.easeInOutElastic);

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setFrom(Vector3 from)
    {
        this.from = from;
        fromSet = true;
        return this;
    }

    public LTDescr setIgnoreTimeScale(bool ignore)
    {
        ignoreTimeScale = ignore;
        return this;
    }

    /// <summary>
    /// The argument is ignored here, and a curved move leaves the object's rotation alone; in
    /// LeanTween, setOrientToPath(true) turns the object to face along the path as it moves.
    /// </summary>
    public LTDescr setOrientToPath(bool orient) => this;

    public LTDescr setRepeat(int repeat)
    {
        loopCount = repeat;
        if (!pingPong && (repeat > 1 || repeat < 0))
            clampLoop = true;
        return this;
    }

    public LTDescr setLoopPingPong()
    {
        pingPong = true;
        if (loopCount == 0)
            loopCount = -1;
        return this;
    }

    public LTDescr setLoopPingPong(int loops)
    {
        pingPong = true;
        loopCount = loops == -1 ? loops : loops * 2;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setOnComplete(Action<object> onComplete)
    {
        onCompleteObject = onComplete;
        return this;
    }

    public LTDescr setOnCompleteParam(object param)
    {
        onCompleteParam = param;
        return this;
    }

    internal void CallOnComplete()
    {
        if (onComplete != null)
            onComplete();
        else if (onCompleteObject != null)
            onCompleteObject(onCompleteParam);
    }

    // Advances the tween; true when it has run its last leg.
    internal bool Step(float dt)
    {
        if (paused)
            return false;
        if (hasTarget && go == null)
        {
            removed = true;
            return false;
        }
        if (delay > 0f)
        {
            delay -= dt;
            return false;
        }
        if (!initialized)
            Init();
        passed = Mathf.Clamp(passed + dt * direction, 0f, time);
        Apply(LeanTween.Ease(ease, passed / time));
        if (removed)
            return false;
        bool legDone = direction > 0f ? passed >= time : passed <= 0f;
        if (!legDone)
            return false;
        loopCount--;
        if (pingPong)
            direction = -direction;
        else
            passed = 0f;
        return loopCount == 0 || !(pingPong || clampLoop);
    }

    void Init()
    {
        initialized = true;
        Transform tr = hasTarget ? go.transform : null;
        switch (kind)
        {
            case Kind.Rotate: from = tr.eulerAngles; break;
            case Kind.RotateLocal: from = tr.localEulerAngles; break;
            case Kind.RotateX: from.x = tr.eulerAngles.x; break;
            case Kind.RotateY: from.x = tr.eulerAngles.y; break;
            case Kind.RotateAround: origRotation = tr.rotation; break;
            case Kind.Color: fromColor = GetColor(); break;
        }
        if (kind == Kind.Rotate || kind == Kind.RotateLocal)
            to = new Vector3(LeanTween.ClosestRot(from.x, to.x), LeanTween.ClosestRot(from.y, to.y), LeanTween.ClosestRot(from.z, to.z));
        else if (kind == Kind.RotateX || kind == Kind.RotateY)
            to.x = LeanTween.ClosestRot(from.x, to.x);
        if (fromSet)
            return;
        switch (kind)
        {
            case Kind.Move: from = tr.position; break;
            case Kind.MoveCanvas: Vector2 a = ((RectTransform)tr).anchoredPosition; from = new Vector3(a.x, a.y, 0f); break;
            case Kind.MoveLocal: from = tr.localPosition; break;
            case Kind.MoveLocalX: from.x = tr.localPosition.x; break;
            case Kind.MoveLocalY: from.x = tr.localPosition.y; break;
            case Kind.MoveY: from.x = tr.position.y; break;
            case Kind.Scale: from = tr.localScale; break;
            case Kind.ScaleX: from.x = tr.localScale.x; break;
            case Kind.Size: Vector2 s = ((RectTransform)tr).sizeDelta; from = new Vector3(s.x, s.y, 0f); break;
            case Kind.Alpha: var g = go.Find<Graphic>(); from.x = g != null ? g.color.a : 1f; break;
            case Kind.AlphaCanvas: from.x = go.Find<CanvasGroup>().alpha; break;
        }
    }

    Color GetColor()
    {
        var r = go.Find<Renderer>();
        if (r != null)
            return r.material.color;
        var g = go.Find<Graphic>();
        return g != null ? g.color : UnityEngine.Color.white;
    }

    void Apply(float e)
    {
        Vector3 v = new Vector3(from.x + (to.x - from.x) * e, from.y + (to.y - from.y) * e, from.z + (to.z - from.z) * e);
        Transform tr = hasTarget ? go.transform : null;
        Vector3 p;
        switch (kind)
        {
            case Kind.Move: tr.position = v; break;
            case Kind.MoveCanvas: ((RectTransform)tr).anchoredPosition = new Vector2(v.x, v.y); break;
            case Kind.MoveCurved: tr.position = PathPoint(e); break;
            case Kind.MoveLocal: tr.localPosition = v; break;
            case Kind.MoveLocalX: p = tr.localPosition; p.x = v.x; tr.localPosition = p; break;
            case Kind.MoveLocalY: p = tr.localPosition; p.y = v.x; tr.localPosition = p; break;
            case Kind.MoveY: p = tr.position; p.y = v.x; tr.position = p; break;
            case Kind.Scale: tr.localScale = v; break;
            case Kind.ScaleX: p = tr.localScale; p.x = v.x; tr.localScale = p; break;
            case Kind.Rotate: tr.eulerAngles = v; break;
            case Kind.RotateLocal: tr.localEulerAngles = v; break;
            case Kind.RotateX: p = tr.eulerAngles; p.x = v.x; tr.eulerAngles = p; break;
            case Kind.RotateY: p = tr.eulerAngles; p.y = v.x; tr.eulerAngles = p; break;
            case Kind.RotateAround: tr.rotation = Quaternion.AngleAxis(v.x, axis.normalized) * origRotation; break;
            case Kind.Size: ((RectTransform)tr).sizeDelta = new Vector2(v.x, v.y); break;
            case Kind.Alpha:
                var g = go.Find<Graphic>();
                if (g != null)
                {
                    var c = g.color;
                    c.a = v.x;
                    g.color = c;
                }
                break;
            case Kind.AlphaCanvas: go.Find<CanvasGroup>().alpha = v.x; break;
            case Kind.Color: SetColor(e); break;
            case Kind.Value:
                onUpdateFloat?.Invoke(v.x);
                onUpdateVector3?.Invoke(v);
                break;
        }
    }

    void SetColor(float e)
    {
        var c = new Color(fromColor.r + (toColor.r - fromColor.r) * e, fromColor.g + (toColor.g - fromColor.g) * e,
            fromColor.b + (toColor.b - fromColor.b) * e, fromColor.a + (toColor.a - fromColor.a) * e);
        var r = go.Find<Renderer>();
        if (r != null)
        {
            r.material.color = c;
            return;
        }
        var g = go.Find<Graphic>();
        if (g != null)
            g.color = c;
    }

    // LeanTween's bezier path: groups of four points (start, end control, start control, end).
    Vector3 PathPoint(float e)
    {
        int segments = Math.Max(1, path.Length / 4);
        float f = Mathf.Clamp01(e) * segments;
        int i = Math.Min((int)f, segments - 1);
        float t = f - i, u = 1f - t;
        Vector3 a = path[i * 4], b = path[i * 4 + 2], c = path[i * 4 + 1], d = path[i * 4 + 3];
        return a * (u * u * u) + b * (3f * u * u * t) + c * (3f * u * t * t) + d * (t * t * t);
    }
}
