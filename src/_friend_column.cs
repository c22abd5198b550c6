using UnityEngine;

/// <summary>
/// One friend in the friends dialog: face, name, level and flag of an app friend, or the name and
/// face of a social friend to invite. FriendHandler attaches the button's action.
/// </summary>
public class _friend_column : MonoBehaviour
{
	public GameObject Panel_Button;
	public GameObject Icon;
	public WWWTexture FaceTexture;
	public UILabel Label_Name;
	public UILabel Label_Level;
	public UISprite Sprite_Nationality;
	public UI.LabelButton Button;

	private ExternalFriendInfo mExFriendInfo;
	private string orgButtonText;
	private bool mInit = false;

	/// <summary>
	/// Setting the friend redraws the column.
	/// </summary>
	public ExternalFriendInfo ExFriendInfo
	{
		get { return mExFriendInfo; }
		set
		{
			mExFriendInfo = value;
			Refresh();
		}
	}

	void Init()
	{
		if (!mInit)
		{
			mInit = true;
			orgButtonText = Button.mLabel.text;
		}
	}

	/// <summary>
	/// Level and flag show once the neighbor data of the friend is known; a friend found in
	/// ceasefire keeps that text on the button.
	/// </summary>
	public void Refresh()
	{
		Init();

		if (mExFriendInfo == null)
		{
			return;
		}

		JsonNeighbor jn = mExFriendInfo.mJsonNeighbor;
		if (jn != null)
		{
			Label_Name.text = UIHelper.GetNeighborName(jn.id, jn.nickname);
			if (FaceTexture != null)
			{
				UIHelper.SetFace(jn, FaceTexture);
			}

			UIHelper.SetActive(Label_Level.gameObject, true);
			Label_Level.text = LangConf.GetText("text_level") + " " + jn.level;
			UIHelper.SetActive(Sprite_Nationality.gameObject, !string.IsNullOrEmpty(jn.nationality));
			Sprite_Nationality.spriteName = UI.TooltipUtil.GetNationalityIcon(jn.nationality);
		}
		else
		{
			Label_Name.text = mExFriendInfo.nickname;
			if (FaceTexture != null)
			{
				UIHelper.SetFace(mExFriendInfo.key, FaceTexture);
			}

			UIHelper.SetActive(Label_Level.gameObject, false);
			UIHelper.SetActive(Sprite_Nationality.gameObject, false);
		}

		if (UI.FriendHandler.CheckNeighborInCeaseFire(mExFriendInfo.key))
		{
			SetButtonText(LangConf.GetText("text_player_in_ceasefire"));
		}
		else
		{
			SetButtonText(orgButtonText);
		}
	}

	public void SetButtonText(string _text)
	{
		Init();
		Button.SetValue(_text);
	}
}
