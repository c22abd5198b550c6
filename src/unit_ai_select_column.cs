/*
 * One selectable row in the AI target-weight list. SetContent fills in its name from meta, IsSame
 * matches it against a key, and SetSelect swaps its background sprite.
 */
using UnityEngine;

public class unit_ai_select_column : MonoBehaviour {
	public UISprite Sprite_BG;
	public UILabel  Label_Desc;
	
	string		mTargetWeight;
	
	public bool IsSame(string targetWeight)
	{
		return mTargetWeight == targetWeight;
	}
	
	void Start () {
	}
	
	void Update () {
	}
	
	public void SetContent(string targetWeight)
	{
		JsonTargetWeightType targetWeightType;
		if (Mode.meta.targetWeightTypes.TryGetValue(targetWeight, out targetWeightType))
		{
			// If the lookup fails this stays null, and IsSame then matches only a null key.
			mTargetWeight = targetWeightType.id;
			
			Label_Desc.text = targetWeightType.name;
		}
	}
	
	public void SetSelect(bool select)
	{
		Sprite_BG.spriteName = select ? "frame_clear_operation_2" : "frame_popup_on";
	}
}
