using UnityEngine;

/// <summary>
/// A member row of another corps: a click opens that member's base for scouting.
/// </summary>
public class _corps_member_list_click_as_a_guest : MonoBehaviour
{
	public string userid;
	public string nickname;

	void OnClick()
	{
		if (!string.IsNullOrEmpty(userid) && userid != Mode.abs_me.account.user_id)
		{
			Helper.View.Modal.ShowScoutBasecamp(nickname, userid);
		}
	}
}
