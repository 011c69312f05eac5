/*
 * Scrolls this object's UITexture by shifting its uvRect every frame at scrollSpeed_X and
 * scrollSpeed_Y units per second; the offsets keep growing and are never reset.
 */
using UnityEngine;

public class ScrollUVcs : MonoBehaviour
{
    UITexture t;
    public float scrollSpeed_X = 0.5f;
    public float scrollSpeed_Y = 0.5f;
    float offsetX = 0;
    float offsetY = 0;
    // Use this for initialization
    void Start()
    {
        t = GetComponent<UITexture>();
    }

    // Update is called once per frame
    void Update()
    {
        offsetX = offsetX + Time.deltaTime * scrollSpeed_X;
        offsetY = offsetY + Time.deltaTime * scrollSpeed_Y;
        
        t.uvRect = new Rect(offsetX, offsetY, 1, 1);
    }
}
