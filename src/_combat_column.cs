using UnityEngine;

/// <summary>
/// One combat of a combat group in the combat start dialog: its name and whether it is locked,
/// being played, cleared or cleared on hard.
/// </summary>
public class _combat_column : MonoBehaviour
{
	public UILabel Label_Name;
	public GameObject Panel_Lock;
	public GameObject Panel_Playing;
	public GameObject Panel_Clear;
	public GameObject Panel_ClearHard;
	public GameObject Panel_Select;

	[HideInInspector]
	public string combatTypeId;
	[HideInInspector]
	public bool isOpen;

	/// <summary>
	/// A combat without info counts as open and not cleared.
	/// </summary>
	public void SetCombat(JsonCombatType jct, CombatInfo info)
	{
		combatTypeId = jct.id;
		isOpen = (info == null || info.isOpen);

		Label_Name.text = jct.name;
		UIHelper.SetActive(Panel_Lock, !isOpen);
		UIHelper.SetActive(Panel_Playing, info != null && info.isPlaying);
		UIHelper.SetActive(Panel_Clear, info != null && info.isClear);
		UIHelper.SetActive(Panel_ClearHard, info != null && info.isClearHard);
	}

	public void SetSelected(bool selected)
	{
		UIHelper.SetActive(Panel_Select, selected);
	}
}
