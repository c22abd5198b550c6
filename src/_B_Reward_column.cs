/*
 * Holds a sprite and a label for other code to set; it has no logic.
 */
using UnityEngine;

public class _B_Reward_column : MonoBehaviour 
{
	public UISprite mUISprite;
	public UILabel  mUILabel;

	void Start() 
	{
		
	}
	
	void Update() 
	{
		
	}
}
