// Stand-in for NGUI (the UI framework): UITexture, a widget that shows a whole texture (or the part uvRect says).
using UnityEngine;

public class UITexture : UIWidget
{
    [SerializeField] Texture mTexture;
    [SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

    public override Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }

    public Rect uvRect
    {
        get { return mRect; }
        set { mRect = value; }
    }
}
