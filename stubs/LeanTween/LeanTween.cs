// Stand-in for LeanTween (outside library, stubs/LeanTween): tweens ticked by the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
    linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInOutQuart, easeInSine, easeInOutSine,
    easeOutExpo, easeInBack, easeOutBack, easeOutElastic, easeInOutElastic
}

public class LeanTween : MonoBehaviour
{
    static LeanTween instance;
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static int nextId;

    void Update()
    {
        float dt = Time.deltaTime, udt = Time.unscaledDeltaTime;
        foreach (var t in tweens.ToArray())
        {
            if (t.removed)
                continue;
            if (t.Step(t.ignoreTimeScale ? udt : dt))
            {
                t.removed = true;
                tweens.Remove(t);
                t.CallOnComplete();
            }
            else if (t.removed)
                tweens.Remove(t);
        }
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
            tweens.Clear();
        }
    }

    static LTDescr Add(GameObject go, LTDescr.Kind kind, float time)
    {
        if (instance == null)
        {
            tweens.Clear();
            var root = new GameObject("~LeanTween");
            DontDestroyOnLoad(root);
            instance = root.AddComponent<LeanTween>();
        }
        var d = new LTDescr(++nextId, go, kind, time);
        tweens.Add(d);
        return d;
    }

    static LTDescr Add(GameObject go, LTDescr.Kind kind, float time, Vector3 to)
    {
        var d = Add(go, kind, time);
        d.to = to;
        return d;
    }

    public static LTDescr move(GameObject go, Vector3 to, float time) => Add(go, LTDescr.Kind.Move, time, to);
    public static LTDescr move(RectTransform rt, Vector3 to, float time) => Add(rt.gameObject, LTDescr.Kind.MoveCanvas, time, to);
    public static LTDescr move(GameObject go, Vector3[] path, float time)
    {
        var d = Add(go, LTDescr.Kind.MoveCurved, time);
        d.path = path;
        return d;
    }
    public static LTDescr moveLocal(GameObject go, Vector3 to, float time) => Add(go, LTDescr.Kind.MoveLocal, time, to);
    public static LTDescr moveLocalX(GameObject go, float to, float time) => Add(go, LTDescr.Kind.MoveLocalX, time, new Vector3(to, 0, 0));
    public static LTDescr moveLocalY(GameObject go, float to, float time) => Add(go, LTDescr.Kind.MoveLocalY, time, new Vector3(to, 0, 0));
    public static LTDescr moveY(GameObject go, float to, float time) => Add(go, LTDescr.Kind.MoveY, time, new Vector3(to, 0, 0));
    public static LTDescr scale(GameObject go, Vector3 to, float time) => Add(go, LTDescr.Kind.Scale, time, to);
    public static LTDescr scale(RectTransform rt, Vector3 to, float time) => Add(rt.gameObject, LTDescr.Kind.Scale, time, to);
    public static LTDescr scaleX(GameObject go, float to, float time) => Add(go, LTDescr.Kind.ScaleX, time, new Vector3(to, 0, 0));
    public static LTDescr rotate(GameObject go, Vector3 to, float time) => Add(go, LTDescr.Kind.Rotate, time, to);
    public static LTDescr rotateLocal(GameObject go, Vector3 to, float time) => Add(go, LTDescr.Kind.RotateLocal, time, to);
    public static LTDescr rotateX(GameObject go, float to, float time) => Add(go, LTDescr.Kind.RotateX, time, new Vector3(to, 0, 0));
    public static LTDescr rotateY(GameObject go, float to, float time) => Add(go, LTDescr.Kind.RotateY, time, new Vector3(to, 0, 0));
    public static LTDescr rotateAround(RectTransform rt, Vector3 axis, float add, float time)
    {
        var d = Add(rt.gameObject, LTDescr.Kind.RotateAround, time, new Vector3(add, 0, 0));
        d.axis = axis;
        return d;
    }
    public static LTDescr size(RectTransform rt, Vector2 to, float time) => Add(rt.gameObject, LTDescr.Kind.Size, time, new Vector3(to.x, to.y, 0));
    public static LTDescr alpha(RectTransform rt, float to, float time) => Add(rt.gameObject, LTDescr.Kind.Alpha, time, new Vector3(to, 0, 0));
    public static LTDescr alphaCanvas(CanvasGroup cg, float to, float time) => Add(cg.gameObject, LTDescr.Kind.AlphaCanvas, time, new Vector3(to, 0, 0));
    public static LTDescr color(GameObject go, Color to, float time)
    {
        var d = Add(go, LTDescr.Kind.Color, time);
        d.toColor = to;
        return d;
    }

    public static LTDescr value(GameObject go, Action<float> onUpdate, float from, float to, float time)
    {
        var d = Add(go, LTDescr.Kind.Value, time, new Vector3(to, 0, 0)).setFrom(new Vector3(from, 0, 0));
        d.onUpdateFloat = onUpdate;
        return d;
    }
    public static LTDescr value(GameObject go, Action<Vector3> onUpdate, Vector3 from, Vector3 to, float time)
    {
        var d = Add(go, LTDescr.Kind.Value, time, to).setFrom(from);
        d.onUpdateVector3 = onUpdate;
        return d;
    }
    public static LTDescr value(GameObject go, float from, float to, float time) => Add(go, LTDescr.Kind.Value, time, new Vector3(to, 0, 0)).setFrom(new Vector3(from, 0, 0));

    public static LTDescr delayedCall(float delay, Action callback)
    {
        var d = Add(null, LTDescr.Kind.Callback, delay);
        d.onComplete = callback;
        return d;
    }

    public static void cancel(GameObject go)
    {
        foreach (var t in tweens.ToArray())
            if (t.go != null && t.go == go)
                Drop(t);
    }
    public static void cancel(RectTransform rt)
    {
        if (rt != null)
            cancel(rt.gameObject);
    }
    public static void cancel(GameObject go, int uniqueId, bool callOnComplete)
    {
        var t = Find(uniqueId);
        if (t == null || t.go != go)
            return;
        Drop(t);
        if (callOnComplete)
            t.CallOnComplete();
    }

    public static bool isTweening(GameObject go)
    {
        if (go == null)
            return false;
        foreach (var t in tweens)
            if (!t.removed && t.go == go)
                return true;
        return false;
    }

    public static void pause(int uniqueId)
    {
        var t = Find(uniqueId);
        if (t != null)
            t.paused = true;
    }
    public static void resume(int uniqueId)
    {
        var t = Find(uniqueId);
        if (t != null)
            t.paused = false;
    }

    static LTDescr Find(int uniqueId) => tweens.Find(t => t.uniqueId == uniqueId && !t.removed);

    static void Drop(LTDescr t)
    {
        t.removed = true;
        tweens.Remove(t);
    }

    internal static float Ease(LeanTweenType type, float t)
    {
        const float s = 1.70158f;
        const float pi = Mathf.PI;
        switch (type)
        {
            case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - Mathf.Pow(-2f * t + 2f, 2f) / 2f;
            case LeanTweenType.easeInOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 4f) / 2f;
            case LeanTweenType.easeInSine: return 1f - Mathf.Cos(t * pi / 2f);
            case LeanTweenType.easeInOutSine: return -(Mathf.Cos(pi * t) - 1f) / 2f;
            case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case LeanTweenType.easeInBack: return t * t * ((s + 1f) * t - s);
            case LeanTweenType.easeOutBack: return 1f + (s + 1f) * Mathf.Pow(t - 1f, 3f) + s * Mathf.Pow(t - 1f, 2f);
            case LeanTweenType.easeOutElastic:
                return t <= 0f ? 0f : t >= 1f ? 1f : Mathf.Pow(2f, -10f * t) * Mathf.Sin((10f * t - 0.75f) * (2f * pi / 3f)) + 1f;
            case LeanTweenType.easeInOutElastic:
                if (t <= 0f || t >= 1f)
                    return t <= 0f ? 0f : 1f;
                float c = 2f * pi / 4.5f;
                return t < 0.5f
                    ? -(Mathf.Pow(2f, 20f * t - 10f) * Mathf.Sin((20f * t - 11.125f) * c)) / 2f
                    : Mathf.Pow(2f, -20f * t + 10f) * Mathf.Sin((20f * t - 11.125f) * c) / 2f + 1f;
            default: return t;
        }
    }

    internal static float ClosestRot(float from, float to)
    {
        float minusWhole = 0f - (360f - to);
        float plusWhole = 360f + to;
        float toDiffAbs = Mathf.Abs(to - from);
        float minusDiff = Mathf.Abs(minusWhole - from);
        float plusDiff = Mathf.Abs(plusWhole - from);
        if (toDiffAbs < minusDiff && toDiffAbs < plusDiff)
            return to;
        return minusDiff < plusDiff ? minusWhole : plusWhole;
    }
}
