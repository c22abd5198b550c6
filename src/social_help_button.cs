/*
 * A slot icon that forwards its index to its owner panel when clicked, and swaps its sprite using
 * the scale recorded on first Init.
 */
using UnityEngine;

public class social_help_button : MonoBehaviour
{
    public social_help_panel Owner;
    public UISprite Icon;

    public int index;

    Vector3 orgIconScale;

    bool mInit = false;

    void Start()
    {
        Init();
    }

    void Init()
    {
        if ( mInit == false )
        {
            // Recorded once so every SetIcon resizes against the same reference, even when SetIcon
            // runs before Start.
            orgIconScale = Icon.transform.localScale;
            
            mInit = true;
        }
    }

    public void SetIcon( string spriteName )
    {
        Init();

        Icon.spriteName = spriteName;
        Util.ResizeFixedSizeSprite( Icon, orgIconScale );
    }

    void OnClick()
    {
        Owner.ThrowItem(index);
    }
}
