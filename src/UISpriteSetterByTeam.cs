/*
 * Sets its UISprite's name once at Start: IfAllies for the "us" nationality, IfAxis otherwise, and
 * nothing when no sprite or player exists.
 */
using UnityEngine;

public class UISpriteSetterByTeam : UnityEngine.MonoBehaviour {
	public string IfAllies;
	public string IfAxis;

	void Start () {
		UISprite mSprite = this.gameObject.GetComponent<UISprite>();
		
		if( (mSprite != null) && (Mode.abs_me != null) )
        {
            if( Mode.abs_me.force.nationality == "us" )
            {
				mSprite.spriteName = this.IfAllies;
            }
            else
            {
				mSprite.spriteName = this.IfAxis;
            }
        }
	}
	void Update () {
	
	}
}
