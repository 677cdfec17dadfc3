// Stand-in for the LeanTween tween library (LeanTween, LTDescr, LeanTweenType): a small working replacement,
// ticked by the engine stand-in's frames (StandIn.Ticked, scaled time). cancelAll() and cancelAll(true) both drop
// every pending tween and delayed call without running it. A tween whose target was destroyed, or whose callback
// throws (reported like other script exceptions), is dropped.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    linear, easeOutSine, easeInSine, easeInQuad, easeInOutQuad
}

public class LTDescr
{
    internal float time, elapsed;
    internal UnityEngine.Object target;
    internal Action<float> apply;
    internal Action<float> onUpdate;
    internal Action onComplete;
    internal LeanTweenType ease;
    internal bool dead;

    public LTDescr setEase(LeanTweenType ease)
    {
        this.ease = ease;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        this.onUpdate = onUpdate;
        return this;
    }
}

public static class LeanTween
{
    /// <summary>
    /// No size limit applies here. LeanTween holds a fixed number of tween slots, set by its init,
    /// and logs an error when they run out.
    /// </summary>
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LeanTween()
    {
        StandIn.Ticked += Tick;
        StandIn.Resetting += () => cancelAll();
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return Add(null, delayTime, null).setOnComplete(callback);
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        var d = Add(gameObject, time, null);
        d.apply = e => d.onUpdate?.Invoke(Lerp(from, to, e));
        return d;
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return value(gameObject, from, to, time).setOnUpdate(callOnUpdate);
    }

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
    {
        return Scale(rectTrans, rectTrans, to, time);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Scale(gameObject, gameObject.transform, to, time);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        var t = gameObject.transform;
        float from = t.localPosition.y;
        return Add(gameObject, time, e =>
        {
            var p = t.localPosition;
            p.y = Lerp(from, to, e);
            t.localPosition = p;
        });
    }

    public static void cancelAll()
    {
        foreach (var d in tweens)
        {
            d.dead = true;
        }
        tweens.Clear();
    }

    public static void cancelAll(bool callComplete)
    {
        cancelAll();
    }

    static LTDescr Scale(UnityEngine.Object target, Transform t, Vector3 to, float time)
    {
        Vector3 from = t.localScale;
        return Add(target, time, e => t.localScale = e >= 1f ? to : from + (to - from) * e);
    }

    static LTDescr Add(UnityEngine.Object target, float time, Action<float> apply)
    {
        var d = new LTDescr { target = target, time = time, apply = apply };
        tweens.Add(d);
        return d;
    }

    static float Lerp(float from, float to, float e)
    {
        return e >= 1f ? to : from + (to - from) * e;
    }

    static void Tick(float dt)
    {
        foreach (var d in tweens.ToArray())
        {
            try
            {
                Step(d, dt);
            }
            catch (Exception e)
            {
                Drop(d);
                StandIn.Report(e);
            }
        }
    }

    static void Step(LTDescr d, float dt)
    {
        if (d.dead)
        {
            return;
        }
        if (!ReferenceEquals(d.target, null) && d.target == null)
        {
            Drop(d);
            return;
        }
        d.elapsed += dt;
        bool done = d.elapsed >= d.time;
        d.apply?.Invoke(done ? 1f : Ease(d.ease, d.elapsed / d.time));
        if (done && !d.dead)
        {
            Drop(d);
            d.onComplete?.Invoke();
        }
    }

    static void Drop(LTDescr d)
    {
        d.dead = true;
        tweens.Remove(d);
    }

    static float Ease(LeanTweenType ease, float r)
    {
        switch (ease)
        {
            case LeanTweenType.easeOutSine: return (float)Math.Sin(r * Math.PI / 2);
            case LeanTweenType.easeInSine: return 1f - (float)Math.Cos(r * Math.PI / 2);
            case LeanTweenType.easeInQuad: return r * r;
            case LeanTweenType.easeInOutQuad: return r < 0.5f ? 2f * r * r : 1f - 2f * (1f - r) * (1f - r);
            default: return r;
        }
    }
}
