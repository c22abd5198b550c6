using UnityEngine;

/// <summary>
/// A row of the corps dialog: a member, or a slot of the defense lineup that may be empty.
/// </summary>
public class modal_corps_info_list_item : MonoBehaviour
{
	public UILabel nicknameLabel;
	public UILabel levelLabel;
	public GameObject commanderMark;
	public GameObject emptyPanel;
	public GameObject selectedMark;
	public GameObject contentsPanel;

	// The member id of the member shown; empty for an empty slot.
	[System.NonSerialized] public string set_force_id = string.Empty;

	public void SetMember(JsonCorpsMember member)
	{
		set_force_id = member.id;

		UIHelper.SetActive(contentsPanel, true);
		UIHelper.SetActive(emptyPanel, false);
		UIHelper.SetActive(selectedMark, false);
		UIHelper.SetActive(commanderMark, false);

		nicknameLabel.text = member.nickname;
		levelLabel.text = member.level.ToString();
	}

	public void SetCommander()
	{
		UIHelper.SetActive(commanderMark, true);
	}

	public void SetEmpty()
	{
		set_force_id = string.Empty;

		UIHelper.SetActive(contentsPanel, true);
		UIHelper.SetActive(emptyPanel, true);
		UIHelper.SetActive(selectedMark, false);
		UIHelper.SetActive(commanderMark, false);

		nicknameLabel.text = string.Empty;
		levelLabel.text = string.Empty;
	}

	public void SetEmptySelected()
	{
		SetEmpty();
		UIHelper.SetActive(selectedMark, true);
	}

	public void SetHide()
	{
		set_force_id = string.Empty;
		UIHelper.SetActive(contentsPanel, false);
	}
}
