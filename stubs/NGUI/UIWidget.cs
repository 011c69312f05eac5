// Stand-in for NGUI (the UI framework): UIWidget, the base of everything NGUI draws. Nothing is drawn here;
// a widget keeps its size, colour and anchors, and gives the one quad that it would draw.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public delegate bool HitCheck(Vector3 worldPos);

    // Where an anchor points: a struct, so that a copied widget keeps anchors of its own.
    public struct AnchorPoint
    {
        public Transform target;
        public float relative;
        public float absolute;

        public void Set(Transform target, float relative, float absolute)
        {
            this.target = target;
            this.relative = relative;
            this.absolute = absolute;
        }
    }

    // A finer hit test than the rectangle (e.g. UIHitAlphaTest's); a delegate, so not copied with the object.
    public HitCheck hitCheck;

    public AnchorPoint leftAnchor;
    public AnchorPoint rightAnchor;
    public AnchorPoint topAnchor;
    public AnchorPoint bottomAnchor;

    [SerializeField] int mWidth = 100;
    [SerializeField] int mHeight = 100;
    [SerializeField] float mAspectRatio = 1f;
    [SerializeField] Color mColor = new Color(1f, 1f, 1f, 1f);

    public int width
    {
        get { return mWidth; }
        set { SetDimensions(value, mHeight); }
    }

    public int height
    {
        get { return mHeight; }
        set { SetDimensions(mWidth, value); }
    }

    public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

    public float aspectRatio
    {
        get { return mAspectRatio; }
        set { mAspectRatio = value; }
    }

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public Transform cachedTransform { get { return transform; } }

    public virtual Texture mainTexture
    {
        get { return null; }
        set { throw new NotSupportedException(GetType().Name + " has no texture of its own"); }
    }

    public void SetDimensions(int w, int h)
    {
        mWidth = w;
        mHeight = h;
        if (h != 0)
            mAspectRatio = (float)w / h;
    }

    public virtual void MakePixelPerfect() { }

    // One quad over the widget, centred on its transform, in its local units:
    // bottom-left, top-left, top-right, bottom-right, with uvs 0..1 to match.
    public UIGeometry geometry
    {
        get
        {
            var g = new UIGeometry();
            float x = mWidth * 0.5f, y = mHeight * 0.5f;
            g.verts.Add(new Vector3(-x, -y, 0f));
            g.verts.Add(new Vector3(-x, y, 0f));
            g.verts.Add(new Vector3(x, y, 0f));
            g.verts.Add(new Vector3(x, -y, 0f));
            g.uvs.Add(new Vector2(0f, 0f));
            g.uvs.Add(new Vector2(0f, 1f));
            g.uvs.Add(new Vector2(1f, 1f));
            g.uvs.Add(new Vector2(1f, 0f));
            return g;
        }
    }
}

public class UIGeometry
{
    public List<Vector3> verts = new List<Vector3>();
    public List<Vector2> uvs = new List<Vector2>();
}
