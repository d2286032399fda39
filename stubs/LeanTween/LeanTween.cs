// Stand-in for LeanTween (the asset-store tweening library): the tweens the scripts start. Each one
// changes its target every frame through the engine's API (the engine calls Tick after the Invoke
// timers), then calls back. A tween reads its start value when it begins (after its delay).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class LeanTween
{
    static List<LTDescr> tweens;
    static int capacity = 400;

    static List<LTDescr> Tweens
    {
        get
        {
            if (tweens == null)
            {
                tweens = new List<LTDescr>();
            }
            return tweens;
        }
    }

    /// <summary>
    /// Sets how many tweens may run at once; any first call initializes with the default.
    /// </summary>
    public static void init(int maxSimultaneousTweens)
    {
        capacity = maxSimultaneousTweens;
        Tweens.Capacity = Math.Max(Tweens.Count, maxSimultaneousTweens);
    }

    /// <summary>
    /// Moves the anchored position (x and y) to the target.
    /// </summary>
    public static LTDescr move(RectTransform rectTransform, Vector3 to, float time)
    {
        return Add(rectTransform.gameObject, time, d =>
        {
            Vector2 from = rectTransform.anchoredPosition;
            return e => rectTransform.anchoredPosition = new Vector2(Lerp(from.x, to.x, e), Lerp(from.y, to.y, e));
        });
    }

    public static LTDescr scale(RectTransform rectTransform, Vector3 to, float time)
    {
        return Add(rectTransform.gameObject, time, d =>
        {
            Vector3 from = rectTransform.localScale;
            return e => rectTransform.localScale = Lerp(from, to, e);
        });
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return scale((RectTransform)gameObject.transform, to, time);
    }

    public static LTDescr scaleY(GameObject gameObject, float to, float time)
    {
        Transform transform = gameObject.transform;
        return Add(gameObject, time, d =>
        {
            float from = transform.localScale.y;
            return e => transform.localScale = new Vector3(transform.localScale.x, Lerp(from, to, e), transform.localScale.z);
        });
    }

    /// <summary>
    /// Turns about z by the given degrees, relative to the angle at the start.
    /// </summary>
    public static LTDescr rotate(RectTransform rectTransform, float by, float time)
    {
        return Add(rectTransform.gameObject, time, d =>
        {
            float from = rectTransform.localEulerAngles.z;
            return e => SetAngleZ(rectTransform, from + by * e);
        });
    }

    /// <summary>
    /// Turns about z to the given angle.
    /// </summary>
    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        Transform transform = gameObject.transform;
        return Add(gameObject, time, d =>
        {
            float from = transform.localEulerAngles.z;
            return e => SetAngleZ(transform, Lerp(from, to, e));
        });
    }

    public static LTDescr size(RectTransform rectTransform, Vector2 to, float time)
    {
        return Add(rectTransform.gameObject, time, d =>
        {
            Vector2 from = rectTransform.sizeDelta;
            return e => rectTransform.sizeDelta = new Vector2(Lerp(from.x, to.x, e), Lerp(from.y, to.y, e));
        });
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        return Add(canvasGroup.gameObject, time, d =>
        {
            float from = canvasGroup.alpha;
            return e => canvasGroup.alpha = Lerp(from, to, e);
        });
    }

    /// <summary>
    /// Hands each frame's value to setOnUpdate(Action&lt;float&gt;).
    /// </summary>
    public static LTDescr value(float from, float to, float time)
    {
        return Add(null, time, d => e =>
        {
            if (d.onUpdateFloat != null)
            {
                d.onUpdateFloat(Lerp(from, to, e));
            }
        });
    }

    /// <summary>
    /// Hands each frame's colour to setOnUpdate(Action&lt;Color&gt;); cancelled with the given object.
    /// </summary>
    public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
    {
        return Add(gameObject, time, d => e =>
        {
            if (d.onUpdateColor != null)
            {
                d.onUpdateColor(new Color(Lerp(from.r, to.r, e), Lerp(from.g, to.g, e), Lerp(from.b, to.b, e), Lerp(from.a, to.a, e)));
            }
        });
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return Add(null, delayTime, d => e => { }).setOnComplete(callback);
    }

    /// <summary>
    /// Stops the object's tweens (those on its components too) without calling them back.
    /// </summary>
    public static void cancel(GameObject gameObject)
    {
        foreach (var d in Tweens.ToArray())
        {
            if (d.target == gameObject)
            {
                Remove(d);
            }
        }
    }

    public static bool isTweening(GameObject gameObject)
    {
        return Tweens.Exists(d => d.target == gameObject);
    }

    /// <summary>
    /// Advances every tween by one frame. Callbacks may start or cancel tweens meanwhile; tweens
    /// started during the tick begin on the next one.
    /// </summary>
    internal static void Tick(float deltaTime)
    {
        foreach (var d in Tweens.ToArray())
        {
            if (!d.alive)
            {
                continue;
            }
            if (d.target != null && d.target.destroyed)
            {
                Remove(d);
                continue;
            }
            d.passed += deltaTime;
            if (d.apply == null)
            {
                if (d.passed < d.delay)
                {
                    continue;
                }
                d.passed -= d.delay;
                d.apply = d.begin(d);
            }
            Advance(d);
        }
    }

    /// <summary>
    /// Sets the value for the pass's progress; at the end of a pass, turns a ping-pong back, starts the
    /// next loop or ends the tween, and calls OnComplete (after each loop pass as well).
    /// </summary>
    static void Advance(LTDescr d)
    {
        float ratio = d.time > 0 ? Math.Min(1f, d.passed / d.time) : 1f;
        float eased = d.ease(ratio);
        Engine.Run(() => d.apply(d.backward ? 1 - eased : eased));
        if (ratio < 1 || !d.alive)
        {
            return;
        }
        d.passed = d.time > 0 ? (d.passed - d.time) % d.time : 0;
        if (d.pingPong && !d.backward)
        {
            d.backward = true;
            return;
        }
        d.backward = false;
        if (d.loops > 0)
        {
            d.loops--;
        }
        if (d.loops == 0)
        {
            Remove(d);
        }
        if (d.onComplete != null)
        {
            Engine.Run(d.onComplete);
        }
    }

    static LTDescr Add(GameObject target, float time, Func<LTDescr, Action<float>> begin)
    {
        var d = new LTDescr { target = target, time = time, begin = begin };
        if (Tweens.Count >= capacity)
        {
            Debug.LogError("LeanTween: more than " + capacity + " tweens at once; call init with a larger number");
            return d;
        }
        d.alive = true;
        Tweens.Add(d);
        return d;
    }

    static void Remove(LTDescr d)
    {
        d.alive = false;
        Tweens.Remove(d);
    }

    static float Lerp(float from, float to, float e)
    {
        return from + (to - from) * e;
    }

    static Vector3 Lerp(Vector3 from, Vector3 to, float e)
    {
        return new Vector3(Lerp(from.x, to.x, e), Lerp(from.y, to.y, e), Lerp(from.z, to.z, e));
    }

    static void SetAngleZ(Transform transform, float z)
    {
        Vector3 angles = transform.localEulerAngles;
        transform.localEulerAngles = new Vector3(angles.x, angles.y, z);
    }
}
