// Stand-in for NGUI (the UI framework): UIRoot, the top of the UI, which scales it to the screen.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public int minimumHeight = 320;

    // NGUI rescales the UI to the screen here; with no screen to fit, the root keeps its scale.
    public void UpdateScale() { }
}
