/*
 * Tooltip button that sets its icon sprite, resizes it against the scale captured at first init,
 * and pins the icon and label to fixed positions.
 */
using UnityEngine;

public class _button_common_tooltip : MonoBehaviour
{
    public UISprite icon;
    public UILabel label;
    public UISprite background;

    private Vector3 orgIconScale;
    private bool mInit = false;

    void Start()
    {
        Init();
    }

    private void Init()
    {
        if (mInit == false)
        {
            orgIconScale = icon.gameObject.transform.localScale;
            mInit = true;
            ResetLabel();
        }
    }

    /// <summary>
    /// Set icon Setting. This function can be called through BroadCastSendMessage() function eg) broadcastSendMessage("SetIcon", 이미지transparent명) from _dialog_build_dialog_Anchor.cs.
    /// </summary>
    public void SetIcon(string spriteName)
    {
        icon.spriteName = spriteName;

        ResizeIcon();

        ResetLabel();
    }

    public void ResizeIcon()
    {
        // SetIcon can arrive by broadcast before Start, so Init runs here to capture orgIconScale
        // before it is used.
        Init();
        Util.ResizeFixedSizeSprite(icon, orgIconScale);
    }

    public void ResetLabel()
    {
        icon.transform.localPosition = new Vector3(0.5f, 0f, 0f);

        label.lineWidth = 200;
        // Keeps the label's x and z and changes only its y.
        label.transform.localPosition = new Vector3(label.transform.localPosition.x, -47, label.transform.localPosition.z);
    }
}
