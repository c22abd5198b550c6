using UnityEngine;
using System.Collections;

public class _CloseUnitLevelUp : UI.ClickHandler<_modal_unit_levelup_Anchor>
{
	protected override IEnumerator OnClickTarget()
	{
		Owner.CloseDialog();
		yield return null;
	}
}

/// <summary>
/// Popup for a unit that levelled up in battle: its name, new level and the attributes it has now.
/// </summary>
public class _modal_unit_levelup_Anchor : MonoBehaviour
{
	public UILabel Label_Name;
	public UILabel NewLevel;
	public UILabel Label_HP;
	public UILabel Label_Attack;
	public UILabel Label_Defense;
	public GameObject Button_OK;

	[HideInInspector]
	public FieldUnit mFieldUnit;
	[HideInInspector]
	public JsonCombatUnit mJsonCombatUnit;
	[HideInInspector]
	public JsonEventUnitLevelUp mJsonEventUnitLevelUp;

	/// <summary>
	/// The records are set by Helper.View.Modal.ShowUnitLevelUp right after the prefab is added,
	/// before this runs.
	/// </summary>
	void Start()
	{
		UI.ClickHandler<_modal_unit_levelup_Anchor>.AttachScript<_CloseUnitLevelUp>(Button_OK, this);

		JsonUnitType jut;
		if (Mode.meta.unitTypes.TryGetValue(mJsonCombatUnit.unit_type, out jut))
		{
			Label_Name.text = UIHelper.LocalizeUnitNickname(mJsonCombatUnit.nickname, jut);
		}
		else
		{
			Label_Name.text = mJsonCombatUnit.nickname;
		}

		NewLevel.text = mJsonEventUnitLevelUp.level.ToString();

		JsonUnitAttributes attr = mJsonEventUnitLevelUp.attributes;
		if (attr != null)
		{
			Label_HP.text = attr.hp.ToString();
			Label_Attack.text = attr.attack.ToString();
			Label_Defense.text = attr.defense.ToString();
		}
	}

	public void CloseDialog()
	{
		Destroy(gameObject);
	}
}
