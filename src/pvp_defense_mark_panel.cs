/*
 * Sets its sprite to the main nationality icon of the player's force on start.
 */
using UnityEngine;

public class pvp_defense_mark_panel : MonoBehaviour {
	public UISprite Sprite_Icon;
	
	bool mInit = false;
	
	void Start() {
		Init();
		
		Sprite_Icon.spriteName = UI.TooltipUtil.GetNationalityMainIcon(Mode.me.force.nationality);
	}
	
	void Init() {
		if (!mInit) {
			mInit = true;
		}
	}
}
