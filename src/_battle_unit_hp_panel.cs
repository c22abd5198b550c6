using UnityEngine;

/// <summary>
/// The widgets of a battle unit's hp panel on the UI camera; _BattleUnitStatusPanel takes them over
/// in SetUICamPanel.
/// </summary>
public class _battle_unit_hp_panel : MonoBehaviour
{
	public UISlider HPGauge;
	public UISprite SpriteHPBG;
	public UISlider FuryGauge;
	public UILabel TurnOrderLabel;
	public GameObject TurnOrderPanel;
	public UISprite TurnOrderBG;
	public UILabel UnitNameLabel;
	public UILabel UnitDebugStat;
}
