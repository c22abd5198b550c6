/*
 * Tooltip column that shows a build time string and fixes the x positions of the label and icon.
 */
using UnityEngine;

public class _column_tooltip_build_time : MonoBehaviour
{
    public UILabel Label_Number;

    public void SetColumn(int sec)
    {
        Label_Number.text = Util.GetProgressTimeString(sec);

        Vector3 newLabelPos = Label_Number.transform.localPosition;
        newLabelPos.x = 32;
        Label_Number.transform.localPosition = newLabelPos;

        // GetComponentInChildren also checks this object itself, and the first UISprite it finds
        // is the one moved.
        UISprite sprIcon = gameObject.GetComponentInChildren<UISprite>();
        Vector3 newIconPos = sprIcon.transform.localPosition;
        newIconPos.x = 25;
        sprIcon.transform.localPosition = newIconPos;
    }
}
