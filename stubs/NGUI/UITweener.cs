// Stand-in for NGUI (the UI framework): UITweener and the tweens the game uses (TweenScale, TweenPosition,
// TweenTransform), and EventDelegate.Callback. A tween really moves: each Update it goes on by
// deltaTime / duration towards its end, and at the end it disables itself and calls its finished callbacks.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();
}

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public bool ignoreTimeScale = true;

    float factor;
    int direction = 1;
    readonly List<EventDelegate.Callback> onFinished = new List<EventDelegate.Callback>();

    // Sets the tweened value at factor (0: from, 1: to).
    protected abstract void Apply(float factor);

    public void PlayForward() { Play(1); }

    public void PlayReverse() { Play(-1); }

    void Play(int dir)
    {
        direction = dir;
        enabled = true;
    }

    // Back to where the current direction starts, and the value set there.
    public void ResetToBeginning()
    {
        factor = direction > 0 ? 0f : 1f;
        Apply(factor);
    }

    public void AddOnFinished(EventDelegate.Callback callback)
    {
        if (!onFinished.Contains(callback))
            onFinished.Add(callback);
    }

    /// <summary>
    /// Linear and played once. NGUI's UITweener also has a start delay, an animation curve and loop
    /// or ping-pong styles.
    /// </summary>
    protected void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        factor = duration > 0f ? factor + direction * delta / duration : (direction > 0 ? 1f : 0f);
        bool finished = direction > 0 ? factor >= 1f : factor <= 0f;
        factor = Mathf.Clamp01(factor);
        Apply(factor);
        if (!finished)
            return;
        enabled = false;
        foreach (var callback in onFinished.ToArray())
            callback();
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void Apply(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Apply(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }
}

// Moves between two other transforms' positions (in world space).
public class TweenTransform : UITweener
{
    public Transform from;
    public Transform to;

    protected override void Apply(float factor)
    {
        if (from != null && to != null)
            transform.position = Vector3.Lerp(from.position, to.position, factor);
    }
}
