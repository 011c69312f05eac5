// Stand-in for NGUI (the UI framework): UISprite, a widget that shows one sprite of an atlas, and the atlas.
// The art is missing: the placeholder atlas answers every sprite name with one fixed size.
using UnityEngine;

public interface INGUIAtlas
{
    UISpriteData GetSprite(string name);
}

public class UISpriteData
{
    public string name;
    public int width;
    public int height;
}

// A blank atlas: every sprite is SpriteSize x SpriteSize.
public class UIPlaceholderAtlas : UnityEngine.Object, INGUIAtlas
{
    public const int SpriteSize = 256;

    public UISpriteData GetSprite(string name)
    {
        return new UISpriteData { name = name, width = SpriteSize, height = SpriteSize };
    }
}

public class UISprite : UIWidget
{
    static readonly INGUIAtlas placeholder = new UIPlaceholderAtlas();

    [SerializeField] INGUIAtlas mAtlas;
    [SerializeField] string mSpriteName;
    [SerializeField] float mFillAmount = 1f;

    public INGUIAtlas atlas
    {
        get { return mAtlas; }
        set { mAtlas = value; }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }

    // Never null: a sprite with no atlas answers the placeholder's size.
    public UISpriteData GetAtlasSprite()
    {
        // Falls back to the placeholder, where NGUI's UISprite gives null for a missing atlas or
        // sprite.
        return (mAtlas ?? placeholder).GetSprite(mSpriteName) ?? placeholder.GetSprite(mSpriteName);
    }

    public override void MakePixelPerfect()
    {
        var sprite = GetAtlasSprite();
        SetDimensions(sprite.width, sprite.height);
    }
}
