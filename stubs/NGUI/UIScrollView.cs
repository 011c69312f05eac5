// Stand-in for NGUI (the UI framework): UIScrollView, a scrolled panel. Without a renderer there is no
// scrolled content to move back, so resetting does nothing.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public void ResetPosition() { }

    public void ResetPositionBottom() { }
}
