// Stand-in for NGUI (the UI framework): UIButtonColor and UIButton, a button's look by state.
// The press itself is delivered by the host (it calls the button's handler).
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State { Normal, Hover, Pressed, Disabled }

    [SerializeField] State mState = State.Normal;

    public State state { get { return mState; } }

    public void SetState(State state, bool immediate)
    {
        mState = state;
    }
}

public class UIButton : UIButtonColor
{
    [SerializeField] string mNormalSprite;

    // The sprite of the normal state; a button in that state shows it at once on its own UISprite.
    public string normalSprite
    {
        get { return mNormalSprite; }
        set
        {
            mNormalSprite = value;
            var sprite = GetComponent<UISprite>();
            if (state == State.Normal && sprite != null)
                sprite.spriteName = value;
        }
    }
}
