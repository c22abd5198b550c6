/*
 * Lists a unit medal's bonuses as a notice header and one text row per ability. For example,
 * category "attack" with bonus 5 shows the localized "text_ability_attack" text followed by " +5".
 */
using UnityEngine;

public class _tooltip_unit_bonus : MonoBehaviour {

	public UIExpandPanel expandPanel;

	// Use this for initialization
	void Start () {
	
	}

	public void UpdateInfo(string medalID)
    {
		expandPanel.ClearColumns();

		JsonUnitMedalType umt = Mode.meta.unitMedalTypes[medalID];

		UI.TooltipUtil.AddColumn_Notice(expandPanel, LangConf.GetText("text_tooltip_column_unit_bonus"));

		foreach(JsonAbility ability in umt.ability)
		{
			string sText = LangConf.GetText("text_ability_" + ability.category) + " +" + ability.bonus;
			UI.TooltipUtil.AddColumn_Text(expandPanel, sText);
		}
	}
}
