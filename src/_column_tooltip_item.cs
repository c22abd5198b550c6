/*
 * Tooltip column with an item icon and name; the icon is resized against the scale captured on
 * first init.
 */
using UnityEngine;

public class _column_tooltip_item : MonoBehaviour
{
    public UISprite Sprite_Icon;
    public UILabel Label_ItemName;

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
            orgIconScale = Sprite_Icon.transform.localScale;
            mInit = true;
        }
    }

    public void SetColumn(string iconName, string itemName)
    {
        // Init runs here too, so SetColumn works even before Start.
        Init();
        Sprite_Icon.spriteName = iconName;
        Label_ItemName.text = itemName;
        Util.ResizeFixedSizeSprite(Sprite_Icon, orgIconScale);
    }
}
