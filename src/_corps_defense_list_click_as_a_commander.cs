using UnityEngine;

/// <summary>
/// A defense lineup slot seen by the commander: while the lineup is edited a click selects the
/// slot. The slot's order is the number its object is named with ("2_defense_force").
/// </summary>
public class _corps_defense_list_click_as_a_commander : MonoBehaviour
{
	public modal_corps_info Owner;

	void OnClick()
	{
		if (Owner == null || !Owner.IsDefenseFieldEditing())
		{
			return;
		}

		int order;
		if (int.TryParse(gameObject.name.Split('_')[0], out order))
		{
			Owner.SelectDefenseField(order);
		}
	}
}
