// Stand-in for NGUI (the UI framework): UILabel, a widget that shows a text.
using UnityEngine;

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }
}
