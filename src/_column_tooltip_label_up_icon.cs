/*
 * Tooltip column that sets a description label and a separate value label.
 */
using UnityEngine;

public class _column_tooltip_label_up_icon : MonoBehaviour
{
    public UILabel Label_Desc;
    public UILabel Label_Value;

    public void SetColumn(string txtLabel, string val)
    {
        Label_Desc.text = txtLabel;
        Label_Value.text = val;
    }
}
