/*
 * Static coroutine helpers that pulse or set Animator parameters and run callbacks after a delay.
 * Each returns an IEnumerator that does nothing until a MonoBehaviour passes it to StartCoroutine,
 * which is how Character uses DelayCall.
 */
using System.Collections;
using UnityEngine;

public class Actions : MonoBehaviour
{
    public static IEnumerator AnimateOnce(Animator anim, int animId)
    {
        anim.SetBool(animId, true);
        // The bool stays true until the next fixed update and is then cleared, so it acts as a
        // short pulse rather than a lasting state.
        yield return new WaitForFixedUpdate();
        anim.SetBool(animId, false);
    }

    public static IEnumerator AnimateOnce(Animator anim, int animId, float delay)
    {
        yield return new WaitForSeconds(delay);
        anim.SetBool(animId, true);
        yield return new WaitForFixedUpdate();
        anim.SetBool(animId, false);
    }

    public static IEnumerator AnimateOnceFloat(Animator anim, int animId, float value)
    {
        anim.SetFloat(animId, value);
        // The float is set back to 0 once the current frame has finished rendering.
        yield return new WaitForEndOfFrame();
        anim.SetFloat(animId, 0f);
    }

    public static IEnumerator SetBool(Animator anim, int animId, bool value, float delay)
    {
        yield return new WaitForSeconds(delay);
        anim.SetBool(animId, value);
    }

    public static IEnumerator DelayCall(System.Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action();
    }

    public static IEnumerator DelayCall<T>(System.Action<T> action, T value, float delay)
    {
        yield return new WaitForSeconds(delay);
        action(value);
    }
}
