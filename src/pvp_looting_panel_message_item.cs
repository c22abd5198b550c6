/*
 * List entry for the PvP message panel. It holds a checkbox and a label button, and shades its
 * optional background white when selected and light gray otherwise.
 */
using UnityEngine;

public class pvp_looting_panel_message_item : MonoBehaviour {

    public UICheckbox checkBox;
    public UI.LabelButtonObjects button;
    public UISlicedSprite background = null;
    
	// Use this for initialization
	void Start () {
	
	}
	
	void Update () {
	
	}
    
    public void SetSelectedBackgroundColor() {
        if (background != null) {
            background.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
    }
    
    public void SetDeselectedBackgroundColor() {
        if (background != null) {
            background.color = new Color(0.8f, 0.8f, 0.8f, 1.0f);
        }
    }
}
