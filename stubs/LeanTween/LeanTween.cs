// Stand-in for the LeanTween plug-in's static API: real tweens, stepped once per engine frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Starts, finds and cancels tweens. Each call returns an LTDescr that the caller tunes with its
/// setters; a hidden object's Update steps every running tween by Time.deltaTime.
/// </summary>
public static class LeanTween
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static LeanTweenRunner runner;
    private static int lastId;

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Vector(gameObject, time, () => tr.position, v => tr.position = v, () => to);
    }

    /// <summary>
    /// Follows the target, so a target that moves during the tween is still reached.
    /// </summary>
    public static LTDescr move(GameObject gameObject, Transform to, float time)
    {
        Transform tr = gameObject.transform;
        return Vector(gameObject, time, () => tr.position, v => tr.position = v, () => to.position);
    }

    public static LTDescr moveX(GameObject gameObject, float to, float time)
    {
        Transform tr = gameObject.transform;
        return Float(gameObject, time, () => tr.position.x, v => { Vector3 p = tr.position; tr.position = new Vector3(v, p.y, p.z); }, to);
    }

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        Transform tr = gameObject.transform;
        return Float(gameObject, time, () => tr.position.y, v => { Vector3 p = tr.position; tr.position = new Vector3(p.x, v, p.z); }, to);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform tr = gameObject.transform;
        return Float(gameObject, time, () => tr.localPosition.y, v => { Vector3 p = tr.localPosition; tr.localPosition = new Vector3(p.x, v, p.z); }, to);
    }

    /// <summary>
    /// UI elements move by their anchored position.
    /// </summary>
    public static LTDescr moveX(RectTransform rectTrans, float to, float time)
    {
        return Float(rectTrans.gameObject, time, () => rectTrans.anchoredPosition.x, v => rectTrans.anchoredPosition = new Vector2(v, rectTrans.anchoredPosition.y), to);
    }

    public static LTDescr moveY(RectTransform rectTrans, float to, float time)
    {
        return Float(rectTrans.gameObject, time, () => rectTrans.anchoredPosition.y, v => rectTrans.anchoredPosition = new Vector2(rectTrans.anchoredPosition.x, v), to);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Vector(gameObject, time, () => tr.localScale, v => tr.localScale = v, () => to);
    }

    public static LTDescr size(RectTransform rectTrans, Vector2 to, float time)
    {
        Vector3 to3 = new Vector3(to.x, to.y, 0f);
        return Vector(rectTrans.gameObject, time, () => new Vector3(rectTrans.sizeDelta.x, rectTrans.sizeDelta.y, 0f), v => rectTrans.sizeDelta = new Vector2(v.x, v.y), () => to3);
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        return Float(canvasGroup.gameObject, time, () => canvasGroup.alpha, v => canvasGroup.alpha = v, to);
    }

    /// <summary>
    /// Fades the graphic (image or text) on the element; an element without one only waits.
    /// </summary>
    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        Graphic graphic = rectTrans.GetComponent<Graphic>();
        return Alpha(rectTrans.gameObject, graphic, to, time);
    }

    public static LTDescr alphaText(RectTransform rectTransform, float to, float time)
    {
        return Alpha(rectTransform.gameObject, rectTransform.GetComponent<Text>(), to, time);
    }

    public static LTDescr colorText(RectTransform rectTransform, Color to, float time)
    {
        Text text = rectTransform.GetComponent<Text>();
        LTDescr d = Add(rectTransform.gameObject, time);
        Color from = to;
        d.begin = () => from = text.color;
        d.apply = t => text.color = new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
        return d;
    }

    /// <summary>
    /// Runs the callback after delayTime seconds; setOnComplete replaces it.
    /// </summary>
    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return Add(null, delayTime).setOnComplete(callback);
    }

    /// <summary>
    /// Tied to gameObject: cancel(gameObject) stops it, and it is dropped if the object is
    /// destroyed first.
    /// </summary>
    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
    {
        return Add(gameObject, delayTime).setOnComplete(callback);
    }

    /// <summary>
    /// Stops the tween without its completion callback. Unknown or finished ids do nothing.
    /// </summary>
    public static void cancel(int uniqueId)
    {
        tweens.RemoveAll(d => d.id == uniqueId);
    }

    public static void cancel(GameObject gameObject)
    {
        tweens.RemoveAll(d => d.hasTarget && d.target == gameObject);
    }

    public static void cancelAll()
    {
        tweens.Clear();
    }

    private static LTDescr Alpha(GameObject target, Graphic graphic, float to, float time)
    {
        return Float(target, time,
            () => graphic != null ? graphic.color.a : to,
            v =>
            {
                if (graphic != null)
                {
                    Color c = graphic.color;
                    graphic.color = new Color(c.r, c.g, c.b, v);
                }
            }, to);
    }

    private static LTDescr Float(GameObject target, float time, Func<float> get, Action<float> set, float to)
    {
        LTDescr d = Add(target, time);
        float from = 0f;
        d.begin = () => from = get();
        d.apply = t => set(from + (to - from) * t);
        return d;
    }

    private static LTDescr Vector(GameObject target, float time, Func<Vector3> get, Action<Vector3> set, Func<Vector3> to)
    {
        LTDescr d = Add(target, time);
        Vector3 from = new Vector3(0f, 0f, 0f);
        d.begin = () => from = get();
        d.apply = t => set(from + (to() - from) * t);
        return d;
    }

    private static LTDescr Add(GameObject target, float time)
    {
        if (runner == null)
        {
            // The tweens went with the runner's world (a fresh start has none).
            tweens.Clear();
            GameObject go = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<LeanTweenRunner>();
        }
        LTDescr d = new LTDescr(++lastId, target, time);
        tweens.Add(d);
        return d;
    }

    /// <summary>
    /// One frame: steps the tweens that exist now; tweens started by a completion callback begin
    /// next frame.
    /// </summary>
    internal static void Step(float deltaTime)
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (!tweens.Contains(d))
            {
                continue;
            }
            if (d.hasTarget && d.target == null)
            {
                tweens.Remove(d);
                continue;
            }
            if (d.Step(deltaTime))
            {
                tweens.Remove(d);
                d.Complete();
            }
        }
    }
}

/// <summary>
/// The hidden object that drives every tween from the engine's frames.
/// </summary>
internal class LeanTweenRunner : MonoBehaviour
{
    private void Update()
    {
        LeanTween.Step(Time.deltaTime);
    }
}
