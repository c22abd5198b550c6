using UnityEngine;

/// <summary>
/// Slot button for the attack panel. Pressing picks up the bomb, dragging aims it and letting go
/// throws it; a release without a drag puts it back.
/// </summary>
public class social_attack_button : MonoBehaviour
{
    public social_attack_panel Owner;
    public UISprite Icon;

    public int index;

    Vector3 orgIconScale;

    Vector2 mDragAmount;
    float mPressTime;

    bool mInit = false;

    void Start()
    {
        Init();
    }

    void Init()
    {
        if ( mInit == false )
        {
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

    void OnPress( bool isDown )
    {
        if ( isDown )
        {
            mDragAmount = Vector2.zero;
            mPressTime = Time.time;
            Owner.PrepareThrow( index );
        }
        else if ( mDragAmount == Vector2.zero || !Owner.Throw( index, mDragAmount, Time.time - mPressTime ) )
        {
            Owner.CancelThrow( index );
        }
    }

    void OnDrag( Vector2 delta )
    {
        mDragAmount += delta;
    }
}
