// Stand-in for LeanTween's LTDescr: one running tween, set up by chained calls (delay, callbacks,
// loops, easing). LeanTween.Tick advances it.
using System;
using UnityEngine;

public class LTDescr
{
    internal GameObject target;
    internal float time;
    internal float delay;
    internal float passed;
    internal bool alive;
    internal Func<LTDescr, Action<float>> begin;
    internal Action<float> apply;
    internal Func<float, float> ease = t => t;
    internal Action onComplete;
    internal Action<float> onUpdateFloat;
    internal Action<Color> onUpdateColor;
    /// <summary>
    /// Passes left, -1 for ever. For a ping-pong one pass goes there and back.
    /// </summary>
    internal int loops = 1;
    internal bool pingPong;
    internal bool backward;

    const float BackOvershoot = 1.70158f;

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        onUpdateFloat = onUpdate;
        return this;
    }

    public LTDescr setOnUpdate(Action<Color> onUpdate)
    {
        onUpdateColor = onUpdate;
        return this;
    }

    /// <summary>
    /// Runs the tween this many times from its start value, -1 for ever; OnComplete after each pass.
    /// </summary>
    public LTDescr setLoopCount(int loopCount)
    {
        loops = loopCount;
        return this;
    }

    /// <summary>
    /// Goes to the target and back this many times, -1 for ever.
    /// </summary>
    public LTDescr setLoopPingPong(int loops)
    {
        pingPong = true;
        this.loops = loops;
        return this;
    }

    public LTDescr setEaseOutCirc()
    {
        ease = t => (float)Math.Sqrt(1 - (t - 1) * (t - 1));
        return this;
    }

    public LTDescr setEaseOutBack()
    {
        ease = t => 1 + (t - 1) * (t - 1) * ((BackOvershoot + 1) * (t - 1) + BackOvershoot);
        return this;
    }

    public LTDescr setEaseInBack()
    {
        ease = t => t * t * ((BackOvershoot + 1) * t - BackOvershoot);
        return this;
    }

    public LTDescr setEaseInQuad()
    {
        ease = t => t * t;
        return this;
    }
}
