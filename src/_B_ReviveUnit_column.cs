/*
 * Fills one wounded-unit row from a combat unit. InitWoundedUnit stores the unit, looks up its
 * type in the meta data for the sprite, and writes HP, nickname, level and experience into labels
 * using NGUI colour codes.
 */
using UnityEngine;

public class _B_ReviveUnit_column : MonoBehaviour 
{
	

	
	public UI.MixedSprite	 UnitSprite;
	public UI.LabelButton    WoundedUnit;
	public UILabel    UnitHP;
	public UILabel    UnitNickname;	
	public UI.LabelButton     ReviveCashButton;
	public UI.LabelButton     ReviveItemButton;
	
	public UISprite   ReviveItem;
	public UILabel	UnitStatus;
	
	public JsonCombatUnit mJsonCombatUnit;
	
	void Start() 
	{
		
	}
	
	void Update() 
	{
		
	}
	
	public void InitWoundedUnit (JsonCombatUnit _jcu)
	{
        mJsonCombatUnit = _jcu;
		
		JsonUnitType _jut = Mode.meta.unitTypes[_jcu.unit_type];
	
		UnitSprite.SetUnitSprite(_jut.id);
		WoundedUnit.SetValue("[ffff00]HP [ffffff]" + _jcu.hp);
		        
		UnitNickname.text = "[FFFFFF]" + _jcu.nickname;

        UnitHP.text = "[FFE06A]" + LangConf.GetText("text_hp") + " [FFFFFF]" + _jcu.hp + "\n";

        WoundedUnit.mLabel.text = "[FFE06A]" + LangConf.GetText("text_level") + " [FFFFFF]" + _jcu.level;
		WoundedUnit.mLabel.text += " [FFE06A]" + LangConf.GetText("text_exp") + " [FFFFFF]" + _jcu.exp + "/" + _jcu.exp_max;

		int needDiamond = 0;
		
		// The item revive button shows only when HP is zero or below.
		if(0 < _jcu.hp)
		{
			needDiamond = 0;
			NGUITools.SetActive(ReviveItemButton.mButton, false);
		}
		else
		{
			needDiamond = 0;
			NGUITools.SetActive(ReviveItemButton.mButton, true);
		}	
		
		ReviveCashButton.mLabel.text = System.String.Empty + needDiamond;
		ReviveItemButton.mLabel.text = "1";
		
		NGUITools.SetActive(UnitStatus.gameObject, false);
				
		// Infantry get a medical-kit sprite and every other category gets a repair kit.
		// Nationality "us" uses the base sprite name; any other nationality uses the _ger variant.
		if("infantry" == _jut.category)
		{
			ReviveItem.spriteName = ( "us" == _jut.nationality ) ? "medical-kit" : "medical-kit_ger";
		}
		else
		{
			ReviveItem.spriteName = ( "us" == _jut.nationality ) ? "repairkit" : "repairkit_ger";
		}

	}
	
}
