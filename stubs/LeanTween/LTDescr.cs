// Stand-in for LeanTween's tween description: the setters src/ chains and the tween's own clock.
using System;
using UnityEngine;

/// <summary>
/// One running tween. Setters return the same object so calls can be chained; the values take
/// effect from the next frame.
/// </summary>
public class LTDescr
{
    internal readonly GameObject target;
    internal readonly bool hasTarget;
    internal Action begin;
    internal Action<float> apply;

    private readonly float time;
    private float delay;
    private float passed;
    private bool started;
    private LeanTweenType? ease;
    private int pingPongLoops;
    private bool backwards;
    private Action onComplete;
    private bool destroyOnComplete;

    internal LTDescr(int id, GameObject target, float time)
    {
        this.id = id;
        this.target = target;
        this.hasTarget = !ReferenceEquals(target, null);
        this.time = time;
    }

    public int id { get; private set; }

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    public LTDescr setEaseOutQuad()
    {
        return setEase(LeanTweenType.easeOutQuad);
    }

    public LTDescr setEaseInBack()
    {
        return setEase(LeanTweenType.easeInBack);
    }

    public LTDescr setEaseOutBack()
    {
        return setEase(LeanTweenType.easeOutBack);
    }

    /// <summary>
    /// The start value is read when the delay ends, not when the tween is made.
    /// </summary>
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

    public LTDescr setDestroyOnComplete(bool doesDestroy)
    {
        destroyOnComplete = doesDestroy;
        return this;
    }

    /// <summary>
    /// Goes to the end value and back to the start, loops times; without a count it never ends.
    /// </summary>
    public LTDescr setLoopPingPong(int loops)
    {
        pingPongLoops = loops > 0 ? loops : -1;
        return this;
    }

    public LTDescr setLoopPingPong()
    {
        return setLoopPingPong(-1);
    }

    /// <summary>
    /// Advances the tween; true once it has ended.
    /// </summary>
    internal bool Step(float deltaTime)
    {
        if (delay > 0f)
        {
            delay -= deltaTime;
            if (delay > 0f)
            {
                return false;
            }
            deltaTime = -delay;
            delay = 0f;
        }
        if (!started)
        {
            started = true;
            begin?.Invoke();
        }

        passed += deltaTime;
        float ratio = time > 0f ? Math.Min(passed / time, 1f) : 1f;
        apply?.Invoke(Ease(backwards ? 1f - ratio : ratio));
        if (ratio < 1f || pingPongLoops == 0)
        {
            return ratio >= 1f;
        }

        passed = 0f;
        if (!backwards)
        {
            backwards = true;
            return false;
        }
        backwards = false;
        if (pingPongLoops > 0 && --pingPongLoops == 0)
        {
            return true;
        }
        return false;
    }

    internal void Complete()
    {
        onComplete?.Invoke();
        if (destroyOnComplete && hasTarget && target != null)
        {
            UnityEngine.Object.Destroy(target);
        }
    }

    private float Ease(float t)
    {
        const float back = 1.70158f;
        switch (ease)
        {
            case LeanTweenType.easeInQuad:
                return t * t;
            case LeanTweenType.easeOutQuad:
                return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInCubic:
                return t * t * t;
            case LeanTweenType.easeOutCubic:
                return 1f - (1f - t) * (1f - t) * (1f - t);
            case LeanTweenType.easeInExpo:
                return t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
            case LeanTweenType.easeInBack:
                return t * t * ((back + 1f) * t - back);
            case LeanTweenType.easeOutBack:
                t -= 1f;
                return 1f + t * t * ((back + 1f) * t + back);
            case LeanTweenType.easeInOutBack:
                {
                    const float s = back * 1.525f;
                    if (t < 0.5f)
                    {
                        return 2f * t * 2f * t * ((s + 1f) * 2f * t - s) / 2f;
                    }
                    float u = 2f * t - 2f;
                    return (u * u * ((s + 1f) * u + s) + 2f) / 2f;
                }
            case LeanTweenType.easeOutBounce:
                return Bounce(t);
            case LeanTweenType.easeOutElastic:
                if (t <= 0f || t >= 1f)
                {
                    return t <= 0f ? 0f : 1f;
                }
                return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
            case LeanTweenType.easeSpring:
                // A damped swing that passes the end value and settles on it.
                return (float)(1 - (1 - t) * Math.Exp(-4 * t) * Math.Cos(3 * Math.PI * t));
            // Any ease type not listed above runs linearly in this stub, unlike LeanTween, which
            // applies the named curve for each of its ease types.
            default:
                return t;
        }
    }

    private static float Bounce(float t)
    {
        const float n = 7.5625f;
        const float d = 2.75f;
        if (t < 1f / d)
        {
            return n * t * t;
        }
        if (t < 2f / d)
        {
            t -= 1.5f / d;
            return n * t * t + 0.75f;
        }
        if (t < 2.5f / d)
        {
            t -= 2.25f / d;
            return n * t * t + 0.9375f;
        }
        t -= 2.625f / d;
        return n * t * t + 0.984375f;
    }
}
