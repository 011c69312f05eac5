// Stand-in for NGUI (the UI framework): UIDragObject, which moves an object with the finger.
// The host delivers a drag as the message OnDrag(delta), through SendMessage.
using UnityEngine;

public class UIDragObject : MonoBehaviour
{
    // What moves; this object when not set.
    public Transform target;

    void OnDrag(Vector2 delta)
    {
        if (!enabled)
            return;
        var t = target != null ? target : transform;
        // Moves by the raw delta, with none of NGUI's momentum or panel bounds.
        t.localPosition += new Vector3(delta.x, delta.y, 0f);
    }
}
