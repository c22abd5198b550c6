/*
 * Tooltip column that only sets one description label.
 */
using UnityEngine;

public class _column_tooltip_label : MonoBehaviour
{
    public UILabel Label_Desc;

    public void SetColumn(string txtLabel)
    {
        Label_Desc.text = txtLabel;
    }
}
