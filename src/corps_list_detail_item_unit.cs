/*
 * Shows one unit type's sprite resized to 60 by 60, the number of units of that type, and a dead
 * marker that deadMark switches on or off.
 */
using UnityEngine;

public class corps_list_detail_item_unit : MonoBehaviour {
	
	private const int spriteSize = 60;
	
	public UISprite unitSprite;
	public UILabel label;
	public UISprite deadSprite;
	
	void Start () {
	}
	
	void Update () {
		
	}
	
	public void UpdateUnitInfo(JsonCombatUnit unittype, int count, bool deadMark)
	{
		JsonUnitType unitTypeInfo = Mode.meta.unitTypes[unittype.unit_type];
		
		unitSprite.spriteName = unitTypeInfo.sprite;
		Util.ResizeFixedSizeSprite(unitSprite, Vector3.one * spriteSize);
		label.text = count.ToString();
		UIHelper.SetActive(deadSprite.gameObject, deadMark);
	}
}
